using UnityEngine;

/// <summary>
/// A data file containing constants used for geysers.
/// </summary>
public class GeyserData : ScriptableObject
{
    public GameObject PrefabDeadlyTrunc;

    public GameObject PrefabWaterTrunc;

    public GameObject PrefabAntiwaterBaseLiquid;
    public GameObject PrefabWaterBaseLiquid;

    public SoundEffect SoundLoop;

    /// <summary>
    /// Upper limit on the geyser's height.
    /// </summary>
    public float GeyserMaxHeight = 100;
    /// <summary>
    /// Speed at which the geyser grows.
    /// </summary>
    public float DeploySpeed = 30;
}
