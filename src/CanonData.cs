using UnityEngine;

/// <summary>
/// A data file containing constants used for canons and their projectiles.
/// </summary>
public class CanonData : ScriptableObject
{
    public float BulletStartScale = 0.5f;
    public float ProjectileVelocity = 60;
    /// <summary>
    /// Antiwater projectiles fly at half the normal speed.
    /// </summary>
    public float ProjectileVelocity_Antiwater = 30;
    /// <summary>
    /// Spawn offset from the canon, in its local axes.
    /// </summary>
    public Vector3 ProjectileOffset = new Vector3(2.6f, -0.1f, 0);
}
