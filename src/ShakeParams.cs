using System;
using UnityEngine;

/// <summary>
/// Shake params is a class used for serialization purpose mainly.
/// It allows the inspector to display the amplitude and the duration of each screen shake.
/// </summary>
[Serializable]
public class ShakeParams {
	/// <summary>
	/// Duration in seconds.
	/// </summary>
	public float Duration;
	
	/// <summary>
	/// Amplitude in pixels.
	/// </summary>
	public float Amplitude;
	
	/// <summary>
	/// Period in seconds.
	/// </summary>
	public float Period;
	
	
	/// <summary>
	/// Initializes a new instance of the <see cref="ShakeParams"/> class.
	/// </summary>
	/// <param name='duration'>
	/// Duration.
	/// </param>
	/// <param name='amplitude'>
	/// Amplitude.
	/// </param>
	/// <param name='period'>
	/// Period.
	/// </param>
	public ShakeParams (float duration, float amplitude, float period)
	{
		// The arguments are stored as given, with no clamping, so a zero or negative duration or
		// period passes straight through.
		Duration = duration;
		Amplitude = amplitude;
		Period = period;
	}
}
