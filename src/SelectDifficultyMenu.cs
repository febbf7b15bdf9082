/*
 * Difficulty picker. SelectDifficulty records a pending choice and shows its description; only
 * ApplyDifficulty commits it through DifficultyHelper and refreshes the chapter menu's label.
 * StartNewGame applies the choice and hands off to MainMenu. Closing clears the chapter menu's
 * open flag and the new-game flag. MenuManager picks the NewGame subclass when that flag is set,
 * and that subclass also restores main menu focus.
 */
using UnityEngine;

public class SelectDifficultyMenu : SimpleMenu<SelectDifficultyMenu>
{
    public ButtonWithSelectedData[] buttons;
    public GameObject[] difficultyDescriptions;

    /// <summary>
    /// -1 means nothing has been chosen yet, in which case ApplyDifficulty does nothing.
    /// </summary>
    private int newTargetDifficulty = -1;

    private void Update()
    {
        foreach (var button in buttons)
        {
            // If any button is selected, focus is left alone; otherwise the first button is
            // reselected each frame.
            if (button.isSelected) return;
        }

        buttons[0].Select();
    }

    public void SelectDifficulty(int difficulty)
    {
        newTargetDifficulty = difficulty;

        for (int i = 0; i < difficultyDescriptions.Length; i++)
        {
            // Only the description at the chosen index is active; e.g. 1 shows the second
            // description and hides the rest.
            difficultyDescriptions[i].SetActive(i == difficulty);
        }
    }

    public void ApplyDifficulty()
    {
        if(newTargetDifficulty < 0 || newTargetDifficulty > (int)Difficulty.Hard) return;
        
        ChangeDifficulty(newTargetDifficulty);
    }
    
    public void StartNewGame()
    {
        // Resetting the flag first keeps a later difficulty menu from opening as the new-game
        // variant.
        PlayerPrefs.SetInt("NewGamePressed", 0);
        ApplyDifficulty();
        
        if (MainMenu.Instance)
        {
            MainMenu.Instance.StartNewGame();
        }
        else
        {
            Debug.LogError("MainMenu.Instance not found!");
        }    
    }

    public void ApplyAndClose()
    {
        ApplyDifficulty();
        OnBackPressed();
    }

    private void ChangeDifficulty(int difficulty)
    {
        // Values outside Easy to Hard fall back to Normal.
        if (difficulty < 0 || difficulty > (int)Difficulty.Hard)
        {
            Debug.LogError("Invalid difficulty integer: " + difficulty + " Reset back to Normal difficulty.");
            difficulty = (int)Difficulty.Normal;
        }
        
        DifficultyHelper.SetDifficulty((Difficulty)difficulty);

        if (Menu<ChaptersMenu>.Instance)
        {
            Menu<ChaptersMenu>.Instance.SetDifficultyButtonText();
        }
    }

    public override void OnBackPressed()
    {
        if (Menu<ChaptersMenu>.Instance)
        {
            Menu<ChaptersMenu>.Instance.DifficultySelectionMenuOpen = false;
        }

        PlayerPrefs.SetInt("NewGamePressed", 0);
        Debug.Log($"SelectDifficultyMenu back pressed");
        base.OnBackPressed();
    }
}

public class SelectDifficultyMenuNewGame : SelectDifficultyMenu
{
    public override void OnBackPressed()
    {
        if (MainMenu.Instance)
        {
            MainMenu.Instance.SelectDefault();
        }
        
        base.OnBackPressed();
    }
}
