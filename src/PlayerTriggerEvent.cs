/*
 * Raises onTriggerEnterEvent or onTriggerExitEvent when a collider on the Player or Vehicle layer
 * enters or leaves the trigger; other layers are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerTriggerEvent : MonoBehaviour
{
    private int playerLayer;
    private int vehicleLayer;

    public UnityEvent onTriggerEnterEvent;
    public UnityEvent onTriggerExitEvent;

    void Start()
    {
        // Cached at Start, so both callbacks compare against these indices rather than looking
        // layers up per contact.
        playerLayer  = LayerMask.NameToLayer("Player");
        vehicleLayer = LayerMask.NameToLayer("Vehicle");
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == playerLayer
            || other.gameObject.layer == vehicleLayer)
        {
            onTriggerEnterEvent.Invoke();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == playerLayer
            || other.gameObject.layer == vehicleLayer)
        {
            onTriggerExitEvent.Invoke();
        }
    }
}
