using UnityEngine;

/// <summary>
/// A deadly liquid like Liquid. Instance is the one in the scene, and
/// SurfaceY is the top of its collider.
/// </summary>
public class Chaser : MonoBehaviour {

	public static Chaser Instance;

	public float SurfaceY {
		get { return GetComponentInChildren<Collider>().bounds.max.y; }
	}

	void Awake() {
		Instance = this;
	}
}
