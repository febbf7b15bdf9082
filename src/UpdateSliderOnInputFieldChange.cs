/*
 * Pushes a typed number from the input field into the slider, and resets both to the slider's
 * minimum when the text does not parse.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpdateSliderOnInputFieldChange : MonoBehaviour
{
    public Slider slider;
    public TMP_InputField inputField;

    public void OnInputFieldChanged()
    {
        float value;
        // float.TryParse without a culture uses the current culture's decimal separator.
        bool parseSuccessful = float.TryParse(inputField.text, out value);

        if (parseSuccessful)
        {
            // Slider.value clamps to the slider's range, so out-of-range numbers land on min or
            // max.
            slider.value = value;
        }
        else
        {
            slider.value = slider.minValue;
            // With a minimum of 0, text such as "abc" is replaced by "0.00".
            inputField.text = slider.value.ToString("F2");
        }
    }
}
