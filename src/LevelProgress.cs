/*
 * Serializable per-level progress record, covering the unlock, clear, ghost and pacifist flags
 * plus best time and score, and the list wrapper that LevelProgressSerialization stores as JSON.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class LevelProgress
{
	public string levelName;
	public bool unlocked;
	public bool cleared;
	public bool ghostAchieved;
	public bool pacifistAchieved;
	public float bestTime;
	public float bestScore;

	public LevelProgress(string levelName, bool unlocked, bool cleared, bool ghostAchieved, bool pacifistAchieved, float bestTime, float bestScore)
	{
		this.levelName = levelName;
		this.unlocked = unlocked;
		this.cleared = cleared;
		this.ghostAchieved = ghostAchieved;
		this.pacifistAchieved = pacifistAchieved;
		this.bestTime = bestTime;
		this.bestScore = bestScore;
	}
}

[Serializable]
public class LevelProgressData
{
	/// <summary>
	/// Starts as an empty list, not null, so a new wrapper can be added to at once.
	/// </summary>
	public List<LevelProgress> levelProgressData = new List<LevelProgress>();
}
