using UnityEngine;

/// <summary>
/// Datafile containing constants to setup PaintSpawners.
/// </summary>
public class PaintSpawnerData : ScriptableObject
{
    public GameObject VaporEffect;

    public float RaycastDist = 2;
    public float StepDist = 1;
    /// <summary>
    /// The vapor delay is chosen between the min and max values, so min must not exceed max.
    /// </summary>
    public float VaporSpawnMinDelay = 3;
    public float VaporSpawnMaxDelay = 6;
    public float RespawnDelay = 4;
}
