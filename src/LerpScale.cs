/*
 * After Activate, Update lerps local scale from startScale to endScale over duration seconds, then
 * ends by destroying the parent.
 */
using UnityEngine;

/// <summary>
/// Note: Destroys parent object when finished
/// </summary>
public class LerpScale : MonoBehaviour
{
    public Vector3 startScale;
    public Vector3 endScale;
    public float duration = 0.5f;
    float t;

    bool activated = false;

    void Update()
    {
        if (activated)
        {
            // Activate never resets t, so the lerp runs once. At 60 fps with duration 0.5, t gains
            // about 0.033 per frame and reaches 1 after 30 frames; duration 0 makes t infinite,
            // which Lerp clamps to endScale on the first frame.
            t += Time.deltaTime / duration;
            transform.localScale = Vector3.Lerp(startScale, endScale, t);
            if (t >= 1)
            {
                // Needs a parent transform.
                Destroy(transform.parent.gameObject);
            }
        }
    }

    public void Activate()
    {
        activated = true;
    }
    public void Activate(Vector3 startScale, Vector3 endScale, float duration)
    {
        this.startScale = startScale;
        this.endScale = endScale;
        this.duration = duration;
        activated = true;
    }
}
