/*
 * Represents one chapter entry in a menu. It toggles a lock overlay together with the button's
 * interactability, and shows or hides a SpyScore label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class Chapter : MonoBehaviour
{
    public string sceneName;
    public Button button;
    public GameObject lockGameObject;
    public GameObject spyscorePanel;
    public TMP_Text spycore;

    public void Unlock()
    {
        lockGameObject.SetActive(false);
        button.interactable = true;
    }
    public void Lock()
    {
        lockGameObject.SetActive(true);
        button.interactable = false;
    }

    public void ShowSpyScore(string spyScore)
    {
        spyscorePanel.SetActive(true);
        // TextMeshPro rich text: "TM" is set as superscript and the score is drawn at size 82
        // after a space.
        spycore.text = "SpyScore<sup>TM</sup>"+ "<size=82>"+ " " + spyScore + "</size>";
    }

    public void HideSpyScore()
    {
        // Unity's bool conversion on the object skips hiding when no panel is assigned or it has
        // been destroyed.
        if (spyscorePanel)
        {
            spyscorePanel.SetActive(false);
        }
    }
}
