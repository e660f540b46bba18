/*
 * Turns an object that is spun by shooting it. Hit adds angular velocity, Update integrates it
 * into totalAngle and rotates the transform, and a coroutine decays the velocity after a delay.
 * Progress is totalAngle over maxAngle; it scrubs any linked HOTween tweens and sizes the point on
 * a separate hub sprite. When fully wound, a plain moulin explodes, a rollback moulin pauses,
 * flickers and unwinds, and a loop moulin has no upper bound. An idle coroutine periodically plays
 * a call effect and pulses the scale.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;

public class Moulin : Trigger
{
	private const float flickerPeriod = 0.25f;

	public bool loop = false;
	public bool rollback = false;

	[Tooltip("Used if the moulin doesn't control a line tween, otherwise it is auto computed")]
	public float turnCount = 5;

	public HOTweenComponent[] tweens;
	public Transform snapPlayer;

	/// <summary>
	/// Accumulated rotation in degrees. With turnCount 5, maxAngle is 1800, so 900 degrees gives a
	/// cursor of 0.5.
	/// </summary>
	protected float totalAngle;
	protected float maxAngle;
	protected float angleAdd;

	protected float currentVelocity;
	
	protected List<Tweener> tweeners;

	protected Quaternion initialRotation;

	protected float lastSoundAngle;

	protected AudioSource fxAudioSource;

	protected SpriteRenderer spriteRenderer;
	protected SpriteRenderer huble;
	protected SpriteRenderer point;

	public Collider AimingRadius { get { return aimingRadius; } }
	private Collider aimingRadius;

	private ParticleSystem trail;

	private float flickerDelay;
	private bool canFlick;

	#region Configs
	public virtual int ExplodeCollectableCount { get { return GD.MoulinData.ExplodeCollectableCount; } }
	public virtual int AngularVelocity { get { return GD.MoulinData.AngularVelocity; } }
	public virtual ShakeCameraParams ShakeCamParams { get { return GD.MoulinData.ShakeCamParams; } }
	public virtual Sprite BaseSprite { get { return rollback ? GD.MoulinData.RollbackMoulinSprite : GD.MoulinData.EmptyMoulinSprite; } }
	#endregion
	
	public override void ResetActor ()
	{
		base.ResetActor ();
		currentVelocity = 0;

		if (trail)
			trail.Clear();

		if (tweeners != null)
		{
			foreach (Tweener tween in tweeners)
			{
				tween.Pause();
			}
		}
		if (!NoReset)
		{
			// Restores the angle from the first tween's progress, so a reset moulin lines up with
			// its line again.
			totalAngle = tweeners != null ? tweeners[0].elapsed / tweeners[0].duration * maxAngle : 0;
			transform.localRotation = initialRotation;
			
			if (!loop)
			{
				ActivateCollision(true);
				spriteRenderer.enabled = true;
				huble.enabled = true;
				point.enabled = true;

				if (rollback)
					StartCoroutine(Coroutine_UpdatePointSize());
				else
					UpdatePointSize_NoRollback();
			}
		} else if (tweeners != null)
		{
			// When NoReset is set, linked tweens are sent to their end instead.
			foreach (Tweener tween in tweeners)
			{
				tween.GoTo(tween.duration);
			}
		}

		StartCoroutine(Coroutine_Call());
	}
	
	protected override void Start ()
	{
		base.Start();

		if (tweens.Length != 0)
		{
			tweeners = new List<Tweener>();
			foreach (HOTweenComponent comp in tweens) {
				tweeners.Add(comp.generatedTweeners[0]);
			}
			
			// Compute turn count of the moulin using the line
			HOTweenManager.HOPropData data = tweens[0].tweenDatas[0].propDatas[0];
			// Only a position tween gives a length. For example, a 10 meter line at 72
			// degreesPerMeter yields 720 / 360 = 2 turns.
			if (data.propName == "position" || data.propName == "localPosition")
			{
				float length = tweens[0].tweenDatas[0].propDatas[0].endValVector3.magnitude;
				turnCount = length * GD.MoulinData.degreesPerMeter / 360.0f;
			}

			totalAngle = tweeners[0].elapsed / tweeners[0].duration * maxAngle;
		}
		maxAngle = turnCount * 360;


		initialRotation = transform.localRotation;
		aimingRadius = transform.FindChild("MoulinRadius").GetComponent<Collider>();
		fxAudioSource = gameObject.AddComponent<AudioSource>();
		spriteRenderer = GetComponent<SpriteRenderer>();

		if (transform.childCount > 1)
		{
			trail = transform.GetChild(1).GetComponent<ParticleSystem>();
		}

		if (!loop)
		{
			// The hub is spawned as a separate object rather than a child, which is why LateUpdate
			// copies this position onto it each frame.
			huble = Instantiate(GD.MoulinData.Huble, transform.position, Quaternion.identity) as SpriteRenderer;
			point = huble.transform.FindChild("Point").GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = BaseSprite;
			point.color = GD.MoulinData.HubleLightColor;
			
			if (rollback)
			{
				StartCoroutine(Coroutine_UpdatePointSize());
			}
			else
			{
				UpdatePointSize_NoRollback();
				// Plain moulins return here, so on Start only loop or rollback moulins reach the
				// trail activation and the call coroutine below.
				return;
			}
		}

		if (trail)
		{
			trail.gameObject.SetActive(true);
		}

		StartCoroutine(Coroutine_Call());
	}

	public override int GetCollectableCount ()
	{
		// Only plain moulins explode and release collectables.
		return (!loop && !rollback) ? ExplodeCollectableCount : 0;
	}
	
	protected virtual void LateUpdate()
	{
		if (huble)
			huble.transform.position = transform.position;
	}
	
	protected virtual void Update()
	{
		// A disabled collider, as after Explode, freezes the moulin.
		if (!Collider.enabled)
			return;

		angleAdd = currentVelocity * Time.deltaTime;

		if (loop)
		{
			totalAngle = Mathf.Max(totalAngle + angleAdd, 0);
		} else {
			totalAngle = Mathf.Clamp(totalAngle + angleAdd, 0, maxAngle);
			// Forward motion within MaxAngleTolerance of the top snaps to maxAngle so the exact
			// equality checks below can fire.
			if (maxAngle - totalAngle < GD.MoulinData.MaxAngleTolerance && currentVelocity > 0)
			{
				totalAngle = maxAngle;
			}

			// Reaching either end stops the spin; a loop moulin is only floored at zero and keeps
			// turning.
			if (totalAngle == 0 || totalAngle == maxAngle)
			{
				currentVelocity = 0;
			}
		}

		transform.localRotation = Quaternion.AngleAxis(-totalAngle, Vector3.forward);

		if (angleAdd != 0)
		{
			if (tweeners != null)
			{
				foreach (Tweener tween in tweeners)
				{
					// Tweens are scrubbed to the same fraction of their duration as the moulin's
					// angle.
					tween.GoTo(GetCursor() * tween.duration);
				}
			}

			if (!rollback && huble)
				UpdatePointSize_NoRollback();
			
			// A creak plays each time the angle has moved a full sound step from the last creak,
			// in either direction.
			if (Mathf.Abs(totalAngle - lastSoundAngle) > (rollback ? GD.MoulinData.SoundAngleStep_Rollback : GD.MoulinData.SoundAngleStep))
			{
				PlayCreakSound();
				lastSoundAngle = totalAngle;
			}
			
			if (!loop && totalAngle == maxAngle)
			{
				if (rollback)
				{
					lastSoundAngle = totalAngle;
				} else {
					Explode();
				}
			}
		}
	}

	protected virtual void Explode()
	{
		ActivateCollision(false);
		spriteRenderer.enabled = false;
		huble.enabled = false;
		point.enabled = false;
		GD.MoulinData.Sound_Break.Setup(fxAudioSource, 0, true);
		Essence.AddExplosion (ExplodeCollectableCount, transform.position, 360);
		PlayerCamera.Instance.Shake(ShakeCamParams);

		OnGenericTriggerEnter ();
	}

	public void ActivateCollision(bool on)
	{
		colliderComponent.enabled = on;
		aimingRadius.enabled = on;
	}

	public float GetCursor()
	{
		return totalAngle / maxAngle;
	}
	
	public void Hit()
	{
		// A plain moulin that is fully wound ignores further hits.
		if (totalAngle == maxAngle && !rollback)
			return;

		if (currentVelocity == 0)
		{
			lastSoundAngle = 0;
		}
		// Each hit adds BulletFactor of the top speed, capped at AngularVelocity.
		currentVelocity = Mathf.Min(currentVelocity +  GD.MoulinData.BulletFactor * AngularVelocity, AngularVelocity);
		// The decay coroutine is stopped and started by name because StopCoroutine with a string
		// only stops coroutines started with that string. Restarting it also delays the decay
		// again.
		StopCoroutine("Coroutine_Acceleration");
		StartCoroutine("Coroutine_Acceleration");
	}

	IEnumerator Coroutine_Acceleration()
	{
		// Holds the speed for KeepVelocityDelay unless the moulin is already at the top.
		if (totalAngle < maxAngle)
			yield return new WaitForSeconds(GD.MoulinData.KeepVelocityDelay);
	
		if (rollback)
		{
			// Eases toward full reverse speed and ends once within 1 degree per second of it.
			while (currentVelocity > 1 - AngularVelocity)
			{
				// At the top, the moulin waits StopDuration with a green point, with flicker
				// allowed only in the second half, before easing into reverse.
				if (totalAngle == maxAngle)
				{
					currentVelocity = 0;
					flickerDelay = 0;
					canFlick = false;
					point.color = Color.green;
					
					yield return new WaitForSeconds(GD.MoulinData.StopDuration * 0.5f);
					canFlick = true;
					yield return new WaitForSeconds(GD.MoulinData.StopDuration * 0.5f);
				}

				currentVelocity = Mathf.Lerp(currentVelocity, -AngularVelocity, GD.MoulinData.DecelFactor * Time.deltaTime);
				yield return null;
			}
			currentVelocity = -AngularVelocity;
		} else {
			while (currentVelocity > 1)
			{
				currentVelocity = Mathf.Lerp(currentVelocity, 0, GD.MoulinData.DecelFactor * Time.deltaTime);
				yield return null;
			}

			currentVelocity = 0;
		}
	}

	IEnumerator Coroutine_UpdatePointSize()
	{
		while (true)
		{
			// The point grows from nothing to 4 times its size as progress rises.
			point.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 4.0f, totalAngle / maxAngle);
			if (totalAngle == maxAngle && canFlick)
			{
				// flickerDelay climbs to flickerPeriod and wraps. Each 0.25 second cycle shows the
				// stop color for the first 0.125 seconds and the light color for the rest.
				if (flickerDelay == flickerPeriod)
					flickerDelay = 0;
				
				flickerDelay = Mathf.Min(flickerDelay + Time.deltaTime, flickerPeriod);
				
				point.color = flickerDelay < flickerPeriod / 2.0f ? GD.MoulinData.HubleLightColorStop : GD.MoulinData.HubleLightColor;
			}

			yield return null;
		}
	}

	void UpdatePointSize_NoRollback()
	{
		// Unlike the rollback version, the point starts at full size; halfway it is 2.5.
		point.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 4.0f, totalAngle / maxAngle);
	}

	protected virtual void PlayCreakSound()
	{
		if (rollback)
		{
			// Rollback moulins stay silent at the top; otherwise pitch rises from min to max with
			// progress.
			if (totalAngle != maxAngle)
			{
				GD.MoulinData.Sound_RollbackCreak.Setup(fxAudioSource, 0, true);
				fxAudioSource.pitch = Mathf.Lerp(GD.MoulinData.Sound_RollbackCreak.minPitch, GD.MoulinData.Sound_RollbackCreak.maxPitch, totalAngle / maxAngle);
			}
		} else {
			GD.MoulinData.Sound_Creak.Setup(fxAudioSource, 0, true);
			if (!loop)
				fxAudioSource.pitch = Mathf.Lerp(GD.MoulinData.Sound_Creak.minPitch, GD.MoulinData.Sound_Creak.maxPitch, totalAngle / maxAngle);
		}
	}

	IEnumerator Coroutine_Call()
	{
		float callElapsedTime = 0;
		bool calling = false;

		while (true)
		{
			if (!calling)
			{
				// The idle timer resets while the player aims at this moulin or while it has
				// turned at all.
				if (PlayerController.Instance.AimingAssistCollider == AimingRadius || PlayerController.Instance.AimingAssistCollider == colliderComponent || totalAngle != 0)
				{
					callElapsedTime = 0;
				} 
				else 
				{
					callElapsedTime += Time.deltaTime;
				}
				
				if (callElapsedTime >= GD.MoulinData.CallDelay)
				{
					GD.MoulinData.MoulinCall.Play(transform.position, huble ? huble.transform : null, true);
					callElapsedTime = 0;
					calling = true;
				}
			} else {
				callElapsedTime += Time.deltaTime;
				// The pulse follows half a sine over 0.2 seconds: scale peaks at 1.2 at 0.1
				// seconds and returns to 1.
				transform.localScale = Vector3.one * (1 + Mathf.Sin(callElapsedTime / 0.2f * Mathf.PI) * 0.2f);
				
				if (callElapsedTime >= 0.2f)
				{
					calling = false;
					transform.localScale = Vector3.one;
					callElapsedTime = 0;
				}
			}
			yield return null;
		}
	}
}
