/*
 * Holds audio, height and comfort settings in public fields and copies them to and from
 * PlayerPrefs. Start keeps the object alive across scene loads and then loads the stored values,
 * so the inline defaults last only until then. SaveSettings writes every field back under the same
 * keys that LoadSettings reads. Booleans are stored as ints, with 1 for true and 0 for false.
 * Changes reach PlayerPrefs only when SaveSettings is called.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// NonSerialized, so the inspector cannot override these; their values come from LoadSettings.
    /// </summary>
    [System.NonSerialized] public bool masterMute, musicMute, effectsMute;
    [System.NonSerialized] public float masterVolume = 1f, musicVolume = 0.75f, effectsVolume = 0.75f;
    [System.NonSerialized] public int heightOffset;
    [System.NonSerialized] public bool smoothRotation = true, alternativeGrab;

    public void Start()
    {
        DontDestroyOnLoad(gameObject);
        LoadSettings();
    }

    public void LoadSettings()
    {
        // Any nonzero stored int reads as true. A missing key defaults to 0, which means unmuted.
        if (PlayerPrefs.GetInt("MasterMute", 0) == 0)
        {
            masterMute = false;
        }
        else
        {
            masterMute = true;
        }

        // The fallback values match the field initializers, so a first run gives the same settings
        // as a fresh component.
        masterVolume = PlayerPrefs.GetFloat("MasterVolume", 1f);

        if (PlayerPrefs.GetInt("MusicMute", 0) == 0)
        {
            musicMute = false;
        }
        else
        {
            musicMute = true;
        }

        musicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.75f);

        if (PlayerPrefs.GetInt("EffectsMute", 0) == 0)
        {
            effectsMute = false;
        }
        else
        {
            effectsMute = true;
        }

        effectsVolume = PlayerPrefs.GetFloat("EffectsVolume", 0.75f);
        heightOffset = PlayerPrefs.GetInt("HeightOffset", 0);

        // Unlike the other flags, a missing key defaults to 1, so smooth rotation stays on until
        // it is saved as off.
        if (PlayerPrefs.GetInt("SmoothRotation", 1) == 0)
        {
            smoothRotation = false;
        }
        else
        {
            smoothRotation = true;
        }

        if (PlayerPrefs.GetInt("AlternativeGrab", 0) == 0)
        {
            alternativeGrab = false;
        }
        else
        {
            alternativeGrab = true;
        }
    }

    public void SaveSettings()
    {
        if (masterMute == true)
        {
            PlayerPrefs.SetInt("MasterMute", 1);
        }
        else
        {
            PlayerPrefs.SetInt("MasterMute", 0);
        }

        PlayerPrefs.SetFloat("MasterVolume", masterVolume);

        if (musicMute == true)
        {
            PlayerPrefs.SetInt("MusicMute", 1);
        }
        else
        {
            PlayerPrefs.SetInt("MusicMute", 0);
        }

        PlayerPrefs.SetFloat("MusicVolume", musicVolume);

        if (effectsMute == true)
        {
            PlayerPrefs.SetInt("EffectsMute", 1);
        }
        else
        {
            PlayerPrefs.SetInt("EffectsMute", 0);
        }

        PlayerPrefs.SetFloat("EffectsVolume", effectsVolume);
        // Stored as an int to match the GetInt read in LoadSettings.
        PlayerPrefs.SetInt("HeightOffset", heightOffset);

        if (smoothRotation == true)
        {
            PlayerPrefs.SetInt("SmoothRotation", 1);
        }
        else
        {
            PlayerPrefs.SetInt("SmoothRotation", 0);
        }

        if (alternativeGrab == true)
        {
            PlayerPrefs.SetInt("AlternativeGrab", 1);
        }
        else
        {
            PlayerPrefs.SetInt("AlternativeGrab", 0);
        }
    }
}
