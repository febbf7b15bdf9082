using UnityEngine;

/// <summary>
/// Empty marker component; its transform alone may serve as a spawn point.
/// </summary>
public class PlayerSpawnPosition : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
