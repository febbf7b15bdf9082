/*
 * An options menu that keeps a working copy of the saved settings in currentSettings, edits it
 * from controller or keyboard input, and applies it to the screen, quality, audio mixer and
 * GameManager. Awake reads the available languages, and Start then loads the saved settings,
 * checks the language, localizes the label arrays and fills every control. Each frame, Update
 * either switches tabs through OptionsTabs or sends the rounded horizontal axis to the Change
 * method picked by activeTab (written by OptionsTabs) and currentOption (written by
 * OptionSelected). ApplySettingsButton saves and reloads the data, pushes it to the engine and
 * closes the menu.
 */
using Assets.SimpleLocalization;
using Rewired.Integration.UnityUI;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsTabbedMenu : SimpleMenu<OptionsTabbedMenu>
{
    /// <summary>
    /// Selected after every tab switch, so input continues from the first row of the new tab.
    /// </summary>
    public Button firstOptionRow;
    public Button defaultSelectable;  // usually first tab's button
    /// <summary>
    /// Target of the tab-switch buttons; its TabChange writes the new tab index back into
    /// activeTab.
    /// </summary>
    public OptionsTabs optionsTabs;

    [Header("UI ELEMENTS")]
    // Gameplay options
    [Header("Gameplay")]
    public Slider sensitivitySlider;
    public Slider fieldOfViewSlider;
    public TMP_Text crouchText;
    public TMP_Text invertYText;

    // Display options
    [Header("Display")]
    public TMP_Text languageText;
    public TMP_Text resolutionText;
    public TMP_Text displayModeText;
    public TMP_Text vsyncText;
    public Button[] languageButtons;  // set interactable in Awake()

    // Graphics options
    [Header("Graphics")]
    public TMP_Text detailLevelText;
    public TMP_Text vignetteText;
    public TMP_Text bloomText;
    public TMP_Text ssaoText;

    // Audio options
    [Header("Audio")]
    public Slider musicVolumeSlider;
    public Slider soundEffectsVolumeSlider;
    public Slider dialogueVolumeSlider;
    public Slider banterVolumeSlider;

    // Language
    private int currentLanguage;
    /// <summary>
    /// Replaced in Awake by the localization manager's list when that list is not empty; a position
    /// in this array is what currentLanguage holds.
    /// </summary>
    private string[] displayLanguageStrings = { "English" };  // stored here

    // Display
    private int currentResolution;
    /// <summary>
    /// Filled in Start with width and height only, so modes that differ just in refresh rate
    /// collapse into one entry under Distinct.
    /// </summary>
    private Resolution[] supportedResolutions;
    private int currentDisplayMode;
    /// <summary>
    /// Indexed by the saved displayMode: 0, 1 and 2 match the windowed, exclusive and borderless
    /// cases in ApplySettings, and Start overwrites the texts with localized names.
    /// </summary>
    private string[] displayModeStrings = { "Windowed", "Fullscreen", "Borderless Fullscreen" };
    private int currentDisplay;

    // Graphics
    private int currentDetailLevel;
    /// <summary>
    /// Indexed by the saved detailLevel, which ApplySettings passes unchanged to
    /// QualitySettings.SetQualityLevel; Start overwrites the texts with localized names.
    /// </summary>
    private string[] detailLevelStrings = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
    private int currentTextureQuality;

    // Extra
    private float waitedTime;
    public int activeTab;
    /// <summary>
    /// Set from the axis in Update; when it is false, a Change method skips the delay and acts at
    /// once.
    /// </summary>
    private bool usingController;
    private SettingsData currentSettings;
    /// <summary>
    /// -1 means no row has reported itself yet, and Update ignores the axis until OptionSelected
    /// gives an id.
    /// </summary>
    private int currentOption = -1;

    protected override void Awake()
    {
        // Determine languages here and not in Start, or else the first element can show a missing language flag
        string[] languages = LocalizationManager.GetLanguages();
        // With no languages found, the "English" default and the buttons' interactable state stay
        // as they are.
        if (languages.Length > 0)
        {
            displayLanguageStrings = languages;

            // Only set first element interactable if there is more than one language option
            foreach (var button in languageButtons)
                button.interactable = languages.Length > 1;
        }
        else
        {
            Debug.LogError("Couldn't find any translations!");
        }

        base.Awake();
    }

    /// <summary>
    /// The id is a row position from 0 to 3 within the active tab, read by the inner switches of
    /// ChangeSettingWithGamepadOrKeyboard; it is not cleared on a tab change.
    /// </summary>
    public void OptionSelected(int id)
    {
        currentOption = id;
    }

    private void Start()
    {
        // Built before any settings are shown, because ApplyCurrentSettingsToUI looks up the saved
        // size in this array.
        supportedResolutions = Screen.resolutions.Select(resolution => new Resolution { width = resolution.width, height = resolution.height }).Distinct().ToArray();

        // Load current settings and apply them to UI
        LoadCurrentSettings();

        // Check if saved language still exists
        if (int.TryParse(currentSettings.language, out int _) || !Array.Exists(displayLanguageStrings, s => s == currentSettings.language))
        {
            // A language saved as a number, or one that is not in the available list, falls back
            // to English.
            currentSettings.language = "English";
            // Saved and applied here; ApplySettingsButton would read the sliders before they show the
            // settings and close this menu in its own Start.
            SettingsSerialization.SaveSettingsData(currentSettings);
            LocalizationManager.Language = currentSettings.language;
        }

        // Get localized names
        displayModeStrings[0] = LocalizationManager.Localize("Menu.Windowed");
        displayModeStrings[1] = LocalizationManager.Localize("Menu.Fullscreen");
        displayModeStrings[2] = LocalizationManager.Localize("Menu.Borderless");
        detailLevelStrings[0] = LocalizationManager.Localize("Menu.VeryLow");
        detailLevelStrings[1] = LocalizationManager.Localize("Menu.Low");
        detailLevelStrings[2] = LocalizationManager.Localize("Menu.Medium");
        detailLevelStrings[3] = LocalizationManager.Localize("Menu.High");
        detailLevelStrings[4] = LocalizationManager.Localize("Menu.VeryHigh");
        detailLevelStrings[5] = LocalizationManager.Localize("Menu.Ultra");

        ApplyCurrentSettingsToUI();
    }

    /// <summary>
    /// Replaces the working copy with the stored data, dropping any unapplied edits.
    /// </summary>
    private void LoadCurrentSettings()
    {
        Debug.Log("Load current settings");
        currentSettings = SettingsSerialization.GetSettingsData();
    }

    /// <summary>
    /// Every control is filled from currentSettings, and the step indices are synced so the Change
    /// methods continue from the shown values. The saved displayMode must be 0–2 and detailLevel
    /// 0–5, because they index the string arrays directly.
    /// </summary>
    private void ApplyCurrentSettingsToUI()
    {
        // Swap font if not English
        if (!LocalizationManager.Language.Equals("English"))
        {
            // Any language other than English switches these labels to the input system's fallback
            // font.
            crouchText.font = InputSystem.instance.fallbackFont;
            invertYText.font = InputSystem.instance.fallbackFont;
            vsyncText.font = InputSystem.instance.fallbackFont;
            vignetteText.font = InputSystem.instance.fallbackFont;
            bloomText.font = InputSystem.instance.fallbackFont;
            ssaoText.font = InputSystem.instance.fallbackFont;
            languageText.font = InputSystem.instance.fallbackFont;
            resolutionText.font = InputSystem.instance.fallbackFont;
            detailLevelText.font = InputSystem.instance.fallbackFont;
            displayModeText.font = InputSystem.instance.fallbackFont;
        }

        Debug.Log("Apply settings to UI");

        // Gameplay options
        sensitivitySlider.value = currentSettings.sensitivity;
        fieldOfViewSlider.value = currentSettings.fieldOfView;
        crouchText.text = currentSettings.crouchToggle ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        invertYText.text = currentSettings.invertY ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");

        // Display options
        languageText.text = currentSettings.language;
        // The rows step from the shown values, and Apply takes the language from its index.
        currentLanguage = Array.IndexOf(displayLanguageStrings, currentSettings.language);
        // Gives -1 when no supported entry matches the saved width and height, for example a saved
        // 1366 x 768 that is not in the list.
        currentResolution = Array.FindIndex(supportedResolutions, r => r.width == currentSettings.resolutionWidth && r.height == currentSettings.resolutionHeight);
        currentDisplayMode = currentSettings.displayMode;
        currentDetailLevel = currentSettings.detailLevel;
        // Built from the saved numbers rather than the list entry, so a size that is not in the
        // list is still shown.
        resolutionText.text = $"{currentSettings.resolutionWidth} X {currentSettings.resolutionHeight}";
        displayModeText.text = displayModeStrings[currentSettings.displayMode];
        vsyncText.text = currentSettings.vsync ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");

        // Graphics options
        detailLevelText.text = detailLevelStrings[currentSettings.detailLevel];
        vignetteText.text = currentSettings.vignette ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        bloomText.text = currentSettings.bloom ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        ssaoText.text = currentSettings.ssao ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");

        // Audio options
        musicVolumeSlider.value = currentSettings.musicVolume;
        soundEffectsVolumeSlider.value = currentSettings.soundEffectsVolume;
        dialogueVolumeSlider.value = currentSettings.dialogueVolume;
        banterVolumeSlider.value = currentSettings.randomBanterVolume;

        // Gameplay values go to the game only when a GameManager instance exists.
        if (GameManager.instance)
        {
            GameManager.instance.sensitivity = currentSettings.sensitivity;
            GameManager.instance.fov = currentSettings.fieldOfView;
            GameManager.instance.crouchToggle = currentSettings.crouchToggle;
            GameManager.instance.invertY = currentSettings.invertY;
        }
    }

    private void Update()
    {
        // RoundToInt turns the raw axis into a step: 0.6 gives 1, -0.4 gives 0, and -1 gives -1.
        int axisInput = Mathf.RoundToInt(InputSystem.instance.playerRewired.GetAxisRaw("Menu Horizontal"));

        // Check for tab switch
        if (InputSystem.instance)
        {
            // Selecting defaultSelectable first makes firstOptionRow change selection even if it
            // was already selected, so its select handling runs again. The return means the tab
            // press changes no setting in that frame.
            if (InputSystem.instance.playerRewired.GetButtonDown("Previous Tab"))
            {
                optionsTabs.PreviousTab();
                defaultSelectable.Select();
                firstOptionRow.Select();
                return;
            }
            else if (InputSystem.instance.playerRewired.GetButtonDown("Next Tab"))
            {
                optionsTabs.NextTab();
                defaultSelectable.Select();
                firstOptionRow.Select();
                return;
            }
        }

        if (currentOption < 0)
            return;

        // Held input is throttled. At 60 fps the 0.1 s delay is passed on about the seventh frame,
        // so a held stick changes a volume roughly every seventh frame.
        if (axisInput != 0)
        {
            usingController = true;
            ChangeSettingWithGamepadOrKeyboard(axisInput);
        }
        else
            usingController = false;
    }

    /// <summary>
    /// Maps the active tab (0 gameplay, 1 display, 2 graphics, 3 audio) and row 0–3 to one Change
    /// method; any other tab or row does nothing.
    /// </summary>
    private void ChangeSettingWithGamepadOrKeyboard(int dir)
    {
        switch (activeTab)  // Gameplay
        {
            case 0:
                switch (currentOption)
                {
                    // Sensitivity
                    case 0:
                        ChangeSensitivity(dir);
                        break;
                    // FOV
                    case 1:
                        ChangeFieldOfView(dir);
                        break;
                    // Crouch
                    case 2:
                        ChangeToggleCrouch(dir);
                        break;
                    // Invert Y
                    case 3:
                        ChangeInvertYAxis(dir);
                        break;
                    default:
                        break;
                }
                break;

            case 1:  // Display
                switch (currentOption)
                {
                    // Language
                    case 0:
                        ChangeLanguage(dir);
                        break;
                    // Resolution
                    case 1:
                        ChangeResolution(dir);
                        break;
                    // Display mode
                    case 2:
                        ChangeDisplayMode(dir);
                        break;
                    case 3:
                        ChangeVSync(dir);
                        break;
                    default:
                        break;
                }
                break;

            case 2:  // Graphics
                switch (currentOption)
                {
                    case 0:
                        ChangeDetailLevel(dir);
                        break;
                    case 1:
                        ChangeVignette(dir);
                        break;
                    case 2:
                        ChangeBloom(dir);
                        break;
                    case 3:
                        ChangeSSAO(dir);
                        break;
                    default:
                        break;
                }
                break;

            case 3:  // Audio
                switch (currentOption)
                {
                    case 0:
                        ChangeMusicVolume(dir);
                        break;
                    case 1:
                        ChangeSoundEffectsVolume(dir);
                        break;
                    case 2:
                        ChangeDialogueVolume(dir);
                        break;
                    case 3:
                        ChangeBanterVolume(dir);
                        break;
                    default:
                        break;
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Each accepted step moves the slider by 1 in the direction of dir.
    /// </summary>
    public void ChangeBanterVolume(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        banterVolumeSlider.value += dir;
        // Read back from the slider after the step, so the stored value is the one the slider kept
        // within its range.
        currentSettings.randomBanterVolume = banterVolumeSlider.value;
        waitedTime = 0;
    }
    public void ChangeDialogueVolume(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        dialogueVolumeSlider.value += dir;
        currentSettings.dialogueVolume = dialogueVolumeSlider.value;
        waitedTime = 0;
    }
    public void ChangeSoundEffectsVolume(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        soundEffectsVolumeSlider.value += dir;
        currentSettings.soundEffectsVolume = soundEffectsVolumeSlider.value;
        waitedTime = 0;
    }
    public void ChangeMusicVolume(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        musicVolumeSlider.value += dir;
        currentSettings.musicVolume = musicVolumeSlider.value;
        waitedTime = 0;
    }

    /// <summary>
    /// dir is not used here: either direction flips the flag.
    /// </summary>
    public void ChangeVignette(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        currentSettings.vignette = !currentSettings.vignette;

        vignetteText.text = currentSettings.vignette ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        waitedTime = 0;
    }

    public void ChangeBloom(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        currentSettings.bloom = !currentSettings.bloom;

        bloomText.text = currentSettings.bloom ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        waitedTime = 0;
    }

    public void ChangeSSAO(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        currentSettings.ssao = !currentSettings.ssao;

        ssaoText.text = currentSettings.ssao ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        waitedTime = 0;
    }

    /// <summary>
    /// Uses a longer 0.25 s delay and wraps at both ends: Ultra (5) + 1 becomes 6, which is the
    /// array length, so it goes to 0; 0 - 1 goes to 5.
    /// </summary>
    public void ChangeDetailLevel(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.25f)
                return;
        }

        currentDetailLevel += dir;

        if (currentDetailLevel >= detailLevelStrings.Length)
            currentDetailLevel = 0;
        else if (currentDetailLevel < 0)
            currentDetailLevel = detailLevelStrings.Length - 1;

        detailLevelText.text = detailLevelStrings[currentDetailLevel];

        currentSettings.detailLevel = currentDetailLevel;
        waitedTime = 0;
    }

    public void ChangeLanguage(int dir)
    {
        // The check and the index lookup run before the delay on every call, so currentLanguage
        // always follows the stored language string.
        if (!Array.Exists(displayLanguageStrings, s => s == currentSettings.language))
        {
            Debug.LogError("Missing language files for " + currentSettings.language);
            currentSettings.language = "English";
        }

        currentLanguage = Array.IndexOf(displayLanguageStrings, currentSettings.language);

        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.25f)
                return;
        }

        // With three languages, index 2 + 1 wraps to 0 and 0 - 1 wraps to 2.
        currentLanguage += dir;

        if (currentLanguage >= displayLanguageStrings.Length)
            currentLanguage = 0;
        else if (currentLanguage < 0)
            currentLanguage = displayLanguageStrings.Length - 1;

        languageText.text = displayLanguageStrings[currentLanguage];

        // Stored as the display string, which Start later checks against the available list;
        // ApplySettings reads the index instead.
        currentSettings.language = displayLanguageStrings[currentLanguage];
        waitedTime = 0;
    }

    public void ChangeVSync(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        currentSettings.vsync = !currentSettings.vsync;

        vsyncText.text = currentSettings.vsync ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        waitedTime = 0;
    }

    /// <summary>
    /// Wraps over the three modes: Borderless (2) + 1 goes back to Windowed (0).
    /// </summary>
    public void ChangeDisplayMode(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.2f)
                return;
        }

        currentDisplayMode += dir;

        if (currentDisplayMode >= displayModeStrings.Length)
            currentDisplayMode = 0;
        else if (currentDisplayMode < 0)
            currentDisplayMode = displayModeStrings.Length - 1;

        displayModeText.text = displayModeStrings[currentDisplayMode];

        currentSettings.displayMode = currentDisplayMode;
        waitedTime = 0;
    }

    public void ChangeResolution(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.2f)
                return;
        }

        // A saved size not in the list (index -1) steps to the first or the last entry.
        currentResolution += dir;

        // Wraps at both ends: with 8 entries, index 7 + 1 gives 0; from the unmatched -1, a step
        // of -1 gives -2 and so the last entry, 7.
        if (currentResolution >= supportedResolutions.Length)
            currentResolution = 0;
        else if (currentResolution < 0)
            currentResolution = supportedResolutions.Length - 1;

        resolutionText.text = $"{supportedResolutions[currentResolution].width} X {supportedResolutions[currentResolution].height}";

        // Only width and height are stored, because the list holds no refresh rates.
        currentSettings.resolutionWidth = supportedResolutions[currentResolution].width;
        currentSettings.resolutionHeight = supportedResolutions[currentResolution].height;
        waitedTime = 0;
    }

    /// <summary>
    /// Uses the shortest delay, 0.05 s, and the finest step, 0.01 per change.
    /// </summary>
    public void ChangeSensitivity(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.05f)
                return;
        }

        sensitivitySlider.value += dir * 0.01f;
        currentSettings.sensitivity = sensitivitySlider.value;
        waitedTime = 0;
    }
    public void ChangeFieldOfView(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        // Field of view moves one unit per accepted step.
        fieldOfViewSlider.value += dir;
        currentSettings.fieldOfView = fieldOfViewSlider.value;
        waitedTime = 0;
    }
    public void ChangeToggleCrouch(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        // dir is not used: either direction flips the crouch mode.
        currentSettings.crouchToggle = !currentSettings.crouchToggle;

        crouchText.text = currentSettings.crouchToggle ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        waitedTime = 0;
    }

    public void ChangeInvertYAxis(int dir)
    {
        if (usingController)
        {
            waitedTime += Time.unscaledDeltaTime;
            if (waitedTime <= 0.1f)
                return;
        }

        // dir is not used: either direction flips the Y inversion.
        currentSettings.invertY = !currentSettings.invertY;

        invertYText.text = currentSettings.invertY ? LocalizationManager.Localize("Menu.On") : LocalizationManager.Localize("Menu.Off");
        waitedTime = 0;
    }

    /// <summary>
    /// Saves, reloads and applies the working copy, then updates GameManager with the gameplay and
    /// post-processing values.
    /// </summary>
    public void ApplySettingsButton()
    {
        Debug.Log("Settings applied");

        // Update changed settings
        currentSettings.sensitivity = sensitivitySlider.value;
        currentSettings.fieldOfView = fieldOfViewSlider.value;
        currentSettings.musicVolume = musicVolumeSlider.value;
        currentSettings.soundEffectsVolume = soundEffectsVolumeSlider.value;
        currentSettings.dialogueVolume = dialogueVolumeSlider.value;
        currentSettings.randomBanterVolume = banterVolumeSlider.value;
        SettingsSerialization.SaveSettingsData(currentSettings);
        // Reloaded after saving, so the working copy matches what storage returns.
        currentSettings = SettingsSerialization.GetSettingsData();

        ApplySettings();

        if (GameManager.instance)
        {
            GameManager.instance.sensitivity = currentSettings.sensitivity;
            GameManager.instance.fov = currentSettings.fieldOfView;
            GameManager.instance.crouchToggle = currentSettings.crouchToggle;
            GameManager.instance.invertY = currentSettings.invertY;

            // Vignette, bloom and SSAO reach the game only here, and only when a GameManager
            // exists.
            GameManager.instance.UpdatePostProcessing(currentSettings.vignette, currentSettings.bloom, currentSettings.ssao);
        }

        // Closing after apply means every apply, including the one from Defaults, hides this menu.
        OnBackPressed();
    }

    /// <summary>
    /// Takes the language from the currentLanguage index, so that index must be valid. A change of
    /// mode or size reaches Screen only when it differs from what Screen reports, and a displayMode
    /// outside 0–2 leaves the screen as it is.
    /// </summary>
    private void ApplySettings()
    {
        // Language
        currentSettings.language = displayLanguageStrings[currentLanguage];
        LocalizationManager.Language = currentSettings.language;

        // Resolution
        switch (currentSettings.displayMode)
        {
            case 0: // Windowed
                if (Screen.fullScreenMode != FullScreenMode.Windowed || Screen.currentResolution.width != currentSettings.resolutionWidth || Screen.currentResolution.height != currentSettings.resolutionHeight)
                {
                    Screen.fullScreenMode = FullScreenMode.Windowed;
                    Screen.SetResolution(currentSettings.resolutionWidth, currentSettings.resolutionHeight, FullScreenMode.Windowed);
                }
                break;
            case 1: // Fullscreen
                if (Screen.fullScreenMode != FullScreenMode.ExclusiveFullScreen || Screen.currentResolution.width != currentSettings.resolutionWidth || Screen.currentResolution.height != currentSettings.resolutionHeight)
                {
                    Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                    Screen.SetResolution(currentSettings.resolutionWidth, currentSettings.resolutionHeight, FullScreenMode.ExclusiveFullScreen);
                }
                break;
            case 2: // Borderless Fullscreen
                if (Screen.fullScreenMode != FullScreenMode.FullScreenWindow || Screen.currentResolution.width != currentSettings.resolutionWidth || Screen.currentResolution.height != currentSettings.resolutionHeight)
                {
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                    Screen.SetResolution(currentSettings.resolutionWidth, currentSettings.resolutionHeight, FullScreenMode.FullScreenWindow);
                }
                break;
        }

        // VSync
        QualitySettings.vSyncCount = currentSettings.vsync ? 1 : 0;

        // Detail
        QualitySettings.SetQualityLevel(currentSettings.detailLevel);

        // Audio & Settings Audio Mixer
        AudioMixer audioMixer;
        // If the mixer asset cannot be loaded, audio is skipped, while language, screen, vsync and
        // quality are already applied.
        audioMixer = Resources.Load("AudioMixer", typeof(AudioMixer)) as AudioMixer;
        if (audioMixer == null)
            return;

        // The 0–100 value becomes decibels as -80 * (1 - v/100)²: 100 gives 0 dB, 50 gives -20 dB,
        // 0 gives -80 dB. Lerp clamps, so values above 100 give 0 dB. The master volume comes only
        // from saved data, because this menu has no control for it.
        float volume = Mathf.Lerp(1, 0, currentSettings.masterVolume / 100);
        // The names passed to SetFloat must match the parameters the mixer exposes.
        audioMixer.SetFloat("masterVolume", volume * volume * -80);

        volume = Mathf.Lerp(1, 0, currentSettings.musicVolume / 100);
        audioMixer.SetFloat("musicVolume", volume * volume * -80);

        volume = Mathf.Lerp(1, 0, currentSettings.soundEffectsVolume / 100);
        audioMixer.SetFloat("soundEffectsVolume", volume * volume * -80);

        volume = Mathf.Lerp(1, 0, currentSettings.dialogueVolume / 100);
        audioMixer.SetFloat("dialogueVolume", volume * volume * -80);

        volume = Mathf.Lerp(1, 0, currentSettings.randomBanterVolume / 100);
        audioMixer.SetFloat("banterVolume", volume * volume * -80);
    }

    /// <summary>
    /// Replaces the working copy with defaults (GetDefaultSettings also saves them), shows them and
    /// applies them as Apply does, which closes the menu.
    /// </summary>
    public void DefaultSettings()
    {
        Debug.Log("Default settings");
        currentSettings = SettingsSerialization.GetDefaultSettings();
        // The controls must show the defaults before ApplySettingsButton runs, because that method
        // reads the sliders and currentLanguage; otherwise the old slider values would overwrite
        // the defaults.
        ApplyCurrentSettingsToUI();
        ApplySettingsButton();
    }

    protected override void OnOpen()
    {
        // Gives controller and keyboard navigation a starting point each time the menu opens.
        defaultSelectable.Select();
    }

    /// <summary>
    /// Returns selection to whichever parent menu instance exists (both are told if both exist),
    /// then hides this menu.
    /// </summary>
    public override void OnBackPressed()
    {
        Debug.Log("OptionsMenu back pressed");

        // Select proper selectable
        if (MainMenu.Instance)
            MainMenu.Instance.SelectDefault();
        if (Menu<PauseMenu>.Instance)
            Menu<PauseMenu>.Instance.SelectDefault();

        Hide();
    }
}
