/*
 * Light-toggling puzzle: each switch flips its connected LEDs. Once every LED in the lights array
 * is on, the switches lock and revert to the default material, a sound plays, and RocketManager is
 * told the puzzle is solved.
 */
using UnityEngine;

/// <summary>
/// References for one switch: its interactable, its animator, two renderers whose material shows
/// whether it can be used, and the LEDs it flips.
/// </summary>
[System.Serializable]
public class Switch
{
    public InteractableItem interactableItem;
    public Animator animator;

    public Renderer rendSwitch;
    public Renderer rendBase;

    public LedLightToggle[] connectedLights;
}

public class SwitchOrderPuzzle : MonoBehaviour
{
    [SerializeField]
    Switch[] switches;

    [SerializeField]
    LedLightToggle[] lights;

    [SerializeField]
    Material matInteractable;

    [SerializeField]
    Material matDefault;

    [SerializeField]
    AudioSource completeSoundAudioSource;


    void Start()
    {
        foreach (Switch s in switches)
        {
            s.rendSwitch.material = matInteractable;
            s.rendBase.material = matInteractable;
        }
    }

    /// <summary>
    /// id indexes switches; the lever animation follows the item's isOn state.
    /// </summary>
    public void SwitchToggle(int id)
    {
        switches[id].animator.SetBool("ToggleUp", switches[id].interactableItem.isOn);

        foreach (LedLightToggle light in switches[id].connectedLights)
        {
            light.Toggle();
        }

        ChangeLightStatus();
    }

    void ChangeLightStatus()
    {
        CheckIfCompleted();
    }

    /// <summary>
    /// With an empty lights array, the puzzle completes on the first toggle.
    /// </summary>
    void CheckIfCompleted()
    {
        foreach (LedLightToggle light in lights)
        {
            if (!light.isOn) return;
        }
        PuzzleCompleted();
    }

    void PuzzleCompleted()
    {
        foreach (Switch s in switches)
        {
            s.interactableItem.interactable = false;
            s.rendSwitch.material = matDefault;
            s.rendBase.material = matDefault;
        }
        completeSoundAudioSource.Play();
        RocketManager.instance.SwitchOrderPuzzleSolved();
    }

}
