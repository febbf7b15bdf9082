using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
	[Header("Prefabs")]
	public GameObject tutorialCanvasPrefab;
	TutorialCanvas tutorialCanvas;

	bool initialized = false;

	/// <summary>
	/// Assigned in Initialize, not Awake, so stays null until Initialize has run.
	/// </summary>
	public static TutorialManager instance;

    Queue<string> tutorialQueue = new Queue<string>();

    // keeping track if the cavas is open since we wanna sometimes wait for player input
    bool tutorialVisible = false;

    // Tutorial data stored in a scriptable object :)
    TutorialDataSO tutorialDataSO; // Loaded from resources folder

    [Header("Sound Effects")]
    public AudioClip newTutorialSound;
    AudioSource audioSource;

    void Update()
    {
        if (!initialized) return;
        // wait for player existance
        if (!Player.instance) return;

		// Use advances the queue; with nothing queued it hides the canvas.
		if (InputSystem.instance.playerRewired.GetButtonDown("Use"))
		{
			ShowNextTutorial();
		}
        // Shows the next queued tutorial automatically only while none is visible.
        if (tutorialQueue.Count > 0 && !tutorialVisible)
        {
            ShowNextTutorial();
        }
    }

    /// <summary>
    /// Must run before AddNewTutorial, which reads the loaded tutorial data.
    /// </summary>
    public void Initialize()
    {
        audioSource = GetComponent<AudioSource>();
        // loading from resources folder and instead of search pass the SO as a return
        tutorialDataSO = (TutorialDataSO)Resources.Load("TutorialData", typeof(TutorialDataSO));

		tutorialCanvas = Instantiate(tutorialCanvasPrefab).GetComponent<TutorialCanvas>();
		tutorialCanvas.gameObject.SetActive(false);

		instance = this;
		initialized = true;
	}

	public void AddNewTutorial(string id)
    {
        // Ids not listed in the tutorial data are dropped silently.
        if (tutorialDataSO.VerifyTutorialId(id))
        {
            tutorialQueue.Enqueue(id);
        }
    }

    void ShowNextTutorial()
    {
        if (tutorialQueue.Count > 0)
        {
            string id = tutorialQueue.Dequeue();
            // Localization keys follow "Tutorial.<id>_title" and "Tutorial.<id>_content".
            tutorialCanvas.titleText.text = Assets.SimpleLocalization.LocalizationManager.Localize("Tutorial." + id + "_title");
            tutorialCanvas.contentText.text = Assets.SimpleLocalization.LocalizationManager.Localize("Tutorial." + id + "_content");
            tutorialVisible = true;
            tutorialCanvas.gameObject.SetActive(true);

            // make it small poppy again, for feels'
            tutorialCanvas.Next();

            if (newTutorialSound)
            {
                // Stopping first restarts the sound if a previous one is still playing.
                audioSource.Stop();
                audioSource.clip = newTutorialSound;
                audioSource.Play();
            }

        }
        else // No tutorials to show
        {
            tutorialVisible = false;
            tutorialCanvas.gameObject.SetActive(false);
        }
    }
}
