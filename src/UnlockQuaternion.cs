/*
 * On start, if any saved level whose name starts with CutsceneEnding is unlocked, clears
 * RocketScene and unlocks CutsceneQuaternionIntro once. Missing progress data does nothing.
 */
using UnityEngine;

public class UnlockQuaternion : MonoBehaviour
{
    void Start()
    {
        LevelProgressData progressData = LevelProgressSerialization.GetLevelProgressData();
        if (progressData == null) return;

        foreach (LevelProgress levelProgress in progressData.levelProgressData)
        {
            if (levelProgress.levelName.StartsWith("CutsceneEnding") && levelProgress.unlocked)
            {
                LevelProgressSerialization.ClearLevel("RocketScene");
                LevelProgressSerialization.UnlockLevel("CutsceneQuaternionIntro");
                break;
            }
        }
    }
}
