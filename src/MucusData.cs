using UnityEngine;

/// <summary>
/// A data file storing prefabs and constants concerning mucus.
/// </summary>
public class MucusData : ScriptableObject
{
    public GameObject PrefabBouncyMucus;

    public GameObject PrefabStickyMucus;

    public GameObject PrefabDeadlyMucus;

    public GameObject ParticlesMucusExplode;

    /// <summary>
    /// Upper limit on the speed of a mucus bounce.
    /// </summary>
    public float MucusBounceMaxSpeed = 20;
}
