// Objectives: given by triggers, completed by items, triggers and mission scripts, chained to the
// next one, shown by markers and the objectives HUD, and restored from the checkpoint.
using System.Linq;
using UnityEngine;
using Xunit;

public class ObjectiveTests : InLevelTest
{
    /// <summary>
    /// Shorthand for the scene's objective system.
    /// </summary>
    static ObjectiveSystem Objectives => ObjectiveSystem.instance;

    /// <summary>
    /// Objective lists become arrays of ids, so the assertions check both which objectives are
    /// present and their order.
    /// </summary>
    static string[] Ids(System.Collections.Generic.List<Objective> list) => list.Select(o => o.id).ToArray();

    [Fact]
    public void ObjectivesAreGivenCompletedChainedAndShown()
    {
        // The action builds extra objects into the level before it starts.
        StartLevel(() =>
        {
            // The bananas: equipping them completes the first objective and gives the next.
            var bananas = Item<EquippableItem>("BananaCrate", "Equippable", new Vector3(-3, Eyes, 4));
            bananas.gadgetName = "Banana";
            var completion = bananas.gameObject.AddComponent<ObjectiveCompleteTrigger>();
            completion.useTrigger = false;
            completion.objectiveId = "train.grab_bananas";
            completion.nextObjectiveId = "train.get_past_first_guard";
            // The crate's equip event calls the completion, so equipping the bananas completes the
            // objective and gives the next one.
            bananas.equipEvent.AddPersistentListener(completion.ActivateObjectiveCompletion);
            // Past the first guard: a trigger the player walks through.
            var gate = Add<BoxCollider>("PastFirstGuard", new Vector3(0, 1, 18));
            gate.isTrigger = true;
            var passed = gate.gameObject.AddComponent<ObjectiveCompleteTrigger>();
            passed.objectiveId = "train.get_past_first_guard";
            passed.nextObjectiveId = "train.grab_airbag_mines";
        });
        GameObject marker = Object.FindObjectOfType<ObjectiveMarker>(true).gameObject;
        Transform panel = CurrentObjectivesCanvas.instance.objectivesPanel;

        // The player stands in the start trigger, which gives the first objective.
        Assert.Equal(new[] { "train.grab_bananas" }, Ids(Objectives.currentObjectives));
        Assert.True(marker.activeSelf);
        Assert.Equal(GameObject.Find("BananaPickup").transform.position, marker.transform.position);
        Assert.Equal("Grab the bananas", panel.GetComponentInChildren<UIObjective>().objectiveText.text);
        Assert.True(DialogueManager.instance.playing);
        Assert.Equal("Audrey_GrabBananas", DialogueManager.instance.AudioSource.clip.name);

        // Mines are grabbed before they are the objective: the completion waits for it.
        Objectives.CheckObjectiveInfo(new ObjectiveInfo("train.grab_airbag_mines", "train.get_past_second_guard"));
        Engine.Run(0.3f);
        Assert.Single(Objectives.objectivesToBeCompleted);
        Assert.Equal(new[] { "train.grab_bananas" }, Ids(Objectives.currentObjectives));

        AimAt(GameObject.Find("BananaCrate").transform);
        Press("Use");
        Assert.Equal(new[] { "train.grab_bananas" }, Ids(Objectives.completedObjectives));
        Assert.Equal(new[] { "train.get_past_first_guard" }, Ids(Objectives.currentObjectives));
        Assert.False(marker.activeSelf);
        Assert.Equal("Get past the first guard", Assert.Single(panel.GetComponentsInChildren<UIObjective>()).objectiveText.text);

        var gate = GameObject.Find("PastFirstGuard");
        // The gate is moved onto the level's only NPC, and it must stay active because that NPC
        // does not count.
        gate.transform.position = AIDirector.instance.npcs.Single().transform.position;
        Engine.Run(0.1f);
        Assert.True(gate.activeSelf, "only the player passes the gate");
        Player.instance.transform.position = gate.transform.position;
        Engine.Run(0.1f);
        Assert.False(gate.activeSelf);
        Engine.Run(0.2f);
        // Passing the gate gives the mines objective, whose completion is already queued, so it
        // completes at once and the second guard becomes the objective.
        Assert.Equal(new[] { "train.grab_bananas", "train.get_past_first_guard", "train.grab_airbag_mines" }, Ids(Objectives.completedObjectives));
        Assert.Equal(new[] { "train.get_past_second_guard" }, Ids(Objectives.currentObjectives));
        Assert.Empty(Objectives.objectivesToBeCompleted);
        Assert.Empty(Debug.errors);
    }

