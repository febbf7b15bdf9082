/*
 * Completes one objective and names the next, either when the player enters the trigger or through
 * a direct call.
 */
using UnityEngine;

public class ObjectiveCompleteTrigger : MonoBehaviour
{
    public string objectiveId;
    public string nextObjectiveId;

    public bool useTrigger = true;

    private void OnTriggerEnter(Collider other)
    {
        if (!useTrigger)
            return;

        // Uses the root object, so any child collider of the player counts.
        Player player = other.transform.root.GetComponent<Player>();
        if (!player) {  return; }

        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo(objectiveId, nextObjectiveId));
        // Deactivating after a player entry makes the trigger fire only once.
        gameObject.SetActive(false);
    }

    public void ActivateObjectiveCompletion()
    {
        // This path ignores useTrigger and does not deactivate the object.
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo(objectiveId, nextObjectiveId));
    }
}
