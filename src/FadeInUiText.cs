using UnityEngine;
using TMPro;

public class FadeInUiText : MonoBehaviour
{
    public bool autoStart = true;
    public float duration = .5f;

    TMP_Text text;

    bool fading = false;
    float t = 0;
    void Awake()
    {
        text = GetComponent<TMP_Text>();
    }
    void Start()
    {
        if (autoStart)
        {
            fading = true;
        }
    }
    void Update()
    {
        if (fading)
        {
            // Unscaled time keeps fading while Time.timeScale is 0; alpha reaches 1 after duration
            // seconds and stays clamped there.
            t += Time.unscaledDeltaTime / duration;
            text.color = new Color(text.color.r, text.color.g, text.color.b, Mathf.Lerp(0, 1, t));
        }
    }
}
