using System;
using UnityEngine;

[Serializable]
public class DifficultyVariables
{
    public Difficulty difficulty;

    public GameObject guardsParent;
    public GameObject trapsParent;

    public float rocketTimeLimit;
}

public abstract class Manager : MonoBehaviour
{
    public DifficultyVariables[] difficultyVariables;

    public int levelId;

    /// <summary>
    /// Enables only the guard and trap groups for the current difficulty and turns off every other
    /// entry's groups.
    /// </summary>
    public virtual void Awake()
    {
        Difficulty diff = DifficultyHelper.GetDifficulty();
        GameObject guardsParent = null, trapsParent = null;

        print("Difficulty: " + diff.ToString());

        // If no entry matches, every listed group ends up disabled.
        foreach (DifficultyVariables difVar in difficultyVariables)
        {
            if (difVar.difficulty == diff)
            {//get guards and traps parent for this particular difficulty
                guardsParent = difVar.guardsParent;
                trapsParent = difVar.trapsParent;
            }
            else
            {
                // turn off other guards and traps
                if (difVar.guardsParent != null) difVar.guardsParent.SetActive(false);
                if (difVar.trapsParent != null) difVar.trapsParent.SetActive(false);
            }
        }

        //turn on relevant guards and traps
        if (guardsParent != null) guardsParent.SetActive(true);
        if (trapsParent != null) trapsParent.SetActive(true);
    }

    /// <summary>
    /// Called by LevelCompleteTrigger when player wins level
    /// </summary>
    public void LevelFinished()
    {
        Debug.Log($"Level {levelId} finished on difficulty {PlayerPrefs.GetInt("Difficulty")}");
        // Records completion of this levelId for progress and unlocks.
        DifficultySerialization.LevelFinished(levelId);
    }
}
