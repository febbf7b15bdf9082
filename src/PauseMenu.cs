/*
 * In-game pause overlay. On open it shows the checkpoint button only when a save exists for the
 * active scene, and selects the default control. Back and Resume both unpause through GameManager
 * before hiding. Codex and Options open on top of it through the menu stack.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : SimpleMenu<PauseMenu>
{
    public Button loadCheckpointButton;
    public GameObject defaultSelectable;

    /// <summary>
    /// ChaptersMenu.OnBackPressed calls this to restore focus here when the chapter list closes.
    /// </summary>
    public void SelectDefault()
    {
        defaultSelectable.GetComponent<Selectable>().Select();
    }

    protected override void OnOpen()
    {
        loadCheckpointButton.gameObject.SetActive(Save.SaveExistsForActiveScene);
        defaultSelectable.GetComponent<Selectable>().Select();
    }

    public override void OnBackPressed()
    {
        GameManager.instance.Unpause();
        SimpleMenu<PauseMenu>.Hide();
    }

    public void OnResumePressed()
    {
        GameManager.instance.Unpause();
        SimpleMenu<PauseMenu>.Hide();
    }

    public void OnLoadLastCheckpointPressed()
    {
        GameManager.instance.RestartFromLatestCheckpoint();
    }

    public void OnRestartLevelPressed()
    {
        GameManager.instance.RestartLevel();
    }

    public void OnCodexPressed()
    {
        Menu<Codex>.Open();
    }

    public void OnOptionsPressed()
    {
        Menu<OptionsTabbedMenu>.Open();
    }

    public void OnExitToMainMenuPressed()
    {
        GameManager.instance.BackToMainMenu();
    }
}
