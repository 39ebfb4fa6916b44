/// <summary>
/// Easing curves an ActionRunMoveTo can be given instead of an interpolator.
/// </summary>
public enum EaseType
{
    /// <summary>
    /// Fast start, slowing down to the end along a quarter sine.
    /// </summary>
    EASE_SINE_OUT,
}
