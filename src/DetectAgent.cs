/*
 * Attaches to the first NPC entering the trigger, follows its hip, and raises dropEvent once that
 * NPC is deactivated or ragdolls.
 */
using UnityEngine;
using UnityEngine.Events;

public class DetectAgent : MonoBehaviour
{
    public Collider        trigger;
    public UnityEvent      dropEvent;
    private BaseNpcController npcController;
    private Transform      npc;

    private void OnTriggerEnter(Collider other)
    {
        npcController = other.transform.root.GetComponentInChildren<BaseNpcController>();
        npc     = npcController.humanoidHip;
        // Disabling the trigger keeps later entrants from replacing the tracked NPC.
        trigger.enabled = false;
    }

    private void LateUpdate()
    {
        if (!npc)
            return;

        if (!npcController.gameObject.activeInHierarchy || npcController.IsRagdoll)
        {
            Drop();
            npc = null;
            return;
        }

        // Sits one unit below the hip, matching its rotation.
        transform.position = npc.position - Vector3.up;
        transform.rotation = npc.rotation;
    }

    private void Drop()
    {
        dropEvent.Invoke();
        enabled = false;
    }
}
