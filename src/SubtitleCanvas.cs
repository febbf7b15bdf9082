/*
 * Subtitle HUD that looks up a localization key and shows the text, or hides and clears it.
 */
using Assets.SimpleLocalization;
using TMPro;

public class SubtitleCanvas : HUDBase
{
    public TMP_Text subtitleText;

    public static SubtitleCanvas instance;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        // Subtitles start hidden and empty.
        HideSubtitles();
    }

    public void ShowSubtitles(string text)
    {
        // Takes a localization key; when the lookup returns null nothing changes and any subtitle
        // already on screen stays.
        if(LocalizationManager.Localize(text) == null)
		{
            return;
		}

        subtitleText.text = LocalizationManager.Localize(text);
        subtitleText.gameObject.SetActive(true);
    }

    public void HideSubtitles()
    {
        subtitleText.text = string.Empty;
        subtitleText.gameObject.SetActive(false);
    }
}
