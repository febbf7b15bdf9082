/*
 * Fills a TextMeshPro text with the translation of localizationKey, using InputSystem's fallback
 * font for non-English languages and optionally adding quotes. Init caches the text component and
 * its editor font once and is called from both Start and Localize, so other scripts can set the
 * key and call Localize before Start. Localize translates at once when
 * SteamworksManager.QueryCompleted is set, otherwise LocalizeRoutine checks it each frame, and
 * Start subscribes to LocalizationChanged when it finds a key.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using TMPro;
using UnityEngine;

public class LocalizeTextMeshProText : MonoBehaviour
{
    public string localizationKey;
    public bool addQuotationMarks;

    public TMP_Text TmpText { get; private set; }

    private TMP_FontAsset defaultFont;

    bool localizationRunning;

    private bool initialized;

    private void Init()
    {
        if (initialized)
            return;

        TmpText = GetComponent<TMP_Text>();
        defaultFont = TmpText.font;
        initialized = true;
    }

    public void Start()
    {
        Init();

        // With no key at Start the component neither localizes nor subscribes; code that fills the
        // key later must call Localize itself, as MissionReportCanvas does, and that canvas's
        // instance, set in its Awake, suppresses this log.
        if (localizationKey.Length == 0)
        {
            // Don't show this log message in main menu because notes are created dynamically using this component
            if (!MissionReportCanvas.instance)
                Debug.LogError(string.Format("Missing localizationKey for {0} / {1}", transform.parent.name, transform.name));
            return;
        }

        Localize();
        LocalizationManager.LocalizationChanged += Localize;
    }

    public void OnDestroy()
    {
        LocalizationManager.LocalizationChanged -= Localize;
    }

    public void Localize()
    {
        Init();

        if (SteamworksManager.QueryCompleted)
        {
            var localizedText = LocalizationManager.Localize(localizationKey);
            // An empty or missing translation leaves the previous text and font untouched.
            if (string.IsNullOrEmpty(localizedText))
            {
                Debug.LogError(string.Format("Missing localized text for key: {0}", localizationKey));
                return;
            }

            if (LocalizationManager.Language == "English")
                TmpText.font = defaultFont;
            else if (InputSystem.instance)
                TmpText.font = InputSystem.instance.fallbackFont;

            // Quotes are added only if the translation doesn't already start with one: Hello
            // becomes "Hello", while "Hello" stays as it is.
            if (addQuotationMarks && !localizedText.StartsWith("\""))
                localizedText = string.Format("\"{0}\"", localizedText);

            TmpText.text = localizedText;
        }
        else
        {
            // Calls made while waiting start no second routine; the pending one reads
            // localizationKey only after the flag turns on, so the latest key is used.
            if (!localizationRunning)
                StartCoroutine("LocalizeRoutine");
        }
    }

    IEnumerator LocalizeRoutine()
    {
        localizationRunning = true;
        while (!SteamworksManager.QueryCompleted)
        {
            yield return null;
        }

        var localizedText = LocalizationManager.Localize(localizationKey);
        if (string.IsNullOrEmpty(localizedText))
        {
            Debug.LogError(string.Format("Missing localized text for key: {0}", localizationKey));
            yield break;
        }

        if (LocalizationManager.Language == "English")
            TmpText.font = defaultFont;
        else if (InputSystem.instance)
            TmpText.font = InputSystem.instance.fallbackFont;

        if (addQuotationMarks && !localizedText.StartsWith("\""))
            localizedText = string.Format("\"{0}\"", localizedText);

        TmpText.text = localizedText;

        localizationRunning = false;
    }
}
