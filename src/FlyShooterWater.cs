/*
 * Drives a flying enemy that holds near its start point and fires water paint, with all tuning
 * values read from the GameActor.GD data tables. Aiming plays the attack animation, starts a
 * repeating shoot coroutine by name, and then each frame steers back toward initialPosition once
 * it drifts more than 0.5 units away. The shoot loop fires only when the player is in sight,
 * bounceControl is exactly 1 and the player is stuck to a wall, ceiling or ground. Leaving Aiming
 * stops that loop, and a reset clears the burst flag.
 */
using UnityEngine;
using System.Collections;

public class FlyShooterWater : FlyShooter
{
	public bool vertical;
	bool shooting;

	protected override float Get_VoidDetectionOffset()
	{
		return GameActor.GD.FlyData.VoidDetectionOffset_FlyShooterWater;
	}
	
	protected override float Get_ProjectileVelocity()
	{
		return GameActor.GD.ShooterData_Water.ProjectileVelocity;
	}

	protected override float Get_AimAccuracy()
	{
		return GameActor.GD.ShooterData_Water.AimAccuracy;
	}

	protected override float Get_ShootDelay()
	{
		return GameActor.GD.ShooterData_Water.ShootDelay;
	}

	protected override ReskinData Get_ReskinData()
	{
		return GameActor.GD.FlyData.FlyShooterWaterReskinData;
	}

	protected override bool IsReskined()
	{
		return true;
	}
	
	public override void ResetActor()
	{
		base.ResetActor();
		
		shooting = false;
	}

	// There is no active movement for this subclass:
	protected override IEnumerator Coroutine_Attacking()
	{
		yield return null;
	}

	protected override void Exit_Aiming (State newState)
	{
		base.Exit_Aiming (newState);

		// Stopping by name only reaches the coroutine because it was started with the string
		// overload in Coroutine_Aiming.
		StopCoroutine("Coroutine_Shoot");
	}
	
	IEnumerator Coroutine_Shoot()
	{
		while (true)
		{
			yield return new WaitForSeconds(ShootDelay);

			if (playerOnSight && bounceControl == 1f && 
				(PlayerController.Instance.State == PlayerState.StuckToWall ||
				 PlayerController.Instance.State == PlayerState.StuckToCeiling ||
				 PlayerController.Instance.IsStuckToGround))
			{
				// The attack feedback plays once at the start of each unbroken run of shots. Any
				// tick that fails the checks clears the flag, so the next shot plays it again.
				if (!shooting)
				{
					shooting = true;
					PlayFeedback_Attack();
				}
				Shoot(PaintType.Water);
			}
			else
			{
				shooting = false;
			}
		}
	}

	protected override IEnumerator Coroutine_Aiming()
	{
		if (previousState == State.Idle || previousState == State.Glued)
		{
			yield return new WaitForSeconds(AfterDetectDelay);
		}

		PlayAnim("Attack_Move");
		StartCoroutine("Coroutine_Shoot");

		while(true)
		{
			if (Vector3.Distance(transform.position, initialPosition) > 0.5f)
			{
				ComputeDirectionAndSpeed(FlyMoveType.ToInitPos, false);
			}

			yield return null;
		}
	}
}
