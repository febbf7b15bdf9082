/*
 * Persists across scenes and sets Application.targetFrameRate after each scene load: -1 when a
 * GameManager instance exists, otherwise 60. The subscription follows OnEnable and OnDisable, so a
 * disabled component stops changing the rate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetTargetFrameRate : MonoBehaviour
{
    public static SetTargetFrameRate instance;
    public int targetFrameRate = 60;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(this);
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void ChangeTargetFrameRate(int targetFrameRate)
    {
        this.targetFrameRate = targetFrameRate;
        Application.targetFrameRate = targetFrameRate;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (GameManager.instance)
        {//cap to monitor's refresh rate
            // -1 leaves frame pacing to the platform default instead of a fixed cap.
            targetFrameRate = -1;
        }
        else
        {
            targetFrameRate = 60;
        }

        Application.targetFrameRate = targetFrameRate;

        Debug.Log("Scene: " + scene.name + "\ntargetFrameRate: " + targetFrameRate);
    }
}
