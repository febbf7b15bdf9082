/*
 * Holds two small wrappers over TextMeshPro labels for a character grid. GridElement pairs a label
 * with its button and keeps a stored character separate from what is shown. AnswerElement holds a
 * label, the id of its correct answer and a solved flag.
 */
using TMPro;
using UnityEngine;

public class GridElement
{
    public readonly GameObject gameObject;
    public readonly Transform transform;
    private readonly TextMeshProUGUI tmpText;
    public readonly HGCharGrid_Button buttonScript;

    private string character;
    public bool locked;

    public GridElement(TextMeshProUGUI tmpText, HGCharGrid_Button buttonScript, char character)
    {
        // gameObject and transform come from the button script, so they refer to the button's
        // object, not the label's.
        this.gameObject = buttonScript.gameObject;
        this.transform = buttonScript.transform;
        this.tmpText = tmpText;
        this.buttonScript = buttonScript;
        this.character = character.ToString();
    }

    /// <summary>
    /// Only the stored value changes here. The label shows it only after the parameterless
    /// SetCharacter runs.
    /// </summary>
    public void ChangeCharacter(string newChar)
    {
        character = newChar;
    }

    public void SetCharacter() => tmpText.text = character;

    /// <summary>
    /// Writes straight to the label and leaves the stored character alone, so SetCharacter() can
    /// later restore it.
    /// </summary>
    public void SetCharacter(char newChar) => tmpText.text = newChar.ToString();
    public void SetColor(Color clr) => tmpText.color = clr;
}

public class AnswerElement
{
    public readonly TextMeshProUGUI tmpText;
    public int correctId;
    public bool solved;

    public AnswerElement(TextMeshProUGUI tmpText)
    {
        this.tmpText = tmpText;
    }

    public void SetCharacter(char newChar) => tmpText.text = newChar.ToString();
    public void SetColor(Color clr) => tmpText.color = clr;
}
