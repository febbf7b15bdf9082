/*
 * Stores per-level progress as one JSON document in the persistent data folder and unlocks
 * cross-level achievements from it. Each update method reads the whole file, changes the matching
 * entries and writes the whole file back. Read returns null when the file is missing or
 * unreadable. Only UnlockLevel then creates a new document, so the other setters do nothing for a
 * level that was never unlocked. The Check methods skip levels whose names start with "VR" and
 * compare their counts against clearableLevelAmount.
 */
using System;
using UnityEngine;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// This serializes: level name, if the level is unlocked and if the level is cleared.
/// </summary>

public static class LevelProgressSerialization
{
	private static string path => Application.persistentDataPath;

	public static void Remove()
	{
		File.Delete(path + "/progress.json");
	}

	public static void UnlockLevel(string levelNameAsString)
	{
		LevelProgressData progressData = Read();
		if (progressData is not null)
		{
			foreach (LevelProgress levelProgress in progressData.levelProgressData)
			{
				if (levelProgress.levelName.Equals(levelNameAsString))
				{
					// An existing entry only gets unlocked set; its other fields are kept.
					levelProgress.unlocked = true;
					Write(progressData);
					return;
				}
			}
			// New entries start uncleared with bestTime 9999, so any recorded time below it is
			// taken, and bestScore 0.
			progressData.levelProgressData.Add(new LevelProgress(levelNameAsString, true, false, false, false, 9999f, 0));
		}
		else
		{
			// With no readable file, a fresh document holding only this level is written over
			// whatever was there.
			progressData = new LevelProgressData();
			progressData.levelProgressData.Add(new LevelProgress(levelNameAsString, true, false, false, false, 9999f, 0));
		}
		Write(progressData);
	}

	public static void ClearLevel(string levelNameAsString)
	{
		LevelProgressData progressData = Read();
		if (progressData is not null)
		{
			foreach (LevelProgress lp in progressData.levelProgressData)
			{
				// Unlike UnlockLevel, this keeps looping after a match and writes once per
				// matching entry. With no match nothing is written.
				if (lp.levelName.Equals(levelNameAsString))
				{
					lp.cleared = true;
					Write(progressData);
				}
			}
		}
	}

	public static void GhostAchieved(string levelNameAsString)
	{
		LevelProgressData progressData = Read();
		if (progressData is not null)
		{
			foreach (LevelProgress lp in progressData.levelProgressData)
			{
				if (lp.levelName.Equals(levelNameAsString))
				{
					lp.ghostAchieved = true;
					Write(progressData);
				}
			}
		}
	}

	public static void PacifistAchieved(string levelNameAsString)
	{
		LevelProgressData progressData = Read();
		if (progressData is not null)
		{
			foreach (LevelProgress lp in progressData.levelProgressData)
			{
				if (lp.levelName.Equals(levelNameAsString))
				{
					lp.pacifistAchieved = true;
					Write(progressData);
				}
			}
		}
	}

	public static void BestTime(string levelNameAsString, float time)
	{
		LevelProgressData progressData = Read();
		if (progressData is not null)
		{
			foreach (LevelProgress lp in progressData.levelProgressData)
			{
				// Keeps the lowest time. Stored 9999 and time 300 give 300, and a later 320 is
				// ignored.
				if (lp.levelName.Equals(levelNameAsString) && time < lp.bestTime)
				{
					lp.bestTime = time;
					Write(progressData);
				}
			}
		}
	}

	public static void BestScore(string levelNameAsString, float score)
	{
		LevelProgressData progressData = Read();
		if (progressData is not null)
		{
			foreach (LevelProgress lp in progressData.levelProgressData)
			{
				// Keeps the highest score. Stored 0 and score 80 give 80, and a later 70 is
				// ignored.
				if (lp.levelName.Equals(levelNameAsString) && score > lp.bestScore)
				{
					lp.bestScore = score;
					Write(progressData);
				}
			}
		}
	}

