using UnityEngine;

/// <summary>
/// When a link is locked, after winning wave, this feedback is spawn, it moves toward the ElectronicTrigger who will be released
/// </summary>
public class UnlockFeedback : GameActor
{
	//Really not to be changed or modify,
	//this is just so we can spawn a UnlockFeedback in case the Essence spawned is related to an ArchitectureTrigger
	//and ElectronicTrigger is Instance
	[HideInInspector]
	public Transform target;

	[HideInInspector]
	public bool GivesReward = true;

	protected override void Start()
	{
		base.Start();
	}
		
	/// <summary>
	/// A reset removes any feedback still in flight instead of restoring it.
	/// </summary>
	public override void ResetActor()
	{
		Destroy(gameObject);
	}

	void Update()
	{
		// The target is read every frame, so it must be assigned before the first Update.
		Vector3 aim = target.position - transform.position;
		if( aim.magnitude < 1)
		{
			// Within one unit it bursts into essence, or into zero if GivesReward is false, and
			// then destroys itself.
			Essence.AddExplosion(GivesReward ? GD.ElectronicTriggerData.UnlockCollectableCount : 0, transform.position, 360);
			Destroy(gameObject);
		}
		else
		{
			float translateMagnitude = Time.deltaTime * GD.ElectronicTriggerData.UnlockSpeed;
			// Snaps onto the target instead of overshooting when the remaining distance is shorter
			// than this frame's step.
			if(aim.magnitude < translateMagnitude)
				transform.position = target.position;
			else
				transform.position += translateMagnitude * aim.normalized;
		}
	}

}
