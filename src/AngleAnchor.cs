/*
 * Plain component holding three inspector values; it has no behavior of its own.
 */
using UnityEngine;
using System;

public class AngleAnchor : MonoBehaviour {

	public bool bigAngle;
	[Range(0,1)]
	public float cycleOffset;
	public bool reverse;
}
