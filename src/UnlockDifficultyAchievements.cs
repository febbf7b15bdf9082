/*
 * On start, asks DifficultySerialization to check achievement status once.
 */
using UnityEngine;

public class UnlockDifficultyAchievements : MonoBehaviour
{
    void Start()
    {
        DifficultySerialization.CheckAchievementStatus();
    }
}
