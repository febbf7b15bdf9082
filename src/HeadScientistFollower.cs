/*
 * Attaches this object to the first NPC that enters the trigger. The trigger is then switched off,
 * and each LateUpdate places the object one unit below the NPC's hip with the hip's rotation. When
 * the NPC's object goes inactive in the hierarchy, shrinkEvent fires once and the component
 * disables itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class HeadScientistFollower : MonoBehaviour
{
    public Collider trigger;
    public UnityEvent shrinkEvent;

    private BaseNpcController npcController;
    private Transform npc;

    private void OnTriggerEnter(Collider other)
    {
        npcController = other.transform.root.GetComponentInChildren<BaseNpcController>();
        // The player or a prop has no NPC controller; the trigger waits on for an NPC.
        if (!npcController)
            return;
        npc = npcController.humanoidHip;
        trigger.enabled = false;
    }

    private void LateUpdate()
    {
        if (!npc)
            return;

        if (!npcController.gameObject.activeInHierarchy)
        {
            Shrinked();
            npc = null;
            return;
        }

        transform.position = npc.position - Vector3.up;
        transform.rotation = npc.rotation;
    }

    private void Shrinked()
    {
        shrinkEvent.Invoke();
        this.enabled = false;
    }
}
