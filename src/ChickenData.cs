using UnityEngine;

/// <summary>
/// A data file containing constants to define Chicken behaviour.
/// </summary>
public class ChickenData : ScriptableObject
{
    public SoundEffect SoundEffect_Detect;
    public SoundEffect SoundEffect_Attack;

    public Feedback Feedback_Gallop;
    public Feedback Feedback_GallopPaint;

    public ReskinData WaterproofReskinData;

    public float DelayBeforeBackup = 0.5f;
    /// <summary>
    /// Any negative value means the Chicken never goes back.
    /// </summary>
    public float BackToIdleDelay = -1;	//The Chicken will come back to backup after this delay. If value is negative, the delay is infinite.
    public float MoveSpeed = 30;
    public float MoveSpeed_Idle = 5;
    /// <summary>
    /// Interpolation factor used to approach the target speed.
    /// </summary>
    public float SpeedLerpCoef = 0.1f;
    public float JumpImpulse = 35;	//The Chicken will jump if detects a hole.
    /// <summary>
    /// Number of hits taken before elimination.
    /// </summary>
    public int Life = 2;			//Number of shoots to eliminate it (a shoot from the player or a Moulin boost shot).
    public int CollectableCount = 1;	//Spawn this amount of collectables when it's eliminated.
    /// <summary>
    /// Extends the horizontal raycast used to detect a hole ahead.
    /// </summary>
    public float VoidDetectionOffset = 4;	//The Chicken detects if it's walking in the void with a horizontal raycast in it's direction. This value will extend its intensity.
    public float VoidDetectionOffset_Idle = 4;
}
