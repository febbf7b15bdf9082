/*
 * Pushes a single colour to both the camera light material and the detect light, and only when the
 * colour changes.
 */
using UnityEngine;

public class MechBossColorManager : MonoBehaviour
{
    [Header("Drag from object / scene")]
    [SerializeField] private Renderer unlitCameraLight = default;
    [SerializeField] private Light detectLight = default;

    private Color currentColor;

    public Color CurrentColor
    {
        get => currentColor;
        set
        {
            if (currentColor == value)
                return;
            currentColor = value;
            // Reading .material gives this renderer its own material instance, so the change
            // touches only this renderer.
            unlitCameraLight.material.color = currentColor;
            detectLight.color = currentColor;
        }
    }
}
