/*
 * Feeds a SubtitleDisplayer with the subtitle file for the current language and swaps its two text
 * fonts: the editor fonts for English, InputSystem's shadowed fallback font otherwise. Localize
 * runs from Awake and on every LocalizationChanged event. It reads the file at once when
 * SteamworksManager.QueryCompleted is set; otherwise it starts LocalizeRoutine, which checks that
 * flag each frame and then does the same read.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;

/// <summary>
/// Basically just hack that sets Subtitle added text from translations files from 
/// </summary>
public class LocalizeSubtitleDisplayer : MonoBehaviour
{
    public string fileName;
    public SubtitleDisplayer subDisplayer;

    bool localizationRunning;
    /// <summary>
    /// Captured in Awake before any swap, so switching back to English restores the editor fonts.
    /// </summary>
    TMP_FontAsset defaultFont, defaultFont2;

    /// <summary>
    /// Keeps the fonts from the editor for English, then loads the subtitle file for the current
    /// language.
    /// </summary>
    public void Awake()
    {
        // Falls back to a SubtitleDisplayer on the same object when none is assigned.
        if (!subDisplayer)
            subDisplayer = GetComponent<SubtitleDisplayer>();
        defaultFont = subDisplayer.Text.font;
        defaultFont2 = subDisplayer.Text2.font;

        Localize();
        // Subscribed after the first Localize; OnDestroy removes it so the static event holds no
        // destroyed component.
        LocalizationManager.LocalizationChanged += Localize;
    }

    public void OnDestroy()
    {
        LocalizationManager.LocalizationChanged -= Localize;
    }

    private void Localize()
    {
        // Change font
        if (LocalizationManager.Language != "English")
        {
            // Without an InputSystem in the scene, non-English subtitles keep their current fonts.
            if (InputSystem.instance)
            {
                subDisplayer.Text.font = InputSystem.instance.fallbackFontShadowed;
                subDisplayer.Text2.font = InputSystem.instance.fallbackFontShadowed;
            }
        }
        else
        {
            subDisplayer.Text.font = defaultFont;
            subDisplayer.Text2.font = defaultFont2;
        }

        if (SteamworksManager.QueryCompleted)
        {
            var path = LocalizationManager.GetTranslationPath();
            if (!System.IO.Directory.Exists(path))
            {
                Debug.LogError(string.Format("Directory.Exists({0}) = false", path));
                return;
            }

            // The file is read from the translation path plus "/" plus fileName; a missing
            // directory or file logs an error and leaves the previous subtitle in place.
            if (!System.IO.File.Exists(path + "/" + fileName))
            {
                var name = path + "/" + fileName;
                Debug.LogError(string.Format("File.Exists({0}) = false", name));
                return;
            }

            var subtitle = System.IO.File.ReadAllText(path + "/" + fileName, System.Text.Encoding.UTF8);
            subDisplayer.Subtitle = subtitle;
            return;
        }
        
        // The flag keeps language changes during the wait from starting more routines; the running
        // one reads the translation path only once the flag turns on.
        if (!localizationRunning)
          StartCoroutine("LocalizeRoutine");
    }

    IEnumerator LocalizeRoutine()
    {
        localizationRunning = true;
        while (!SteamworksManager.QueryCompleted)
        {
            yield return null;
        }

        var path = LocalizationManager.GetTranslationPath();
        if (!System.IO.Directory.Exists(path))
        {
            Debug.LogError(string.Format("Directory.Exists({0}) = false", path));
            yield break;
        }

        if (!System.IO.File.Exists(path + "/" + fileName))
        {
            var name = path + "/" + fileName;
            Debug.LogError(string.Format("File.Exists({0}) = false", name));
            yield break;
        }

        var subtitle = System.IO.File.ReadAllText(path + "/" + fileName, System.Text.Encoding.UTF8);
        subDisplayer.Subtitle = subtitle;

        localizationRunning = false;
    }
}
