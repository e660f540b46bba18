using UnityEngine;

/// <summary>
/// Shooter Water data.
/// </summary>
public class ShooterWaterData : ScriptableObject
{
	/// <summary>
	/// The reskin used to recreate the look of the normal shooter.
	/// </summary>
	public ReskinData WaterReskinData;
	
	/// <summary>
	/// The reskin used to recreate the look of the "waterproof" shooter.
	/// </summary>
	public ReskinData WaterproofReskinData;
	/// <summary>
	/// The shoot cadence.
	/// </summary>
	public float ShootDelay = 0.25f;
	
	/// <summary>
	/// The water bullets speed.
	/// </summary>
	public float ProjectileVelocity = 45;
	
	/// <summary>
	/// How precise the shooters are : higher value means the aim is more precise.
	/// </summary>
	public float AimAccuracy = 0.15f;
}
