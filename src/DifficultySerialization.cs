/*
 * Keeps, for each level, the highest difficulty it was finished on, stored as a JSON int array in
 * the persistent data folder, and unlocks difficulty achievements from that array. LevelFinished
 * reads the array, raises the given level's entry to the difficulty in PlayerPrefs, and writes the
 * array back. It then calls CheckAchievementStatus, which reads the file again. When the file
 * can't be read, Read falls back to eleven -1 entries, meaning no level has been finished.
 */
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

public class DifficultySerialization : MonoBehaviour
{
    private static string Path => Application.persistentDataPath;

    public static void Remove()
    {
        File.Delete(Path + "/difficulty.json");
    }

    public static void LevelFinished(int level)
    {
        int[] data = Read();

        string dataText = string.Empty;
        foreach (int i in data)
        {
            dataText += string.Format("{0}, ", i);
        }
        Debug.Log(string.Format("Difficulty old data: {0}", dataText));

        if (!PlayerPrefs.HasKey("Difficulty"))
        {
            Debug.LogWarning("Missing difficulty info from PlayerPrefs");
            // A missing difficulty is saved as Normal before being used.
            PlayerPrefs.SetInt("Difficulty", (int)Difficulty.Normal);
        }

        int finishedDifficulty = PlayerPrefs.GetInt("Difficulty");

        // Only raises the entry, so each level keeps its highest finished difficulty. A stored -1
        // and a finished 2 give 2, and finishing later at 1 leaves 2. An index outside the array
        // throws.
        if (data[level] < finishedDifficulty)
        {
            data[level] = finishedDifficulty;
        }

        dataText = string.Empty;
        foreach (int i in data)
        {
            dataText += string.Format("{0}, ", i);
        }
        Debug.Log(string.Format("Difficulty old data: {0}", dataText));

        Write(data);

        CheckAchievementStatus();
    }

    public static void CheckAchievementStatus()
    {
        // get data and check the lowest difficulty on a completed level, if the level is not completed the value will be -1
        int[] data = Read();
        // Starts at Hard, the highest difficulty this check handles.
        int lowest = (int)Difficulty.Hard;
        for (int i = 0; i < (data.Length - 1); i++)
        {
            if (data[i] < lowest)
            {
                lowest = data[i];
            }

            // A negative minimum means some scanned level has no finished difficulty, so nothing
            // is unlocked.
            if (lowest < 0)
            {
                return;
            }
        }

        // With no manager the unlocks are skipped. The next call rechecks from the file.
        if (!SteamworksManager.Instance)
        {
            Debug.LogError("Missing SteamworksManager");
            return;
        }

        // Each case falls through to the easier ones, so a lowest value of Hard unlocks all three
        // achievements.
        switch ((Difficulty)lowest)
        {
            case Difficulty.Hard:
                Debug.Log("Unlock achievement for superspy!");
                SteamworksManager.Instance.UnlockAchievement("DIFFICULTY_HARD");
                goto case Difficulty.Normal;

            case Difficulty.Normal:
                Debug.Log("Unlock achievement for normal!");
                SteamworksManager.Instance.UnlockAchievement("DIFFICULTY_MEDIUM");
                goto case Difficulty.Easy;

            case Difficulty.Easy:
                Debug.Log("Unlock achievement for casual!");
                SteamworksManager.Instance.UnlockAchievement("DIFFICULTY_EASY");
                break;

            default:
                Debug.LogError("This will never happen!");
                break;
        }
    }

    private static void Write(int[] difficultyData)
    {
        // CreateText replaces any existing file, so each call rewrites the whole array.
        using (StreamWriter file = File.CreateText(Path + "/difficulty.json"))
        {
            var serializer = new JsonSerializer();
            serializer.Serialize(file, difficultyData);
        }
    }

    /// <summary>
    /// Any exception while opening or parsing, such as a missing file before the first finished
    /// level, goes to the catch below.
    /// </summary>
    private static int[] Read()
    {
        try
        {
            int[] difficultyData;
            using (StreamReader file = new StreamReader(Path + "/difficulty.json"))
            using (JsonTextReader reader = new JsonTextReader(file))
            {
                var serializer = new JsonSerializer();
                difficultyData = serializer.Deserialize<int[]>(reader);
            }

            return difficultyData;
        }
        catch
        {
            // every level is -1
            return new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
        }
    }

    /// <summary>
    /// Reads the file anew on every call, so the result matches the latest Write.
    /// </summary>
    public static int[] GetData()
    {
        return Read();
    }
}
