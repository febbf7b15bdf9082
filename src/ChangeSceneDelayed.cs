/*
 * Switches to another scene after a delay, either loading it directly when the delay ends or
 * starting an asynchronous load in Start and only letting it activate when the delay ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeSceneDelayed : MonoBehaviour
{
    public float timeToWait;
    public string sceneToLoad;
    public bool useAsync;
    AsyncOperation sceneLoadOperation;

    void Start()
    {
        if (useAsync)
        {
            // This priority is global and affects all background loads, not only this one.
            Application.backgroundLoadingPriority = ThreadPriority.Low;
            sceneLoadOperation = SceneManager.LoadSceneAsync(sceneToLoad);
            // The load carries on in the background but the scene does not activate until
            // ChangeScene sets this back to true.
            sceneLoadOperation.allowSceneActivation = false;
        }

        // Invoked by method name, so renaming ChangeScene breaks the call; Invoke counts scaled
        // time, so timeScale affects timeToWait.
        Invoke("ChangeScene", timeToWait);
    }

    void ChangeScene()
    {
        if (useAsync)
        {
            sceneLoadOperation.allowSceneActivation = true;
        }
        else
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
