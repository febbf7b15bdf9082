/*
 * Scrolls a renderer's main texture vertically at scrollSpeed units per second by adding to a
 * stored offset each frame.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Playables;

public class ConveyorBeltScroller : MonoBehaviour
{
    public Renderer rend;
    public float scrollSpeed;

    private Vector2 offset;

    void Start()
    {
        // Starts from the material's existing offset so scrolling continues from its set position.
        offset = rend.material.mainTextureOffset;
    }
    void Update()
    {
        offset.y += scrollSpeed * Time.deltaTime;
        rend.material.mainTextureOffset = offset;
    }
}
