/*
 * Replaces the current scene with "CutsceneIntro" when its one public method is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpenIntroCutsceneScene : MonoBehaviour
{
    public void OpenIntroCutsceneSceneFunction()
    {
        SceneManager.LoadScene("CutsceneIntro");
    }
}
