/*
 * Runs the rocket level: a countdown whose length comes from the difficulty settings, a chain of
 * puzzle objectives that each raise an elevator, and a target choice that decides which ending
 * scene loads when time runs out. Each solved puzzle hands ObjectiveSystem a pair made of its own
 * objective and the next one, so the next is added only after the current one completes. Player
 * weapons are put away once GameManager is ready. When the timer reaches zero, the screen fades,
 * and 1.5 seconds later progress is recorded and the ending for the current target loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Events;

public class RocketManager : Manager
{
    public static RocketManager instance;

    /// <summary>
    /// Seconds left; 180 unless a difficulty entry overrides it in Start.
    /// </summary>
    float timer = 180f;

    public Animator[] rocketElevators;

    public Rotator gradientLevelFan;

    public RocketEndButton rocketEndButton;

    /// <summary>
    /// Ending selector: 0 Forssa, 1 defused, 2 Moscow, 3 Washington DC. It starts at 3, so that
    /// ending loads if no target is ever chosen.
    /// </summary>
    int currentTarget;

    public TextMeshProUGUI countdownText;

    bool initialized;

    public override void Awake()
    {
        base.Awake();
        instance = this;
        currentTarget = 3;

        countdownText.transform.root.gameObject.SetActive(true);
    }

    void Start()
    {
        if (!GameManager.instance) return;

        // Takes the first entry matching the current difficulty; with no match or no GameManager,
        // the 180-second default stays.
        foreach (DifficultyVariables d in difficultyVariables)
        {
            if (d.difficulty != GameManager.instance.currentDifficulty) continue;

            timer = d.rocketTimeLimit;
            break;
        }
    }

    void Update()
    {
        if (timer > 0f)
        {
            timer = Mathf.Max(0f, timer - Time.deltaTime);
        }
        else
        {
            // Reached on the frame after the timer hits zero, or after EndTime. Disabling the
            // component stops Update, so the fade and the delayed TimeEnds are started only once.
            timer = 0f;
            enabled = false;

            FaderCanvas.instance.FadeOut(1f);
            Invoke(nameof(TimeEnds), 1.5f);
        }

        // Formats the time as m:ss, e.g. 65.7 s gives minutes 1 and seconds 5, shown as "1:05".
        string minutes = Mathf.FloorToInt(timer / 60).ToString();
        string seconds = Mathf.FloorToInt(timer % 60).ToString();

        if (seconds.Length == 1) seconds = "0" + seconds;

        countdownText.text = minutes + ":" + seconds;


        // Initialization waits until GameManager reports ready, because it reaches into player
        // systems that GameManager sets up; without a GameManager it runs at once.
        if (!initialized && (!GameManager.instance || GameManager.instance.initialized))
        {
            Initialize();
            initialized = true;
        }
    }

    /// <summary>
    /// Holsters and disables every player weapon, shows no weapon on the HUD, and keeps the end
    /// button locked until a target is chosen.
    /// </summary>
    void Initialize()
    {
        PlayerWeaponSystem.instance.Holster(true);
        foreach (Weapons w in PlayerWeaponSystem.instance.weapons)
        {
            w.isEnabled = false;
        }
        PlayerCanvas.instance.WeaponChangedEvent(new Weapons() { weaponType = WeaponType.None });
        PlayerCanvas.instance.PlayerShrinkEvent(true);
        
        rocketEndButton.interactable = false;
    }

    public void GiveStartingObjectives()
    {
        ObjectiveSystem.instance.AddObjective("rocket.switchpuzzle");
    }

    public void SwitchOrderPuzzleSolved()
    {
        rocketElevators[0].SetBool("Moving", true);
        // The objective chain runs switchpuzzle → gradientpuzzle → find_switches → select_target;
        // each step is queued if its objective is not current yet.
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("rocket.switchpuzzle", "rocket.gradientpuzzle"));
    }

    public void GradientPuzzleSolved()
    {
        rocketElevators[1].SetBool("Moving", true);
        gradientLevelFan.enabled = false;
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("rocket.gradientpuzzle", "rocket.find_switches"));
    }

    public void FindSwitchesSolved()
    {
        rocketElevators[2].SetBool("Moving", true);
        ObjectiveSystem.instance.CheckObjectiveInfo(new ObjectiveInfo("rocket.find_switches", "rocket.select_target"));
    }

    public void FindMonitor()
    {
        DialogueManager.instance.PlayDialogue("rocket.find_monitor", true);
    }

    /// <summary>
    /// Choosing a target unlocks and opens the end button and plays that target's line. A value
    /// outside 0–3 is stored but plays nothing, and TimeEnds then loads no scene.
    /// </summary>
    public void ChangeCurrentTarget(int newTarget)
    {
        rocketEndButton.interactable = true;
        rocketEndButton.GetComponent<Animator>().SetTrigger("Open");

        currentTarget = newTarget;
        switch (currentTarget)
        {
            case 0:
                DialogueManager.instance.PlayDialogue("rocket.target_forssa", true);
                break;
            case 1:
                DialogueManager.instance.PlayDialogue("rocket.defused", true);
                break;
            case 2:
                DialogueManager.instance.PlayDialogue("rocket.target_moscow", true);
                break;
            case 3:
                DialogueManager.instance.PlayDialogue("rocket.target_dc", true);
                break;
        }
    }

    public void GetShredded()
    {
        GameManager.instance.PlayerDied();
    }
    
    public void EndTime()
    {
        // Zeroing the timer makes the next Update take the time-out path, as long as the component
        // is still enabled.
        timer = 0;
    }

    /// <summary>
    /// Records the level as cleared with fixed stats (best time 0, score 100), clears NextLevel and
    /// unlocks the next cutscene. It then unlocks and loads the ending for currentTarget; only
    /// target 1 also unlocks the rocket story collectible.
    /// </summary>
    void TimeEnds()
    {
        LevelFinished();
        PlayerPrefs.SetString("NextLevel", string.Empty);
        LevelProgressSerialization.ClearLevel("RocketScene");
        LevelProgressSerialization.GhostAchieved("RocketScene");
        LevelProgressSerialization.PacifistAchieved("RocketScene");
        LevelProgressSerialization.BestTime("RocketScene", 0);
        LevelProgressSerialization.BestScore("RocketScene", 100);
        LevelProgressSerialization.UnlockLevel("CutsceneQuaternionIntro");

        switch (currentTarget)
        {
            case 0:
                LevelProgressSerialization.UnlockLevel("CutsceneEndingBadForssa");
                SceneManager.LoadScene("CutsceneEndingBadForssa");
                break;
            case 1:
                CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.Rocket);
                LevelProgressSerialization.UnlockLevel("CutsceneEndingGood");
                SceneManager.LoadScene("CutsceneEndingGood");
                break;
            case 2:
                LevelProgressSerialization.UnlockLevel("CutsceneEndingBadMoscow");
                SceneManager.LoadScene("CutsceneEndingBadMoscow");
                break;
            case 3:
                LevelProgressSerialization.UnlockLevel("CutsceneEndingBadWashingtonDC");
                SceneManager.LoadScene("CutsceneEndingBadWashingtonDC");
                break;
        }
    }

}
