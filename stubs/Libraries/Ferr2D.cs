// Stand-in for Ferr2D's path component (Ferr2D_Path), used by Spikes and TweenLine: a path of 2D points in the
// object's local space, kept as set by the scene.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour
{
	public List<Vector2> pathVerts = new List<Vector2>();
	public bool closed;

	public List<Vector2> GetVertsRaw() { return new List<Vector2>(pathVerts); }
}
