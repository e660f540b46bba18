/*
 * Supplies a chicken's tuning to the Sentinel base class. Each override returns one value from
 * GameActor.GD.ChickenData, so the movement and detection logic stays in Sentinel and only the
 * numbers and sounds differ.
 */
using UnityEngine;

/// <summary>
/// Ground enemy spawned by RandomSpawner. Its stats come from ChickenData.
/// </summary>
public class Chicken : Sentinel
{
	/// <summary>
	/// Each getter reads ChickenData at the moment it is called and caches nothing, so a change to
	/// that data shows on the next call.
	/// </summary>
	protected override float Get_MoveSpeed ()
	{
		return GameActor.GD.ChickenData.MoveSpeed;
	}

	protected override float Get_MoveSpeed_Idle ()
	{
		return GameActor.GD.ChickenData.MoveSpeed_Idle;
	}

	protected override int Get_CollectableCount ()
	{
		return GameActor.GD.ChickenData.CollectableCount;
	}

	protected override int Get_Life ()
	{
		return GameActor.GD.ChickenData.Life;
	}

	protected override float Get_VoidDetectionOffset ()
	{
		return GameActor.GD.ChickenData.VoidDetectionOffset;
	}

	protected override float Get_VoidDetectionOffset_Idle ()
	{
		return GameActor.GD.ChickenData.VoidDetectionOffset_Idle;
	}

	protected override SoundEffect Get_SoundEffect_Detect ()
	{
		return GameActor.GD.ChickenData.SoundEffect_Detect;
	}

	protected override SoundEffect Get_SoundEffect_Attack ()
	{
		return GameActor.GD.ChickenData.SoundEffect_Attack;
	}
}
