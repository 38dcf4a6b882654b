// Which frame time scales an absolute input axis (see RewiredUtilities.GetAxisRelative).
public enum EDeltaTimeType
{
    Regular,
    Smoothed,
    Unscaled
}
