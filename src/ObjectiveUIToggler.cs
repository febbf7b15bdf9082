/*
 * Fades an objectives panel in when ShowObjectives is called, keeps it up for about two seconds,
 * then fades it out.
 */
using UnityEngine;

public class ObjectiveUIToggler : MonoBehaviour {
	private enum ObjectiveUIState {
		Visible,
		Invisible
	}

	public CanvasGroup objectivePanelCanvasGroup;
	/// <summary>
	/// The panel starts in the invisible state, so it fades toward zero until asked to show.
	/// </summary>
	ObjectiveUIState currentState = ObjectiveUIState.Invisible;
	/// <summary>
	/// SmoothDamp velocity shared by both fades, so a switch mid-fade carries the current speed
	/// over.
	/// </summary>
	float fadeSpeed;
	float elapsedTimeSincePress;
	float smoothTime = 0.1f;
	void Update() {
		// Nothing updates without a player, so the two-second timer also pauses.
		if (Player.instance == null) { return; }
		switch (currentState) {
			case ObjectiveUIState.Visible:
				Visible();
				break;
			case ObjectiveUIState.Invisible:
				Invisible();
				break;
		}
	}
	void Visible() {
		objectivePanelCanvasGroup.alpha = Mathf.SmoothDamp(objectivePanelCanvasGroup.alpha, 1f, ref fadeSpeed, smoothTime);
		elapsedTimeSincePress += Time.deltaTime;
		// About 2 seconds after the last ShowObjectives call, the state flips back to invisible.
		if (elapsedTimeSincePress >= 2f) {
			currentState = ObjectiveUIState.Invisible;
		}
	}
	void Invisible() {
		objectivePanelCanvasGroup.alpha = Mathf.SmoothDamp(objectivePanelCanvasGroup.alpha, 0f, ref fadeSpeed, smoothTime);
	}
	public void ShowObjectives() {
		// Calling again while visible restarts the two-second window.
		elapsedTimeSincePress = 0f;
		currentState = ObjectiveUIState.Visible;
	}
}
