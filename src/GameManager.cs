using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;

/// <summary>
/// One per level scene. Starts the level: reads the scene's save, hands it to the player, the AI
/// director, the objectives and the mission report, initializes the level's systems and restores
/// what the save holds. Owns pausing, the checkpoint save, death and the restarts, and locks the
/// cursor while the level is played.
/// </summary>
public class GameManager : MonoBehaviour
{
    [Serializable]
    public class DifficultySettings
    {
        public Difficulty difficulty;
        [Tooltip("Time to detect the player is multiplied by this, so a larger value slows detection")]
        public float detectionTimeMultiplier = 1f;
    }

    public static GameManager instance;

    public Player player;
    public AIDirector aiDirectorInstance;

    [Header("Difficulty")]
    public DifficultySettings[] difficultySettings;
    [NonSerialized] public Difficulty currentDifficulty;

    [NonSerialized] public float sensitivity;
    [NonSerialized] public float fov;
    [NonSerialized] public bool invertY;
    [NonSerialized] public bool crouchToggle;

    /// <summary>
    /// Seeds of GetRandom by slot; saved, so a restored level draws the same values.
    /// </summary>
    [NonSerialized] public List<int> randoms = new List<int>();

    [NonSerialized] public bool initialized;

    public bool IsPaused { get; private set; }

    private Save save;
    private SettingsData settings;
    private bool restoringSave;
    private bool playerDead;
    private int unpauseFrame = -1;

    /// <summary>
    /// Restarts carry the retry count over the reload; null when the level was not restarted.
    /// </summary>
    private static int? retriesAfterRestart;

    public DifficultySettings DifficultySetting =>
        difficultySettings.FirstOrDefault(x => x.difficulty == currentDifficulty) ?? new DifficultySettings();

    private void Awake()
    {
        instance = this;
        save = new Save(this);
        currentDifficulty = DifficultyHelper.GetDifficulty();

        settings = SettingsSerialization.GetSettingsData();
        sensitivity = settings.sensitivity;
        fov = settings.fieldOfView;
        invertY = settings.invertY;
        crouchToggle = settings.crouchToggle;
    }

    private IEnumerator Start()
    {
        Save.SaveData saveData = save.Read() ? save.saveData : null;
        restoringSave = saveData != null;
        if (saveData?.randoms != null) randoms = saveData.randoms;

        player.Initialize(saveData);
        aiDirectorInstance.Initialize(saveData);
        aiDirectorInstance.ActivateNpcs();
        // A shrunken NPC carried at the checkpoint goes back in hand once the NPCs exist.
        foreach (BaseNpcController npc in FindObjectsOfType<BaseNpcController>())
        {
            if (npc.group.isHeld) PlayerTargetingSystem.instance.RestoreNpc(npc);
        }
        ObjectiveSystem objectiveSystem = FindObjectOfType<ObjectiveSystem>();
        if (objectiveSystem) objectiveSystem.Initialize(saveData);
        if (MissionReportTracker.instance)
        {
            if (saveData?.missionReport != null) MissionReportTracker.instance.SetData(saveData.missionReport);
            if (retriesAfterRestart.HasValue) MissionReportTracker.instance.retries = retriesAfterRestart.Value;
        }
        retriesAfterRestart = null;

        DialogueManager dialogueManager = FindObjectOfType<DialogueManager>();
        if (dialogueManager) dialogueManager.Initialize();
        CollectiblePopup collectiblePopup = FindObjectOfType<CollectiblePopup>();
        if (collectiblePopup) collectiblePopup.Initialize();
        MusicManager musicManager = FindObjectOfType<MusicManager>();
        if (musicManager) musicManager.Initialize();
        TutorialManager tutorialManager = FindObjectOfType<TutorialManager>();
        if (tutorialManager) tutorialManager.Initialize();
        SwipeMachine swipeMachine = FindObjectOfType<SwipeMachine>();
        if (swipeMachine) swipeMachine.Initialize();

        UpdatePostProcessing(settings.vignette, settings.bloom, settings.ssao);

        // The other objects start in this frame and the objectives replay the save in the next.
        yield return null;
        if (saveData != null) RestoreLevelObjects(saveData);
        yield return null;

        restoringSave = false;
        InputSystem.instance.LockCursor(true);
        initialized = true;
    }

