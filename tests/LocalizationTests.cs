/*
 * Checks localization against a language added like a workshop item: a folder holding a key table
 * and a subtitle file. UI Text and TextMeshPro labels must show the active language's strings and
 * change as soon as LocalizationManager.Language is set. A key the table lacks must still show a
 * text and log an error. A subtitle displayer must switch to the fallback font for that language,
 * show each cue only inside its time span, and get its English font back on switching back.
 */
using System.IO;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests : GameTest
{
    /// <summary>A second language, as a workshop item brings one: its table and a subtitle file.</summary>
    string AddTestLanguage()
    {
        // The folder name is the language name later assigned to LocalizationManager.Language.
        string folder = Path.Combine(dataPath, "workshop", "Testish");
        Directory.CreateDirectory(folder);
        // Only Menu.On and Menu.Off get rows, so Menu.Windowed has no translation in this
        // language.
        File.WriteAllText(Path.Combine(folder, "Localization.csv"), "Key,Text\nMenu.On,Ohn\nMenu.Off,Ohff\n");
        // Two cues: "First line" from 1 s to 2 s and "Second line" from 3 s to 4 s.
        File.WriteAllText(Path.Combine(folder, "intro.srt"),
            "1\n00:00:01,000 --> 00:00:02,000\nFirst line\n\n2\n00:00:03,000 --> 00:00:04,000\nSecond line\n");
        LocalizationManager.AddWorkshopPath(Path.Combine(dataPath, "workshop"));
        return folder;
    }

    [Fact]
    public void TextsShowTheTableAndFollowALanguageSwitch()
    {
        AddTestLanguage();
        Make<SteamworksManager>("Steam");
        Text text = null;
        TMP_Text tmp = null, untranslated = null;
        Engine.Batch(() =>
        {
            text = Make<Text>("Label");
            text.gameObject.AddComponent<LocalizedText>().LocalizationKey = "Menu.On";
            tmp = Make<TextMeshProUGUI>("Tmp");
            tmp.gameObject.AddComponent<LocalizeTextMeshProText>().localizationKey = "Menu.Off";
            untranslated = Make<TextMeshProUGUI>("Untranslated");
            untranslated.gameObject.AddComponent<LocalizeTextMeshProText>().localizationKey = "Menu.Windowed";
        });
        Engine.Run(0.2f);
        Assert.Equal("On", text.text);
        Assert.Equal("Off", tmp.text);

        // No frame is stepped after the switch, so the labels must update within the setter.
        LocalizationManager.Language = "Testish";
        Assert.Equal("Ohn", text.text);
        Assert.Equal("Ohff", tmp.text);
        Assert.Equal("Windowed", untranslated.text);
        // The missing key shows "Windowed" and is reported in Debug.errors.
        Assert.Contains("Missing localized text for key: Menu.Windowed", Debug.errors);
    }

    [Fact]
    public void SubtitleFileOfTheLanguageIsShownCueByCueInTheLanguagesFont()
    {
        AddTestLanguage();
        Make<SteamworksManager>("Steam");
        var englishFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
        SubtitleDisplayer displayer = null;
        Engine.Batch(() =>
        {
            Make<Rewired.InputManager>("Rewired");
            Make<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>("EventSystem");
            // This fallback font is the one the displayer must use for the added language.
            Make<InputSystem>("Input").fallbackFontShadowed = ScriptableObject.CreateInstance<TMP_FontAsset>();
            displayer = Make<SubtitleDisplayer>("Subtitles");
            displayer.Text = Make<TextMeshProUGUI>("Text");
            displayer.Text2 = Make<TextMeshProUGUI>("Shadow");
            displayer.Text.font = displayer.Text2.font = englishFont;
            displayer.gameObject.AddComponent<LocalizeSubtitleDisplayer>().fileName = "intro.srt";
        });
        Engine.Run(0.2f);
        LocalizationManager.Language = "Testish";
        Assert.Equal(InputSystem.instance.fallbackFontShadowed, displayer.Text.font);
        Assert.Equal(InputSystem.instance.fallbackFontShadowed, displayer.Text2.font);

        // Checks fall 0.3, 1.3, 2.3, 3.3 and 4.8 s after the switch, each well inside a gap or a
        // cue. The shadow text follows the main text.
        Engine.Run(0.3f);
        Assert.Equal("", displayer.Text.text);
        Engine.Run(1f);
        Assert.Equal("First line", displayer.Text.text);
        Assert.Equal("First line", displayer.Text2.text);
        Engine.Run(1f);
        Assert.Equal("", displayer.Text.text);
        Engine.Run(1f);
        Assert.Equal("Second line", displayer.Text.text);
        Engine.Run(1.5f);
        Assert.Equal("", displayer.Text.text);

        // Returning to English restores the font the displayer was given.
        LocalizationManager.Language = "English";
        Assert.Equal(englishFont, displayer.Text.font);
    }
}
