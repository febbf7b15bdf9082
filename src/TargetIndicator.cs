/*
 * Keeps a HUD indicator for the object it sits on, as icon Images spawned on the shared
 * TargetIndicatorCanvas. Each LateUpdate projects the object through the player's camera, decides
 * whether it is on screen (a padded rectangle or a centered disc, per mode), and either puts the
 * on-screen icon over it or puts a rotated off-screen pointer at the edge pointing toward it.
 * Enabling or disabling the component turns this on or off, and destroying it removes the icons.
 * Activation needs both Player.instance and TargetIndicatorCanvas.instance; until both exist the
 * indicator stays inactive.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Target Indicator
/// 
/// Detects if the target is on screen or not and actives
/// a screen indicator if necessary.
/// </summary>
public class TargetIndicator : MonoBehaviour {

	[System.NonSerialized]
	public UnityEngine.Events.UnityEvent OnEnterScreen;
	[System.NonSerialized]
	public UnityEngine.Events.UnityEvent OnExitScreen;

	[HideInInspector]
	public const float version = 0.7f;

	/// <summary>
	/// SCREEN tests against the padded screen rectangle; DISC tests against a circle of radius
	/// around the center.
	/// </summary>
	public enum mode_enum { SCREEN = 1, DISC = 2 }
	public mode_enum mode = mode_enum.SCREEN;

	public Sprite offScreenIcon;
	public Sprite onScreenIcon;

	public float radius;
	public bool autoSetRadius = true;
	/// <summary>
	/// Inset in pixels from the screen edges, used by the SCREEN bounds, the pointer placement and
	/// the automatic radius.
	/// </summary>
	public Vector2 padding = new Vector2(90f, 90f);

	public float size = 30f;
	public bool displayGizmo;
	public Color indicatorTint = Color.white;

	private Image pointer;
	private Image target;
	private Camera cam;
	/// <summary>
	/// Degrees added to the pointer's rotation; an angle of 0 means the target lies to the right.
	/// </summary>
	public float offsetRotation = 0.0f;

	private Vector2 screen;
	private bool active = false;

	/// <summary>
	/// Falls back to 1 when the lookup throws, as it does when no parent Canvas is found.
	/// </summary>
	private float pointerCanvasScaleFactor {
		get {
			try {
				return pointer.GetComponentInParent<Canvas>().scaleFactor;
			}
			catch {
				return 1.0f;
			}
		}
	}

	private float targetCanvasScaleFactor {
		get {
			try {
				return target.GetComponentInParent<Canvas>().scaleFactor;
			}
			catch {
				return 1.0f;
			}
		}
	}

	private Texture disc;
	private Texture2D rect;

	void OnEnable() {
		ActivateIndicator();
	}

	void OnDisable() {
		DeactivateIndicator();
	}

	// The icons live on the shared indicator canvas, so they go with their target.
	void OnDestroy() {
		if (pointer) {
			Destroy(pointer.gameObject);
		}
		if (target) {
			Destroy(target.gameObject);
		}
	}

	/// <summary>
	/// Each icon is made only if its sprite is assigned, at size by size pixels and tinted; both
	/// start hidden, and LateUpdate decides which one shows.
	/// </summary>
	void SpawnIndicatorIcons() {
		if (offScreenIcon) {
			Image icon = new GameObject(transform.name + "OffScreenIcon").AddComponent<Image>();
			icon.sprite = offScreenIcon;
			icon.color = indicatorTint;
			icon.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
			// Parented without keeping world position, so the icon takes the canvas's local
			// layout.
			icon.transform.SetParent(TargetIndicatorCanvas.instance.transform, false);
			pointer = icon;
		}

		if (onScreenIcon) {
			Image icon = new GameObject(transform.name + "OnScreenIcon").AddComponent<Image>();
			icon.sprite = onScreenIcon;
			icon.color = indicatorTint;
			icon.GetComponent<RectTransform>().sizeDelta = new Vector2(size, size);
			icon.transform.SetParent(TargetIndicatorCanvas.instance.transform, false);
			target = icon;
		}

		if (pointer) {
			pointer.gameObject.SetActive(false);
		}

		if (target) {
			target.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Activate indicator.
	/// </summary>
	public void ActivateIndicator() {
        if (!Player.instance) {
			return;
		}
		if (!TargetIndicatorCanvas.instance) {
			return;
		}
		
		// Icons are spawned when no pointer exists yet, so re-enabling reuses the ones already
		// made.
		if (pointer == null) {
			SpawnIndicatorIcons();
		}
		// The camera is read again on each activation.
		cam = Player.instance.normalCamera;
		active = true;
	}

	/// <summary>
	/// Deactivate indicator and hide its icons.
	/// </summary>
	public void DeactivateIndicator() {
		if (pointer) {
			pointer.gameObject.SetActive(false);
		}
		if (target) {
			target.gameObject.SetActive(false);
		}
		active = false;
	}

	/// <summary>
	/// Process indicator position on the indicator canvas
	/// </summary>
	protected virtual void LateUpdate() {
		if (!active || !Application.isPlaying) {
			return;
		}
		if (pointer == null && target == null) {
			return;
		}
		// Without a pointer nothing is drawn, even when an on-screen icon exists.
		if (pointer == null) {
			return;
		}

		// Once the player is gone the indicator switches itself off and stays off until
		// ActivateIndicator runs again.
		if (!Player.instance) {
			DeactivateIndicator();
			return;
		}

		screen = new Vector2(cam.pixelWidth, cam.pixelHeight);

		// Pixel offset from the screen center; on a 1920x1080 view a target at pixel (1500, 300)
		// gives (540, -240).
		Vector3 screenOffset = cam.WorldToScreenPoint(transform.position) - new Vector3(screen.x * 0.5f, screen.y * 0.5f, 0f);

		// This equals the angle between the camera's forward axis and the direction to the target:
		// 0 straight ahead, above 90 behind.
		float angleToTarget = Vector3.Angle(-cam.transform.forward, cam.transform.position - transform.position);

		float rawAngle = Mathf.Atan2(screenOffset.y, screenOffset.x) * Mathf.Rad2Deg;

		// A target behind the camera projects mirrored, so 180 degrees turns the pointer back
		// toward it; the modulo keeps the result within ±360.
		float finalAngle = rawAngle + (angleToTarget > 90.0f ? 180.0f : 0.0f);
		finalAngle %= 360.0f;

		Vector4 screensize = Vector4.zero;
		bool onScreen = false;
		// Recomputed every frame, so the radius follows changes in screen size.
		ComputeRadius();
		//Normalize for indicator Resizing
		switch (mode) {
			case mode_enum.SCREEN:

				// At 1920x1080 with padding 90 the bounds are x from -870 to 870 and y from -450
				// to 450, so (540, -240) counts as on screen.
				screensize = new Vector4(	- screen.x * 0.5f + padding.x,
				                           	screen.x * 0.5f - padding.x,
				                           - screen.y * 0.5f + padding.y,
				                           	screen.y * 0.5f - padding.y);
	
				onScreen = screenOffset.x >= screensize.x && screenOffset.x <= screensize.y && screenOffset.y >= screensize.z && screenOffset.y <= screensize.w;
	
				break;
			case mode_enum.DISC:
				// Strictly inside the circle; with radius 450, the offset (540, -240) lies about
				// 591 from the center and counts as off screen.
				onScreen = Mathf.Pow(screenOffset.x, 2) + Mathf.Pow(screenOffset.y, 2) < Mathf.Pow(radius, 2);
				break;
		}
		// With fieldOfView under 90 this also rejects targets behind the camera whose mirrored
		// projection lands inside the bounds.
		if (onScreen && angleToTarget < cam.fieldOfView) {				//If we see the target
			if (target != null) {
				target.gameObject.SetActive(true);
				// Converts the center-based offset to canvas space; a centered pivot gives zero. Pixels
				// are divided by the canvas's scale factor into its units.
				Vector2 offset = screen * 0.5f - new Vector2(	screen.x * target.transform.parent.GetComponent<RectTransform>().pivot.x,
															 		screen.y * target.transform.parent.GetComponent<RectTransform>().pivot.y);
				target.rectTransform.localPosition = (screenOffset + new Vector3(offset.x, offset.y)) / targetCanvasScaleFactor;
			}
			if (pointer != null && pointer.gameObject.activeSelf) {
				pointer.gameObject.SetActive(false);
			}
		}
		else {												//If we don't see the target
			Vector2 percentage = Vector2.zero;
			Vector2 printPosition = new Vector2(0f, 0f);
			switch (mode) {
				case mode_enum.SCREEN:
					// Percentages run from -0.5 to 0.5 per axis; (0.5, 0.2) on 1920x1080 with
					// padding 90 and a 30-pixel preferred size gives (900, 192).
					percentage = ComputePointerPosition((angleToTarget > 90.0f));
					printPosition = new Vector2((screen.x - pointer.preferredWidth - padding.x) * percentage.x,
				                            (screen.y - pointer.preferredHeight - padding.y) * percentage.y);
					break;
				case mode_enum.DISC:
					Vector2 offset = screen * 0.5f - new Vector2(screen.x * pointer.transform.parent.GetComponent<RectTransform>().pivot.x,
				                                             screen.y * pointer.transform.parent.GetComponent<RectTransform>().pivot.y);
					// Since sin(a+90) is cos a and cos(a-90) is sin a, this is (r cos a, r sin a)
					// plus the pivot offset; an angle of 0 puts the pointer at the right edge of
					// the disc.
					printPosition = new Vector2(offset.x + radius * Mathf.Sin((finalAngle + 90.0f) * Mathf.Deg2Rad),
				                            offset.y + radius * Mathf.Cos((finalAngle - 90.0f) * Mathf.Deg2Rad));
					break;
			}

			if (pointer != null) {
				// The rotation is applied even on frames where the position update below is
				// skipped.
				pointer.rectTransform.localRotation = Quaternion.Euler(0f, 0f, finalAngle + offsetRotation);
				// An infinite coordinate comes from a division by a zero slope in
				// ComputePointerPosition; the pointer then keeps its last position this frame.
				if (float.IsInfinity(Mathf.Abs(printPosition.x)) || float.IsInfinity(Mathf.Abs(printPosition.y))) {
					return;
				}
				// Pixels are divided by the canvas scale factor to convert them into canvas units.
				pointer.rectTransform.localPosition = printPosition / pointerCanvasScaleFactor;

				if (!pointer.gameObject.activeSelf) {
					pointer.gameObject.SetActive(true);
				}
			}
			if (target != null && target.gameObject.activeSelf) {
				target.gameObject.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Get position of the indicator on screen
	/// </summary>
	/// <returns>position of the indicator as a Vector2</returns>
	/// <param name="behind">Tell id the target is behind or not. True if behind, False if forward.</param>
	Vector2 ComputePointerPosition(bool behind) {
		// Viewport point re-centered so (0, 0) is the screen center and ±0.5 are the edges; a
		// target behind the camera is negated to undo the mirrored projection.
		Vector3 worldPos = cam.WorldToViewportPoint(transform.position) - new Vector3(0.5f, 0.5f, 0f);
		worldPos = behind ? -worldPos : worldPos;

		// The ray from the center at this slope is clipped to whichever edge it hits first; (1.0,
		// 0.25) has slope 0.25 and gives (0.5, 0.125) on the right edge, while (0.1, 0.4) has
		// slope 4 and gives (0.125, 0.5) on the top edge.
		float percentage = worldPos.y / worldPos.x;
		if (worldPos.x > 0) {
			if (worldPos.y > 0) {	// TOP RIGHT
				float x = 0.5f / percentage;
				return x > 0.5f ? new Vector2(0.5f, 0.5f * percentage) : new Vector2(0.5f / percentage, 0.5f);
			}
			else {				// BOTTOM RIGHT
				float x = -0.5f / percentage;
				return x > 0.5f ? new Vector2(0.5f, 0.5f * percentage) : new Vector2(-0.5f / percentage, -0.5f);
			}
		}
		else {
			if (worldPos.y > 0) { 	// TOP LEFT
				float x = 0.5f / percentage;
				return x < -0.5f ? new Vector2(-0.5f, -0.5f * percentage) : new Vector2( 0.5f / percentage, 0.5f);
			}
			else {				// BOTTOM LEFT
				float x = -0.5f / percentage;
				return x < -0.5f ? new Vector2(-0.5f, -0.5f * percentage) : new Vector2(-0.5f / percentage, -0.5f);
			}
		}
	}

	/// <summary>
	/// Compute the radius of the disc
	/// </summary>
	public void ComputeRadius() {
		// Half the shorter screen side minus that axis's padding; 1920x1080 with padding 90 gives
		// 540 - 90 = 450. This uses Screen size rather than the camera's pixel size.
		if (autoSetRadius) {
			if (Screen.width > Screen.height) {
				radius = Screen.height * 0.5f - padding.y;
			}
			else {
				radius = Screen.width * 0.5f - padding.x;
			}
		}
		else {
			// A manually set radius is made positive so the disc test and placement stay
			// consistent.
			radius = Mathf.Abs(radius);
		}
	}

	/// <summary>
	/// Get the main game view size.
	/// </summary>
	/// <returns>size of Game View</returns>
	static Vector2 GetMainGameViewSize() {
		return new Vector2(Screen.width, Screen.height);
	}

	void OnGUI() {
	}
}
