/*
 * Stores user settings as indented JSON in settings.json under the persistent data folder.
 * GetSettingsData reads that file, and when reading fails for any reason it builds defaults from
 * the current screen. It writes those defaults straight back, so the next read finds a file. Write
 * and Read log exceptions instead of throwing them.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Plain fields written and read by Json.NET; each JSON property must match one of them when
/// reading.
/// </summary>
[Serializable]
public class SettingsData
{
    public float sensitivity;
    public float fieldOfView;

    public string language;

    public int resolutionWidth;
    public int resolutionHeight;

    /// <summary>
    /// The defaults use 1 for fullscreen and 0 otherwise.
    /// </summary>
    public int displayMode;
    public int display;

    public bool vsync;

    public bool invertY;
    public bool crouchToggle;
    public bool vignette;
    public bool bloom;
    public bool ssao;
    public int detailLevel;

    /// <summary>
    /// The defaults set each volume to 100.
    /// </summary>
    public float masterVolume;
    public float musicVolume;
    public float soundEffectsVolume;
    public float dialogueVolume;
    public float randomBanterVolume;
}

public static class SettingsSerialization
{
    static string path => Application.persistentDataPath;

    public static void Remove()
    {
        File.Delete(path + "/settings.json");
    }

    public static void SaveSettingsData(SettingsData settingsData)
    {
        Write(settingsData);
    }

    public static SettingsData GetSettingsData()
    {
        SettingsData data = Read();
        // Read returns null for a missing, unreadable or mismatched file, and in that case the
        // defaults overwrite whatever file was there.
        return data == null ? GetDefaultSettings() : data;
    }

    public static void Write(SettingsData settingsData)
    {
        JsonSerializer serializer = new JsonSerializer();
        serializer.MissingMemberHandling = MissingMemberHandling.Error;
        serializer.Formatting = Formatting.Indented;

        try
        {
            using (StreamWriter sw = File.CreateText(path + "/settings.json"))
            {
                serializer.Serialize(sw, settingsData);
            }
        }
        catch(Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
    
    public static SettingsData Read()
    {
        JsonSerializer serializer = new JsonSerializer();
        // A settings file with a property that SettingsData lacks throws during reading and is
        // logged. Read then returns null, so GetSettingsData replaces the file with defaults.
        serializer.MissingMemberHandling = MissingMemberHandling.Error;

        try
        {
            SettingsData settingsData;

            using (StreamReader file = new StreamReader(path + "/settings.json"))
            {
                using (JsonTextReader reader = new JsonTextReader(file))
                {
                    settingsData = serializer.Deserialize<SettingsData>(reader);
                }
            }

            return settingsData;
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            return null;
        }
    }

    public static SettingsData GetDefaultSettings()
    {
        SettingsData settings = new SettingsData();

        // Resolution and display mode come from the current screen, so the defaults differ between
        // machines.
        settings.displayMode = Screen.fullScreen ? 1 : 0;
        settings.sensitivity = 1;
        settings.fieldOfView = 60;
        settings.language = "English";
        settings.resolutionWidth = Screen.currentResolution.width;
        settings.resolutionHeight = Screen.currentResolution.height;
        settings.vsync = false;
        settings.vignette = true;
        settings.bloom = true;
        settings.ssao = true;
        settings.invertY = false;
        settings.crouchToggle = false;
        settings.detailLevel = 5;
        settings.masterVolume = 100;
        settings.musicVolume = 100;
        settings.soundEffectsVolume = 100;
        settings.dialogueVolume = 100;
        settings.randomBanterVolume = 100;

        // Defaults are written to disk each time they are built, including when this method is
        // called directly.
        SaveSettingsData(settings);

        return settings;
    }
}
