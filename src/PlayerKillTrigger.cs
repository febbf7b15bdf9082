/*
 * Reports a player death to GameManager when a collider on the Player or Vehicle layer enters the
 * trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerKillTrigger : MonoBehaviour
{
    private int playerLayer;
    private int vehicleLayer;

    void Start()
    {
        // Layer indices are resolved once by name.
        playerLayer  = LayerMask.NameToLayer("Player");
        vehicleLayer = LayerMask.NameToLayer("Vehicle");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer
            || other.gameObject.layer == vehicleLayer)
        {
            GameManager.instance.PlayerDied();
        }
    }
}
