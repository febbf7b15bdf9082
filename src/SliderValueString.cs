/*
 * Keeps a TMP input field and a slider in step: slider changes show the value rounded to two
 * decimals, and a finished edit parses the text back into the slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SliderValueString : MonoBehaviour
{
    public Slider slider;
    public TMP_InputField tmpInput;
    private float newValue;

    public void SliderValueChanged()
    {
        // Round decimals 100
        newValue = Mathf.Round(slider.value * 100f) / 100f;

        // Set TMP value
        tmpInput.text = newValue.ToString();
    }

    /// <summary>
    /// Empty text shows the slider minimum without changing the slider; unparsable text is logged
    /// and left in the field.
    /// </summary>
    public void StringValueEndEdit()
    {
        // If empty
        if (tmpInput.text.Length == 0)
            tmpInput.text = slider.minValue.ToString();
        else
        {
            // Try to convert string to float
            if (float.TryParse(tmpInput.text, out newValue))
                slider.value = newValue;
            else
                Debug.LogError("Invalid value!");
        }
    }
}
