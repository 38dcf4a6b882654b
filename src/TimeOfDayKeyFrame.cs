// The game's key frame of the cloud lighting over the day: at a sun angle, the sun and ambient scalars that AtmosphereClouds blends between.
using System;

/// <summary>
/// One key of the day: at this sun angle (degrees), the clouds take these sun and ambient
/// scalars. AtmosphereClouds sorts the keys by angle and interpolates between neighbours.
/// </summary>
[Serializable]
public class TimeOfDayKeyFrame
{
    public float angle;
    public float SunScalar = 1f;
    public float AmbientScalar = 1f;
}
