/*
 * Marks an objective id as fake-completed when called, for example from an event.
 */
using UnityEngine;

public class CompleteFakeObjective : MonoBehaviour
{
    public string id;

    public void Complete()
    {
        // Skips the call when there is no objective system or the id is empty.
        if (ObjectiveSystem.instance && id.Length > 0)
            ObjectiveSystem.instance.CompleteFakeObjective(id);
    }
}
