using UnityEngine;

/// <summary>
/// A data file containing variables used to tune Fly behaviour.
/// </summary>
public class FlyData : ScriptableObject
{
    public SoundEffect SoundEffect_Detect;
    public SoundEffect SoundEffect_Attack;

    public ReskinData WaterproofReskinData;
    public ReskinData FlyShooterReskinData_WP;
    public ReskinData FlyShooterWaterReskinData;
    public ReskinData FlyShooterWaterReskinData_WP;

    public float MoveSpeed = 18;
    public float MoveSpeed_Idle = 5;
    public float FlyBounceSpeed = 15;
    /// <summary>
    /// Interpolation factor for turning the direction.
    /// </summary>
    public float DirectionLerpCoef = 0.1f;
    /// <summary>
    /// Wander noise is up to 40 degrees over a 0.7 s period.
    /// </summary>
    public float NoiseAngle = 40;
    public float NoisePeriod = 0.7f;
    public float FlyBounceDuration = 0.5f;
    public float BackToIdleDelay = 4;
    public int Life = 4;			//Number of shoots to eliminate it (a shoot from the player or a Moulin boost shot).
    public int CollectableCount = 2;	//Spawn this amount of collectables when it's eliminated.
    public float VoidDetectionOffset = 6;	//The Fly detects if it's walking in the void with a horizontal raycast in it's direction. This value will extend its intensity.
    public float VoidDetectionOffset_Idle = 2;
    /// <summary>
    /// FlyShooterWater gets a longer detection reach than other flies.
    /// </summary>
    public float VoidDetectionOffset_FlyShooterWater = 12;
    /// <summary>
    /// Radius of the zone the fly wanders in while idle.
    /// </summary>
    public float IdleRadius = 6;
}
