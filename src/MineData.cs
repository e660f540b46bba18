using UnityEngine;

/// <summary>
/// A data file containing constants used for Mines.
/// </summary>
public class MineData : ScriptableObject
{
    public int DropCount = 4;
    /// <summary>
    /// Number of collectables spawned.
    /// </summary>
    public int CollectableCount = 2;
}
