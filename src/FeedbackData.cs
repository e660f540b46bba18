/*
 * Groups the Feedback assets played for paint impacts, antiwater splashes, player movement,
 * gunfire, respawn and several object events, each assigned on the asset and spawned through
 * Feedback.Play.
 */
using UnityEngine;

/// <summary>
/// A data file containing constants used in Feedback.
/// </summary>
public class FeedbackData : ScriptableObject
{
    public Feedback PaintImpact;
    public Feedback PaintImpactFromPlayer;
    public Feedback PaintImpactThin;

    public Feedback PaintGunShot;

    public Feedback AntiwaterSplash;
    public Feedback AntiwaterSplash_Big;
    public Feedback AntiwaterSplash_Small;
    public Feedback AntiwaterSplash_Tiny;

    public Feedback PlayerLand;
    public Feedback PlayerJump_NoPaint;
    public Feedback PlayerJump_FromPaint;
    public Feedback PlayerLand_Metal;
    public Feedback PlayerLand_Paint;
    public Feedback PlayerDrift;
    public Feedback PlayerDrift_Paint;
    /// <summary>
    /// Footstep variants per surface: generic, metal, paint and no paint.
    /// </summary>
    public Feedback PlayerFootStep;
    public Feedback PlayerFootStep_Metal;
    public Feedback PlayerFootStep_Paint;
    public Feedback PlayerFootStep_NoPaint;
    public Feedback PlayerPaddle;

    public Feedback PlayerGunShot;
    public Feedback PlayerRespawn;

    public Feedback BulbExplode;

    public Feedback EggHatch;

    public Feedback LaserBreak;
    public Feedback LaserSmoke;

    public Feedback RobotHit;

    /// <summary>
    /// A plain prefab rather than a Feedback, so it gets no culling test, sound or timed cleanup
    /// from Feedback.Play.
    /// </summary>
    public GameObject RewardActivation;

    public Feedback BossBubonExplode;
}
