/*
 * Fires its event once when a collider whose name starts with Magnet enters, then deactivates
 * itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class SabotageTrigger : MonoBehaviour
{
    public UnityEvent onSabotage;

    private void OnTriggerEnter(Collider other)
    {
        // The match is by object name prefix, so renaming the magnet breaks the trigger.
        if (!other.name.StartsWith("Magnet"))
            return;

        onSabotage.Invoke();
        gameObject.SetActive(false);
    }
}
