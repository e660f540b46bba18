using UnityEngine;

/// <summary>
/// A data file containing constants to define Goombase behaviour.
/// </summary>
public class GoombaseData : ScriptableObject
{
    public SoundEffect SoundEffect_Detect;
    public SoundEffect SoundEffect_Attack;

    public Feedback Feedback_Gallop;
    public Feedback Feedback_GallopPaint;

    public ReskinData WaterproofReskinData;

    public float MoveSpeed = 25;
    public float MoveSpeed_Idle = 10;
    /// <summary>
    /// Used on ground in place of CommonEnemyData.SpeedLerpCoef.
    /// </summary>
    public float SpeedLerpCoef = 5;
    public float WindAcceleration = 50;
    public float AimDelay = 0.1f;
    /// <summary>
    /// A Goombase takes 10 hits, against 2 for a Chicken.
    /// </summary>
    public int Life = 10;			//Number of shoots to eliminate it (a shoot from the player or a Moulin boost shot).
    public int CollectableCount = 6;	//Spawn this amount of collectables when it's eliminated.
    /// <summary>
    /// Extends the raycast used to detect a hole ahead.
    /// </summary>
    public float VoidDetectionOffset = 6;	//The Goombase detects if it's walking in the void with a horizontal raycast in it's direction. This value will extend its intensity.
    public float VoidDetectionOffset_Idle = 4;

}
