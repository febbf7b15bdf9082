/*
 * When a collider whose root object has a Player in its hierarchy enters, it disables its own
 * BoxCollider so later entries are ignored, then calls ActivateLaserHallway.
 */
using UnityEngine;

public class LaserHallwayActivationTrigger : MonoBehaviour
{
    void Awake()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.root.GetComponentInChildren<Player>())
        {
            // Disable collider
            GetComponent<BoxCollider>().enabled = false;

            ActivateLaserHallway();
        }
    }

    void ActivateLaserHallway()
    {
        
    }
}
