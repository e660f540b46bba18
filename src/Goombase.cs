/*
 * Drives a ground enemy that waits, then charges at the player, with its stats read from
 * GoombaseData. Awake finds the SolidCollision child collider, and Start sets it to ignore the
 * player capsule. That collider is disabled on death and re-enabled on reset unless NoReset is
 * set. Aiming waits AimDelay, then holds until the way is clear before switching to Attacking.
 * Attacking eases horizontal velocity toward Speed and drops back to Aiming when sight is lost or
 * a void or harmless wall is ahead. Update keeps the facing turned to the player and forces a
 * re-aim on each turn.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 168

public class Goombase : Sentinel
{
	Collider solidCol;
	
	public float AimDelay
	{
		get
		{
			return GameActor.GD.GoombaseData.AimDelay;
		}
	}
	
	/// <summary>
	/// The move speed in attack mode.
	/// </summary>
	protected override float Get_MoveSpeed ()
	{
		return GameActor.GD.GoombaseData.MoveSpeed;
	}

	/// <summary>
	/// The move speed in idle mode (patrolling).
	/// </summary>
	protected override float Get_MoveSpeed_Idle()
	{
		return GameActor.GD.GoombaseData.MoveSpeed_Idle;
	}
	/// <summary>
	/// A multiplier to make the speed lerp to full speed on ground.
	/// </summary>
	protected override float Get_GroundSpeedLerpCoef ()
	{
		return GameActor.GD.GoombaseData.SpeedLerpCoef;
	}

	public override float WindAcceleration { get { return GameActor.GD.GoombaseData.WindAcceleration; } }

	protected override int Get_CollectableCount()
	{
		return GameActor.GD.GoombaseData.CollectableCount;
	}

	protected override int Get_Life ()
	{
		return GameActor.GD.GoombaseData.Life;
	}

	protected override float Get_VoidDetectionOffset()
	{
		if (playerIsClose)
		{
			return 1f;
		}
		return GameActor.GD.GoombaseData.VoidDetectionOffset;
	}

	protected override float Get_VoidDetectionOffset_Idle()
	{
		return GameActor.GD.GoombaseData.VoidDetectionOffset_Idle;
	}

	protected override Feedback Get_Feedback_Gallop ()
	{
		return GameActor.GD.GoombaseData.Feedback_Gallop;
	}
	
	protected override Feedback Get_Feedback_GallopPaint ()
	{
		return GameActor.GD.GoombaseData.Feedback_GallopPaint;
	}
	
	protected override SoundEffect Get_SoundEffect_Detect ()
	{
		return GameActor.GD.GoombaseData.SoundEffect_Detect;
	}
	
	protected override SoundEffect Get_SoundEffect_Attack ()
	{
		return GameActor.GD.GoombaseData.SoundEffect_Attack;
	}
	
	protected override Feedback Get_AntiwaterSplash ()
	{
		return GameActor.GD.FeedbackData.AntiwaterSplash_Big;
	}
	
	protected override ReskinData Get_ReskinData()
	{
		return GameActor.GD.GoombaseData.WaterproofReskinData;
	}

	protected override void Awake()
	{
		base.Awake();
		
		// Awake runs before Start, so solidCol is already assigned when Start passes it to
		// IgnoreCollision.
		solidCol = transform.FindChild("SolidCollision").GetComponent<Collider>();
	}

	protected override void Start()
	{
		base.Start();

		Physics.IgnoreCollision(solidCol, PlayerController.Instance.Capsule, true);
	}

	public override void ResetActor()
	{
		base.ResetActor();
		
		// With NoReset set, the collider keeps its current state, so it stays disabled after a
		// death.
		if (!NoReset)
		{
			solidCol.enabled = true;
		}
	}

	protected override void Enter_Dead()
	{
		base.Enter_Dead();

		solidCol.enabled = false;
	}

	protected override void Update()
	{
		// A dead enemy skips all base updating and facing logic.
		if (CurrentState != State.Dead)
		{
			base.Update();

			// Invert gallop sprite if the target is on the other side:
			// (Do not apply this rule if the state does not involve ground movement)
			if (CurrentState != State.Idle &&
			    CurrentState != State.StuckToCeiling &&
			    CurrentState != State.Sliding &&
			    CurrentState != State.Glued)
			{
				// Mathf.Sign returns 1 for zero, so a player exactly above counts as being on the
				// right. For example, a player at x=3 and the enemy at x=5 give -1. If direction.x
				// was 1, the enemy flips and re-aims.
				float playerSign = Mathf.Sign(PlayerController.Instance.BoxCenter.x - transform.position.x);
				if (playerSign != direction.x)
				{
					// While stuck to a wall, only the facing changes and the state is kept.
					if (CurrentState != State.StuckToWall &&
						CurrentState != State.StuckToCeiling)
					{
						CurrentState = State.Aiming;
					}
					direction.x = playerSign;
				}
			}
		}
	}

	protected override void UpdateRotation()
	{
		if (CurrentState != State.Sliding)
		{
			base.UpdateRotation();
		}
		else
		{
			WatchPlayer();
		}
	}

	protected override IEnumerator Coroutine_Attacking()
	{
		PlayFeedback_Attack();
			
		while(true)
		{
			// A wall tagged Laser or Deadly does not stop the charge. The enemy keeps going, and
			// the animation switches to Slide.
			bool wallDetectedKills = wallDetected != null && (wallDetected.tag == "Laser" || wallDetected.tag == "Deadly");
			
			PlayAnim(((!wallDetectedKills && OnGround) ? "Attack_Move" : "Slide"));
			
			if (!playerOnSight || voidDetected || (wallDetected != null && !wallDetectedKills))
			{
				CurrentState = State.Aiming;
			}
			else
			{
				// With a coefficient of 5 and a deltaTime of 0.02, the lerp factor is 0.1. Each
				// such frame therefore closes a tenth of the gap, moving a velocity of 0 toward a
				// Speed of 10 to 1.
				if((OnGround && (OnWall == 0 || OnWall == direction.x)) || OnGeyser)
				{
					rigBody.velocity = new Vector3(
						Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef * Time.deltaTime),
						rigBody.velocity.y,
						0f);
				}
			}
			yield return null;
		}
	}

	protected override IEnumerator Coroutine_Aiming()
	{
		if (previousState != State.Idle &&
			previousState != State.Glued)
		{
			// When coming from Idle or Glued, this first animation pick is skipped. Otherwise the
			// enemy stands if grounded and slower than 4 units horizontally, and slides if not.
			PlayAnim((OnGround && Mathf.Abs(rigBody.velocity.x) < 4) ? "Attack_Stand" : "Slide");
		}
		
		yield return new WaitForSeconds(AimDelay);
		
		// The charge starts only once the player is alive or the enemy is off the ground, with the
		// player in sight and no void or wall ahead.
		while ((PlayerController.Instance.State == PlayerState.Dead && OnGround) ||
			   !playerOnSight ||
			   voidDetected ||
			   wallDetected != null)
		{
			PlayAnim((OnGround && Mathf.Abs(rigBody.velocity.x) < 4) ? "Attack_Stand" : "Slide");

			yield return null;
		}
		
		CurrentState = State.Attacking;
	}

	protected override void CheckVoidAndCloseWall()
	{
		CheckVoidAndCloseWall(true);
	}
}
