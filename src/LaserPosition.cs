using UnityEngine;

/// <summary>
/// Marker component; LaserGrid spawns a laser at each child carrying it.
/// </summary>
public class LaserPosition : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
