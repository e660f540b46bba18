/*
 * A Shooter variant with water stats and a reskin that, instead of the lock-then-fire cycle, keeps
 * a shot loop running for as long as it aims. Coroutine_Aiming starts Coroutine_Shoot and then
 * chases or stands without end; Exit_Aiming stops the shot loop. Coroutine_Attacking does nothing.
 */
using UnityEngine;
using System.Collections;

public class ShooterWater : Shooter
{
	#region Stats
	protected override float Get_ProjectileVelocity(){ return GD.ShooterData_Water.ProjectileVelocity; }
	protected override float Get_AimAccuracy(){ return GD.ShooterData_Water.AimAccuracy; }
	protected override float Get_ShootDelay(){ return GD.ShooterData_Water.ShootDelay; }
	protected override ReskinData Get_ReskinData(){ return GD.ShooterData_Water.WaterReskinData; }
	
	protected override bool IsReskined(){ return true; }
	#endregion

	private bool shooting;
	
	public override void ResetActor ()
	{
		base.ResetActor ();
		shooting = false;
	}
	
	protected override IEnumerator Coroutine_Attacking ()
	{
		yield return null;
	}
	
	IEnumerator Coroutine_Shoot()
	{
		while(true)
		{
			// Every ShootDelay seconds, water is fired only if the player is in the zone and on
			// sight, the shooter is not bouncing, and the player is stuck to a wall or ceiling;
			// shooting makes the attack feedback play once per streak.
			yield return new WaitForSeconds( ShootDelay );
			if(zone.PlayerInside && playerOnSight && bounceControl == 1)
			{
				if(PlayerController.Instance.State == PlayerState.StuckToWall || PlayerController.Instance.State == PlayerState.StuckToCeiling)
				{
					if(!shooting)
					{
						shooting = true;
						PlayFeedback_Attack();
					}
					
					Shoot(PaintType.Water);
				}
				else shooting = false;
			}
			else shooting = false;
		}
	}
	
	protected override void Exit_Aiming(State newState)
	{
		base.Exit_Aiming(newState);
		// Coroutine_Shoot was started by name, so the string-based stop can end it.
		StopCoroutine ("Coroutine_Shoot");
	}
	
	protected override IEnumerator Coroutine_Aiming()
	{
		if (previousState == State.Idle || previousState == State.Glued)
		{
			yield return new WaitForSeconds(AfterDetectDelay);
		}

		StartCoroutine ("Coroutine_Shoot");
		
		// This loop never exits on its own; Aiming ends only through a state change made
		// elsewhere.
		while (true)
		{
			direction.x = -Mathf.Sign(sight.x);
			
			if (OnGround && !wallDetected && !voidDetected && playerOnSight && Vector3.Distance(transform.position, PlayerController.Instance.BoxMiddleBottom) < PlayerMinDistance)
			{
				PlayAnim("Attack_Move");
				rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef * Time.deltaTime), rigBody.velocity.y, 0);
			}
			else PlayAnim("Attack_Stand");
			
			yield return null;
		}
	}
}
