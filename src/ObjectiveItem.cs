using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ObjectiveItem : MonoBehaviour
{
    [Header("Should this complete an objective?")]
    [FormerlySerializedAs("objectiveId")]
    public string objectiveToComplete;

    [Header("Start new objective after completion?")]
    public string nextObjectiveId;

    /// <summary>
    /// Removes this item when a loaded save already completed its objective.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        yield return null;  // we need to wait for objective system otherwise it might get destroyed before it adds the objective

        if (ObjectiveSystem.instance.ObjectiveExistsInCompletedObjectives(objectiveToComplete))
            Destroy(this.gameObject);
    }
}
