using UnityEngine;

/// <summary>
/// A data file containing constants used for Eggs (which have the same behaviour as enemies).
/// </summary>
public class EggData : ScriptableObject
{
    /// <summary>
    /// Distance at which the egg detects the player.
    /// </summary>
    public float DetectionRadius = 20;

    /// <summary>
    /// Number of items dropped.
    /// </summary>
    public int DropCount = 4;

    public int Life = 4;
    public int CollectableCount = 2;
}
