/*
 * Waits until something else moves its object vertically, then fires the attached PlayFX once,
 * optionally detaching the effect and pinning it to the surface height captured from the first
 * trigger contact. If a checkpoint is taken after it fires, NoReset is set so a reload keeps it
 * fired; otherwise ResetActor reparents it and rearms the check.
 */
using UnityEngine;

/// <summary>
/// Script creating an antiwater splash when water disappear
/// </summary>
public class AutoAntiwaterFX : GameActor, CheckpointListener
{
	bool triggered = false;
	float height = 0f;
	float lastY;
	Transform initParent;
	bool colliderBased;

	protected override void Start()
	{
		base.Start();
		colliderBased = GetComponent<SphereCollider>();

		initParent = transform.parent;
		lastY = transform.position.y;

		Checkpoint.Register(this);
	}

	public override void ResetActor()
	{
		if(NoReset)
			return;

		triggered = false;

		if(!transform.parent)
		{
			transform.parent = initParent;
			transform.localPosition = Vector3.zero;
		}

		lastY = transform.position.y;
	}

	void OnTriggerEnter(Collider col)
	{
		// Only the first contact records the surface top, and height is never cleared, even on
		// reset.
		if(height != 0f)
			return;

		height = col.bounds.max.y;

		lastY = transform.position.y;
		Destroy(GetComponent<Rigidbody>());
		Destroy(GetComponent<Collider>());

	}

	void LateUpdate()
	{
		if(triggered)
			return;

		if(transform.position.y != lastY)
		{
			PlayFX fxPlayer = GetComponent<PlayFX>();

			if(!fxPlayer.parentFX)
			{
				transform.parent = null;
				if(colliderBased)
					transform.position = new Vector3(transform.position.x, height, 0);
				else
					transform.position = new Vector3(transform.position.x, lastY, 0);
			}
			fxPlayer.OnGenericTriggerEnter();
			triggered = true;
		}
	}

	public void OnCheckpoint(Checkpoint checkpoint)
	{
		NoReset = triggered;
	}


}
