using UnityEngine;

/// <summary>
/// A data file containing constants used for collectables.
/// </summary>
public class CollectableData : ScriptableObject
{
    public Essence PrefabCollectabe;
    /// <summary>
    /// Essence count needed to fill one Power Star.
    /// </summary>
    public int StarFillCount = 600; //Power Stars are filled each time the player eats this amount of essences.

    public float ForceFactor = 22;	//Horizontal launching from the position where the collectable is created.
    public float Spring = 15;	//Vertical launching from the position where the collectable is created.
    /// <summary>
    /// SizeMin and SizeMax bound the random size ratio, so SizeMin must stay at or below SizeMax.
    /// </summary>
    public float SizeMin = 0.3f;	//Minimum random size ratio.
    public float SizeMax = 1.3f;	//Maximum random size ratio.
    /// <summary>
    /// Delay after spawning before a collectable can be picked up.
    /// </summary>
    public float MinColDelay = 0.8f;	//Collectables are not instantly collectable when they are created (to let the player a little time to react.
    public float SpringDelay = 0.5f;	//Collectables spring again from 0 speed on the y axis after this delay.
}
