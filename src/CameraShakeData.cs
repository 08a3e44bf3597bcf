/// <summary>
/// A camera shake: the camera jumps to a new random offset every Interval seconds, scaled by
/// Amplitude, for Duration seconds.
/// </summary>
[System.Serializable]
public class CameraShakeData
{
    public float Interval;
    public float Amplitude;
    public float Duration;

    public CameraShakeData(float interval, float amplitude, float duration)
    {
        Interval = interval;
        Amplitude = amplitude;
        Duration = duration;
    }
}
