using UnityEngine;

/// <summary>
/// Interpolation curves with Mathf.Lerp's argument order (start, end, progress 0..1).
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Smooth step: slow at both ends, 3t² - 2t³.
    /// </summary>
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    /// <summary>
    /// Quarter sine: fast at the start, slow at the end.
    /// </summary>
    public static float Sinerp(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }
}
