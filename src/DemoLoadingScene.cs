/*
 * Shows the first loading screen, loads its scene in the background without activating it, and
 * switches only after the player presses Space and a fade-out ends. The LoadScene coroutine polls
 * ScreenFade's isFading flag and the spacePressed flag that Update sets.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoLoadingScene : MonoBehaviour {

    public GameObject loadingReadyText;
    public GameObject loadingPanel;

    private AsyncOperation sceneLoad;
    private ScreenFade screenFade;
    /// <summary>
    /// Never reset, so one press is enough.
    /// </summary>
    private bool spacePressed;
    [SerializeField]
    private LoadingScreen[] loadingScreens;


    private void Awake() {

        Application.backgroundLoadingPriority = ThreadPriority.Low;
        screenFade = FindObjectOfType<ScreenFade>();      
        // Hidden so Update ignores Space until loading completes.
        loadingReadyText.SetActive(false);
    }

    private void Start() {
        loadingScreens[0].screen.SetActive(true);
        StartCoroutine(LoadScene());
    }

    private void Update() {
        if(loadingReadyText.activeInHierarchy && Input.GetKeyDown(KeyCode.Space)) {
            spacePressed = true;
        }
    }

    IEnumerator LoadScene() {
        yield return null;

        while(screenFade.isFading) {
            yield return null;
        }

        sceneLoad = SceneManager.LoadSceneAsync(loadingScreens[0].scene);
        // Keeps the loaded scene inactive until the end of LoadScene releases it.
        sceneLoad.allowSceneActivation = false;

        // Wait until the asynchronous scene fully loads, has to be higher than 0.89f or won't work
        yield return null;
        // With activation held back, progress stops at 0.9, so reaching it means loading is done.
        while(!Mathf.Approximately(sceneLoad.progress, 0.9f)) {
            yield return null;
        }
        loadingReadyText.SetActive(true);
        loadingPanel.SetActive(false);

        while(!spacePressed) {
            yield return null;
        }

        screenFade.FadeOut();

        yield return null;

        while(screenFade.isFading) {
            yield return null;
        }

        print("Allowing scene to change");
        sceneLoad.allowSceneActivation = true;
    }
}
