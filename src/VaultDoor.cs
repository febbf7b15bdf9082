/*
 * Opens the vault and starts the level exit: fade-out, objective completion, sound and door
 * animation, mission report save and level-finished notice. One second later ChangeScene stores
 * and unlocks the target level, then loads the mission report scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VaultDoor : InteractableItem
{
    [SerializeField] string sceneToLoad;
    [SerializeField] private Animator animator;

	[Header("Sound Effects")]
	public AudioClip activationSound;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }
    public void OpenDoor()
    {
        //Fade out
        FaderCanvas.instance.FadeOut(1f);
        // The objective is added right before it is completed, so completion works even when it
        // was never listed.
        ObjectiveSystem.instance.AddObjective("office.enter_vault");
        ObjectiveSystem.instance.CompleteObjective("office.enter_vault",
        false);
        animator.SetTrigger("ChangeLevel");
        if (audioSource && activationSound)
        {
            audioSource.clip = activationSound;
            audioSource.Play();
        }

        //Collect mission data
        if (MissionReportTracker.instance)

        {
            MissionReportTracker.instance.SaveMissionReportData();
        }

        if (OfficeManager.instance)

        {
            OfficeManager.instance.LevelFinished();
        }
        //Load next level
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		// The one-second delay matches the length of the fade-out started above.
		Invoke("ChangeScene", 1f);
    }

    public void ChangeScene()
    {
        // The target scene is handed on through PlayerPrefs, and the report scene is loaded in
        // place of the target.
        PlayerPrefs.SetString("NextLevel", sceneToLoad);
        LevelProgressSerialization.UnlockLevel(sceneToLoad);
        SceneManager.LoadSceneAsync("MissionReportScene");
    }
}
