using UnityEngine;

/// <summary>
/// A data file containing constants used in enemies.
/// </summary>
public class CommonEnemyData : ScriptableObject
{
    public Feedback PaintFreeParticles;
    public Feedback GreatFeedback;
    public Feedback GenericPoof;

    public GameObject PrefabGyrolight;
    public Goombase PrefabGoombase;
    public Fly PrefabFly;
    public FlyShooter PrefabFlyShooter;
    public FlyShooterWater PrefabFlyShooterWater;
    public Shooter PrefabShooter;
    public ShooterWater PrefabShooterWater;
    public Chicken PrefabChicken;

    public GameObject PrefabPlayerZone;

    public GameObject PrefabLifeBar;

    public Animator VortexAnimation;

    /// <summary>
    /// Speed multiplier: 0.3 gives about a third of the normal speed.
    /// </summary>
    public float StuckSpeedCoef = 0.3f; //Enemies move 3 times slower when stuck into paint.
    /// <summary>
    /// A multiplier above 1 makes enemies faster on slopes.
    /// </summary>
    public float SlideSpeedCoef = 1.25f; //Enemies will move faster on the slope when there is paint below or when the player is fastly moving on the slope.
    /// <summary>
    /// A multiplier below 1 slows enemies while they are airborne.
    /// </summary>
    public float AirSpeedCoef = 0.75f; //Enemies are lighter when they are in the air, and will move slower or lose control easier.

    public float SpeedLerpCoef = 0.2f;
    public float AirSpeedLerpCoef = 0.1f;

    public float BounceImpulse = 40; //Enemies will be launched into the air with a vertical impulse (and a random additive horizontal one) when they are hit.
    public float BulletBounceImpulse = 60; //Enemies will be propelled with an impulse when they are hit by the player's bullets.
    public float UnstickImpulse = 10; //Enemies are propelled when they are unstuck from a wall.
    public float WindAcceleration = 110; //Enemies are propelled when they are in contact with the wind.
    /// <summary>
    /// A very small interpolation factor applied each step, so horizontal speed fades out
    /// gradually.
    /// </summary>
    public float GeyserXSpeedLerp = 0.015f; //When Enemies are stuck in a geyser, their acceleration is automatically lerped to 0 on the X axis to avoid undesired movements.

    public float BackToIdleDelay = 5; //Enemies don't stay forever in acting mode.
    public float AfterDetectDelay = 0.5f; //Enemies will wait a little before they start to act when they just detected the player.

    public float IdleStandDelay = 2; //Enemies will walk inside a zone, and sometimes will wait before they walk again.

    public float StickControlDelay = 1.5f; //Enemies lose control when they leave the paint.
    public float BounceControlDelay = 1; //Enemies lose control on avery long bounce.
    /// <summary>
    /// Lowest fraction of control that an enemy keeps after long bounces.
    /// </summary>
    public float ReBounceMinControl = 0.2f; //The longer the bounce is, the weaker enemies are.

    /// <summary>
    /// Distance to water under which an enemy drowns at once.
    /// </summary>
    public float WaterRadius = 3; //The enemies immediately drown if they are at less than this distance of water.

    /// <summary>
    /// Constructor arguments are duration, amplitude, period and distance multiplier, in that
    /// order.
    /// </summary>
    public ShakeCameraParams DeathShakeParameters = new ShakeCameraParams(0.5f, 0.2f, 0.25f, 0.02f);
    public ShakeCameraParams SpawnerShakeParameters = new ShakeCameraParams(1, 5, 0.25f, 0.02f);

    /// <summary>
    /// Radius within which a spawner does not spawn.
    /// </summary>
    public float SpawnerNoSpawnRadius = 4;

    public float SpawnerInitialDelay = 2;

    public float VortexEjectionSpeed = 20;

    public BuzzSaw DeathPotato;

    public Sprite[] BossBubonSprites;
    public Feedback BossBubonCall;
    public ShakeCameraParams BubonShakeParams = new ShakeCameraParams(3, 2.5f, 0.25f, 0.02f);
}
