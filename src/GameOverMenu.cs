/*
 * Game-over screen that selects its default control on open and passes restart, checkpoint reload
 * and exit to GameManager.
 */
using UnityEngine;

public class GameOverMenu : SimpleMenu<GameOverMenu>
{
    public GameObject defaultSelectable;

    protected override void OnOpen()
    {
        defaultSelectable.GetComponent<UnityEngine.UI.Selectable>().Select();
    }

    /// <summary>
    /// Left empty, so Back or Pause cannot dismiss this screen.
    /// </summary>
    public override void OnBackPressed()
    {
    }

    public void OnLoadLastCheckpointPressed()
    {
        GameManager.instance.RestartFromLatestCheckpoint();
    }
    
    public void OnRestartLevelPressed()
    {
        GameManager.instance.RestartLevel();
    }

    public void OnExitToMainMenuPressed()
    {
        GameManager.instance.BackToMainMenu();
    }
}
