/*
 * Shows detection progress as a question mark that grows and shifts from startColor to endColor,
 * then switches to an exclamation mark near full. Callers must keep calling SetStatusPercentage,
 * because after one second without a call Update resets it to 0.
 */
using UnityEngine;

public class SpotStatusIndicator : MonoBehaviour
{
    public Vector3 cubeMaxScale;
    public Color startColor;
    public Color endColor;
    public Transform questionMark;
    public Transform exclamationMark;
    private Material questionMarkMat;
    private Material exclamationMarkMat;
    public bool hideIndicator;
    private float timeSinceLastSet;
    private Vector3 exclamationMarkScale;

    private void Awake()
    {
        // Renderer.material gives each renderer its own material copy, so tinting one indicator
        // leaves others unchanged.
        questionMarkMat = questionMark.GetComponent<Renderer>().material;
        questionMarkMat.color = startColor;
        exclamationMarkMat = exclamationMark.GetComponent<Renderer>().material;
        exclamationMarkMat.color = endColor;
        exclamationMarkScale = exclamationMark.localScale;
    }

    private void Update()
    {
        timeSinceLastSet += Time.deltaTime;

        if(timeSinceLastSet > 1)
        {
            SetStatusPercentage(0);
        }
    }

    private void LateUpdate()
    {
        // Runs after Update, so the zeroed scales override whatever SetStatusPercentage set
        // earlier in the frame.
        if (!hideIndicator) return;

        questionMark.localScale = Vector3.zero;
        exclamationMark.localScale = Vector3.zero;
    }

    public void SetStatusPercentage(float t)
    {
        timeSinceLastSet = 0;
        // At exactly 0.98, neither mark is active.
        questionMark.gameObject.SetActive(t < 0.98f);
        exclamationMark.gameObject.SetActive(t > 0.98f);

        // Every call above 0.8 triggers the alarm system's detect jingle again.
        if(t > 0.8f)
        {
            AIDirector.instance.AlarmSystem.DetectJingle();
        }

        questionMark.localScale = Vector3.Lerp(Vector3.zero, cubeMaxScale, t);
        // The exclamation mark gets back the scale a hidden indicator took from it.
        exclamationMark.localScale = exclamationMarkScale;
        questionMarkMat.color = Color.Lerp(startColor, endColor, t);
    }
}
