/*
 * Turns trigger notifications into on/off changes on each entry of toTrigger. BoolTrigger records
 * every entry's starting state on first initialisation. It restores that state when InitClient
 * runs with firstInitialisation cleared and NoReset off. On notify it switches or forces the
 * state. Subclasses supply the read and write: ActivationTrigger sets the GameObject's active flag
 * at the end of the frame, and ParticleTrigger sets the particle emission flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActivationTrigger : BoolTrigger
{
	protected override bool GetBool(int clientIndex)
	{
		// Unity's bool conversion on an object makes an unassigned or destroyed entry count as
		// false, so a missing target reads as inactive instead of throwing.
		return toTrigger[clientIndex] && toTrigger[clientIndex].activeSelf;
	}

	protected override void SetBool(int clientIndex, bool val, bool initOrReinit)
	{
		StartCoroutine(CoroutineSetBool(clientIndex, val, initOrReinit));
	}

	IEnumerator CoroutineSetBool(int clientIndex, bool val, bool initOrReinit)
	{
		// Applies the change at the end of the frame, so GetBool still reports the old value until
		// then; a switch is therefore worked out here, from the state left by the changes before it.
		yield return new WaitForEndOfFrame();

		if (toTrigger[clientIndex])
		{
			// A restore (initOrReinit) skips the switch, so the recorded initial value is applied
			// exactly as given even under Switch.
			if (operation == BoolOperation.Switch && !initOrReinit)
				val = !GetBool(clientIndex);

			// The true argument includes inactive children, which matters when the target itself
			// is still inactive; feedbacks run before SetActive changes the state.
			PlayFeedbackOnActivate[] feedbacksOnActivate = toTrigger[clientIndex].GetComponentsInChildren<PlayFeedbackOnActivate>(true);
			foreach (PlayFeedbackOnActivate f in feedbacksOnActivate)
			{
				f.OnActivate(val);
			}

			toTrigger[clientIndex].SetActive(val);
		}
	}
}

public abstract class BoolTrigger : Trigger
{
	public BoolOperation operation;
	/// <summary>
	/// Holds one entry per toTrigger slot, filled in FirstInitialisation; InitClient indexes it, so
	/// it must be filled before any re-initialisation.
	/// </summary>
	protected bool[] initialValue;

	protected abstract void SetBool(int clientIndex, bool val, bool initOrReinit);
	protected abstract bool GetBool(int clientIndex);

	protected override void InitClient(int clientIndex)
	{
		base.InitClient(clientIndex);

		if (!firstInitialisation && !NoReset)
		{
			SetBool(clientIndex, initialValue[clientIndex], true);
		}
	}

	protected override void NotifyClient(int clientIndex)
	{
		switch (operation)
		{
			case BoolOperation.Switch:
				// For ActivationTrigger this value is worked out again after the end-of-frame
				// wait.
				SetBool(clientIndex, !GetBool(clientIndex), false);
				break;
			case BoolOperation.ForceTRUE:
				SetBool(clientIndex, true, false);
				break;
			case BoolOperation.ForceFALSE:
				SetBool(clientIndex, false, false);
				break;
		}
	}

	protected override void FirstInitialisation()
	{
		initialValue = new bool[toTrigger.Length];
		for (int i = 0; i < toTrigger.Length; i++)
		{
			// The value read here is what later resets restore.
			initialValue[i] = GetBool(i);
		}

		base.FirstInitialisation();
	}

	protected override void DrawIcon()
	{
		Gizmos.DrawIcon(transform.position, "ActivationIcon.png");
	}
}

public class ParticleTrigger : BoolTrigger
{
	/// <summary>
	/// When non-zero, every SetBool call fast-forwards the system by this many seconds, whether
	/// emission is being turned on or off.
	/// </summary>
	public float prewarmTime = 0f;

	protected override bool GetBool(int clientIndex)
	{
		return toTrigger[clientIndex].GetComponent<ParticleSystem>().emission.enabled;
	}

	protected override void SetBool(int clientIndex, bool val, bool initOrReinit)
	{
		ParticleSystem ps = toTrigger[clientIndex].GetComponent<ParticleSystem>();
		// EmissionModule is a struct whose setters write through to the particle system, so
		// assigning enabled on this local copy changes the system itself.
		ParticleSystem.EmissionModule em = ps.emission;

		if (prewarmTime != 0)
		{
			ps.Simulate(prewarmTime);
		}

		if (val)
		{
			em.enabled = true;
		}
		else
		{
			em.enabled = false;
		}
	}
}
