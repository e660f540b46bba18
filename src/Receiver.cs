using UnityEngine;
using System.Collections;

/// <summary>
/// Receives 'trigger' messages.
/// </summary>
public abstract class Receiver : GameActor
{
	/// <summary>
	/// Seconds to wait before Execute runs; zero or negative runs it immediately in the same call.
	/// </summary>
	public float delay;

    abstract protected void Execute();

	/// <summary>
	/// Stops all running actions.
	/// </summary>
	public override void ResetActor()
	{
        // A pending delayed execution is dropped here, so a reset before the delay ends cancels
        // the action.
        StopAllCoroutines();
	}

	/// <summary>
	/// Performs the action, possibly delayed.
	/// </summary>
	public override void OnGenericTriggerEnter ()
	{
		if(delay > 0)
		{
			StartCoroutine(Coroutine_DelayedExecution());
		}
		else
			Execute();
	}

	/// <summary>
	/// Delays the activation.
	/// </summary>
	private IEnumerator Coroutine_DelayedExecution()
	{
		// WaitForSeconds uses scaled time, so slow motion or a zero time scale stretches or holds
		// the delay.
		yield return new WaitForSeconds(delay);
		Execute();
	}
}
