/*
 * Builds the mission report screen from the MissionReportData saved for the last finished scene,
 * then records the result in level progress. Awake loads scene data, reads the report named by the
 * LastSceneName preference and picks the background. Start fills titles, stats, time, ghost and
 * pacifist badges, spy rank and objectives through LocalizeTextMeshProText keys, then writes
 * progress records and clears the save. The buttons call RestartLevel, BackToMenu or Continue, and
 * Continue follows the level order from SceneDataSO.
 */
using AK.Wwise;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Assets.SimpleLocalization;
using TMPro;

/// <summary>
/// Mission report contains losely of a ref of data in MissionData.cs loaded from MissionReportData.data's saved when player finished his level
/// </summary>
public class MissionReportCanvas : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; LocalizeTextMeshProText and InputSystem check it to know a report screen is
    /// present.
    /// </summary>
    public static MissionReportCanvas instance;

    public Button defaultSelectable;

    [System.Serializable]
    public struct SceneNameToBackgroundImage
    {
        public string sceneName;
        public Sprite image;
    }
    [Header("Level")]
    public Image backgroundImage;
    public LocalizeTextMeshProText levelPreTitle;
    public LocalizeTextMeshProText levelTitle;

    [Header("Completed objectives")]
    public GameObject[] objectiveHolders;
    public LocalizeTextMeshProText[] objectiveTitles;
    public LocalizeTextMeshProText[] objectiveDescriptions;

    [Header("Score")]
    public TMP_Text spyScoreRank;
    public LocalizeTextMeshProText spyScoreDescription;

    [Header("Stats")]
    public TMP_Text time;
    public TMP_Text alarms;
    public TMP_Text kills;
    public TMP_Text retries;
    public GameObject ghostSuccess;
    public GameObject ghostFail;
    public GameObject pacifistSuccess;
    public GameObject pacifistFail;

    string sceneName;
    SceneDataSO sceneData;
    MissionReportData data;

    [Header("SceneName to BG image")]
    public SceneNameToBackgroundImage[] scenesToImages;

    public void Awake()
    {
        instance = this;

        sceneData = Resources.Load("SceneData", typeof(SceneDataSO)) as SceneDataSO;

        // With no finished mission saved, setup stops here, data stays empty and Start fills nothing in.
        if (PlayerPrefs.GetString("LastSceneName").Length < 1)
        {
            Debug.LogError("No MissionReportData");
            return;
        }

        data = MissionReportDataSerialization.GetMissionReportDataOfLatestCompletedMission();
        sceneName = data.sceneName;

        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("Empty sceneName");
            return;
        }

        // There is no break, so with duplicate scene names the last match sets the image; with no
        // match the inspector sprite stays.
        foreach (SceneNameToBackgroundImage kvp in scenesToImages)
        {
            if (kvp.sceneName == sceneName)
            {
                backgroundImage.sprite = kvp.image;
            }
        }
    }

    void Start()
    {
        // Selected before the early return so controller navigation still works on an empty
        // report.
        defaultSelectable.Select();
        if (string.IsNullOrEmpty(sceneName)) return;

        // Level
        levelPreTitle.localizationKey = string.Format("Menu.{0}Top", data.sceneName);
        // Keys follow Menu.<scene>Top and Menu.<scene>Bottom; Localize is called directly because
        // setting the key does not re-translate by itself.
        levelPreTitle.Localize();

        levelTitle.localizationKey = string.Format("Menu.{0}Bottom", data.sceneName);
        levelTitle.Localize();

        // Add quotes
        levelTitle.TmpText.text = string.Format("\"{0}\"", levelTitle.TmpText.text);

        // Stats and time
        alarms.text = data.alarms.ToString("F0");
        kills.text = data.kills.ToString("F0");
        retries.text = data.retries.ToString("F0");

        // Minutes and seconds both come from the rounded total: 75.4 rounds to 75, giving 1 and
        // 15, shown as 1:15.
        float minutes = Mathf.Floor(Mathf.Round(data.time) / 60);
        float seconds = Mathf.Round(data.time) % 60;
        string secondString = seconds.ToString("F0");
        // Pads single-digit seconds; 119.7 rounds to 120 and shows as 2:00.
        if (seconds < 10)
        {
            secondString = "0" + Mathf.RoundToInt(seconds);
        }
        time.text = minutes.ToString("F0") + ":" + secondString;

        // Ghost
        ghostSuccess.SetActive(!data.detected);
        ghostFail.SetActive(data.detected);

        // Pacifist
        pacifistSuccess.SetActive(data.kills < 1);
        pacifistFail.SetActive(data.kills >= 1);

        // Set spy score
        spyScoreRank.text = SpyRankCalculator.GetSpyScore(data); // returns A_plus etc..
        // The rank is upper-cased into the key, so a rank of A_plus gives
        // Menu.ScoreA_PLUSDescription.
        spyScoreDescription.localizationKey = string.Format("Menu.Score{0}Description", spyScoreRank.text.ToUpper());
        spyScoreDescription.Localize();

        // Hide all objectives
        foreach (GameObject go in objectiveHolders)
        {
            go.SetActive(false);
        }

        // Objectives fill holders in order, and each objective's id builds its report_title and
        // report_description keys, so the three inspector arrays are indexed together with
        // data.objectives.
        for (int i = 0; i < data.objectives.Count; i++)
        {
            objectiveHolders[i].SetActive(true); // Turn on objective

            Debug.Log(string.Format("Objective.{0}_{1}", data.objectives[i].id, "report_title"));
            Debug.Log(string.Format("Objective.{0}_{1}", data.objectives[i].id, "report_description"));
            Debug.Log(objectiveTitles[i].name);
            objectiveTitles[i].localizationKey = string.Format("Objective.{0}_{1}", data.objectives[i].id, "report_title");
            objectiveTitles[i].Localize();
            objectiveDescriptions[i].localizationKey = string.Format("Objective.{0}_{1}", data.objectives[i].id, "report_description");
            objectiveDescriptions[i].Localize();


        }

        LevelProgressSerialization.ClearLevel(data.sceneName);

        if (data.detected == false)
            LevelProgressSerialization.GhostAchieved(data.sceneName);
        if (data.kills < 1)
            LevelProgressSerialization.PacifistAchieved(data.sceneName);

        // Save if time score is lower than previous record
        LevelProgressSerialization.BestTime(data.sceneName, data.time);

        // Where an InputSystem exists, its Update also sets the cursor every frame while this
        // instance is set, so this is only the starting state.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        // Update record checks
        LevelProgressSerialization.CheckTimeOfAllLevels();
        LevelProgressSerialization.CheckScoreOfAllLevels();

        LevelProgressSerialization.CheckPacifistOfAllLevels();
        LevelProgressSerialization.CheckGhostOfAllLevels();

        // Reset save in case it wasn't removed
        Save.RemoveAll();
    }

    /// <summary>
    /// Reloads the reported scene; sceneName stays unset when Awake found no saved scene name.
    /// </summary>
    public void RestartLevel()
    {
        SceneManager.LoadScene(sceneName);
    }

    public void BackToMenu()
    {
        SceneManager.LoadScene("MenuScene");
    }

    /// <summary>
    /// QuaternionScene goes to its outro cutscene and _DemoThanksForPlayingScene loads directly;
    /// any other next level is stored in the SceneToLoad preference and reached through
    /// LoadingScreenScene.
    /// </summary>
    public void Continue()
    {
        if (!sceneData)
        {
            Debug.LogError("SceneData not found form Resources folder");
            return;
        }

        if(sceneName.Equals("QuaternionScene"))
        {
            SceneManager.LoadScene("CutsceneQuaternionOutro");
            return;
        }

        string nextLevelName = sceneData.GetNextLevelName(sceneName);

        if (string.IsNullOrEmpty(nextLevelName))
        {
            Debug.LogError("Next level name is null or less than 1 characters long");
            return;
        }

        if (nextLevelName.Equals("_DemoThanksForPlayingScene"))
        {
            SceneManager.LoadScene(nextLevelName);
            return;
        }
            

        PlayerPrefs.SetString("SceneToLoad", nextLevelName);
        SceneManager.LoadScene("LoadingScreenScene");
    }
}
