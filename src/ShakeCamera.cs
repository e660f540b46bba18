/*
 * ShakeCameraParams bundles a shake's duration, amplitude, period and distance multiplier;
 * ShakeCamera hands its own set to PlayerCamera.Instance.Shake when Execute runs, at once or after
 * the Receiver delay.
 */
using UnityEngine;

[System.Serializable]
public class ShakeCameraParams
{
    public float Duration;
    public float Amplitude;
    public float Period;
    public float DistanceMultiplier;

    public ShakeCameraParams(float duration, float amplitude, float period, float distanceMultiplier)
    {
        Duration = duration;
        Amplitude = amplitude;
        Period = period;
        DistanceMultiplier = distanceMultiplier;
    }
}

/// <summary>
/// ShakeCamera is used to shake the camera.
/// </summary>
public class ShakeCamera : Receiver
{
    public ShakeCameraParams  shakeParams;

	//Shake it!
	protected override void Execute ()
	{
        PlayerCamera.Instance.Shake(shakeParams);
	}
}
