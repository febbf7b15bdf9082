/*
 * Loads localization data in Awake, then in Start maps the inspector enum to the language name
 * string that LocalizationManager.Language takes.
 */
using Assets.SimpleLocalization;
using UnityEngine;

public class LocalizationTest : MonoBehaviour
{
    public LocalizationLanguage localizationLanguage;
    public enum LocalizationLanguage { English, German, Russian, Finnish}
    void Awake()
    {
        LocalizationManager.Read();
    }

    void Start()
    {
        switch (localizationLanguage)
        {
            case LocalizationLanguage.English:
                LocalizationManager.Language = "English";
                break;
            case LocalizationLanguage.German:
                LocalizationManager.Language = "German";
                break;
            case LocalizationLanguage.Russian:
                LocalizationManager.Language = "Russian";
                break;
            case LocalizationLanguage.Finnish:
                LocalizationManager.Language = "Finnish";
                break;
            // Not reached by the four declared values; any other enum value cast in falls back to
            // English.
            default:
                LocalizationManager.Language = "English";
                break;
        }
    }
}
