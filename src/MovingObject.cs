/*
 * Exposes in Delta how far the object moved since the previous frame; resetting the actor moves
 * the baseline so no jump appears.
 */
using UnityEngine;

public class MovingObject : GameActor {
	private Vector3 delta;
	public Vector3 Delta {
		get { return delta; }
	}

	private Vector3 prevPos;

	public override void ResetActor () {
		prevPos = transform.position;
	}

	protected override void Start() {
		base.Start();
		prevPos = transform.position;
	}
	
	void Update() {
		delta = transform.position - prevPos;
		prevPos = transform.position;
	}
}
