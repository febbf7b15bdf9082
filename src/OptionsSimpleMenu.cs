/*
 * Options screen backed by OptionsSimpleDataSerialization. On enable it builds the resolution
 * list, corrects and re-applies the saved options, and loads them into the controls. The arrow
 * methods then cycle local indices and change only the labels. Apply builds a full
 * OptionsSimpleData from the indices and sliders, saves and applies it, and passes field of view
 * and sensitivity to GameManager. Cancel reloads the saved values, so edits that were not applied
 * are dropped.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Options screen. It edits local indices and slider values, and only Apply and Defaults save and apply them.
/// </summary>
public class OptionsSimpleMenu : SimpleMenu<OptionsSimpleMenu>
{
    public Slider mouseSensitivity;
    public Slider fov;

    public TMP_Text resolutionText;

    [FormerlySerializedAs("displayMode")] public TMP_Text displayModeText;

    [FormerlySerializedAs("detailLevel")] public TMP_Text detailLevelText;

    public TMP_Text vsyncText;

    /// <summary>
    /// OnEnable fills this with unique width and height pairs; the resolution arrow methods move an
    /// index into it.
    /// </summary>
    [Header("Resolution and display mode stuff")]
    private Resolution[] supportedResolutions;

    private int selectedResolutionIndex;

    public string[] displayModeOptions;

    /// <summary>
    /// The display mode and detail indices are saved as numbers; the vsync index is saved as
    /// whether its label reads On.
    /// </summary>
    private int selectedDisplayModeIndex;

    public string[] vsyncOptions;

    private int selectedVsyncIndex;

    [Header("Graphics stuff")]
    public string[] detailLevelOptions;

    private int selectedDetailLevelIndex;

    [Header("Volume sliders")] public Slider masterVolume;

    public Slider musicVolume;

    public Slider soundEffectsVolume;

    public Slider dialogueVolume;

    public Slider randomBanterVolume;

    public GameObject firstSelected;

    public void OnEnable()
    {
        // Only width and height are copied, so modes that differ only in refresh rate become equal
        // and Distinct keeps one; e.g. 1920x1080 at 60 and at 144 Hz give a single entry.
        supportedResolutions = Screen.resolutions.Select(resolution => new Resolution
        {
            width = resolution.width, height = resolution.height
        }).Distinct().ToArray();
        var data = OptionsSimpleDataSerialization.GetOptionsSimpleData();
        if (data.displayMode > 1)
        {
            //exclusive fullscreen is now niche setting so behaves like full screen
            data.displayMode = 1;
        }
        // The possibly corrected data is saved and applied at once, so the saved options are in
        // effect each time the menu is enabled.
        OptionsSimpleDataSerialization.SaveOptionsSimpleData(data);
        OptionsSimpleDataSerialization.ApplyOptions();

        UpdateOptionsUI();
    }

    private void Start()
    {
        firstSelected.GetComponent<Selectable>().Select();
    }

    public override void OnBackPressed()
    {
        SimpleMenu<OptionsSimpleMenu>.Hide();
    }

    public void OnCancelPressed()
    {
        // Reloading from storage resets the indices and sliders, dropping edits that were not
        // applied.
        UpdateOptionsUI();
        SimpleMenu<OptionsSimpleMenu>.Hide();
    }

    public void OnDefaultsPressed()
    {
        // GetDefaultOptions stores the defaults; the sliders and labels are refreshed from them and
        // they are applied as Apply does.
        OptionsSimpleDataSerialization.GetDefaultOptions();
        UpdateOptionsUI();
        OnApplySettingsPressed();
    }

    public void OnApplySettingsPressed()
    {
        // vsync is true only when the label at the chosen index is exactly On; width and height
        // come from supportedResolutions at the chosen index.
        var newSettings = new OptionsSimpleData
        {
            vsync = vsyncOptions[selectedVsyncIndex] == "On",
            resolutionWidth = supportedResolutions[selectedResolutionIndex].width,
            resolutionHeight = supportedResolutions[selectedResolutionIndex].height,
            detailLevel = selectedDetailLevelIndex,
            displayMode = selectedDisplayModeIndex,
            mouseSensitivity = mouseSensitivity.value,
            fieldOfView = fov.value,
            masterVolume = masterVolume.value,
            musicVolume = musicVolume.value,
            soundEffectsVolume = soundEffectsVolume.value,
            dialogueVolume = dialogueVolume.value,
            randomBanterVolume = randomBanterVolume.value
        };

        OptionsSimpleDataSerialization.SaveOptionsSimpleData(newSettings);
        OptionsSimpleDataSerialization.ApplyOptions();
        // Refreshing after the save makes the labels and indices match what was stored.
        UpdateOptionsUI();

        // GameManager's copies are updated only when one exists; otherwise only the saved data
        // changes.
        if (GameManager.instance)
        {
            GameManager.instance.fov = newSettings.fieldOfView;
            GameManager.instance.sensitivity = newSettings.mouseSensitivity;
        }
    }

    private void UpdateOptionsUI()
    {
        var options = OptionsSimpleDataSerialization.GetOptionsSimpleData();

        resolutionText.text = $"{options.resolutionWidth} x {options.resolutionHeight}";

        // The index follows the saved resolution shown above. With no match, the previous index is
        // kept.
        for (int i = 0; i < supportedResolutions.Length; i++)
        {
            if (supportedResolutions[i].width == options.resolutionWidth)
            {
                if (supportedResolutions[i].height == options.resolutionHeight)
                {
                    selectedResolutionIndex = i;
                }
            }
        }

        vsyncText.text = options.vsync ? "On" : "Off";
        // The saved flag maps to index 1 for on and 0 for off, while Apply reads the label text at
        // that index.
        selectedVsyncIndex = options.vsync ? 1 : 0;

        // The saved detail level and display mode are used directly as array indices, so they must
        // lie within the option arrays.
        detailLevelText.text = detailLevelOptions[options.detailLevel];
        selectedDetailLevelIndex = options.detailLevel;

        displayModeText.text = displayModeOptions[options.displayMode];
        selectedDisplayModeIndex = options.displayMode;

        mouseSensitivity.value = options.mouseSensitivity;
        fov.value = options.fieldOfView;

        masterVolume.value = options.masterVolume;
        musicVolume.value = options.musicVolume;
        soundEffectsVolume.value = options.soundEffectsVolume;
        dialogueVolume.value = options.dialogueVolume;
        randomBanterVolume.value = options.randomBanterVolume;
    }

    public void PreviousResolution()
    {
        // The arrows wrap around: with three entries, Previous from 0 goes to 2 and Next from 2
        // goes to 0; only the label and the index change until Apply.
        if (selectedResolutionIndex > 0)
            selectedResolutionIndex--;
        else
            selectedResolutionIndex = supportedResolutions.Length - 1;

        resolutionText.text = $"{supportedResolutions[selectedResolutionIndex].width} x {supportedResolutions[selectedResolutionIndex].height}";
    }

    public void NextResolution()
    {
        if (selectedResolutionIndex >= supportedResolutions.Length - 1)
            selectedResolutionIndex = 0;
        else
            selectedResolutionIndex++;

        resolutionText.text = $"{supportedResolutions[selectedResolutionIndex].width} x {supportedResolutions[selectedResolutionIndex].height}";
    }

    public void PreviousDisplayMode()
    {
        // Same wrap-around as the resolution arrows; nothing is saved until Apply.
        if (selectedDisplayModeIndex > 0)
            selectedDisplayModeIndex--;
        else
            selectedDisplayModeIndex = displayModeOptions.Length - 1;

        displayModeText.text = displayModeOptions[selectedDisplayModeIndex];
    }

    public void NextDisplayMode()
    {
        if (selectedDisplayModeIndex >= displayModeOptions.Length - 1)
            selectedDisplayModeIndex = 0;
        else
            selectedDisplayModeIndex++;


        displayModeText.text = displayModeOptions[selectedDisplayModeIndex];
    }

    public void PreviousVsync()
    {
        if (selectedVsyncIndex > 0)
            selectedVsyncIndex--;
        else
            selectedVsyncIndex = vsyncOptions.Length - 1;

        vsyncText.text = vsyncOptions[selectedVsyncIndex];
    }

    public void NextVsync()
    {
        if (selectedVsyncIndex >= vsyncOptions.Length - 1)
            selectedVsyncIndex = 0;
        else
            selectedVsyncIndex++;

        vsyncText.text = vsyncOptions[selectedVsyncIndex];
    }

    public void PreviousDetailLevel()
    {
        if (selectedDetailLevelIndex > 0)
            selectedDetailLevelIndex--;
        else
            selectedDetailLevelIndex = detailLevelOptions.Length - 1;

        detailLevelText.text = detailLevelOptions[selectedDetailLevelIndex];
    }

    public void NextDetailLevel()
    {
        if (selectedDetailLevelIndex >= detailLevelOptions.Length - 1)
            selectedDetailLevelIndex = 0;
        else
            selectedDetailLevelIndex++;

        detailLevelText.text = detailLevelOptions[selectedDetailLevelIndex];
    }
}
