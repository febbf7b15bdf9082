using UnityEngine;

/// <summary>
/// Small math helpers shared by the view effects.
/// </summary>
public static class MathUtility
{
    /// <summary>
    /// A sine wave over game time: rate in radians per second, offset shifts the wave in seconds.
    /// </summary>
    public static float Sinus(float rate, float amplitude, float offset)
    {
        return Mathf.Sin((Time.time + offset) * rate) * amplitude;
    }
}
