/*
 * Runs a switch puzzle. Every switch starts with the interactable material, and SwitchToggle,
 * taking one index into both switches and lights, locks that switch, swaps it to the default
 * material and turns its light on. When every light is on, a sound plays and RocketManager is
 * told.
 */
using UnityEngine;

public class RocketFindSwitches : MonoBehaviour
{
        [SerializeField] private Switch[]     switches;
        [SerializeField] private LedLightToggle[] lights;

        [SerializeField] private Material matInteractable;
        [SerializeField] private Material matDefault;

        [SerializeField] private AudioSource completeSoundAudioSource;
        
        void Start()
        {
                foreach (var s in switches)
                {
                        s.rendSwitch.material = matInteractable;
                        s.rendBase.material = matInteractable;
                }
        }

        public void SwitchToggle(int id)
        {
                // The animator follows the switch's own isOn state, while the light is forced on
                // regardless.
                switches[id].animator.SetBool("ToggleUp", switches[id].interactableItem.isOn);
                switches[id].interactableItem.interactable = false;
                
                switches[id].rendSwitch.material = matDefault;
                switches[id].rendBase.material = matDefault;
                
                lights[id].Toggle(true);
                CheckIfCompleted();
        }

        void CheckIfCompleted()
        {
                foreach (var light in lights)
                {
                        if (!light.isOn) return;
                }
                PuzzleCompleted();
        }

        void PuzzleCompleted()
        {
                completeSoundAudioSource.Play();
                RocketManager.instance.FindSwitchesSolved();
        }
}
