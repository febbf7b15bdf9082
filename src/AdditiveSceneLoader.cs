/*
 * Loads every scene named in the inspector list additively on Start, keeping the current scene
 * loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdditiveSceneLoader : MonoBehaviour
{
    [SerializeField] string[] scenesToLoad;

    void Start()
    {
        foreach (string scene in scenesToLoad)
        {
            SceneManager.LoadScene(scene, LoadSceneMode.Additive);
        }
    }
}
