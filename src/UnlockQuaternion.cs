using UnityEngine;

public class UnlockQuaternion : MonoBehaviour
{
    void Start()
    {
        LevelProgressData lData = LevelProgressSerialization.GetLevelProgressData();
        // No saved progress means nothing to unlock.
        if (lData == null) return;

        foreach (LevelProgress l in lData.levelProgressData)
        {
            // Stops at the first unlocked level whose name starts with CutsceneEnding.
            if (l.levelName.StartsWith("CutsceneEnding") && l.unlocked)
            {
                LevelProgressSerialization.ClearLevel("RocketScene");
                LevelProgressSerialization.UnlockLevel("CutsceneQuaternionIntro");
                break;
            }
        }
    }
}
