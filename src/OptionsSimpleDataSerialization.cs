/*
 * Saves display, quality and audio settings as JSON in settings.conf under
 * Application.persistentDataPath and applies them to the engine. Reading falls back to defaults
 * when the file is missing, unparseable or holds null. Building the defaults also writes them to
 * disk, so the first read creates the file. ApplyOptions reads through the same path, then sets
 * screen mode, resolution, vsync, quality level and five audio mixer volumes.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Audio;

public static class OptionsSimpleDataSerialization
{
    public static void SaveOptionsSimpleData(OptionsSimpleData optionsSimpleData)
    {
        File.WriteAllText(string.Format("{0}/settings.conf", Application.persistentDataPath), JsonConvert.SerializeObject(optionsSimpleData));
    }

    public static void ApplyOptions()
    {
        OptionsSimpleData optionsSimpleData = GetOptionsSimpleData();

        // displayMode 0 is windowed and 1 is exclusive fullscreen; any other value leaves the
        // current mode and passes false as the fullscreen flag below.
        switch (optionsSimpleData.displayMode)
        {
            case 0:
                Screen.fullScreen = false;
                break;
            case 1:
                Screen.fullScreen = true;
                Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                break;
        }

        Screen.SetResolution(optionsSimpleData.resolutionWidth, optionsSimpleData.resolutionHeight, (optionsSimpleData.displayMode == 1) ? true : false);

        QualitySettings.vSyncCount = (optionsSimpleData.vsync) ? 1 : 0;
        QualitySettings.SetQualityLevel(optionsSimpleData.detailLevel);

        // The mixer is loaded from a Resources asset named "AudioMixer". Without it the volumes
        // are skipped, though screen and quality settings have already been applied.
        AudioMixer audioMixer = Resources.Load("AudioMixer", typeof(AudioMixer)) as AudioMixer;
        if (audioMixer == null) return;

        // Each volume from 0 to 100 maps to decibels as -80 × (1 − v/100)². For example, 100 gives
        // 0 dB, 50 gives 0.5² × -80 = -20 dB, and 0 gives -80 dB. Lerp clamps its input, so values
        // outside 0–100 act as 0 or 100.
        float master = Mathf.Lerp(1f, 0f, optionsSimpleData.masterVolume / 100f);
        audioMixer.SetFloat("masterVolume", (master * master) * -80f);

        float music = Mathf.Lerp(1f, 0f, optionsSimpleData.musicVolume / 100f);
        audioMixer.SetFloat("musicVolume", (music * music) * -80f);

        float sfx = Mathf.Lerp(1f, 0f, optionsSimpleData.soundEffectsVolume / 100f);
        audioMixer.SetFloat("soundEffectsVolume", (sfx * sfx) * -80f);

        float dialogue = Mathf.Lerp(1f, 0f, optionsSimpleData.dialogueVolume / 100f);
        audioMixer.SetFloat("dialogueVolume", (dialogue * dialogue) * -80f);

        float banter = Mathf.Lerp(1f, 0f, optionsSimpleData.randomBanterVolume / 100f);
        audioMixer.SetFloat("banterVolume", (banter * banter) * -80f);
    }

    public static OptionsSimpleData GetOptionsSimpleData()
    {
        if (!File.Exists(string.Format("{0}/settings.conf", Application.persistentDataPath)))
        {
            Debug.Log("file not found, get default options");
            return GetDefaultOptions();
        }

        // OptionsSimpleData is a value type, so the nullable wrapper lets a failed parse and a
        // JSON null literal both fall back to defaults. Only JsonException is caught; file read
        // errors propagate.
        OptionsSimpleData? data = null;
        try
        {
            data = JsonConvert.DeserializeObject<OptionsSimpleData>(File.ReadAllText(string.Format("{0}/settings.conf", Application.persistentDataPath)));
        }
        catch (JsonException)
        {
        }

        if (data == null) return GetDefaultOptions();

        return data.Value;
    }

    /// <summary>
    /// Uses the monitor's current resolution and fullscreen state, full volumes, quality level 5
    /// and vsync off. The result is saved, overwriting any unreadable file.
    /// </summary>
    public static OptionsSimpleData GetDefaultOptions()
    {
        OptionsSimpleData defaultOptions = new OptionsSimpleData();
        defaultOptions.mouseSensitivity = 1.0f;
        defaultOptions.fieldOfView = 60;

        defaultOptions.resolutionWidth = Screen.currentResolution.width;
        defaultOptions.resolutionHeight = Screen.currentResolution.height;

        if (Screen.fullScreen) defaultOptions.displayMode = 1; else defaultOptions.displayMode = 0;

        defaultOptions.vsync = false;
        defaultOptions.detailLevel = 5;

        defaultOptions.masterVolume = 100;
        defaultOptions.musicVolume = 100;
        defaultOptions.soundEffectsVolume = 100;
        defaultOptions.dialogueVolume = 100;
        defaultOptions.randomBanterVolume = 100;

        SaveOptionsSimpleData(defaultOptions);
        return defaultOptions;
    }
}
