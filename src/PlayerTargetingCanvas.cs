/*
 * Shows at most one interaction prompt (interact, pickup or equip) on the targeting HUD, reached
 * through the static instance.
 */
using UnityEngine;

public class PlayerTargetingCanvas : HUDBase {
    public static PlayerTargetingCanvas instance;

    [SerializeField] GameObject interactPrompt;
    [SerializeField] GameObject pickupPrompt;
    [SerializeField] GameObject equipPrompt;

    protected override void Awake() {
        base.Awake();
        instance = this;
    }

    public void ShowPrompt(InputAction inputAction, bool showPrompt = true) {
        // Every prompt is hidden first, so at most one stays visible after the call.
        HidePrompts();

		// Passing false just hides every prompt.
		if(!showPrompt) { return; }

        switch (inputAction) {
            case InputAction.Interact:
                interactPrompt.SetActive(true);
                break;
            case InputAction.Pickup:
                pickupPrompt.SetActive(true);
                break;
            case InputAction.Equip:
                equipPrompt.SetActive(true);
                break;
			// Any other action is logged as an error and leaves every prompt hidden.
			default:
				Debug.LogError("Invalid InputAction: " + inputAction.ToString() + " in PlayerTargetingCanvas.ShowPrompt()");
				break;
        }
    }

    public void HidePrompts() {
        interactPrompt.SetActive(false);
        pickupPrompt.SetActive(false);
        equipPrompt.SetActive(false);
    }
}
