/*
 * Draws a HUD marker for this object. When the object is inside the screen zone, the on-screen
 * icon sits over it. Otherwise a rotated pointer is clamped to the screen edge or to a circle.
 * Both Images are created on EnemyStatusIndicatorCanvas the first time the indicator activates,
 * and LateUpdate repositions them each frame. UpdateIconProgress grows the pointer and tints it
 * from min to max colour.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class EnemyStatusIndicator : MonoBehaviour 
{
	[HideInInspector]
	public const float version = 0.7f;
	
	/// <summary>
	/// Picks the on-screen test and the off-screen placement. SCREEN uses a padded rectangle; DISC
	/// uses a circle of radius around the centre.
	/// </summary>
	public enum mode_enum {
		SCREEN = 1,
		DISC = 2
	}

	// disc is a circle of radius "radius" around the center of the screen
	public mode_enum mode = mode_enum.SCREEN;
	
	/// <summary>
	/// Recomputed every LateUpdate by ComputeRadius, so with autoSetRadius set, a value entered by
	/// hand is overwritten.
	/// </summary>
	public float radius;
	public bool autoSetRadius = true;
	/// <summary>
	/// Pixels kept clear from each screen edge, for both the on-screen zone and the pointer
	/// placement.
	/// </summary>
	public Vector2 padding = new Vector2(90, 90);
	public bool displayGizmo;

	public float iconMaxSize = 150;
	public Color indicatorTintMin = Color.yellow;
	public Color indicatorTintMax = Color.red;

	Image pointer;
	Image target;
	/// <summary>
	/// Falls back to 1 when the lookup throws, for example when pointer is null.
	/// </summary>
	float pointerCanvasScaleFactor {
		get
		{
			try
			{
				return pointer.GetComponentInParent<Canvas>().scaleFactor;
			}
			catch
			{
				return 1;
			}
		}
	}
	float targetCanvasScaleFactor
	{
		get
		{
			try
			{
				return target.GetComponentInParent<Canvas>().scaleFactor;
			}
			catch
			{
				return 1;
			}
		}
	}

	Camera cam;

	/// <summary>
	/// Degrees added to the pointer's Z rotation, to match the arrow sprite's own orientation.
	/// </summary>
	public float offsetRotation;

	[System.NonSerialized]
	public UnityEvent OnEnterScreen;
	[System.NonSerialized]
	public UnityEvent OnExitScreen;

	Vector2 screen;
	public Sprite offScreenIcon;
	public Sprite onScreenIcon;

	/// <summary>
	/// Gates LateUpdate. It is set only after ActivateIndicator finds both a Player and the
	/// indicator canvas.
	/// </summary>
	bool active;
	#region ENABLED / DISABLED EVENTS
	void OnEnable()
	{
		ActivateIndicator();
	}
	void OnDisable()
	{
		DeactivateIndicator();
	}
	#endregion
	/// <summary>
	/// Creates each icon only when its sprite is assigned, so either one may stay null. Both start
	/// hidden.
	/// </summary>
	void SpawnIndicatorIcons()
    {
		if (offScreenIcon)
        {
			Image pointer = new GameObject(this.transform.name + "OffScreenIcon").AddComponent<Image>();
			pointer.sprite = offScreenIcon;
			pointer.color = indicatorTintMin;
			// Zero size keeps the pointer invisible until UpdateIconProgress enlarges it.
			pointer.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
			// worldPositionStays false keeps the local layout, so the icon's localPosition is
			// relative to the canvas pivot.
			pointer.transform.SetParent(EnemyStatusIndicatorCanvas.instance.transform, false);

			this.pointer = pointer;
        }
		if (onScreenIcon)
        {
			Image target = new GameObject(this.transform.name + "OnScreenIcon").AddComponent<Image>();
			target.sprite = onScreenIcon;
			target.color = indicatorTintMin;
			target.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 0);
			target.transform.SetParent(EnemyStatusIndicatorCanvas.instance.transform, false);

			this.target = target;
        }
		if (pointer)
        {
			pointer.gameObject.SetActive(false);
		}
		if (target)
        {
			target.gameObject.SetActive(false);
		}
    }


	Texture disc;
	Texture2D rect;

	public void ActivateIndicator()
    {
		// Without a Player the indicator stays inactive. A later OnEnable, or a direct call,
		// retries.
		if (!Player.instance) return; // ONLY LOOK AT ENEMIES IF ONBOARD TRAIN

		if (!EnemyStatusIndicatorCanvas.instance) return;

		// Set up indicator images
		if (pointer == null)
        {
			// Runs only while pointer is null, so when offScreenIcon is unset this is retried on
			// every activation.
			SpawnIndicatorIcons();
        }

		cam = Player.instance.normalCamera;
		active = true;
    }

	public void DeactivateIndicator()
    {
		if (pointer)
        {
			pointer.gameObject.SetActive(false);
		}

		if (target)
        {
			target.gameObject.SetActive(false);
		}

		active = false;
	}

	// THIS WILL BE CALLED WHEN THE ENEMY IS SPOTTING THE PLAYER, HIGHER T == Higher Progress
	public void UpdateIconProgress(float t)
    {
		// t is clamped by Lerp. With iconMaxSize 150 and t 0.5, the pointer becomes 75x75 and its
		// tint sits halfway between the two colours.
		if (!pointer) return; // for non ai or whatever
		float size = Mathf.Lerp(0, iconMaxSize, t);
		pointer.rectTransform.sizeDelta = new Vector2(size, size);
		pointer.color = Color.Lerp(indicatorTintMin, indicatorTintMax, t);
    }

	/// <summary>
	/// Runs after other updates so it reads this frame's final camera and target positions. It
	/// needs a pointer, even if there is no target.
	/// </summary>
	protected virtual void LateUpdate()
	{
		if (!active) return;

		if(!Application.isPlaying) return;
		if (pointer == null && target == null) return;


		if (pointer == null) return;

		// inactive while not on train
		if (!Player.instance)
        {
			DeactivateIndicator();
			return;
		}

		// Pixel size of the camera's viewport, not Screen. ComputeRadius below uses Screen.
		screen = new Vector2(cam.pixelWidth, cam.pixelHeight);

		// Screen position relative to the screen centre, with z holding the depth.
		Vector3 normalized = cam.WorldToScreenPoint(transform.position) - new Vector3(screen.x * 0.5f, screen.y * 0.5f, 0);

		// Angle between the camera's forward and the direction to this object: near 0 in front,
		// above 90 behind.
		float angle = Vector3.Angle(-cam.transform.forward, cam.transform.position - transform.position);

		float pointerAngle = Mathf.Atan2(normalized.y, normalized.x) * Mathf.Rad2Deg;

		// Projection of a point behind the camera comes out mirrored, so the pointer is flipped
		// 180 degrees. C# % keeps the sign, so the result can be negative.
		float downAngle = pointerAngle + (angle > 90f ? 180f : 0f);
		downAngle %= 360f;

		Vector4 zone = Vector4.zero;
		bool onScreen = false;

		ComputeRadius();
		switch (mode) {

			case mode_enum.SCREEN:
				// Holds min x, max x, min y, max y. On 1920x1080 with padding 90, the zone is x in
				// [-870, 870] and y in [-450, 450].
				zone = new Vector4(
					-screen.x * 0.5f + padding.x,
					screen.x * 0.5f - padding.x,
					-screen.y * 0.5f + padding.y,
					screen.y * 0.5f - padding.y
				);
				onScreen = normalized.x >= zone.x && normalized.x <= zone.y && normalized.y >= zone.z && normalized.y <= zone.w;
				break;
			case mode_enum.DISC:
				// Strictly inside the circle counts as on screen.
				onScreen = Mathf.Pow(normalized.x, 2) + Mathf.Pow(normalized.y, 2) < Mathf.Pow(radius, 2);
				break;
		}

		// LOGIC TO POSITION CORRECTLY ON HUD
		if (onScreen && angle < cam.fieldOfView) { // ON SCREEN IN REALITY
			if(target != null)
            {
				target.gameObject.SetActive(true);

				// offset the icon by the canvas pivot
				Vector2 screenOffset = screen * 0.5f - new Vector2(screen.x * target.transform.parent.GetComponent<RectTransform>().pivot.x,
					screen.y * target.transform.parent.GetComponent<RectTransform>().pivot.y);

				// normalized is centre-relative but localPosition is pivot-relative; e.g. pivot
				// (0,0) on 1920x1080 adds (960, 540). Pixels are divided by the canvas's scale
				// factor into its units.
				target.rectTransform.localPosition = (normalized + new Vector3(screenOffset.x, screenOffset.y)) / targetCanvasScaleFactor;
			}
			// Only one of the two icons is visible at a time.
			if (pointer != null && pointer.gameObject.activeSelf)
				pointer.gameObject.SetActive(false);
			
		}
		else
		{ // OFF SCREEN IN REALITY
			Vector2 posOnScreen = Vector2.zero;
			Vector2 rotPosOnScreen = Vector2.zero;
			switch (mode)
			{
				case mode_enum.SCREEN:
					// Returns a point on the border of a square centred on 0 with half-size 0.5.
					// It is scaled by the screen size minus the pointer's preferred size and the
					// padding.
					posOnScreen = ComputePointerPosition(angle > 90);

					rotPosOnScreen = new Vector2(
						(screen.x - pointer.preferredWidth - padding.x) * posOnScreen.x,
						(screen.y - pointer.preferredHeight - padding.y) * posOnScreen.y
					);
					break;
				case mode_enum.DISC:

					Vector2 screenOffset = screen * 0.5f - new Vector2(screen.x * pointer.transform.parent.GetComponent<RectTransform>().pivot.x, screen.y * pointer.transform.parent.GetComponent<RectTransform>().pivot.y); // CHANGES IF MCANVAS PIVOT CHANGE
					// sin(a+90) equals cos(a) and cos(a-90) equals sin(a), so this puts the
					// pointer at radius along downAngle. For example, downAngle 0 gives (radius,
					// 0) plus the pivot offset.
					rotPosOnScreen = new Vector2(screenOffset.x + radius * Mathf.Sin((downAngle+90)*Mathf.Deg2Rad), screenOffset.y + radius * Mathf.Cos((downAngle - 90) * Mathf.Deg2Rad));
					break;
			}
			if(pointer != null)
            {
				pointer.rectTransform.localRotation = Quaternion.Euler(0f, 0f, downAngle + offsetRotation);

				// ComputePointerPosition can return infinity when v.x is 0. The method then
				// returns before moving the pointer and before hiding the target.
				if (float.IsInfinity(Mathf.Abs(rotPosOnScreen.x)) || float.IsInfinity(Mathf.Abs(rotPosOnScreen.y)))
					return;

				pointer.rectTransform.localPosition = rotPosOnScreen/pointerCanvasScaleFactor;


				if (!pointer.gameObject.activeSelf)
					pointer.gameObject.SetActive(true);
			}
			if (target != null && target.gameObject.activeSelf)
				target.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Intersects the ray from the viewport centre toward the object with the square border at plus
	/// or minus 0.5, mirrored when the object is behind. Example: v = (0.4, 0.1) gives slope 0.25
	/// and 0.5/0.25 = 2 &gt; 0.5, so the ray meets the right edge at (0.5, 0.125).
	/// </summary>
	Vector2 ComputePointerPosition (bool behind) {

		Vector3 v = cam.WorldToViewportPoint(transform.position) - new Vector3(0.5f, 0.5f, 0);

		v = behind ? -v : v;

		float slope = v.y / v.x;

		float maxTestYPos;

		if (v.x > 0)
		{

			if (v.y > 0)
			{

				// The x at which the ray reaches the top edge. If that x is beyond 0.5, the side
				// edge is reached first.
				maxTestYPos = 0.5f / slope;

				if (maxTestYPos > 0.5f)
					return new Vector2(0.5f, 0.5f * slope);

				return new Vector2(0.5f / slope, 0.5f);
			}

			// Lower-right quadrant: the negated value is where the ray reaches the bottom edge.
			maxTestYPos = -0.5f / slope;
			if (maxTestYPos > 0.5f)
				return new Vector2(0.5f, 0.5f * slope);

			return new Vector2(-0.5f / slope, -0.5f);
		}


		// Left half: slope has the opposite sign, so the test compares against -0.5.
		if (v.y > 0)
		{

			maxTestYPos = 0.5f / slope;

			if (maxTestYPos < -0.5f)
				return new Vector2(-0.5f, -0.5f * slope);

			return new Vector2(0.5f / slope, 0.5f);
		}

		maxTestYPos = -0.5f / slope;

		if (maxTestYPos < -0.5f)
			return new Vector2(-0.5f, -0.5f * slope);

		return new Vector2(-0.5f / slope, -0.5f);

	}
	/// <summary>
	/// Auto mode uses the smaller half screen dimension minus the matching padding, for example
	/// 1080/2 - 90 = 450 on 1920x1080. Manual mode only forces the value to be positive.
	/// </summary>
	public void ComputeRadius () {
		if(autoSetRadius) {

			if(Screen.width > Screen.height) {
				radius = Screen.height * 0.5f - padding.y;
			}
			else {
				radius = Screen.width * 0.5f - padding.x;
			}
		}
		else {
			radius = Mathf.Abs(radius);
		}
	}

	static Vector2 GetMainGameViewSize()
	{
		return new Vector2(Screen.width, Screen.height);
	}



	void OnGUI()
	{
	}

}
