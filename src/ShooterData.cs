using UnityEngine;

/// <summary>
/// A data file containing constants to define Shooter behaviour.
/// </summary>
public class ShooterData : ScriptableObject
{
    public GameObject PrefabCanon;
    public GameObject PrefabAnounce;

    public SoundEffect SoundEffect_Detect;
    public SoundEffect SoundEffect_Attack;

    public Feedback Feedback_Gallop;
    public Feedback Feedback_GallopPaint;

    public ReskinData WaterproofReskinData;

    public float MoveSpeed = 10;
    public float MoveSpeed_Idle = 5;
    public float LockDelay = 0.2f;
    public float ShootDelay = 0.25f;
    /// <summary>
    /// Speed of the projectile, with ProjectileOffset giving its spawn distance.
    /// </summary>
    public float ProjectileVelocity = 45;
    public float ProjectileOffset = 3;
    /// <summary>
    /// Aiming accuracy factor used when the Shooter aims.
    /// </summary>
    public float AimAccuracy = 0.15f;
    public int Life = 10;			//Number of shoots to eliminate it (a shoot from the player or a Moulin boost shot).
    public int CollectableCount = 6;	//Spawn this amount of collectables when it's eliminated.
    public float VoidDetectionOffset = 4;	//The Shooter detects if it's walking in the void with a horizontal raycast in it's direction. This value will extend its intensity.
    public float VoidDetectionOffset_Idle = 4;
    /// <summary>
    /// A shooter closer to the player than this backs away from it.
    /// </summary>
    public float PlayerMinDistance = 15;
}
