using UnityEngine;

/// <summary>
/// A data file containing constants used for laser beams.
/// </summary>
public class LaserData : ScriptableObject
{
    public GameObject LaserLine;

    public GameObject ContactParticles;

    public GameObject LaserLine_Trap;

    public GameObject ContactParticles_Trap;

    public Color SleepColor;

    public Color SleepColorAlerted;

    public SoundEffect SoundLoop;

    public float RayRadius = 0.5f;
    /// <summary>
    /// A raycast is only done every 4 frames (phases 0 to 3), so a hit can be noticed up to 3 frames late.
    /// </summary>
    public int RaycastFrameFrequency = 3;
    /// <summary>
    /// Delay in seconds before the laser goes back to sleep.
    /// </summary>
    public float BackToSleepDelay = 2;
}
