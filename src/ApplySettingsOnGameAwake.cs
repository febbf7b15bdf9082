/*
 * On Start, reads the saved settings once and pushes them into the engine: language, display mode
 * and resolution, vsync, quality level, and last five mixer volumes. The mixer is loaded from
 * Resources by name. If it is missing, the display and quality settings have already taken effect,
 * but the volumes are left as they are.
 */
using UnityEngine;
using Assets.SimpleLocalization;
using UnityEngine.Audio;

public class ApplySettingsOnGameAwake : MonoBehaviour
{
    private void Start()
    {
        SettingsData settingsData = SettingsSerialization.GetSettingsData();

        LocalizationManager.Language = settingsData.language;

        // 0 is windowed, 1 exclusive full screen and 2 a borderless full-screen window; any other
        // value leaves the display untouched.
        switch(settingsData.displayMode)
        {
            case 0:
            {
                // Mode and resolution are only reapplied when one of them differs, which avoids a
                // needless display switch.
                if (Screen.fullScreenMode != FullScreenMode.Windowed || Screen.currentResolution.width != settingsData.resolutionWidth || Screen.currentResolution.height != settingsData.resolutionHeight)
                {
                    Screen.fullScreenMode = FullScreenMode.Windowed;
                    Screen.SetResolution(settingsData.resolutionWidth, settingsData.resolutionHeight, FullScreenMode.Windowed);
                }
                break;
            }
            case 1:
            {
                if (Screen.fullScreenMode != FullScreenMode.ExclusiveFullScreen || Screen.currentResolution.width != settingsData.resolutionWidth || Screen.currentResolution.height != settingsData.resolutionHeight)
                {
                    Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                    Screen.SetResolution(settingsData.resolutionWidth, settingsData.resolutionHeight, FullScreenMode.ExclusiveFullScreen);
                }
                break;
            }
            case 2:
            {
                if (Screen.fullScreenMode != FullScreenMode.FullScreenWindow || Screen.currentResolution.width != settingsData.resolutionWidth || Screen.currentResolution.height != settingsData.resolutionHeight)
                {
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                    Screen.SetResolution(settingsData.resolutionWidth, settingsData.resolutionHeight, FullScreenMode.FullScreenWindow);
                }
                break;
            }
        }

        // Waits for one vertical blank per frame when enabled and for none otherwise.
        QualitySettings.vSyncCount = settingsData.vsync ? 1 : 0;
        QualitySettings.SetQualityLevel(settingsData.detailLevel);

        AudioMixer audioMixer = Resources.Load("AudioMixer", typeof(AudioMixer)) as AudioMixer;

        if (!audioMixer)
        {
            return;
        }

        // A slider value v from 0 to 100 becomes decibels as (1 − v/100) squared times −80. So
        // v=100 gives 0 dB, v=50 gives 0.25 × −80 = −20 dB, and v=0 gives −80 dB. Lerp clamps, so
        // values outside 0–100 act as the nearest end.
        float masterVolume = Mathf.Lerp(1f, 0f, (settingsData.masterVolume / 100f));
        // The string must match a parameter exposed on the mixer asset.
        audioMixer.SetFloat("masterVolume", masterVolume * masterVolume * -80f);

        float musicVolume = Mathf.Lerp(1f, 0f, (settingsData.musicVolume / 100f));
        audioMixer.SetFloat("musicVolume", musicVolume * musicVolume * -80f);

        float soundEffectsVolume = Mathf.Lerp(1f, 0f, (settingsData.soundEffectsVolume / 100f));
        audioMixer.SetFloat("soundEffectsVolume", soundEffectsVolume * soundEffectsVolume * -80f);

        float dialogueVolume = Mathf.Lerp(1f, 0f, (settingsData.dialogueVolume / 100f));
        audioMixer.SetFloat("dialogueVolume", dialogueVolume * dialogueVolume * -80f);

        float banterVolume = Mathf.Lerp(1f, 0f, (settingsData.randomBanterVolume / 100f));
        audioMixer.SetFloat("banterVolume", banterVolume * banterVolume * -80f);
    }
}
