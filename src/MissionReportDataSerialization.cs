/*
 * Keeps one JSON report per scene under persistentDataPath, named after the scene plus
 * ReportData.data, with the LastSceneName preference naming the newest. Readers return a new empty
 * MissionReportData when the file is missing or its JSON throws a JsonException, so those cases
 * give an empty report instead of an exception.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public static class MissionReportDataSerialization
{
    public static void SaveMissionReportData(MissionReportData missionReportData)
    {
        // Saving for a scene overwrites that scene's earlier file and moves LastSceneName to it.
        PlayerPrefs.SetString("LastSceneName", missionReportData.sceneName);

        string json = JsonConvert.SerializeObject(missionReportData);
        File.WriteAllText(Application.persistentDataPath + "/" + missionReportData.sceneName + "ReportData.data", json);
    }

    public static bool CheckIfMissionReportDataExists(string sceneName)
    {
        if (File.Exists(Application.persistentDataPath + "/" + sceneName + "ReportData.data"))
            return true;
        return false;
    }

    public static MissionReportData GetMissionReportData(string sceneName)
    {
        if (File.Exists(Application.persistentDataPath + "/" + sceneName + "ReportData.data") == false)
            return new MissionReportData();

        MissionReportData data;
        try
        {
            string json = File.ReadAllText(Application.persistentDataPath + "/" + sceneName + "ReportData.data");
            data = JsonConvert.DeserializeObject<MissionReportData>(json);
        }
        catch (JsonException)
        {
            // Malformed JSON gives an empty report, as a missing file does.
            return new MissionReportData();
        }

        return data;
    }
    public static MissionReportData GetMissionReportDataOfLatestCompletedMission()
    {
        return GetMissionReportData(PlayerPrefs.GetString("LastSceneName"));
    }
    /// <summary>
    /// Loads SceneDataSO from Resources on each call, finds the level before currentLevelName and
    /// reads that level's report.
    /// </summary>
    public static MissionReportData GetMissionReportDataOfPreviousMission(string currentLevelName)
    {
        SceneDataSO sceneData = Resources.Load("SceneData", typeof(SceneDataSO)) as SceneDataSO;

        // Without the scene data there is no previous level: an empty report, as for a missing file.
        if (!sceneData)
        {
            Debug.LogError("SceneData not found form Resources folder");
            return new MissionReportData();
        }

        string previousLevelName = sceneData.GetPreviousLevelName(currentLevelName);

        if (string.IsNullOrEmpty(previousLevelName))
        {
            Debug.LogError("Next level name is null or less than 1 characters long");
        }

        // An empty previous name is logged above but still passed on to GetMissionReportData.
        return GetMissionReportData(previousLevelName);
    }

}
