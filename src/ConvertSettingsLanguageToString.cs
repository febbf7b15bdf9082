/*
 * On Start, replaces a stored language value of one character or less with "English" and saves the
 * settings.
 */
using UnityEngine;

public class ConvertSettingsLanguageToString : MonoBehaviour
{
    void Start()
    {
        var settings = SettingsSerialization.GetSettingsData();
        // Any value of length 0 or 1 counts as unset here; longer strings are left as they are.
        if(settings.language.Length <= 1)
        {
            settings.language = "English";
            SettingsSerialization.Write(settings);
        }
    }
}
