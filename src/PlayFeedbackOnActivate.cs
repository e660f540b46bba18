/*
 * Plays a feedback when ActivationTrigger turns this object on or off. On deactivation it first
 * unparents the player if the player is a child, so the player isn't deactivated along with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayFeedbackOnActivate : MonoBehaviour
{
	public Feedback activateFeedback;
	public Feedback deactivateFeedback;

	void Awake()
	{
		StartCoroutine(Coroutine_Enable());
	}

	IEnumerator Coroutine_Enable()
	{
		yield return new WaitForEndOfFrame();
	}

	public void OnActivate(bool active)
	{
		if (!active)
		{
			// if player was child, release the parent
			if (PlayerController.Instance.transform.parent == transform)
			{
				PlayerController.Instance.transform.parent = null;
			}

			// Either feedback may be left unassigned; an unassigned one is skipped.
			if (deactivateFeedback != null)
			{
				deactivateFeedback.Play(transform.position, null, true);
			}
		}
		else
		{
			if (activateFeedback != null)
			{
				activateFeedback.Play(transform.position, null, true);
			}
		}
	}
}
