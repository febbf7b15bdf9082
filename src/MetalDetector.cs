/*
 * Any trigger entry raises alarmEvent and reports suspicion at this detector's position to
 * AIDirector.
 */
using UnityEngine;
using UnityEngine.Events;

public class MetalDetector : MonoBehaviour
{
    public UnityEvent alarmEvent;

    private void OnTriggerEnter(Collider other)
    {
        alarmEvent.Invoke();
        AIDirector.instance.Suspicion(transform.position, true);
    }
}
