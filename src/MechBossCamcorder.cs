/*
 * Eases blend shape 0 toward a target weight over 2 s, restarting the blend from the previous
 * target whenever a new value is set. MyUpdate must be called from outside; nothing here calls it.
 */
using UnityEngine;

public class MechBossCamcorder : MonoBehaviour
{
    public SkinnedMeshRenderer skinnedMeshRenderer;

    private float t;
    private float lastBlendShapeValue;
    private float currentBlendShapeValue;

    public float CurrentBlendShapeValue
    {
        get { return currentBlendShapeValue; }
        set
        {
            // Near-equal values are ignored so repeated sets do not restart the blend.
            if (Mathf.Approximately(currentBlendShapeValue, value))
                return;
            lastBlendShapeValue = currentBlendShapeValue;
            currentBlendShapeValue = value;
            t = 0f;
        }
    }

    public MechBoss MechBoss { get; set; }

    public void MyUpdate()
    {
        // With t growing by half a unit per second, going from 0 to 100 shows 50 after 1 s.
        t += Time.deltaTime / 2f;
        var blend = Mathf.Lerp(lastBlendShapeValue, currentBlendShapeValue, t);
        skinnedMeshRenderer.SetBlendShapeWeight(0, blend);
    }
}
