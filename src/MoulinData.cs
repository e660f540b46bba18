using UnityEngine;

/// <summary>
/// A data file containing constants used for the moulins (especially to setup effects).
/// </summary>
public class MoulinData : ScriptableObject
{
    /// <summary>
    /// Angle steps, in degrees, between two creak sounds as the moulin turns.
    /// </summary>
    public int SoundAngleStep = 20;
    public int ExplodeCollectableCount = 4;
    /// <summary>
    /// Rotation speed; the golden variant turns at 500 instead of 200.
    /// </summary>
    public int AngularVelocity = 200;

    public GameObject RailPrefab;

    //Preview texture
    public Sprite EmptyMoulinSprite;

    public Sprite RollbackMoulinSprite;

    public int SoundAngleStep_Rollback = 50;
    public int CollectableCount = 50;

    public ParticleSystem GoldenMoulinParticles;
    public Sprite GoldenMoulinSprite;
    public Sprite GoldenMoulinSprite_Frozen;

    public int ExplodeCollectableCount_Golden = 10;
    public int AngularVelocity_Golden = 500;

    /// <summary>
    /// The golden moulin shakes for longer and harder than the normal one (ShakeCamParams).
    /// </summary>
    public ShakeCameraParams ShakeCamParams_Golden = new ShakeCameraParams(1, 5, 0.25f, 0.02f);

    public float CallDelay = 2.5f;

    /// <summary>
    /// Converts rotation to distance: 10 degrees of rotation for each meter.
    /// </summary>
    public float degreesPerMeter = 10;
    public float KeepVelocityDelay = 0.2f;
    public float BulletFactor = 0.5f;
    public float DecelFactor = 2.0f;

    public ShakeCameraParams ShakeCamParams = new ShakeCameraParams(0.5f, 0.2f, 0.25f, 0.02f);
    public SpriteRenderer Huble;

    public Color HubleLightColor = Color.red;
    public Color HubleLightColorStop = Color.green;

    public float DotScaleDelay = 1;
    /// <summary>
    /// In degrees.
    /// </summary>
    public float MaxAngleTolerance = 10;
    public float StopDuration = 2;

    public SoundEffect Sound_Creak;
    public SoundEffect Sound_Break;
    public SoundEffect Sound_RollbackCreak;
    public SoundEffect Sound_GoldenCreak;
    public SoundEffect Sound_GoldenLoop;

    public Feedback MoulinCall;
}
