/*
 * Fades a full-screen Image's alpha between opaque and clear with a coroutine, and exposes
 * isFading so other scripts can wait for the fade to end. The timed overloads store a one-off
 * duration. Fade uses it and then resets it to zero, so later fades go back to fadeTime.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenFade : MonoBehaviour
{
    public Image fader;

    [Tooltip("Fade duration")]
    public float fadeTime = 2f;
    [Tooltip("Screen color at maximum fade")]
    public Color fadeColor = new Color(0.01f, 0.01f, 0.01f, 1f);
    public bool fadeOnStart = true;

    private float fadeTimeTemp;
    [System.NonSerialized] public bool isFading;
    private float currentAlpha;

    void OnEnable()
    {
        if (!fader)
        {
            // With no Image assigned, falls back to the shared FaderCanvas image.
            fader = FaderCanvas.instance.fadeImage;
        }

        fader.enabled = true;

        if (fadeOnStart)
        {
            FadeIn();
        }
        else
        {
            fader.enabled = false;
        }
    }

    public void FadeIn(float fadeTime)
    {
        fadeTimeTemp = fadeTime;
        FadeIn();
    }

    public void FadeOut(float fadeTime)
    {
        fadeTimeTemp = fadeTime;
        FadeOut();
    }

    public void FadeIn()
    {
        StartCoroutine(Fade(1f, 0f));
    }

    public void FadeOut()
    {
        StartCoroutine(Fade(0, 1f));
    }

    private IEnumerator Fade(float startAlpha, float endAlpha)
    {
        currentAlpha = startAlpha;
        isFading = true;
        float elapsedTime = 0.0f;

        // A stored duration of zero means no one-off duration was given.
        if (Mathf.Approximately(fadeTimeTemp, 0))
        {
            fadeTimeTemp = fadeTime;
        }

        while (elapsedTime < fadeTimeTemp)
        {
            elapsedTime += Time.deltaTime;
            // Example: with fadeTime 2 and 0.5 s elapsed on a fade-in, alpha is Lerp(1, 0, 0.25) =
            // 0.75.
            currentAlpha = Mathf.Lerp(startAlpha, endAlpha, Mathf.Clamp01(elapsedTime / fadeTimeTemp));
            Color c = fader.color;
            c.a = currentAlpha;
            fader.color = c;
            yield return null;
        }

        isFading = false;
        fadeTimeTemp = 0;
    }
}
