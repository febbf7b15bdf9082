/*
 * Shows the prompt sprite for one input action, set at start and again on each controller-style
 * change from InputSystem; a missing sprite keeps the current image.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetKeyPromptIcon : MonoBehaviour
{
    public Image targetImage;
    public InputAction action;

    void Start()
    {
        ControllerTypeChanged();
        InputSystem.instance.controllerTypeChangedEvent.AddListener(ControllerTypeChanged);
    }

    void ControllerTypeChanged()
    {
        Sprite sprite = InputSystem.instance.GetControllerSprite(action);
        if (sprite != null)
            targetImage.sprite = sprite;
    }
}
