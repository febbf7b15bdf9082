/*
 * Main menu controller, reachable through the static Instance. Start resets the new-game flag,
 * enables Load only when a NextLevel preference exists, and reopens the chapter list when
 * BackToMainMenu is 1. The buttons that open overlay menus record themselves so that SelectDefault
 * can restore focus when those menus close. New Game opens the difficulty menu, which calls back
 * into StartNewGame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public Button loadGameButton;
    public Button[] otherButtons;

    private string nextLevel;

    public static MainMenu Instance;

    public Button defaultSelectable;

    private Button lastSelected;

    private void Awake()
    {
        Instance = this;
    }

    public void SelectDefault()
    {
        // The Chapters, Options and Codex handlers set lastSelected; until one of them runs, the
        // default button is used.
        if (lastSelected)
        {
            lastSelected.Select();
        }
        else
        {
            defaultSelectable.Select();
        }
    }

    private void Start()
    {
        PlayerPrefs.SetInt("NewGamePressed", 0);
        nextLevel = PlayerPrefs.GetString("NextLevel", string.Empty);
        loadGameButton.interactable = !string.IsNullOrEmpty(nextLevel);
        
        if (PlayerPrefs.GetInt("BackToMainMenu") == 1)
        {
          ChaptersMenu.Show();
        }

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;

        LevelProgressSerialization.CheckTimeOfAllLevels();
    }

    public void ToggleButtons(bool active)
    {
        if (active)
        {
            // Re-enabling recomputes Load from nextLevel, so it is enabled only when there is a
            // level to load.
            loadGameButton.interactable = !string.IsNullOrEmpty(nextLevel);
        }
        else
        {
            loadGameButton.interactable = false;
        }

        foreach (var button in otherButtons)
        {
            button.interactable = active;
        }
    }

    public void OnLoadGamePressed()
    {
        if (string.IsNullOrEmpty(nextLevel)) return;

        PlayerPrefs.SetInt("BackToMainMenu", 0);
        PlayerPrefs.SetString("SceneToLoad", nextLevel);
        SceneManager.LoadScene("LoadingScreenScene");
    }

    public void OnNewGamePressed()
    {
        // This flag makes MenuManager pick the new-game variant of the difficulty menu prefab.
        PlayerPrefs.SetInt("NewGamePressed", 1);
        SelectDifficultyMenu.Show();
    }

    public void StartNewGame()
    {
        // SelectDifficultyMenu.StartNewGame calls this after applying the chosen difficulty.
        Save.RemoveAll();
        LevelProgressSerialization.UnlockLevel("TrainScene");
        PlayerPrefs.SetInt("BackToMainMenu", 0);
        SceneManager.LoadScene("NewGameScene");
    }

    public void OnChaptersPressed(Button btn)
    {
        lastSelected = btn;
        ChaptersMenu.Show();
    }

    public void OnOptionsPressed(Button btn)
    {
        lastSelected = btn;
        OptionsTabbedMenu.Show();
    }

    public void OnCodexPressed(Button btn)
    {
        lastSelected = btn;
        Codex.Show();
    }

    public void OnCreditsPressed()
    {
        PlayerPrefs.SetInt("BackToMainMenu", 0);
        SceneManager.LoadScene("MenuCreditsScene");
    }

    public void OnExitGamePressed()
    {
        Application.Quit();
    }
}
