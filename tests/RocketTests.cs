// The rocket: RocketManager's countdown and its three puzzles that lift the elevators, the target puzzle
// and the end button that launches the rocket at the chosen target into its ending.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the rocket level by building every scene object in code. BuildRocket wires a
/// RocketManager to four puzzles. The tests then play through the level by using switches, buttons
/// and pieces, and they check the countdown, the elevators, the objectives and the ending.
/// </summary>
public class RocketTests : LevelMissionTest
{
    const string Scene = "RocketScene";

    RocketManager rocket;
    PlayerTriggerEvent start;
    /// <summary>
    /// These are filled in by BuildRocket so that the tests can use the same interactables that the
    /// puzzles were wired to.
    /// </summary>
    InteractableItem[] orderSwitches, gradientButtons, findSwitches, loosePieces, slots;
    RocketGradientPuzzle gradient;
    RocketFinalTargetPuzzle targets;

    /// <summary>A row of wall switches, each wired to the puzzle's toggle with its index.</summary>
    static Switch[] Switches(string name, float x, int count, UnityEngine.Events.UnityAction<int> onToggle)
        => Enumerable.Range(0, count).Select(i =>
        {
            // Switches are placed one unit apart along x, at eye height and z 5, and each passes
            // its own index i to the puzzle's toggle.
            InteractableItem item = Usable(name + i, new Vector3(x + i, Eyes, 5), onToggle, i);
            return new Switch
            {
                interactableItem = item,
                animator = item.gameObject.AddComponent<Animator>(),
                rendSwitch = Add<MeshRenderer>("Lever", Vector3.zero, item.transform),
                rendBase = Add<MeshRenderer>("Base", Vector3.zero, item.transform),
            };
        }).ToArray();

    /// <summary>
    /// The LED is a mesh renderer given the "Led" material, with a LedLightToggle added on top, so
    /// the puzzles that take lights can switch it.
    /// </summary>
    static LedLightToggle Led(string name)
    {
        var led = Add<MeshRenderer>(name, Vector3.zero);
        led.material = Mat("Led");
        return led.gameObject.AddComponent<LedLightToggle>();
    }

