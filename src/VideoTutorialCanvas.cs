/*
 * Shows one named tutorial object on a canvas that stays hidden until needed, and closes it on
 * Continue or the "Skip Dialogue" button. Each GameObjectToTutorialName pairs a name with the
 * object to show. ShowTutorial activates the first pair whose name matches exactly, then the
 * canvas; OnContinuePressed switches every tutorial object and the canvas off. TutorialOpen
 * reports whether a tutorial is showing.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameObjectToTutorialName
{
    public string tutorialName;
    public GameObject tutorialGameObject;
}

public class VideoTutorialCanvas : HUDBase {
    public static VideoTutorialCanvas instance;
    public GameObjectToTutorialName[] tutorials;
    public bool TutorialOpen { get; private set;}

    protected override void Awake() {
        base.Awake();
        instance = this;
        // The instance is registered before the canvas hides itself, so other scripts can still
        // reach it; Update only runs while the canvas is active.
        gameObject.SetActive(false);
    }

    void Update()
    {
        // The skip input is checked only while a tutorial is on screen, since the canvas is
        // otherwise inactive.
        if (InputSystem.instance.playerRewired.GetButtonDown("Skip Dialogue"))
        {
            OnContinuePressed();
        }
    }

    public void ShowTutorial(string tutorialName)
    {
        bool found = false;
        foreach (GameObjectToTutorialName gameObjectToTutorialName in tutorials)
        {
            // The name match is exact and case-sensitive, and the first match wins.
            if (gameObjectToTutorialName.tutorialName == tutorialName)
            {
                found = true;
                gameObjectToTutorialName.tutorialGameObject.SetActive(true);
                break;
            }
        }
        // An unknown name is logged and leaves the canvas hidden and TutorialOpen unchanged.
        if (!found)
        {
            Debug.LogError("MISSING TUTORIAL: " + tutorialName);
            return;
        }
        TutorialOpen = true;
        gameObject.SetActive(true);
    }

    public void OnContinuePressed()
    {
        TutorialOpen = false;

        // Disable all tutorials
        foreach (GameObjectToTutorialName gameObjectToTutorialName in tutorials)
        {
            gameObjectToTutorialName.tutorialGameObject.SetActive(false);
        }
        gameObject.SetActive(false);
    }
}
