/*
 * Chapter-select menu. On creation it locks every chapter, then unlocks the ones that saved level
 * progress marks as unlocked, and shows a spy score for cleared ones. SelectScene stores the
 * picked scene name locally and under the SceneToLoad preference, and enables the start button.
 * OnPlayMissionPressed then loads a cutscene scene directly or loads the loading screen.
 * MainMenu.Start reads the BackToMainMenu preference written here and reopens this menu when it is
 * 1. DifficultySelectionMenuOpen suspends ChaptersMenuScroll input while the difficulty menu is
 * up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ChaptersMenu : SimpleMenu<ChaptersMenu>
{
    public Button startChapterButton;
    public List<Chapter> chapters = new List<Chapter>();

    /// <summary>
    /// OnPlayMissionPressed loads scenes in this list directly; any other selection goes through
    /// the loading screen.
    /// </summary>
    public List<string> cutsceneSceneNames;
    private bool levelSelected;
    private string selectedLevelName;

    [Header("Difficulty stuff")]
    public LocalizeTextMeshProText difficultyButtonLocalize;
    public string localizationKeyDifficultyCasual;
    public string localizationKeyDifficultyNormal;
    public string localizationKeyDifficultySuperspy;
    

    /// <summary>
    /// OnSelectDifficultyPressed sets this and SelectDifficultyMenu.OnBackPressed clears it;
    /// ChaptersMenuScroll.Update skips all its input handling while it is true.
    /// </summary>
    public bool DifficultySelectionMenuOpen { get; set; }

    protected override void Awake()
    {
        // This has to run first: Menu<T>.Awake sets Instance, which Open reads right after
        // instantiation.
        base.Awake();
        var data = LevelProgressSerialization.GetLevelProgressData();
        // With no saved progress, every chapter stays locked.
        if (data == null)
        {
            foreach (var chapter in chapters)
            {
                chapter.Lock();
            }

            return;
        }

        var unlockedLevelsString = string.Empty;
        foreach (var chapter in chapters)
        {
            // Each chapter starts locked and only a matching progress entry unlocks it, so
            // chapters missing from the data stay locked.
            chapter.Lock();

            foreach (var levelProgress in data.levelProgressData)
            {
                if (!levelProgress.levelName.Equals(chapter.sceneName)) continue;

                // The search ends at the first entry whose name equals the chapter's scene and is
                // unlocked; matching entries that are still locked are skipped.
                if (!levelProgress.unlocked) continue;
                
                chapter.Unlock();
                unlockedLevelsString += chapter.sceneName + " | ";
                if (levelProgress.cleared)
                {
                    // Cleared levels show the rank for their best score; levels that are unlocked
                    // but not cleared hide it.
                    chapter.ShowSpyScore(SpyRankCalculator.GetSpyScoreFromFloat(levelProgress.bestScore));
                }
                else
                {
                    chapter.HideSpyScore();
                }
                break;
            }
            
        }
        
        Debug.Log("Scenes unlocked: " + unlockedLevelsString);
    }

    protected override void OnOpen()
    {
        // ChaptersMenuScroll must be on the same object with at least one chapter button; the
        // start button stays disabled until SelectScene picks a level.
        GetComponent<ChaptersMenuScroll>().chapterButtons[0].Select();
        startChapterButton.interactable = false;
        SetDifficultyButtonText();
    }

    public override void OnBackPressed()
    {
        Debug.Log($"ChaptersMenu back pressed");
        // Setting the flag to 0 stops MainMenu.Start from reopening this menu; focus then goes
        // back to whichever of the main or pause menu exists before this menu closes.
        PlayerPrefs.SetInt("BackToMainMenu", 0);
        
        if(MainMenu.Instance)
            MainMenu.Instance.SelectDefault();
        
        if (Menu<PauseMenu>.Instance)
            Menu<PauseMenu>.Instance.SelectDefault();

        // go back to main!
        base.OnBackPressed();
    }

    public void OnMissionStatsPressed()
    {
        Debug.Log("MissionStats pressed");
    }

    public void OnPlayMissionPressed()
    {
        // Saves are cleared before any branch below loads a scene.
        Save.RemoveAll();

        //if this level is a cutscene
        if (cutsceneSceneNames.Contains(selectedLevelName))
        {
            //check if the cutscene is not followed by loading screen
            if (selectedLevelName.Equals("CutsceneQuaternionIntro"))
            {
                // For this cutscene, BackToMainMenu follows the first progress entry whose name
                // starts with QuaternionScene: 1 if that entry is unlocked, 0 if it is locked;
                // with no such entry or no data the flag is 0.
                var data = LevelProgressSerialization.GetLevelProgressData();
                if (data != null)
                {
                    foreach (var levelProgress in data.levelProgressData)
                    {
                        if (!levelProgress.levelName.StartsWith("QuaternionScene")) continue;

                        PlayerPrefs.SetInt("BackToMainMenu", levelProgress.unlocked ? 1 : 0);
                        SceneManager.LoadScene(selectedLevelName);
                        return;
                    }
                    PlayerPrefs.SetInt("BackToMainMenu", 0);
                    SceneManager.LoadScene(selectedLevelName);
                }
                else
                {
                    PlayerPrefs.SetInt("BackToMainMenu", 0);
                    SceneManager.LoadScene(selectedLevelName);
                }
            }
            else
            {
                // Other cutscenes set the flag to 1, so MainMenu.Start reopens this chapter list
                // when the main menu loads.
                PlayerPrefs.SetInt("BackToMainMenu", 1);
                SceneManager.LoadScene(selectedLevelName);
            }
        }
        else
        {
            //load loading screen and set levelname to load
            PlayerPrefs.SetInt("BackToMainMenu", 0);
            // SelectScene has already stored the scene to load under SceneToLoad.
            SceneManager.LoadScene("LoadingScreenScene");
        }
    }

    public void OnSelectDifficultyPressed()
    {
        DifficultySelectionMenuOpen = true;
        SelectDifficultyMenu.Show();
    }

    public void SetDifficultyButtonText()
    {
        // Maps each difficulty to its label key; any other value throws, so a new Difficulty
        // member needs a case here.
        switch (DifficultyHelper.GetDifficulty())
        {
            case Difficulty.Easy:
                difficultyButtonLocalize.localizationKey = localizationKeyDifficultyCasual;
                break;
            case Difficulty.Normal:
                difficultyButtonLocalize.localizationKey = localizationKeyDifficultyNormal;
                break;
            case Difficulty.Hard:
                difficultyButtonLocalize.localizationKey = localizationKeyDifficultySuperspy;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        difficultyButtonLocalize.Localize();
    }

    public void SelectScene(string sceneName)
    {
        levelSelected = true;
        startChapterButton.interactable = levelSelected;
        selectedLevelName = sceneName;
        // The name also goes into preferences under the same key MainMenu.OnLoadGamePressed writes
        // before it loads the loading screen.
        PlayerPrefs.SetString("SceneToLoad", selectedLevelName);
    }

    private void OnApplicationQuit()
    {
        // Quitting clears the flag, so the next launch opens on the main menu rather than the
        // chapter list.
        PlayerPrefs.SetInt("BackToMainMenu", 0);
    }
}
