/*
 * Drives a loading scene. Awake shows only the LoadingScreen whose scene matches the stored
 * SceneToLoad. A coroutine then waits for the fade, loads that scene asynchronously with
 * activation held back, and shows the ready text once loading is done. It then waits for the
 * Select button, fades out, and only after that lets the new scene activate. Update turns the
 * button press into a flag that the coroutine polls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

[System.Serializable]
public class LoadingScreen
{
    public string scene;
    public GameObject screen;
}

public class LoadingScene : MonoBehaviour
{
    public GameObject loadingReadyText, loadingPanel;

    AsyncOperation sceneLoad = null;
    private ScreenFade screenFade;
    bool selectPressed = false;
    [SerializeField] LoadingScreen[] loadingScreens;

    string sceneToLoad;

    void Awake()
    {
        screenFade = FindObjectOfType<ScreenFade>();
        loadingReadyText.SetActive(false);
        // An empty or missing key falls back to OfficeScene in LoadScene.
        sceneToLoad = PlayerPrefs.GetString("SceneToLoad");

        foreach (LoadingScreen ls in loadingScreens)
        {
            if (ls.scene == sceneToLoad)
            {
                ls.screen.SetActive(true);
            }
            else
            {
                ls.screen.SetActive(false);
            }
        }
    }

    void Start()
    {
        StartCoroutine(LoadScene());
    }

    // Update is called once per frame
    void Update()
    {
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        // Presses count only while the ready text is shown, so an early press cannot skip the
        // wait.
        if (loadingReadyText.activeInHierarchy)
        {
            // Let player press button to transition to next screen/ to remvoe some stutters
            if (InputSystem.instance && InputSystem.instance.playerRewired.GetButtonDown("Select"))
            {
                selectPressed = true;
            }
        }

    }

    private IEnumerator LoadScene()
    {
        yield return null;

        while (screenFade.isFading)
        {
            yield return null;
        }

        //Begin to load the Scene you specify
        if (string.IsNullOrEmpty(sceneToLoad))
            sceneLoad = SceneManager.LoadSceneAsync("OfficeScene");
        else
            sceneLoad = SceneManager.LoadSceneAsync(sceneToLoad);
        //Don't let the Scene activate until you allow it to
        sceneLoad.allowSceneActivation = false;
        yield return null;

        // With allowSceneActivation false, progress stops at 0.9, so 0.9 marks a finished load
        // that is still waiting to activate.
        while (!Mathf.Approximately(sceneLoad.progress, 0.9f))
        {
            yield return null;
        }

        loadingReadyText.SetActive(true);
        loadingPanel.SetActive(false);
        while (!selectPressed)
        {
            yield return null;
        }

        // The scene activates only after this fade completes, so the switch happens behind a fully
        // faded screen.
        screenFade.FadeOut();
        yield return null;
        while (screenFade.isFading)
        {
            yield return null;
        }

        print("Allowing scene to change");
        sceneLoad.allowSceneActivation = true;
    }
}
