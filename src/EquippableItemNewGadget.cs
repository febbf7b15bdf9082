/*
 * Destroys this gadget pickup if objectiveName is already completed or waiting to be completed.
 * The check runs after Start has waited two frames.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EquippableItemNewGadget : EquippableItem
{
    [SerializeField] private string objectiveName;

    private IEnumerator Start()
    {
        yield return null;
        yield return null;
        if (ObjectiveSystem.instance.completedObjectives.Any(x => x.id == objectiveName) || ObjectiveSystem.instance.objectivesToBeCompleted.Any(x => x.objectiveToComplete == objectiveName))
        {
            Destroy(gameObject);
        }
    }
}
