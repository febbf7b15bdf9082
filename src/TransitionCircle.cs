/*
 * Shrinks a screen-sized circle image to nothing while four black bars grow in from the sides,
 * using unscaled time so it runs even when time scale is zero. Start sizes the circle from the
 * larger screen side, and Update steps the lerps every frame.
 */
using UnityEngine;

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
    private float sideBarWidth;
    private float topBottomBarHeight;
    private float t;
    private Vector2 newSize;

    private void Start() 
    {
        // A zero duration disables the component, which also keeps Update from dividing by it.
        if (duration == 0)
        {
            enabled = false;
            return;
        }

        print($"{Screen.width} x {Screen.height}");
        if (Screen.width > Screen.height)
        {
            // A 1920x1080 screen with the default 1.1875 gives a circle 2280 units across.
            startingSize = Screen.width * sizeMultiplier;
        }
        else
        {
            startingSize = Screen.height * sizeMultiplier;
        }
        circleImage.sizeDelta = new Vector2(startingSize, startingSize);
        currentSize = startingSize;
        t = 0;
        sideBarWidth = 0;
        topBottomBarHeight = 0;
    }

    private void Update() 
    {
        t += Time.unscaledDeltaTime / duration;
        // Lerping from the current value with a growing t closes faster than linear; once t
        // reaches 1 the circle is 0 and the bars are startingSize/2 + 1.
        currentSize = Mathf.Lerp(currentSize, 0, t);
        newSize.x = currentSize;
        newSize.y = currentSize;
        circleImage.sizeDelta = newSize;

        sideBarWidth = Mathf.Lerp(sideBarWidth, startingSize/2 + 1, t);
        topBottomBarHeight = Mathf.Lerp(topBottomBarHeight, startingSize/2 + 1, t);

        // Side bars change only width and top and bottom bars only height; the other size delta
        // stays zero.
        newSize.x = sideBarWidth;
        newSize.y = 0;
        blackBarLeft.sizeDelta = newSize;
        blackBarRight.sizeDelta = newSize;

        newSize.x = 0;
        newSize.y = topBottomBarHeight;
        blackBarTop.sizeDelta = newSize;
        blackBarBot.sizeDelta = newSize;
    }
}
