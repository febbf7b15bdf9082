using UnityEngine;
[RequireComponent(typeof(RectTransform))]
public class FitToScreen : MonoBehaviour
{
    private RectTransform rect;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
        // Stretches when within 20 of 16:9. Example: 1920x1080 gives 120-120=0, so stretch;
        // 2560x1080 gives 160-120=40, so a full-width band 1080 units tall; 1024x768 gives
        // 64-85=-21, so a full-height column 1920 units wide.
        if (Mathf.Abs((Screen.width / 16f) - (Screen.height / 9f)) < 20f)
        {
            SetAnchors(0, 0, 1, 1);
            rect.sizeDelta = new Vector2(0, 0);
        }else if (Screen.width/16 > Screen.height/9)
        {
            SetAnchors(0, 0.5f, 1, 0.5f);
            rect.sizeDelta = new Vector2(0, 1080);
        }
        else
        {
            SetAnchors(0.5f, 0, 0.5f, 1);
            rect.sizeDelta = new Vector2(1920, 0);
        }
    }
    private void SetAnchors(float minX, float minY, float maxX, float maxY)
    {
        rect.anchorMin = new Vector2(minX, minY);
        rect.anchorMax = new Vector2(maxX, maxY);
    }
}