    /// <summary>
    /// The RocketManager gets a 120-second Normal time limit, a countdown text inside a canvas that
    /// starts inactive, three elevator animators, a fan and an end button whose use calls EndTime.
    /// A start trigger gives the objectives, and one puzzle is then built for each floor.
    /// </summary>
    void BuildRocket()
    {
        rocket = Add<RocketManager>("RocketManager", Vector3.zero);
        rocket.levelId = (int)SceneNameAsEnum.Rocket;
        rocket.difficultyVariables = new[] { new DifficultyVariables { difficulty = Difficulty.Normal, rocketTimeLimit = 120 } };
        var countdownCanvas = Add<Canvas>("CountdownCanvas", Vector3.zero);
        // The canvas starts inactive, and the puzzle test checks that the countdown is shown once
        // the scene has started.
        countdownCanvas.gameObject.SetActive(false);
        rocket.countdownText = Add<TextMeshProUGUI>("Countdown", Vector3.zero, countdownCanvas.transform);
        rocket.rocketElevators = new[] { "Elevator1", "Elevator2", "Elevator3" }.Select(n => Add<Animator>(n, Vector3.zero)).ToArray();
        rocket.gradientLevelFan = Add<Rotator>("Fan", Vector3.zero);
        rocket.rocketEndButton = Usable<RocketEndButton>("EndButton", new Vector3(0, Eyes, 8), rocket.EndTime);
        rocket.rocketEndButton.gameObject.AddComponent<Animator>();
        start = Trigger("RocketStart", rocket.GiveStartingObjectives);

        // The first floor: the LEDs light in the order the switches flip them (switch 0 flips both).
        var order = Add<SwitchOrderPuzzle>("SwitchOrderPuzzle", Vector3.zero);
        LedLightToggle[] orderLeds = { Led("Led0"), Led("Led1") };
        Switch[] switches = Switches("OrderSwitch", -10, 2, order.SwitchToggle);
        switches[0].connectedLights = orderLeds;
        switches[1].connectedLights = new[] { orderLeds[1] };
        // SetField writes the puzzle's fields by name, so each string must match the field's name
        // exactly.
        SetField(order, "switches", switches);
        SetField(order, "lights", orderLeds);
        SetField(order, "matInteractable", Mat("Interactable"));
        SetField(order, "matDefault", Mat("Default"));
        SetField(order, "completeSoundAudioSource", order.gameObject.AddComponent<AudioSource>());
        orderSwitches = switches.Select(s => s.interactableItem).ToArray();

        // The second floor: five buttons turn five pieces of the gradient.
        gradient = Add<RocketGradientPuzzle>("GradientPuzzle", Vector3.zero);
        gradientButtons = Enumerable.Range(0, 5).Select(i => Usable("GradientButton" + i, new Vector3(-6 + i, Eyes, 5), gradient.PressButton, i)).ToArray();
        SetField(gradient, "puzzleButtons", gradientButtons);
        SetField(gradient, "puzzlePieces", Enumerable.Range(0, 5).Select(i => Add<Transform>("Piece" + i, Vector3.zero, gradient.transform)).ToArray());
        // The reset time of 0.1 s is shorter than the 0.2 s that the test waits after the last
        // press.
        SetField(gradient, "buttonResetTime", 0.1f);
        SetField(gradient, "buttonPressAmount", 0.02f);
        SetField(gradient, "completeSoundAudioSource", gradient.gameObject.AddComponent<AudioSource>());
        SetField(gradient, "completeTurningOffSoundAudioSource", gradient.gameObject.AddComponent<AudioSource>());

        // The third floor: switches hidden around it, each lighting its LED.
        var find = Add<RocketFindSwitches>("FindSwitches", Vector3.zero);
        SetField(find, "switches", Switches("HiddenSwitch", 0, 2, find.SwitchToggle));
        SetField(find, "lights", new[] { Led("FindLed0"), Led("FindLed1") });
        SetField(find, "matInteractable", Mat("Interactable"));
        SetField(find, "matDefault", Mat("Default"));
        SetField(find, "completeSoundAudioSource", find.gameObject.AddComponent<AudioSource>());
        // Switches built its array inline, so it is read back from the puzzle to get at the
        // interactables.
        findSwitches = GetField<Switch[]>(find, "switches").Select(s => s.interactableItem).ToArray();

        // The top: four target pieces lie around; each goes into its slot of the machine, the last one aims it.
        targets = Add<RocketFinalTargetPuzzle>("TargetPuzzle", Vector3.zero);
        loosePieces = new InteractableItem[4];
        slots = new InteractableItem[4];
        targets.puzzlePieces = new PuzzlePiece[4];
        targets.targetCanvases = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            loosePieces[i] = Usable("LoosePiece" + i, new Vector3(3 + i, Eyes, 5), targets.PickupPiece, i);
            // Taking a loose piece also hides it, through the second listener on the same use
            // event.
            loosePieces[i].interactEvent.AddPersistentListener(loosePieces[i].gameObject.SetActive, false);
            slots[i] = Usable("Slot" + i, new Vector3(3 + i, Eyes, 10), targets.InsertPiece, i);
            var inMachine = Usable("PieceInMachine" + i, new Vector3(3 + i, Eyes, 12), targets.PickupPieceFromMachine, i);
            // Each slot has a matching piece inside the machine that can be picked back out. Its
            // slot field ties it to the slot of the same index.
            targets.puzzlePieces[i] = new PuzzlePiece { go = inMachine.gameObject, interactableItem = inMachine, animator = inMachine.gameObject.AddComponent<Animator>(), slot = slots[i].gameObject };
            targets.targetCanvases[i] = Add<Canvas>("TargetCanvas" + i, Vector3.zero).gameObject;
        }
    }

    [Fact]
    public void CountdownStopsAtZero()
    {
        // The limit is cut to 1.5 s inside the setup callback, after BuildRocket and before the
        // level runs, so the countdown runs out within the 2-second wait.
        StartScene(Scene, () => { BuildRocket(); rocket.difficultyVariables[0].rocketTimeLimit = 1.5f; });
        // On every frame the text must read 0:0 followed by a digit. The wait ends once the
        // manager has disabled itself.
        Engine.RunUntil(() => { Assert.Matches("^0:0[0-9]$", rocket.countdownText.text); return !rocket.enabled; }, 2f);
        Assert.Equal("0:00", rocket.countdownText.text);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void PuzzlesLiftTheElevatorsAndTheChosenTargetEndsTheCountdown()
    {
        // The objectives are listed in the order the floors are solved, and each later assertion
        // expects the next one to be current.
        Objectives(Scene, "rocket.switchpuzzle", "rocket.gradientpuzzle", "rocket.find_switches", "rocket.select_target");
        // An empty ending scene is registered so that the end button's scene load has something to
        // load.
        SceneManager.RegisterScene("CutsceneEndingGood", () => { });
        StartScene(Scene, BuildRocket);
        Assert.True(rocket.countdownText.gameObject.activeInHierarchy);
        // With a 120-second limit the text already starts with "1:5" rather than showing 2:00.
        Assert.StartsWith("1:5", rocket.countdownText.text);
        Assert.All(PlayerWeaponSystem.instance.weapons, w => Assert.False(w.isEnabled));
        // The end button stays locked until a target has been chosen.
        Assert.False(rocket.rocketEndButton.interactable);
        Enter(start);
        Assert.True(Current("rocket.switchpuzzle"));

        // With both LEDs off, using switch 1 lights LED1. Switch 0 then flips both, giving LED0 on
        // and LED1 off. Using switch 1 again lights LED1, so both LEDs end up on and the first
        // elevator moves.
        foreach (int i in new[] { 1, 0, 1 }) Use(orderSwitches[i]);
        Assert.True(rocket.rocketElevators[0].GetBool("Moving"));
        Assert.True(Current("rocket.gradientpuzzle"));

        for (int i = 0; i < 5; i++)
            while (gradient.targetRotations[i] != 180) Use(gradientButtons[i]);
        Engine.Run(0.2f);
        Assert.True(rocket.rocketElevators[1].GetBool("Moving"));
        Assert.False(rocket.gradientLevelFan.enabled);
        Assert.All(gradientButtons, b => Assert.False(b.interactable)); // solved: its buttons stay locked
        Assert.True(Current("rocket.find_switches"));

        foreach (InteractableItem s in findSwitches) Use(s);
        Assert.True(rocket.rocketElevators[2].GetBool("Moving"));
        Assert.True(Current("rocket.select_target"));

        foreach (InteractableItem piece in loosePieces) Use(piece);
        // The pieces go in as 0, 2, 3, 1, so the last one inserted is 1, and only target canvas 1
        // is expected to be active.
        foreach (int i in new[] { 0, 2, 3, 1 }) Use(slots[i]);
        Assert.Equal(new[] { false, true, false, false }, targets.targetCanvases.Select(c => c.activeSelf));
        Assert.True(rocket.rocketEndButton.interactable);
        Assert.True(rocket.rocketEndButton.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Open"));

        Use(rocket.rocketEndButton);
        Engine.RunUntil(() => ActiveScene == "CutsceneEndingGood", 3f);
        Assert.Equal("", PlayerPrefs.GetString("NextLevel"));
        // Reaching the ending is expected to record the rocket story collectible and to unlock the
        // ending in the level progress.
        Assert.Contains(StoryCollectible.Rocket, CollectibleSerialization.GetCollectibleData().storyCollectibleData);
        Assert.Contains(LevelProgressSerialization.GetLevelProgressData().levelProgressData,
            l => l.levelName == "CutsceneEndingGood" && l.unlocked);
        Assert.Empty(Debug.errors);
    }
}
