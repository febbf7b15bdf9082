/*
 * Shows the one control-scheme image that matches InputSystem's current controller style, at start
 * and after each controllerTypeChangedEvent. Every image is hidden first, then the match is
 * enabled.
 */
using UnityEngine;

public class ShowCorrectControls : MonoBehaviour
{
    public GameObject imageKeyboard;
    public GameObject imageXbox;
    public GameObject imagePlayStation;
    public GameObject imageNintendo;

    void Start()
    {
        ControllerTypeChanged();
        // Relies on InputSystem.instance and its event, both set in InputSystem's Awake, existing
        // before this Start.
        InputSystem.instance.controllerTypeChangedEvent.AddListener(ControllerTypeChanged);
    }

    void ControllerTypeChanged()
    {
        imageKeyboard.SetActive(false);
        imageXbox.SetActive(false);
        imagePlayStation.SetActive(false);
        imageNintendo.SetActive(false);

        switch (InputSystem.instance.currentControllerStyle)
        {
            case ControllerStyle.Keyboard:
            // Default shares the Keyboard case, so a style with no image of its own still shows
            // the keyboard image.
            default:
                imageKeyboard.SetActive(true);
                break;
            case ControllerStyle.Xbox:
                imageXbox.SetActive(true);
                break;
            case ControllerStyle.Playstation:
                imagePlayStation.SetActive(true);
                break;
            case ControllerStyle.Nintendo:
                imageNintendo.SetActive(true);
                break;
        }
    }
}
