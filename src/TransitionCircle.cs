using UnityEngine;

/// <summary>
/// A shrinking circle with four black bars growing around it. Unscaled time lets it run while
/// timeScale is 0.
/// </summary>
public class TransitionCircle : MonoBehaviour
{
    public float duration;
    public float sizeMultiplier = 1.1875f;
    public RectTransform circleImage;
    public RectTransform blackBarLeft;
    public RectTransform blackBarRight;
    public RectTransform blackBarTop;
    public RectTransform blackBarBot;
    private float startingSize;
    private float currentSize;
    private float currentSize2;
    private float currentSize3;
    private float t;
    private Vector2 newSize;

    private void Start() 
    {
        // Update divides by duration, so a zero duration disables the component instead.
        if (duration == 0)
        {
            enabled = false;
            return;
        }

        print($"{Screen.width} x {Screen.height}");
        // Sized from the larger screen side times sizeMultiplier.
        if (Screen.width > Screen.height)
        {
            startingSize = Screen.width * sizeMultiplier;
        }
        else
        {
            startingSize = Screen.height * sizeMultiplier;
        }
        circleImage.sizeDelta = new Vector2(startingSize, startingSize);
        currentSize = startingSize;
        t = 0;
        currentSize2 = 0;
        currentSize3 = 0;
    }

    private void Update() 
    {
        t += Time.unscaledDeltaTime / duration;
        // Lerping from the current value with a rising t eases out. Once t reaches 1 the size is
        // exactly the target.
        currentSize = Mathf.Lerp(currentSize, 0, t);
        newSize.x = currentSize;
        newSize.y = currentSize;
        circleImage.sizeDelta = newSize;

        // Bars grow toward half the starting size plus one.
        currentSize2 = Mathf.Lerp(currentSize2, startingSize/2 + 1, t);
        currentSize3 = Mathf.Lerp(currentSize3, startingSize/2 + 1, t);

        newSize.x = currentSize2;
        newSize.y = 0;
        blackBarLeft.sizeDelta = newSize;
        blackBarRight.sizeDelta = newSize;

        newSize.x = 0;
        newSize.y = currentSize3;
        blackBarTop.sizeDelta = newSize;
        blackBarBot.sizeDelta = newSize;
    }
}
