/*
 * Tracks the player's objectives in three lists (current, completed and failed) and moves
 * Objective entries between them as game code adds, completes or fails them by id. Each change
 * plays id-based dialogue, toggles the objective's marker and refreshes the on-screen list.
 * Initialize must run first: it sets the static instance, readies the marker manager, replays a
 * save one frame later and starts a 0.1-second poll. Completions reported before their objective
 * is current are queued as ObjectiveInfo pairs and retried by that poll, which then adds the
 * follow-up objective. Loading replays completed, failed and current ids in that order with
 * dialogue muted, and reruns scene-side completion effects through reflection.
 */
using Newtonsoft.Json.Linq;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class ObjectiveSystem : MonoBehaviour
{
    [Header("Prefabs / Data")]
    public ObjectiveDataSO objectiveData;
    public ObjectiveMarkerManager objectiveMarkerManager;

    /// <summary>
    /// Set in Initialize; null until then.
    /// </summary>
    public static ObjectiveSystem instance;

    public List<Objective> currentObjectives = new List<Objective>();
    public List<Objective> completedObjectives = new List<Objective>();
    public List<Objective> failedObjectives = new List<Objective>();

    /// <summary>
    /// Pairs of (objective to complete, next objective) whose first objective was not current when
    /// reported; retried every 0.1 s until it can be completed.
    /// </summary>
    public List<ObjectiveInfo> objectivesToBeCompleted = new List<ObjectiveInfo>();
    /// <summary>
    /// Scratch list of entries to drop after the poll loop, because objectivesToBeCompleted cannot
    /// change while it is being enumerated.
    /// </summary>
    private List<ObjectiveInfo> objectivesToBeRemoved = new List<ObjectiveInfo>();

    /// <summary>
    /// False only while a save is replayed, so restored objectives play no entry, completion or
    /// fail lines.
    /// </summary>
    private bool dialogEnabled = true;

    public void Initialize(Save.SaveData saveData = null)
    {
        instance = this;

        // Taken from the same GameObject and initialized before the delayed load, because loading
        // activates and deactivates markers.
        objectiveMarkerManager = GetComponent<ObjectiveMarkerManager>();
        objectiveMarkerManager.Initialize();

        if(saveData != null)
        {
            StartCoroutine(LoadDelayed(saveData));
        }

        if (CurrentObjectivesCanvas.instance)
        {
            CurrentObjectivesCanvas.instance.RefreshObjectiveOrder(currentObjectives);
        }
        else
        {
            // If the canvas singleton is not set yet, one more try is made a frame later; if it is
            // still missing then, the list is not drawn until the next change.
            StartCoroutine(RefreshDelayed());
        }

        // Polls queued completions every 0.1 seconds, starting 0.1 seconds from now.
        InvokeRepeating(nameof(CheckObjectivesToCompletedForNewObjectives), 0.1f, 0.1f);
    }

    IEnumerator LoadDelayed(Save.SaveData saveData)
    {
        // Resumes on the next frame, after Awake and Start of the objects already in the scene
        // have run, so the FindObjectsOfType lookups and canvas singletons used by the replay can
        // find them.
        yield return null;

        
        dialogEnabled = false;

        // Order matters: completed ids go first, then failed, then current; AddObjective refuses
        // ids already completed, so a current entry cannot re-add something the save marks as
        // done.
        saveData.completedObjectives?.ForEach(x => { CompleteObjectiveFromLoad(x.id); });
        // The replayed completion methods may show their video tutorials, which were seen when the
        // objectives were completed.
        VideoTutorialCanvas.instance.OnContinuePressed();
        // add is true, so a failed id that is not current is added and failed at once, with no
        // dialogue while dialogEnabled is false.
        saveData.failedObjectives?.ForEach(x => { FailObjective(x.id, true); });
        saveData.currentObjectives?.ForEach(x => { AddObjective(x.id); });

        // Queued pairs are restored unchanged, to be retried by the poll.
        saveData.objectivesToBeCompleted?.ForEach(x => { objectivesToBeCompleted.Add(new ObjectiveInfo(x.id, x.next)); });

        dialogEnabled = true;
    }

    IEnumerator RefreshDelayed()
    {
        yield return null;
        if (CurrentObjectivesCanvas.instance)
        {
            CurrentObjectivesCanvas.instance.RefreshObjectiveOrder(currentObjectives);
        }
    }


    public void AddObjective(string objectiveId)
    {
        // An empty id is ignored silently; the id must not be null, since its Length is read.
        if (objectiveId.Length < 1) return;

        Objective objective = objectiveData.GetObjectiveById(objectiveId);

        if (objective == null)
        {
            Debug.LogError("Cannot find objective with id: " + objectiveId);
            return;
        }
        // The Objective returned by objectiveData is compared against list entries with Contains,
        // so adding a current or completed id again only logs a warning.
        if (ObjectiveExistInCurrentObjectives(objective))
        {
            Debug.LogWarning("Player already has objetive: " + objectiveId);
            return;
        }

        if (ObjectiveExistsInCompletedObjectives(objective))
        {
            Debug.LogWarning("Player has already completed objetive: " + objectiveId);
            return;
        }

        // Add objective to current objectives and play dialog
        currentObjectives.Add(objective);
        // The entry line's id is the objective id plus "_entry", e.g. "rocket.switchpuzzle_entry";
        // it is skipped while loading or when there is no DialogueManager.
        if (dialogEnabled && DialogueManager.instance) DialogueManager.instance.PlayDialogue(objectiveId + "_entry", true);
        objectiveMarkerManager.ActivateObjectiveMarker(objectiveId);


        if (CurrentObjectivesCanvas.instance)
        {
            CurrentObjectivesCanvas.instance.RefreshObjectiveOrder(currentObjectives);
        }
    }

    /// <summary>
    /// Retries each queued pair without adding. Once a pair's first objective has become current,
    /// it is completed at once and the next objective is added. For example, a queued
    /// ("rocket.switchpuzzle", "rocket.gradientpuzzle") completes the puzzle objective on the first
    /// poll after it is added. Pairs that cannot complete stay queued. Matches are removed after
    /// the loop, because removing inside the foreach would invalidate the enumerator.
    /// </summary>
    public void CheckObjectivesToCompletedForNewObjectives()
    {
        foreach (var ot in objectivesToBeCompleted)
        {
            if (CompleteObjective(ot.objectiveToComplete, false))
            {
                AddObjective(ot.nextObjectiveId);

                objectivesToBeRemoved.Add(ot);
            }
        }

        foreach (ObjectiveInfo o in objectivesToBeRemoved)
        {
            objectivesToBeCompleted.Remove(o);
        }

        objectivesToBeRemoved.Clear();
    }

    /// <summary>
    /// Completes the pair now if its first objective is current, otherwise queues the whole pair
    /// for the poll, so through this path the follow-up is added only once the first is completed.
    /// </summary>
    public void CheckObjectiveInfo(ObjectiveInfo objectiveItem)
    {
        if (CompleteObjective(objectiveItem.objectiveToComplete, false))
        {
            AddObjective(objectiveItem.nextObjectiveId);
        }
        else
        {
            objectivesToBeCompleted.Add(objectiveItem);
        }
    }

    /// <summary>
    /// Replays one saved completion. It makes sure the objective is current, adding it if needed
    /// and giving up if the id is unknown or already completed. It then reruns the scene-side
    /// effects and moves the objective to completed, with no completion dialogue of its own.
    /// </summary>
    private void CompleteObjectiveFromLoad(string objectiveId)
    {
        Objective objective = GetObjectiveFromCurrentObjectivesById(objectiveId);

        if (objective == null)
        {
            AddObjective(objectiveId);
            objective = GetObjectiveFromCurrentObjectivesById(objectiveId);

            if (objective == null) return;
        }

        // Collects every type in the executing assembly that has an instance method, public or
        // not, carrying ObjectiveCompletionMethodAttribute with this id.
        var completeObjectiveMethods = from t in Assembly.GetExecutingAssembly().GetTypes()
                                       where t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Any(m => m.GetCustomAttributes(typeof(ObjectiveCompletionMethodAttribute), true).Select(a => (ObjectiveCompletionMethodAttribute)a).Any(a => a.id == objectiveId))
                                       select t;

        // Loop trough each method that contains ObjectiveCompletionMethodAttibute
        foreach (var methodClass in completeObjectiveMethods)
        {
            // Only the first tagged method of each type runs. It is invoked with an empty argument
            // array, so tagged methods must take no parameters. Targets are active
            // InteractableItem and Manager objects whose exact type equals the type found, so
            // subclasses are not matched.
            var method = methodClass.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).First(m => m.GetCustomAttributes(typeof(ObjectiveCompletionMethodAttribute), true).Select(a => (ObjectiveCompletionMethodAttribute)a).Any(a => a.id == objectiveId));

            // Loop trough objects to find the correct class that has the method
            foreach (var component in FindObjectsOfType<InteractableItem>().Concat((Object[])FindObjectsOfType<Manager>()).Where(c => c.GetType() == methodClass))
            {
                // Invoke method in the current class
                method.Invoke(component, new object[] { });
            }
        }

        // Hackables and interactables whose save id equals this objective id are restored as well:
        // hacks are marked completed and items are toggled once.
        var interactablesWithHackingForSave = FindObjectsOfType<Hackable>().Where(h => h.hackableObjectIdForSave == objectiveId);

        foreach(Hackable h in interactablesWithHackingForSave)
        {
            h.HackingCompleted(true);
        }

        var interactablesWithObjectiveItemForSave = FindObjectsOfType<InteractableItem>().Where(i => i.objectIdForSave == objectiveId);

        foreach(InteractableItem i in interactablesWithObjectiveItemForSave)
        {
            i.Toggle();
        }

        // A replayed completion method may have completed the objective already.
        if (currentObjectives.Remove(objective)) completedObjectives.Add(objective);

        objectiveMarkerManager.DeactivateObjectiveMarker(objectiveId);
    }

    /// <summary>
    /// Returns true only when the objective moved from current to completed. With add false, an
    /// objective that is not current is left alone and false is returned, which the queued-pair
    /// poll relies on. With add true, the objective is first added (playing its entry line and
    /// activating its marker) and then completed in the same call.
    /// </summary>
    public bool CompleteObjective(string objectiveId, bool add = false)
    {
        Objective objective = GetObjectiveFromCurrentObjectivesById(objectiveId);

        if (objective == null)
        {
            if (add)
            {
                // AddObjective refuses completed and unknown ids, so objective can stay null here:
                // then nothing is completed.
                AddObjective(objectiveId);
                objective = GetObjectiveFromCurrentObjectivesById(objectiveId);
                if (objective == null) return false;
            }
            else
            {
                return false;
            }
        }

        completedObjectives.Add(objective);
        currentObjectives.Remove(objective);

        // Play complete objective dialog
        if (dialogEnabled && DialogueManager.instance) DialogueManager.instance.PlayDialogue(objectiveId + "_complete", true);
        objectiveMarkerManager.DeactivateObjectiveMarker(objectiveId);

        if (CurrentObjectivesCanvas.instance)
        {
            CurrentObjectivesCanvas.instance.RefreshObjectiveOrder(currentObjectives);
        }

        return true;
    }

    /// <summary>
    /// Records a placeholder completion by id only, so id checks such as
    /// ObjectiveExistsInCompletedObjectives(string) see it, without touching current objectives,
    /// dialogue or markers. The placeholder is optional and hidden from the mission report; a
    /// second call with the same id does nothing.
    /// </summary>
    public void CompleteFakeObjective(string objectiveId)
    {
        if (completedObjectives.Any(x => x != null && x.id == objectiveId)) return;
        completedObjectives.Add(new Objective()
        {
            id = objectiveId,
            optional = true,
            showOnMissionReport = false
        });
    }

    /// <summary>
    /// Moves an objective from current to failed; with add true, an id that is not yet current is
    /// added first. The marker is deactivated and the list refreshed even when no objective was
    /// found.
    /// </summary>
    public void FailObjective(string objectiveId, bool add = false)
    {
        Objective objective = GetObjectiveFromCurrentObjectivesById(objectiveId);

        if(objective == null && add)
        {
            AddObjective(objectiveId);
            objective = GetObjectiveFromCurrentObjectivesById(objectiveId);
        }

        if (objective != null)
        {
            failedObjectives.Add(objective);
            currentObjectives.Remove(objective);

            // Dialogue errors are logged and swallowed, so the marker and canvas updates below
            // still run.
            try
            {
                if (dialogEnabled && DialogueManager.instance) DialogueManager.instance.PlayDialogue(objectiveId + "_fail", true);
            }
            catch (System.Exception ex)
            {
                Debug.LogException(ex);
            }

        }

        objectiveMarkerManager.DeactivateObjectiveMarker(objectiveId);

        if (CurrentObjectivesCanvas.instance)
        {
            CurrentObjectivesCanvas.instance.RefreshObjectiveOrder(currentObjectives);
        }
    }

    private bool ObjectiveExistInCurrentObjectives(Objective objective)
    {
        return currentObjectives.Contains(objective);
    }

    private bool ObjectiveExistsInCompletedObjectives(Objective objective)
    {
        return completedObjectives.Contains(objective);
    }

    /// <summary>
    /// Matches by id, so placeholders from CompleteFakeObjective count as completed.
    /// </summary>
    public bool ObjectiveExistsInCompletedObjectives(string objectiveId)
    {
        return completedObjectives.Any(x => x.id == objectiveId);
    }

    private bool ObjectiveExistsInFailedObjectives(Objective objective)
    {
        return failedObjectives.Contains(objective);
    }

    private Objective GetObjectiveFromCurrentObjectivesById(string objectiveId)
    {
        // Returns the first current objective with this id, or null.
        return currentObjectives.FirstOrDefault(o => o.id == objectiveId);
    }


}
