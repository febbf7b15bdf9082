/*
 * Logs the name of every active scene GameObject on the layer named in the inspector, once at
 * start.
 */
using UnityEngine;

public class FindObjectsOnLayer : MonoBehaviour
{
	public string layer;

    void Start()
    {
        GameObject[] gameObjects = FindObjectsOfType<GameObject>();
        // An unknown layer name gives -1, which no object's layer equals, so nothing is printed.
        int targetLayer = LayerMask.NameToLayer(layer);
        foreach (GameObject gameObject in gameObjects)
        {
            if (gameObject.layer != targetLayer)
                continue;
            print(gameObject.name);
        }
    }
}
