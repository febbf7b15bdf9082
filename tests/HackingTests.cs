// Hacking: floppies put into terminals (Hackable) that print their text or start a minigame (the letter
// grid HGCharGrid, the dance HGDance, or none, HGNoHack), through the example's TrainScene with the terminals
// added as a level holds them.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HackingTests : InLevelTest
{
    /// <summary>
    /// Used as both the terminal's and the dance's screen text. At 14 characters, it takes five
    /// hits of three letters (15 ≥ 14) to fill the dance screen.
    /// </summary>
    const string ScreenText = "ACCESS GRANTED";

    /// <summary>A terminal: its screen, alarm text, floppy slot, the camera pose of the hacking view, and the
    /// minigame prefab it builds. Using it puts a floppy in.</summary>
    static Hackable Terminal(string name, Vector3 position, GameObject gamePrefab)
    {
        var terminal = Item<Hackable>(name, "Interactable", position);
        terminal.gameObject.AddComponent<Animator>();
        // The hacking view is 0.6 m in front of the screen, along −z. The tests expect the camera
        // to settle within 0.01 m of this transform.
        SetField(terminal, "hackingCamera", Add<Transform>("HackingCamera", new Vector3(0, 0, -0.6f), terminal.transform));
        var screen = Add<TextMeshProUGUI>("Screen", Vector3.zero, terminal.transform);
        screen.text = ScreenText;
        SetField(terminal, "screenTextField", screen);
        SetField(terminal, "screenTextAlarm", Add<TextMeshProUGUI>("AlarmText", Vector3.zero, terminal.transform).gameObject);
        var slot = Add<Transform>("FloppySlot", Vector3.zero, terminal.transform);
        // The slot's floppy starts inactive because nothing is inserted yet.
        Add<Transform>("Floppy", Vector3.zero, slot).gameObject.SetActive(false);
        SetField(terminal, "floppyParent", slot);
        SetField(terminal, "hackingGamePrefab", gamePrefab);
        // Press("Use") reaches InsertFloppy only through this listener.
        terminal.interactEvent.AddPersistentListener(terminal.InsertFloppy);
        return terminal;
    }

    /// <summary>The letter grid: 4 x 3 cells, the password "SPY" hidden in three of them.</summary>
    static GameObject CharGridPrefab()
    {
        var grid = Add<HGCharGrid>("CharGrid", Vector3.zero);
        SetField(grid, "alphabet", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
        SetField(grid, "passwords", new[] { "SPY" });
        // 4 × 3 gives 12 cells. Three of them hold the letters of "SPY", which leaves nine wrong
        // cells for the mistake test.
        SetField(grid, "answerGridSize", new Vector2Int { x = 4, y = 3 });
        SetField(grid, "stopDuration", 1f);
        SetField(grid, "scrollDuration", 1f);
        SetField(grid, "answerChar", Engine.MakePrefab(Add<TextMeshProUGUI>("AnswerChar", Vector3.zero)).gameObject);
        var cell = Add<HGCharGrid_Button>("GridChar", Vector3.zero);
        cell.button = cell.gameObject.AddComponent<Button>();
        // The tests click cells by invoking onClick, so OnClick must be wired here.
        cell.button.onClick.AddPersistentListener(cell.OnClick);
        Add<TextMeshProUGUI>("Letter", Vector3.zero, cell.transform);
        SetField(grid, "gridChar", Engine.MakePrefab(cell).gameObject);
        SetField(grid, "canvasGroup", grid.gameObject.AddComponent<CanvasGroup>());
        SetField(grid, "panelAnswer", Add<RectTransform>("AnswerPanel", Vector3.zero, grid.transform));
        SetField(grid, "panelGrid", Add<RectTransform>("GridPanel", Vector3.zero, grid.transform));
        // Three mistake icons. The third wrong click raises the alarm and ends the hack.
        SetField(grid, "mistakeIcons", Enumerable.Range(0, 3).Select(i => Add<Image>("Mistake" + i, Vector3.zero, grid.transform).gameObject).ToArray());
        return Engine.MakePrefab(grid).gameObject;
    }

    static GameObject NoHackPrefab() => Engine.MakePrefab(Add<HGNoHack>("NoHack", Vector3.zero)).gameObject;

    /// <summary>The dance: arrows fall in four lanes (keys A, W, S, D) from 2 m above the hit line; a hit within
    /// 0.2 m scores three letters of the screen text.</summary>
    static GameObject DancePrefab()
    {
        var dance = Add<HGDance>("Dance", Vector3.zero);
        Transform arrows = Add<Transform>("Arrows", Vector3.zero, dance.transform);
        SetField(dance, "arrowParent", arrows);
        dance.arrowPrefab = Engine.MakePrefab(Add<SpriteRenderer>("Arrow", Vector3.zero)).gameObject;
        // Each lane needs its own Sprite instance, because Dance() finds the lane by sprite
        // reference. Lane n spawns at x = n, 2 m above the hit line at y 0.
        dance.arrowData = Enumerable.Range(0, 4).Select(lane => new ArrowData { sprite = new Sprite(), startPos = new Vector2(lane, 2) }).ToArray();
        dance.poolSize = 8;
        dance.moveSpeed = 2f;
        dance.spawnFreq = 0.5f;
        dance.despawnHeight = -1f;
        (dance.perfectDist, dance.perfectPoints, dance.goodDist, dance.goodPoints, dance.poorDist, dance.poorPoints) = (0.2f, 3, 0.5f, 2, 1f, 1);
        // Four lanes with five hidden result renderers each. Each renderer fades over 0.5 s
        // through its ResultSlot.
        SetField(dance, "resultSprites", Enumerable.Range(0, 4).Select(lane => new ResultSprites
        {
            resultSprite = Enumerable.Range(0, 5).Select(i =>
            {
                var result = Add<SpriteRenderer>("Result", Vector3.zero, dance.transform);
                SetField(result.gameObject.AddComponent<ResultSlot>(), "fadeTime", 0.5f);
                result.gameObject.SetActive(false);
                return result;
            }).ToArray(),
        }).ToArray());
        // Each slot sits on the hit line under its lane's spawn x. The fade test reads the alpha
        // of these renderers.
        dance.slots = Enumerable.Range(0, 4).Select(lane => Add<SpriteRenderer>("Slot" + lane, new Vector3(lane, 0, 0), dance.transform)).ToList();
        var screen = Add<TextMeshProUGUI>("DanceScreen", Vector3.zero, dance.transform);
        screen.text = ScreenText;
        SetField(dance, "screenTextField", screen);
        return Engine.MakePrefab(dance).gameObject;
    }

    /// <summary>Hits the arrows that reach the hit line until the condition holds.</summary>
    static void Dance(HGDance dance, Func<bool> until)
    {
        KeyCode[] keys = { KeyCode.A, KeyCode.W, KeyCode.S, KeyCode.D };
        Transform arrows = GetField<Transform>(dance, "arrowParent");
        Engine.RunUntil(() =>
        {
            foreach (Transform arrow in arrows)
            {
                // Only arrows within 0.1 of the hit line (y 0 in the arrow parent) are taken. That
                // is inside perfectDist, so each press scores the full three letters.
                if (Mathf.Abs(arrow.localPosition.y) > 0.1f) continue;
                Sprite sprite = arrow.GetComponent<SpriteRenderer>().sprite;
                // If an arrow's sprite matched no lane, FindIndex would return −1 and the indexing
                // would throw.
                Input.PressKey(keys[Array.FindIndex(dance.arrowData, a => a.sprite == sprite)]);
                // At most one key is pressed per frame.
                break;
            }
            return until();
        }, 20f);
    }

    static GameObject FloppyDisk(string name, Vector3 position, string text)
    {
        var floppy = Item<FloppyDisk>(name, "InventoryItem", position);
        floppy.textToPrint = text;
        return floppy.gameObject;
    }

    /// <summary>
    /// The normal camera is compared before and after a hack to check that the view returns to the
    /// player.
    /// </summary>
    static Vector3 CameraPosition => Player.instance.normalCamera.transform.position;

    [Fact]
    public void FloppyInTheTerminalStartsTheGridWhoseSolutionCompletesTheHack()
    {
        StartLevel(() =>
        {
            // Floppies are stored in pick-up order. The terminal takes this one first, and since
            // it does not start a hack, its text is only printed.
            FloppyDisk("NotesFloppy", new Vector3(-3, Eyes, 3), "Shopping list");
            FloppyDisk("HackFloppy", new Vector3(-1, Eyes, 3), "HACK");
            var terminal = Terminal("ServerTerminal", new Vector3(3, Eyes, 3), CharGridPrefab());
            var door = Item<ManualDoorAnim>("ServerDoor", "Interactable", Vector3.zero);
            // The door is placed at the frame's origin because ManualDoorAnim drives the parent's
            // Animator; the test checks the OPEN bool there.
            door.transform.SetParent(Add<Animator>("ServerDoorFrame", new Vector3(5, Eyes, 3)).transform, false);
            door.locked = true;
            // The door is locked, so only a completed hack can open it.
            terminal.hackingCompletedEvent.AddPersistentListener(door.UnlockAndOpen);
        });
        AimAt(GameObject.Find("NotesFloppy").transform);
        Press("Use");
        AimAt(GameObject.Find("HackFloppy").transform);
        Press("Use");
        Assert.Equal(new[] { "Shopping list", "HACK" }, Player.instance.floppies);

        // The first floppy is only printed, and comes out again.
        var terminal = GameObject.Find("ServerTerminal").GetComponent<Hackable>();
        AimAt(terminal);
        Press("Use");
        Assert.Equal(new[] { "HACK" }, Player.instance.floppies);
        // After printing, the terminal refuses use for a while. The 1.2 s wait outlasts that.
        Assert.False(terminal.interactable);
        Engine.Run(1.2f);
        Assert.True(terminal.interactable);
        Assert.False(Player.instance.isDisabled);

        // The view is taken before the hack so its return can be checked.
        Vector3 playerView = CameraPosition;
        Press("Use");
        Assert.Empty(Player.instance.floppies);
        var grid = terminal.GetComponentInChildren<HGCharGrid>();
        Assert.True(grid && Player.instance.isDisabled);
        // 3 s is enough for the camera to travel to the hacking pose.
        Engine.Run(3f);
        Assert.True(Vector3.Distance(CameraPosition, terminal.transform.Find("HackingCamera").position) < 0.01f);

        var cells = grid.GetComponentsInChildren<HGCharGrid_Button>();
        // Each answer element's correctId is a cell id. Clicking them in list order spells the
        // password.
        foreach (int id in GetField<System.Collections.IList>(grid, "answerElements").Cast<object>().Select(a => GetField<int>(a, "correctId")))
            cells.Single(c => c.id == id).button.onClick.Invoke();
        Engine.Run(3f);
        Assert.False(grid.gameObject.activeSelf);
        Assert.True(Vector3.Distance(CameraPosition, playerView) < 0.01f);
        Assert.False(Player.instance.isDisabled);
        // Completing the hack leaves the terminal's own screen text as it was.
        Assert.Equal(ScreenText, terminal.transform.Find("Screen").GetComponent<TMP_Text>().text);
        Assert.True(GameObject.Find("ServerDoor").GetComponent<ManualDoorAnim>().isOn);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void EachTerminalCompletesItsOwnHack()
    {
        StartLevel(() =>
        {
            foreach (string name in new[] { "LobbyTerminal", "VaultTerminal" })
            {
                // Each terminal's position is aimed at separately with AimAt, so only the vault
                // terminal gets used.
                var terminal = Terminal(name, new Vector3(name == "LobbyTerminal" ? -3 : 3, Eyes, 3), NoHackPrefab());
                var done = Add<Transform>(name + "Done", Vector3.zero).gameObject;
                done.SetActive(false);
                // The foreach variable is new on every iteration, so each listener activates its
                // own "Done" object.
                terminal.hackingCompletedEvent.AddPersistentListener(() => done.SetActive(true));
            }
        });
        Player.instance.floppies.Add("HACK");
        AimAt(GameObject.Find("VaultTerminal").transform);
        Press("Use");
        // NoHack completes on insert with no frames run. GameObject.Find skips inactive objects,
        // so the lobby's marker is not found.
        Assert.True(GameObject.Find("VaultTerminalDone"));
        Assert.Null(GameObject.Find("LobbyTerminalDone"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void ThirdMistakeInTheGridRaisesTheAlarmAndEndsTheHack()
    {
        StartLevel(() => Terminal("ServerTerminal", new Vector3(3, Eyes, 3), CharGridPrefab()));
        Player.instance.floppies.Add("HACK");
        var terminal = GameObject.Find("ServerTerminal").GetComponent<Hackable>();
        AimAt(terminal);
        Vector3 playerView = CameraPosition;
        Press("Use");
        Engine.Run(3f);
        var grid = terminal.GetComponentInChildren<HGCharGrid>();
        var answers = GetField<System.Collections.IList>(grid, "answerElements").Cast<object>().Select(a => GetField<int>(a, "correctId"));
        // Three wrong cells are clicked, which matches the three mistake icons.
        foreach (var cell in grid.GetComponentsInChildren<HGCharGrid_Button>().Where(c => !answers.Contains(c.id)).Take(3))
            cell.button.onClick.Invoke();
        // The alarm and the grid's closing both happen on the third click itself, before any frame
        // runs.
        Assert.True(AIDirector.instance.AlarmSystem.AlarmActive);
        Assert.False(grid.gameObject.activeSelf);
        Engine.Run(3f);
        Assert.True(Vector3.Distance(CameraPosition, playerView) < 0.01f);
        Assert.False(Player.instance.isDisabled);
        Assert.False(terminal.interactable, "no hacking during the alarm");
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void GridTakenUpAgainScrollsTheLetterSolvedBefore()
    {
        StartLevel(() => Terminal("ServerTerminal", new Vector3(3, Eyes, 3), CharGridPrefab()));
        Player.instance.floppies.Add("HACK");
        AimAt(GameObject.Find("ServerTerminal").transform);
        Press("Use");
        Engine.Run(3f);
        var grid = GameObject.Find("ServerTerminal").GetComponentInChildren<HGCharGrid>();
        // Only the first password letter is solved before leaving.
        int solved = GetField<int>(GetField<System.Collections.IList>(grid, "answerElements")[0], "correctId");
        var cell = grid.GetComponentsInChildren<HGCharGrid_Button>().Single(c => c.id == solved);
        cell.button.onClick.Invoke();
        string answer = cell.GetComponentInChildren<TMP_Text>().text;
        Press("Back");
        Engine.Run(3f);

        Press("Use");
        // With stop and scroll at 1 s each, the solved cell must show another letter within 3 s
        // after the grid is taken up again.
        Engine.RunUntil(() => cell.GetComponentInChildren<TMP_Text>().text != answer, 3f);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void HackLeftBeforeTheViewReachedTheScreenGivesThePlayerBack()
    {
        StartLevel(() => Terminal("ServerTerminal", new Vector3(3, Eyes, 3), CharGridPrefab()));
        Player.instance.floppies.Add("HACK");
        AimAt(GameObject.Find("ServerTerminal").transform);
        Vector3 playerView = CameraPosition;
        Press("Use");
        // 0.3 s is well short of the 3 s move to the screen, so Back arrives mid-move.
        Engine.Run(0.3f);
        Press("Back");
        Engine.Run(4f);
        Assert.True(Vector3.Distance(CameraPosition, playerView) < 0.01f);
        Assert.False(Player.instance.isDisabled);
        Assert.Empty(Debug.errors);
    }

    /// <summary>A terminal with the dance, its floppy in the player's pocket, and the hack started.</summary>
    static HGDance StartDance()
    {
        StartLevel(() => Terminal("DanceTerminal", new Vector3(3, Eyes, 3), DancePrefab()));
        Player.instance.floppies.Add("HACK");
        AimAt(GameObject.Find("DanceTerminal").transform);
        Press("Use");
        Engine.Run(3f); // the view moves to the screen
        return GameObject.Find("DanceTerminal").GetComponentInChildren<HGDance>();
    }

    static TMP_Text DanceScreen(HGDance dance) => dance.transform.Find("DanceScreen").GetComponent<TMP_Text>();

    [Fact]
    public void DanceHackLeftAndTakenUpAgainShowsTheWholeText()
    {
        HGDance dance = StartDance();
        TMP_Text screen = DanceScreen(dance);
        // Three letters means exactly one perfect hit landed.
        Dance(dance, () => screen.text.Length >= 3);
        Engine.Run(0.1f);
        Press("Back");
        // Back hides the dance at once, with no frames run.
        Assert.False(dance.gameObject.activeSelf);
        Engine.Run(3f);

        Press("Use");
        Assert.True(dance.gameObject.activeSelf);
        // Taking the dance up again clears the screen, so the whole text has to be scored anew.
        Assert.Equal("", screen.text);
        Dance(dance, () => screen.text == ScreenText);
        // 1.5 s covers the roughly one-second fade after the last letter.
        Engine.Run(1.5f);
        Assert.False(dance.gameObject.activeSelf);
        Assert.Equal(ScreenText, GameObject.Find("DanceTerminal").transform.Find("Screen").GetComponent<TMP_Text>().text);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void DanceFadesOutEvenlyOverASecond()
    {
        HGDance dance = StartDance();
        Dance(dance, () => DanceScreen(dance).text == ScreenText);
        Engine.Run(0.5f);
        Assert.True(dance.gameObject.activeSelf);
        // Distinct followed by Single requires all four slots to share one alpha. Half a second
        // into the fade, that alpha should be near 0.5.
        float[] alphas = dance.slots.Select(slot => slot.color.a).Distinct().ToArray();
        Assert.InRange(Assert.Single(alphas), 0.4f, 0.6f);
        // At 1.1 s after completion, the fade is over and the dance is inactive.
        Engine.Run(0.6f);
        Assert.False(dance.gameObject.activeSelf);
        Assert.Empty(Debug.errors);
    }
}
