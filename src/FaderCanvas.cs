/*
 * Fades a full-screen image between transparent and opaque, one fade at a time: starting a fade
 * stops any running one, and isFading tells callers whether a fade is in progress. When enabled it
 * fades in from opaque if fadeOnStart is set, and otherwise it hides the image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FaderCanvas : MonoBehaviour {
	public static FaderCanvas instance;
	public Image fadeImage;
	[Tooltip ("Screen color at maximum fade")]
	public Color fadeColor = new Color (0.01f, 0.01f, 0.01f, 1f);
	[Tooltip ("Fade duration")]
	public float fadeTime = 2f;
	public bool fadeOnStart = true;
	float fadeTimeTemp;
	Coroutine fadeCoroutine;

	[System.NonSerialized]
	public bool isFading = false;
	float currentAlpha = 0;

	void Awake ()
	{
		instance = this;
	}

	void OnEnable ()
	{
		fadeImage.enabled = true;
		if (fadeOnStart){
			FadeIn();
		} else {
			fadeImage.enabled = false;
		}
	}

	//Custom fade methods:
	public void FadeIn (float fadeTime)
	{
		if (fadeCoroutine != null)
			StopCoroutine (fadeCoroutine);
		isFading = false;
		// A duration of 0 means the inspector fadeTime is used; Fade resolves it and resets it to
		// 0 when done.
		fadeTimeTemp = fadeTime;
		fadeCoroutine = StartCoroutine (Fade (1, 0));
	}

	public void FadeOut (float fadeTime)
	{
		if (fadeCoroutine != null)
			StopCoroutine (fadeCoroutine);
		isFading = false;
		fadeTimeTemp = fadeTime;
		fadeCoroutine = StartCoroutine (Fade (0, 1));
	}

	//Fade in method:
	public void FadeIn ()
	{
		FadeIn (0f);
	}

	//Fade out method:
	public void FadeOut ()
	{
		FadeOut (0f);
	}

	//Coroutine:
	IEnumerator Fade (float startAlpha, float endAlpha)
	{
		// The image is hidden when the canvas was enabled without a fade; a fade shows it again.
		fadeImage.enabled = true;
		currentAlpha = startAlpha;
		isFading = true;
		float elapsedTime = 0;
		if (Mathf.Approximately(fadeTimeTemp, 0))
			fadeTimeTemp = fadeTime;
		while (elapsedTime < 1) {
			// Unscaled time keeps the fade running while the game is paused. With fadeTime 2 at 60
			// fps elapsedTime grows by 1/120 per frame, about 120 frames in all, and Lerp clamps
			// the last step to endAlpha.
			elapsedTime += Time.unscaledDeltaTime / fadeTimeTemp;
			currentAlpha = Mathf.Lerp (startAlpha, endAlpha, elapsedTime);
			Color c = fadeImage.color;
			c.a = currentAlpha;
			fadeImage.color = c;
			yield return null;
		}
		isFading = false;
		fadeTimeTemp = 0;
	}
}