	/// <summary>
	/// Get level progress data and see if all levels have ghost mode
	/// </summary>
	public static void CheckGhostOfAllLevels()
	{
		LevelProgressData progressData = Read();
		if (progressData is null) return;

		int ghostAchieved = 0;
		foreach(LevelProgress level in progressData.levelProgressData)
        {
			// Levels whose names start with "VR" never count toward the total.
			if (level.levelName.StartsWith("VR")) continue;

			if (level.cleared && level.ghostAchieved)
            {
				ghostAchieved++;
			}
        }

		// Needs at least clearableLevelAmount levels both cleared and ghosted. For example, 10
		// qualifying levels return here with nothing unlocked.
		if (ghostAchieved < clearableLevelAmount) return;

		Debug.Log("NEVERDETECTED ACHIEVEMENT");
		if (SteamworksManager.Instance) SteamworksManager.Instance.UnlockAchievement("NEVERDETECTED");
		// The story collectible is unlocked even when the Steam manager is absent.
		CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.AudreyGhost);
	}

	public static void CheckPacifistOfAllLevels()
	{
		LevelProgressData progressData = Read();
		if (progressData is null) return;

		int pacifistAchieved = 0;
		foreach (LevelProgress level in progressData.levelProgressData)
		{
			if (level.levelName.StartsWith("VR")) continue;

			if (level.cleared && level.pacifistAchieved)
			{
				pacifistAchieved++;
			}
		}
		Debug.Log(pacifistAchieved);
		if (pacifistAchieved < clearableLevelAmount) return;
		Debug.Log("NOKILLS ACHIEVEMENT");
		if (SteamworksManager.Instance) SteamworksManager.Instance.UnlockAchievement("NOKILLS");
		CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.AudreyPacifist);
	}

	public static void CheckScoreOfAllLevels()
	{
		LevelProgressData progressData = Read();
		if (progressData is null) return;

		int scoreAchieved = 0;
		foreach (LevelProgress level in progressData.levelProgressData)
		{
			if (level.levelName.StartsWith("VR")) continue;

			// A level counts only if cleared with a best score above 94, so exactly 94 does not
			// count.
			if (level.cleared && level.bestScore > 94f)
			{
				scoreAchieved++;
			}
		}

		if (scoreAchieved < clearableLevelAmount) return;

		Debug.Log("SUPERSPY ACHIEVEMENT");
		if (SteamworksManager.Instance) SteamworksManager.Instance.UnlockAchievement("SUPERSPY");
		CollectibleSerialization.UnlockStoryCollectible(StoryCollectible.AudreySuperspy);
	}

	public static void CheckTimeOfAllLevels()
	{
		LevelProgressData progressData = Read();
		if (progressData is null) return;

		int levelsClearedAmount = 0;
		float time = 0f;
		foreach (LevelProgress level in progressData.levelProgressData)
		{
			if (level.levelName.StartsWith("VR")) continue;

			if (level.cleared)
			{
				levelsClearedAmount++;
				// Sums the best times of cleared levels. Eleven levels at 100 s each total 1100 s,
				// which is under the 1200 s limit.
				time += level.bestTime;
			}
		}

		// With fewer than clearableLevelAmount cleared levels, the time check is skipped entirely.
		if (levelsClearedAmount < clearableLevelAmount) return;

		float timeLimitForAchievement = 0f;
		timeLimitForAchievement = 1200f; // 20 minutes

		Debug.Log(string.Format("Time limit for speedrun achievement {0} and you time was {1}", timeLimitForAchievement, time));

		if (time < timeLimitForAchievement && SteamworksManager.Instance) SteamworksManager.Instance.UnlockAchievement("SPEEDRUN");
	}

	public static LevelProgressData GetLevelProgressData()
	{
		return Read();
	}

	private static void Write(LevelProgressData levelProgressData)
	{
		using (StreamWriter file = File.CreateText(path + "/progress.json"))
		{
			var serializer = new JsonSerializer();
			serializer.Serialize(file, levelProgressData);
		}
	}

	/// <summary>
	/// Any exception, including a missing file, returns null, which callers treat as no progress
	/// yet.
	/// </summary>
	private static LevelProgressData Read()
	{
		try
		{
			LevelProgressData levelProgressData;
			using (StreamReader file = new StreamReader(path + "/progress.json"))
			using (JsonTextReader reader = new JsonTextReader(file))
			{
				var serializer = new JsonSerializer();
				levelProgressData = serializer.Deserialize<LevelProgressData>(reader);
			}

			return levelProgressData;
		}
		catch
		{
			return null;
		}
	}

	/// <summary>
	/// Every Check method needs at least this many qualifying levels, since each returns only when
	/// its count is below it.
	/// </summary>
	private const int clearableLevelAmount = 11; // the amount of levels that can be cleared
}
