/*
 * Writes the slider's value into the text field with two decimals whenever it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpdateSliderValueText : MonoBehaviour
{
    public TMP_InputField valueText;
    public Slider slider;
    
    public void OnValueChanged()
    {
        // A value of 0.5 shows as "0.50", formatted in the current culture.
        valueText.text = slider.value.ToString("F2");
    }
}
