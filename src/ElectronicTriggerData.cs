using UnityEngine;

/// <summary>
/// A data file containing constant to setup games electronic triggers.
/// </summary>
public class ElectronicTriggerData : ScriptableObject
{
    public float UnlockDelay = 1;
    /// <summary>
    /// Speed of the unlock movement.
    /// </summary>
    public float UnlockSpeed = 20;
    public int UnlockCollectableCount = 3;

    public GameObject SmokeParticles;

    public Sprite DestroyedBoxSprite;
    public int DestroyedSortingOrder;

    public Animator Prefab_Lock;
    public Animator Prefab_Key;
    public GameObject Prefab_UnlockFeedback;
}