    /// <summary>
    /// Puts back what the save holds beyond the player, NPCs and objectives: items picked up or
    /// carried, ammo taken from the level and doors left open.
    /// </summary>
    private void RestoreLevelObjects(Save.SaveData saveData)
    {
        if (saveData.pickables != null)
        {
            foreach (PickableItem item in FindObjectsOfType<PickableItem>())
            {
                if (!saveData.pickables.TryGetValue(item.saveID, out Save.SaveData.PickableSaveData data)) continue;
                item.transform.position = data.position;
                item.transform.rotation = data.rotation;
                item.picked = true;
                if (data.isHeld) PlayerTargetingSystem.instance.RestorePickup(item);
            }
        }

        if (saveData.inventoryPickables != null)
        {
            foreach (Ammo ammo in FindObjectsOfType<Ammo>())
            {
                if (saveData.inventoryPickables.Contains(ammo.saveID)) continue;
                ammo.picked = true;
                ammo.gameObject.SetActive(false);
            }
        }

        if (saveData.openedDoors != null)
        {
            foreach (ManualDoorAnim door in FindObjectsOfType<ManualDoorAnim>())
            {
                if (saveData.openedDoors.Contains(door.transform.position.GetHashCode())) door.UnlockAndOpen();
            }
        }
    }

    private void Update()
    {
        if (!initialized || IsPaused || playerDead || Time.frameCount == unpauseFrame) return;

        if (InputSystem.instance.playerRewired.GetButtonDown("Pause"))
        {
            Pause();
        }
    }

    private void Pause()
    {
        IsPaused = true;
        Time.timeScale = 0f;
        if (DialogueManager.instance) DialogueManager.instance.Pause();
        InputSystem.instance.LockCursor(false);
        PauseMenu.Show();
    }

    public void Unpause()
    {
        IsPaused = false;
        unpauseFrame = Time.frameCount;
        Time.timeScale = 1f;
        if (DialogueManager.instance) DialogueManager.instance.Unpause();
        InputSystem.instance.LockCursor(true);
    }

    /// <summary>
    /// Writes the checkpoint. Does nothing while the save is being restored, since the objectives
    /// replayed from it would write it again.
    /// </summary>
    public void SaveQuickSave()
    {
        if (restoringSave || playerDead) return;
        save.Write();
    }

    public void PlayerDied()
    {
        if (playerDead) return;
        playerDead = true;
        IsPaused = true;
        if (MusicManager.instance) MusicManager.instance.CrossFadeInGameOverMusic();
        InputSystem.instance.LockCursor(false);
        GameOverMenu.Show();
    }

    /// <summary>
    /// Draws a value from min (inclusive) to max (exclusive) from the slot's seed; later calls for
    /// the slot with the same range return the same value, and one with a smaller range stays in it.
    /// </summary>
    public int GetRandom(int slot, int min, int max)
    {
        while (randoms.Count <= slot) randoms.Add(UnityEngine.Random.Range(0, int.MaxValue));
        return new System.Random(randoms[slot]).Next(min, max);
    }

    public void RestartFromLatestCheckpoint()
    {
        CountRetry();
        ReloadLevel();
    }

    public void RestartLevel()
    {
        CountRetry();
        Save.Remove();
        ReloadLevel();
    }

    public void BackToMainMenu()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene("MenuScene");
    }

    private void CountRetry()
    {
        retriesAfterRestart = MissionReportTracker.instance ? MissionReportTracker.instance.retries + 1 : 1;
    }

    private void ReloadLevel()
    {
        Time.timeScale = 1f;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Switches vignette, bloom and ambient occlusion in every post-processing volume of the level.
    /// </summary>
    public void UpdatePostProcessing(bool vignette, bool bloom, bool ssao)
    {
        foreach (PostProcessVolume volume in FindObjectsOfType<PostProcessVolume>())
        {
            PostProcessProfile profile = volume.profile;
            if (!profile) continue;
            if (profile.TryGetSettings(out Vignette v)) v.enabled.value = vignette;
            if (profile.TryGetSettings(out Bloom b)) b.enabled.value = bloom;
            if (profile.TryGetSettings(out AmbientOcclusion ao)) ao.enabled.value = ssao;
        }
    }
}
