using UnityEngine;

/// <summary>
/// A data file containing constants used for Checkpoints.
/// </summary>
public class CheckpointData : ScriptableObject
{
    public GameObject CheckpointVisual;

    public GameObject ChronoVisual;

    /// <summary>
    /// Collectables granted at a checkpoint.
    /// </summary>
    public int CheckpointCollectabeCount = 10;

    public ShakeCameraParams ShakeCamParameters = new ShakeCameraParams(0.5f, 0.2f, 0.25f, 0.02f);
    /// <summary>
    /// Played when the checkpoint is activated.
    /// </summary>
    public SoundEffect ActivationSound;
}
