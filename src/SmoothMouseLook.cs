/*
 * Turns look-axis input into smoothed pitch and yaw, kept as a running offset from the
 * orientations captured in Start. Pitch rotates this transform about the start orientation's right
 * axis, and yaw turns characterBody if set, otherwise this transform.
 */
using UnityEngine;

public class SmoothMouseLook : MonoBehaviour {
	public Vector2 clampInDegrees = new Vector2(360, 180);
	private Vector2 sensitivity = new Vector2(2, 2);
	public Vector2 smoothing = new Vector2(3, 3);
	public Vector2 targetDirection;
	public Vector2 targetCharacterDirection;
	
	public GameObject characterBody;

	public bool isDisabled = false;

	Vector2 _mouseAbsolute;
	Vector2 _smoothMouse;

	void Start () {
		targetDirection = transform.localRotation.eulerAngles;
		
		if(characterBody) {
			targetCharacterDirection = characterBody.transform.localRotation.eulerAngles;
		}
	}

	public void MyUpdate() {

		if (isDisabled)
			return;

		if(GameManager.instance) sensitivity = new Vector2(GameManager.instance.sensitivity, GameManager.instance.sensitivity);

		Quaternion targetOrientation = Quaternion.Euler(targetDirection);
		Quaternion targetCharacterOrientation = Quaternion.Euler(targetCharacterDirection);
		Vector2 mouseDelta = new Vector2(InputSystem.instance.playerRewired.GetAxis("Look Horizontal"), InputSystem.instance.playerRewired.GetAxis("Look Vertical"));

		// Controller axes give a rate, so they are scaled by unscaled frame time to stay
		// frame-rate independent and unaffected by time scale.
		if(InputSystem.instance.usingController)
			mouseDelta *= Time.unscaledDeltaTime * 100;

		mouseDelta = Vector2.Scale(mouseDelta, new Vector2(sensitivity.x * smoothing.x, sensitivity.y * smoothing.y));

		if(GameManager.instance && GameManager.instance.invertY)
			mouseDelta.y *= -1;
		
		// Scaling by smoothing before lerping by 1/smoothing makes steady input settle at
		// sensitivity times raw input: with smoothing 3, each frame covers a third of the gap
		// toward three times the sensitivity-scaled delta.
		_smoothMouse.x = Mathf.Lerp (_smoothMouse.x, mouseDelta.x, 1f / smoothing.x);
		_smoothMouse.y = Mathf.Lerp (_smoothMouse.y, mouseDelta.y, 1f / smoothing.y);
		
		_mouseAbsolute += _smoothMouse;

		// A limit of 360 or more turns clamping off; the default 180 on y limits pitch to ±90°.
		if (clampInDegrees.x < 360)
			_mouseAbsolute.x = Mathf.Clamp (_mouseAbsolute.x, -clampInDegrees.x * 0.5f, clampInDegrees.x * 0.5f);

		if (clampInDegrees.y < 360)
			_mouseAbsolute.y = Mathf.Clamp (_mouseAbsolute.y, -clampInDegrees.y * 0.5f, clampInDegrees.y * 0.5f);

		transform.localRotation = Quaternion.AngleAxis (-_mouseAbsolute.y, targetOrientation * Vector3.right) * targetOrientation;
		
		if(characterBody) {
			var yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, Vector3.up);
			characterBody.transform.localRotation = yRotation * targetCharacterOrientation;
		}
		else {
			var yRotation = Quaternion.AngleAxis(_mouseAbsolute.x, transform.InverseTransformDirection(Vector3.up));
			transform.localRotation *= yRotation;
		}
	}
}
