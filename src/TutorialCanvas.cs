/*
 * Tutorial panel that starts shrunk to zero and, on each Next call, grows back to its original
 * scale over animationDuration seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialCanvas : HUDBase {
	public Transform mainPanel;
	public TMP_Text titleText;
	public TMP_Text contentText;
	Vector3 originalScale;
	public float animationDuration = 0.15f;

	protected override void Awake() {
		base.Awake();
		// The authored scale is stored before the panel is zeroed, so it remains the target size
		// for the animation.
		originalScale = mainPanel.localScale;
		mainPanel.localScale = Vector3.zero;
	}

	public void Next() {
		StartCoroutine(LerpInCoroutine());
	}

	public IEnumerator LerpInCoroutine() {
		float t = 0f;
		while (t < 1) {
			// Scaled time, so the animation stalls while timeScale is 0; t can pass 1, but
			// Vector3.Lerp clamps, so it ends exactly at originalScale.
			t += Time.deltaTime / animationDuration;
			mainPanel.localScale = Vector3.Lerp(Vector3.zero, originalScale, t);
			yield return null;
		}
	}
}
