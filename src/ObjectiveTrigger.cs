/*
 * Adds its objective when a collider whose root carries a Player enters, then deactivates itself
 * so it fires only once.
 */
using UnityEngine;
using UnityEngine.Events;

public class ObjectiveTrigger : MonoBehaviour
{

    public string objectiveId;

    private void OnTriggerEnter(Collider other)
    {
        Player player = other.transform.root.GetComponent<Player>();
        if (!player) return;

        ObjectiveSystem.instance.AddObjective(objectiveId);

        gameObject.SetActive(false);

    }


}
