using UnityEngine;

/// <summary>
/// The chosen difficulty, kept in the PlayerPrefs int "Difficulty" (1, Normal, when unset).
/// </summary>
public static class DifficultyHelper
{
    public static Difficulty GetDifficulty()
    {
        return (Difficulty)PlayerPrefs.GetInt("Difficulty", (int)Difficulty.Normal);
    }

    public static void SetDifficulty(Difficulty difficulty)
    {
        PlayerPrefs.SetInt("Difficulty", (int)difficulty);
    }
}
