/*
 * Preloads MainScene in the background after any start fade, shows a ready prompt, and waits for
 * Space before fading out and activating the scene. Update only flips sceneChanging, and the
 * coroutine does the loading and switching.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroManager : MonoBehaviour
{
    public GameObject loadingReadyText;
    private AsyncOperation sceneLoad;
    public ScreenFade screenFade;
    private bool sceneChanging;
    private WaitForSeconds waitFadeTime;
    
    private void Start()
    {
        waitFadeTime = new WaitForSeconds(screenFade.fadeTime);
        StartCoroutine("LoadingLoop");
    }

    private void Update()
    {
        if (!sceneChanging)
        {
            if (loadingReadyText.activeInHierarchy)
            {
                if (Input.GetKeyUp(KeyCode.Space))
                {
                    sceneChanging = true;
                }
            }
        }
    }

    IEnumerator LoadingLoop()
    {
        if (screenFade.fadeOnStart)
        {
            yield return waitFadeTime;
        }
        
        sceneLoad = SceneManager.LoadSceneAsync("MainScene", LoadSceneMode.Single);
        sceneLoad.allowSceneActivation = false;

        // With activation held back, Unity's async load stops reporting progress at 0.9, so this
        // waits until loading is done short of activation.
        while (!Mathf.Approximately(sceneLoad.progress, 0.9f))
        {
            yield return null;
        }

        loadingReadyText.SetActive(true);

        while (!sceneChanging)
        {
            yield return null;
        }
        
        screenFade.FadeOut();
        
        yield return waitFadeTime;
        
        // Activation waits until the fade-out has had its full time.
        sceneLoad.allowSceneActivation = true;
    }
}