    /// <summary>The office's objectives, which its mission script completes.</summary>
    static void AddOfficeObjectives()
    {
        // The office entry is appended to the loaded objective data, so the office's ids are known
        // while the train level runs.
        var data = Resources.Load<ObjectiveDataSO>("ObjectiveData");
        data.objectiveData = data.objectiveData.Append(new ObjectiveData
        {
            sceneName = "OfficeScene",
            objectives = new[] { "office.pick_up_stopwatch", "office.find_correct_keycard" }.Select(id => new Objective { id = id }).ToArray(),
        }).ToArray();
    }

    [Fact]
    public void AnotherLevelsObjectiveShowsItsEnglishTitle()
    {
        AddOfficeObjectives();
        StartLevel();
        Objectives.AddObjective("office.find_correct_keycard");
        // One engine step is enough for the new objective's line, the last in the panel, to show
        // its English title.
        Engine.Step();
        Assert.Equal("Find the right keycard", CurrentObjectivesCanvas.instance.objectivesPanel.GetComponentsInChildren<UIObjective>().Last().objectiveText.text);
    }

    [Fact]
    public void CheckpointRestoresCompletedObjectivesOnceWithoutTheirVideoAgain()
    {
        AddOfficeObjectives();
        StartLevel(() =>
        {
            // A keycard that is the first objective's item.
            var keycard = Item<Keycard>("Keycard", "InventoryItem", new Vector3(3, Eyes, 3));
            // Picking up the keycard completes the first objective and gives the next one.
            var item = keycard.gameObject.AddComponent<ObjectiveItem>();
            item.objectiveToComplete = "train.grab_bananas";
            item.nextObjectiveId = "train.get_past_first_guard";
            // The office's mission script, whose stopwatch pickup unlocks its story page and shows its video.
            Add<OfficeManager>("OfficeManager", Vector3.zero);
            var videos = Object.FindObjectOfType<VideoTutorialCanvas>(true);
            videos.tutorials = new[] { new GameObjectToTutorialName { tutorialName = "stopwatch", tutorialGameObject = Add<Transform>("StopwatchVideo", Vector3.zero, videos.transform).gameObject } };
        });
        AimAt(GameObject.Find("Keycard").transform);
        Press("Use");
        // The office gives the stopwatch objective; picking the stopwatch up calls its mission script.
        Objectives.AddObjective("office.pick_up_stopwatch");
        // The office's mission script completes the stopwatch objective and opens the video whose
        // tutorial name is stopwatch.
        OfficeManager.instance.PickupUpStopwatch();
        Assert.True(VideoTutorialCanvas.instance.TutorialOpen);
        Press("Skip Dialogue");
        Assert.False(VideoTutorialCanvas.instance.TutorialOpen);
        string[] completed = Ids(Objectives.completedObjectives);
        string[] current = Ids(Objectives.currentObjectives);
        Assert.Equal(new[] { "train.grab_bananas", "office.pick_up_stopwatch" }, completed);
        GameManager.instance.SaveQuickSave();

        // Loading the checkpoint has to give back the completed objectives in the same order, and
        // the current ones in any order. It must not reopen the video or bring the keycard back.
        StartLevel();
        Engine.Run(0.1f);
        Assert.Equal(completed, Ids(Objectives.completedObjectives));
        Assert.Equal(current.OrderBy(id => id), Ids(Objectives.currentObjectives).OrderBy(id => id));
        Assert.Empty(Objectives.objectivesToBeCompleted);
        Assert.False(VideoTutorialCanvas.instance.TutorialOpen);
        Assert.Null(GameObject.Find("Keycard"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void CompletingWithAddAnObjectiveAlreadyCompletedOrUnknownCompletesNothing()
    {
        StartLevel();
        // The first call completes the objective. Repeating it, or naming an unknown id, returns
        // false and leaves the completed list unchanged.
        Assert.True(Objectives.CompleteObjective("train.grab_bananas"));
        Assert.False(Objectives.CompleteObjective("train.grab_bananas", true));
        Assert.False(Objectives.CompleteObjective("train.no_such_objective", true));
        Assert.Equal(new[] { "train.grab_bananas" }, Ids(Objectives.completedObjectives));
    }
}
