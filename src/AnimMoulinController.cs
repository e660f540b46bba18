/*
 * Drives a staged sequence from the progress of a Moulin on the same object. Entering the trigger
 * fires step 0. After that, LateUpdate polls the moulin's 0–1 cursor, speeds the animators up with
 * it, and fires another step each time the cursor passes the next equal fraction. Each step that
 * fires calls its GameObjects' generic trigger, plays effects, kills every Sentinel in the scene
 * and widens the camera field of view. A coroutine started on step 1 keeps emitting blood paint at
 * a shrinking interval, and ResetActor rewinds the counters, animation and particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class MoulinAnimStep
{
	/// <summary>
	/// LateUpdate compares this with doneStepsCount - 1 to decide when this clip starts and when
	/// its particles show.
	/// </summary>
	public int stepNum;
	public AnimationClip animation;
	public ParticleSystem[] particles;
}

[System.Serializable]
public class MoulinTriggerStep
{
	public List<GameObject> toTrigger;
}


public class AnimMoulinController : Trigger {

	public Animator[] animators;
	public MoulinAnimStep[] animSteps;
	public MoulinTriggerStep[] triggerSteps;
	
	public AudioClip[] musicClips;

	public float speed_From = 1;
	public float speed_To = 2;
	public ShakeCameraParams shakeParams = new ShakeCameraParams(3, 2.5f, 0.25f, 0.02f);

	public int cameraFovStep = 4;

	public float paintExplosionDelay = 0.5f;
	
	private Moulin moulin;
	private float cursor;
	private float lastCursor;
	private float stepAmount;
	private int doneStepsCount;
	private int maxStepCount;
	private int currentAnimStep;

	private float currentPaintExplosionDelay;
	private Coroutine paintExplosionRoutine;


	public override void ResetActor ()
	{
		base.ResetActor ();
		if (!NoReset)
		{
			cursor = 0;
			doneStepsCount = 0;
			currentAnimStep = 0;
			foreach (Animator anim in animators)
			{
				anim.speed = speed_From;
				anim.Play(animSteps[0].animation.name);
			}

			foreach (MoulinAnimStep steps in animSteps)
			{
				foreach (ParticleSystem particles in steps.particles)
				{
					particles.GetComponent<Renderer>().enabled = false;
				}
			}

			if (paintExplosionRoutine != null)
			{
				StopCoroutine(paintExplosionRoutine);
				paintExplosionRoutine = null;
			}
		}
	}

	protected override void Start ()
	{
		base.Start ();
		moulin = GetComponent<Moulin>();
		// musicClips.Length - 1 equal intervals split the cursor range. With 5 clips, stepAmount
		// is 0.25 and maxStepCount is 4, so after step 0 fires on entry, steps 1, 2 and 3 fire at
		// cursors 0.25, 0.5 and 0.75.
		stepAmount = 1.0f/ (musicClips.Length - 1);
		maxStepCount = musicClips.Length - 1;

		foreach (MoulinAnimStep steps  in animSteps)
		{
			foreach (ParticleSystem particles in steps.particles)
			{
				particles.GetComponent<Renderer>().enabled = false;
			}
		}
	}
	
	void LateUpdate () {

		// Once every step is done, the sequence stops reacting to the moulin.
		if (doneStepsCount == maxStepCount)
			return;

		lastCursor = cursor;
		cursor = moulin.GetCursor();

		if (cursor == lastCursor)
			return;
		
		if (currentAnimStep < animSteps.Length && doneStepsCount - 1 == animSteps[currentAnimStep].stepNum)
		{
			foreach (Animator anim in animators)
			{
				anim.speed = Mathf.Lerp(speed_From, speed_To, cursor);
				if (animSteps[currentAnimStep].animation)
					anim.Play(animSteps[currentAnimStep].animation.name);
				foreach (ParticleSystem particles in animSteps[currentAnimStep].particles)
				{
					particles.GetComponent<Renderer>().enabled = true;
				}
			}
			currentAnimStep++;
		} else {
			foreach (Animator anim in animators)
			{
				anim.speed = Mathf.Lerp(speed_From, speed_To, cursor);	
			}
		}
		
		
		// At most one step fires per frame, so a cursor that jumps past several thresholds catches
		// up over the following frames.
		if (cursor >= stepAmount * doneStepsCount || cursor == 1)
		{
			TriggerStep(doneStepsCount);
			
			// Each later step shortens the burst interval by paintExplosionDelay / maxStepCount;
			// with 0.5 and 4 steps, the interval goes 0.5, 0.375, 0.25.
			if (doneStepsCount == 1)
				paintExplosionRoutine = StartCoroutine(CoroutinePaintExplosion());
			else
				currentPaintExplosionDelay -= 1.0f/maxStepCount * paintExplosionDelay;
			doneStepsCount ++;

			GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Unlock_Short, BackgroundMusicLayer.Layer3);
			GM.AudioManager.SetFxLayerPitch(BackgroundMusicLayer.Layer3, 1.0f + 0.5f * cursor);
			Essence.AddExplosion(10, transform.position, 360);

			GM.CreatePaintExplosion(30, 50, 100, PaintType.Blood, gameObject, transform.position, true);

			Sentinel[] sentinels = FindObjectsOfType<Sentinel>();
			foreach (Sentinel sent in sentinels)
			{
				sent.Die();
			}

			PlayerCamera.Instance.Shake(shakeParams);

			// The final step widens the view by twice the usual amount.
			if (doneStepsCount == maxStepCount)
				PlayerCamera.Instance.Camera.fieldOfView += 2 * cameraFovStep;
			else
				PlayerCamera.Instance.Camera.fieldOfView += 1 * cameraFovStep;
		}	
	}

	IEnumerator CoroutinePaintExplosion()
	{
		currentPaintExplosionDelay = paintExplosionDelay;
		while(true)
		{
			yield return new WaitForSeconds(currentPaintExplosionDelay);
			GM.CreatePaintExplosion(4, 40, 70, PaintType.Blood, gameObject, transform.position, true);
		}
	}
	
	public override void OnGenericTriggerEnter ()
	{
		if (doneStepsCount == 0)
		{
			// Step 0 fires here, so the cursor-driven checks begin at step 1, and animSteps[0]
			// stays the clip that ResetActor plays.
			TriggerStep(0);
			doneStepsCount = 1;
			currentAnimStep = 1;
		}
	}


	void TriggerStep(int stepNum)
	{
		foreach (GameObject obj in triggerSteps[stepNum].toTrigger)
		{
			obj.GetComponent<GameActor>().OnGenericTriggerEnter();
		}
	}
}
