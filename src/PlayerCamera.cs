/*
 * Makes a camera follow a target in the x/y plane. Each late update it eases toward the target
 * plus an offset, then limits its depth and position to bounds built from the level size and the
 * active CameraZone volumes. UpdateConstraints picks the highest-priority zone holding the
 * followed point and computes target bounds. LateUpdate eases the current bounds and offset toward
 * those targets, with per-axis strengths that climb from 0 to 1 over about one second after each
 * change. The camera is reparented under a created shaker object so HOTween shakes move the parent
 * while the follow logic writes only local position, and an Animator plays named screen effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Camera class
/// allows to use contraints (left, right, bottom, up)
/// creates shake effect
/// </summary>
public class PlayerCamera : GameActor {
	/// <summary>
	/// Overwritten in every Awake, so it refers to the last camera that awoke.
	/// </summary>
	public static PlayerCamera Instance;
	
	private Transform target;

	/// <summary>
	/// Point being followed; LateUpdate copies it from target each frame unless
	/// CoroutineTargetTransition is writing it instead.
	/// </summary>
	private Vector3 targetPosition;

	private Vector2 posClampMin, posClampMax;
	private float topScreen, leftScreen, rightScreen, bottomScreen;

    private List<CameraZone> sceneCamZones;

    #region camera offset
    /// <summary>
    /// Read from the local z in Awake; used as the desired depth when there is no zone or the
    /// zone's distance is 0.
    /// </summary>
    private float _defaultDistance;
	private Vector2 _addOffset;
	
	private float transitionSpeed;
	/// <summary>
	/// Multiplier on the offset's lerp factor; reset to 0 on a zone change and raised by deltaTime
	/// up to 1, so a new offset eases in gently before reaching full speed.
	/// </summary>
	private float offset_TransitionStrength;
	/// <summary>
	/// Current blended offset: x/y are added to the followed point, z drives ClampDistance.
	/// </summary>
	private Vector3 offset;
	
	public float DefaultDistance{ get { return _defaultDistance; } set { _defaultDistance = value; } }
	public Vector2 AdditionnalOffset{ get { return _addOffset; } set { _addOffset = value; } }
    #endregion

    #region camera current constraints
    //Camera contraints
    private float constraintMinX;
	private float constraintMinY;
	private float constraintMaxX;
	private float constraintMaxY;
		
	/// <summary>
	/// Each is reset to 0 in UpdateConstraints when its matching target bound changes, restarting
	/// that axis's soft ramp.
	/// </summary>
	private float constraintMinX_TransitionStrength;
	private float constraintMinY_TransitionStrength;
	private float constraintMaxX_TransitionStrength;
	private float constraintMaxY_TransitionStrength;
    #endregion

    #region target camera constraints
    /// <summary>
    /// The z component holds the desired depth (the negated zone distance or DefaultDistance); x/y
    /// come from the current zone.
    /// </summary>
    private Vector3 targetOffset;
	
	/// <summary>
	/// Last seen target bounds, used only to detect changes; they start at 0, so the first frame's
	/// nonzero bounds count as a change.
	/// </summary>
	private float prev_TargetMinX;
	private float prev_TargetMinY;
	private float prev_TargetMaxX;
	private float prev_TargetMaxY;
	private float targetConstraintMinX;
	private float targetConstraintMinY;
	private float targetConstraintMaxX;
	private float targetConstraintMaxY;
    #endregion

    /// <summary>
    /// Null while the followed point is outside every active zone.
    /// </summary>
    private CameraZone _currentZone;
    public CameraZone CurrentZone { get { return _currentZone; } set { _currentZone = value; } }

    //Screen Effect
    private Camera cam;
	public Camera Camera { get { return cam; } set { cam = value; } }
	
	private Animator effectAnimator;

	private Tweener shakeTweener;
	/// <summary>
	/// Created in Awake and parent of the camera; shakes tween its position, so the camera's local
	/// follow motion is left intact.
	/// </summary>
	private GameObject camShaker;

	#region unity slider script values
	private float currentHeight;
	#endregion

    /// <summary>
    /// Clears isInTargetTransition by hand because StopAllCoroutines keeps the transition coroutine
    /// from reaching its own reset. It needs target to be set, so it must run after Start.
    /// </summary>
    public override void ResetActor()
    {
        StopAllCoroutines();
        if (shakeTweener != null && !shakeTweener.destroyed)
            shakeTweener.Kill();
        camShaker.transform.position = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        targetPosition = target.transform.position;

        isInTargetTransition = false;
    }

    void Awake()
	{
		cam = GetComponent<Camera> ();
		effectAnimator = GetComponent<Animator>();
		
		cam.transparencySortMode = TransparencySortMode.Orthographic;
		
		Instance = this;

		// Zones are gathered once; zones added to the scene later are never checked.
		sceneCamZones = new List<CameraZone>(FindObjectsOfType<CameraZone>());

        DefaultDistance = transform.localPosition.z;
		targetOffset.z = DefaultDistance;
		camShaker = new GameObject("CamShaker1");
		// From here on, all follow code writes localPosition relative to the shaker.
		transform.parent = camShaker.transform;
				
	}
	
	protected override void Start()
	{
		base.Start ();
		// Start relies on PlayerController.Instance already existing.
		transitionSpeed = PlayerController.Instance.CD.CameraDefaultTransitionSpeed;
		target = PlayerController.Instance.transform;

		targetPosition = target.transform.position;
	}
	
	void LateUpdate()
	{
		if (GM.Paused)
			return;
		
		if(!isInTargetTransition)
			targetPosition = target.transform.position;
		
		// While the player is Dead the target bounds stop updating, but the current bounds and
		// position keep easing toward the last values.
		if(PlayerController.Instance.State != PlayerState.Dead)
		{
			UpdateConstraints();
		}
		
		//Get the transition strength between the current contrants and the target
		offset_TransitionStrength = Mathf.Min (offset_TransitionStrength+Time.deltaTime, 1f);
		constraintMinX_TransitionStrength = Mathf.Min (constraintMinX_TransitionStrength+Time.deltaTime, 1f);
		constraintMinY_TransitionStrength = Mathf.Min (constraintMinY_TransitionStrength+Time.deltaTime, 1f);
		constraintMaxX_TransitionStrength = Mathf.Min (constraintMaxX_TransitionStrength+Time.deltaTime, 1f);
		constraintMaxY_TransitionStrength = Mathf.Min (constraintMaxY_TransitionStrength+Time.deltaTime, 1f);
			
		// Example: transitionSpeed 5 at deltaTime 0.02 gives 0.1; the cap at 1 makes a long frame
		// snap to the target instead of overshooting.
		float lerp = Mathf.Min(transitionSpeed*Time.deltaTime, 1f);

		//loosely tranition from the current to the target constriants
		constraintMinX = Mathf.Lerp(constraintMinX, targetConstraintMinX, lerp*constraintMinX_TransitionStrength);
		// Effective factor is lerp times strength, e.g. 0.1 × 0.5 = 0.05 half a second after that
		// bound changed.
		constraintMaxX = Mathf.Lerp(constraintMaxX, targetConstraintMaxX, lerp*constraintMaxX_TransitionStrength);
		constraintMinY = Mathf.Lerp(constraintMinY, targetConstraintMinY, lerp*constraintMinY_TransitionStrength);
		constraintMaxY = Mathf.Lerp(constraintMaxY, targetConstraintMaxY, lerp*constraintMaxY_TransitionStrength);
		// After the depth clamp, x/y ease toward followed point + offset + AdditionnalOffset at
		// CameraResponsiveness, unless the zone pins an axis; ClampPosition then keeps the view
		// inside the bounds.
		offset = Vector3.Lerp(offset, targetOffset, lerp*offset_TransitionStrength);
		
		//clamp the distance
		ClampDistance();
		
		//update the transform
		transform.localPosition = new Vector3(
			(CurrentZone && CurrentZone.noMoveX)? transform.localPosition.x : Mathf.Lerp (transform.localPosition.x, 	targetPosition.x + offset.x + AdditionnalOffset.x, Time.deltaTime*PlayerController.Instance.CD.CameraResponsiveness),
			(CurrentZone && CurrentZone.noMoveY)? transform.localPosition.y : Mathf.Lerp (transform.localPosition.y,	targetPosition.y + offset.y + AdditionnalOffset.y, Time.deltaTime*PlayerController.Instance.CD.CameraResponsiveness),
			transform.localPosition.z);
		
		//clamp the position
		ClampPosition();
		
	}
	
	/// <summary>
	/// Skips all easing by copying target bounds and offset directly. It also clears
	/// AdditionnalOffset, and any zone change found by UpdateConstraints takes effect in the same
	/// call.
	/// </summary>
	public void InstantFocusTarget()
	{
		targetPosition = target.transform.position;
		UpdateConstraints();

		constraintMinX = targetConstraintMinX;
		constraintMinY = targetConstraintMinY;
		constraintMaxX = targetConstraintMaxX;
		constraintMaxY = targetConstraintMaxY;
		offset = targetOffset;
		AdditionnalOffset = Vector2.zero;

		ClampDistance();
		transform.localPosition = new Vector3(
			targetPosition.x + offset.x, 	targetPosition.y + offset.y,
			transform.localPosition.z);
		
		ClampPosition();
	}
	
	// Update the distance between the camera and its target, depending on the constraint heights
	private void ClampDistance()
	{
		// Takes the smaller of the constraint height and width after projection, halved. Mathf.Max
		// with -minDist then keeps a negative depth from going farther back than the bounds allow;
		// whichever value is nearer zero wins.
		float minDist = Mathf.Min(cam.projectionMatrix.MultiplyVector(new Vector3(0f, constraintMaxY-constraintMinY, 0f)).magnitude /2f, cam.projectionMatrix.MultiplyVector(new Vector3(constraintMaxX-constraintMinX, 0f, 0f)).magnitude /2f);
		currentHeight = 2f * offset.z * Mathf.Tan(30f*Mathf.Deg2Rad);
		float minDist2 = currentHeight*0.5f /Mathf.Tan(Camera.fieldOfView*0.5f*Mathf.Deg2Rad);
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, Mathf.Max(minDist2, -minDist));
	}
	
	// Clamp the position of the camera, depending on the constraint widths
	private void ClampPosition()
	{
		// Inverse projection of (-z, -z) gives the half-extent of the view at the camera's depth.
		// Example: z = -10 with unit scale gives 10, so x is limited to constraintMinX+10 …
		// constraintMaxX-10, keeping the screen edges inside the bounds.
		posClampMin = cam.projectionMatrix.inverse.MultiplyVector(new Vector3(-transform.localPosition.z,-transform.localPosition.z, 0.0f));
		posClampMin.x += constraintMinX;
		posClampMin.y += constraintMinY;
		posClampMax = cam.projectionMatrix.inverse.MultiplyVector(new Vector3(transform.localPosition.z,transform.localPosition.z, 0.0f));
		posClampMax.x += constraintMaxX;
		posClampMax.y += constraintMaxY;

		transform.localPosition = new Vector3 (Mathf.Clamp(transform.localPosition.x, posClampMin.x, posClampMax.x),
		                                       Mathf.Clamp(transform.localPosition.y, posClampMin.y, posClampMax.y), 
		                                       transform.localPosition.z);
	}

	#region Target camera transition

	/// <summary>
	/// Sets the target of the camera, with a transition, then follow the mew target if its a dynamic target
	/// </summary>
	/// <param name="newTarget"><see cref="Transform"/></param>
    public void SetTarget(Transform newTarget, float transitionDuration)
    {
        StartCoroutine(CoroutineTargetTransition(newTarget, transitionDuration));
    }

	public void TargetController(float transitionDuration)
	{
		StartCoroutine(CoroutineTargetTransition(PlayerController.Instance.transform, transitionDuration));
	}

	bool isInTargetTransition = false;

    /// <summary>
    /// Blends linearly from the point followed at call time to the new target's live position. Once
    /// it ends, LateUpdate resumes copying from the new target. With a duration of 0 the loop is
    /// skipped and the switch is instant.
    /// </summary>
    IEnumerator CoroutineTargetTransition(Transform newTarget, float transitionDuration)
    {
        float elapsedTime = 0.0f;

        Vector3 entryPos = targetPosition;

        isInTargetTransition = true;
        target = newTarget;

        while (elapsedTime < transitionDuration)
        {
            // Capping at the duration makes the last step land exactly at t = 1.
            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, transitionDuration);

            targetPosition = Vector3.Lerp(entryPos, target.transform.position, elapsedTime / transitionDuration);

            yield return null;
        }
        isInTargetTransition = false;
    }
	#endregion

	/// <summary>
	/// Update the Constraints, comparing the position of the target to the constraint zones
	/// </summary>
	private void UpdateConstraints()
	{
		//default constraint to the borders of the level
		targetConstraintMinX = 0f;
		targetConstraintMinY = 0f;
		targetConstraintMaxX = GM.Width;
		targetConstraintMaxY = GM.Height;
		
		// The current zone is kept only while it is active and still contains the point; its
		// priority is then the bar other zones must beat.
		bool bPlayerInCurrentZone = CurrentZone && CurrentZone.gameObject.activeSelf && CurrentZone.Collider.bounds.Contains(targetPosition);
		CameraZone nextzone = bPlayerInCurrentZone? CurrentZone : null;
		//loop on all the incamera zones constraints, and check constraint conditions
		foreach (CameraZone z in sceneCamZones)
		{
			if(!z.gameObject.activeSelf)
				continue;

			// Another zone takes over only with strictly higher priority than both the still-valid
			// current zone and the best candidate so far. Example: current priority 2 still
			// containing the point; a priority-2 zone is ignored, a priority-3 zone is chosen.
			if (z != CurrentZone && z.Collider.bounds.Contains(targetPosition) && (!bPlayerInCurrentZone || z.priority > CurrentZone.priority) && (!nextzone || z.priority > nextzone.priority))
				nextzone = z;

			// Horizontal bounds come only from zones whose vertical span holds the point, and each
			// only tightens the bounds. With doubleSided, being past the far edge turns that edge
			// into a wall. Example: zone x 10..20 with right and doubleSided and point at x 25
			// raises minimum X to 20.
			if(targetPosition.y < z.Collider.bounds.max.y && targetPosition.y > z.Collider.bounds.min.y)
			{
				if(z.leftConstraint && z.Collider.bounds.min.x > targetConstraintMinX && targetPosition.x > z.Collider.bounds.min.x && (targetPosition.x < z.Collider.bounds.max.x || !z.rightConstraint))
					targetConstraintMinX = z.Collider.bounds.min.x;
				else if(z.doubleSided && z.rightConstraint && z.Collider.bounds.max.x > targetConstraintMinX && targetPosition.x > z.Collider.bounds.max.x)
					targetConstraintMinX = z.Collider.bounds.max.x;

				if(z.rightConstraint && z.Collider.bounds.max.x < targetConstraintMaxX && targetPosition.x < z.Collider.bounds.max.x && (targetPosition.x > z.Collider.bounds.min.x || !z.leftConstraint))
					targetConstraintMaxX = z.Collider.bounds.max.x;
				else if(z.doubleSided && z.leftConstraint && z.Collider.bounds.min.x < targetConstraintMaxX && targetPosition.x < z.Collider.bounds.min.x)
					targetConstraintMaxX = z.Collider.bounds.min.x;
			}

			// Same rules as the horizontal case, with the axes swapped.
			if(targetPosition.x < z.Collider.bounds.max.x && targetPosition.x > z.Collider.bounds.min.x)
			{
				if(z.bottomConstraint && z.Collider.bounds.min.y > targetConstraintMinY && targetPosition.y > z.Collider.bounds.min.y && (targetPosition.y < z.Collider.bounds.max.y || !z.topConstraint))
					targetConstraintMinY = z.Collider.bounds.min.y;
				else if(z.doubleSided && z.topConstraint && z.Collider.bounds.max.y > targetConstraintMinY && targetPosition.y > z.Collider.bounds.max.y)
					targetConstraintMinY = z.Collider.bounds.max.y;
				
				if(z.topConstraint && z.Collider.bounds.max.y < targetConstraintMaxY && targetPosition.y < z.Collider.bounds.max.y && (targetPosition.y > z.Collider.bounds.min.y || !z.bottomConstraint))
					targetConstraintMaxY = z.Collider.bounds.max.y;
				else if(z.doubleSided && z.bottomConstraint && z.Collider.bounds.min.y < targetConstraintMaxY && targetPosition.y < z.Collider.bounds.min.y)
					targetConstraintMaxY = z.Collider.bounds.min.y;
			}
		}

		if(nextzone != CurrentZone)
		{
			CurrentZone = nextzone;
			transitionSpeed = CurrentZone? CurrentZone.transitionSpeed : PlayerController.Instance.CD.CameraDefaultTransitionSpeed;
			offset_TransitionStrength = 0f;

			// A zone distance of 0 means "use DefaultDistance".
			targetOffset.z = (CurrentZone && CurrentZone.distance != 0f )? -CurrentZone.distance : DefaultDistance;
			// Without instantDistance, depth eases from the camera's current world z rather than
			// jumping.
			offset.z = (CurrentZone && CurrentZone.instantDistance) ? targetOffset.z : transform.position.z;

			if(CurrentZone)
			{
				targetOffset.x = CurrentZone.offset.x;
				targetOffset.y = CurrentZone.offset.y;

				if(CurrentZone.instantOffset)
				{
					offset.x = targetOffset.x;
					offset.y = targetOffset.y;
				}
			}
			else
			{
				targetOffset.x = 0.0f;
				targetOffset.y = 0.0f;
			}
		}
		
		// (0, 0, -z), so ViewportToWorldPoint samples at the camera's own distance.
		Vector3 viewportDepth = Vector3.back * transform.localPosition.z;
		
		//if the constraints have changed, update the current constraints and make the trasition stronger
		if( targetConstraintMinY != prev_TargetMinY)
		{
			if (CurrentZone && CurrentZone.instantConstraints)
				constraintMinY = targetConstraintMinY;
			else
			{
				// If the screen already reaches below the new bound, the current bound starts at
				// the screen edge and eases in from there, so the camera is not yanked. Example:
				// new minimum 5 with screen bottom at 2 starts at 2; with screen bottom at 8 it
				// starts at 5.
				bottomScreen = cam.ViewportToWorldPoint(Vector3.zero + viewportDepth).y;
				if(bottomScreen < targetConstraintMinY)
					constraintMinY = bottomScreen;
				else
					constraintMinY = targetConstraintMinY;
				constraintMinY_TransitionStrength = 0f;
			}
			prev_TargetMinY = targetConstraintMinY;
		}
		
		
		if( targetConstraintMaxY != prev_TargetMaxY)
		{
			if (CurrentZone && CurrentZone.instantConstraints)
				constraintMaxY = targetConstraintMaxY;
			else
			{
				// Same handling as the bottom bound, using the viewport's top edge.
				topScreen = cam.ViewportToWorldPoint(Vector3.up+viewportDepth).y;
				if(topScreen > targetConstraintMaxY)
					constraintMaxY = topScreen;
				else
					constraintMaxY = targetConstraintMaxY;
				constraintMaxY_TransitionStrength = 0f;
			}
			prev_TargetMaxY = targetConstraintMaxY;
		}
		
		
		if( targetConstraintMinX != prev_TargetMinX)
		{
			if (CurrentZone && CurrentZone.instantConstraints)
				constraintMinX = targetConstraintMinX;
			else
			{
				// Same handling as the bottom bound, using the viewport's left edge.
				leftScreen = cam.ViewportToWorldPoint(Vector3.zero + viewportDepth).x;
				
				if(leftScreen < targetConstraintMinX)
					constraintMinX = leftScreen;
				else
					constraintMinX = targetConstraintMinX;
				constraintMinX_TransitionStrength = 0f;
			}
			prev_TargetMinX = targetConstraintMinX;
		}
		
		if( targetConstraintMaxX != prev_TargetMaxX)
		{
			if (CurrentZone && CurrentZone.instantConstraints)
				constraintMaxX = targetConstraintMaxX;
			else
			{
				// Same handling as the bottom bound, using the viewport's right edge.
				rightScreen = cam.ViewportToWorldPoint(Vector3.right+viewportDepth).x;
				if(rightScreen > targetConstraintMaxX)
					constraintMaxX = rightScreen;
				else
					constraintMaxX = targetConstraintMaxX;
				
				constraintMaxX_TransitionStrength = 0f;
			}
			prev_TargetMaxX = targetConstraintMaxX;
		}
	}
	
	#region screen shake
	public void Shake(ShakeCameraParams shakeParams)
	{
		
		// A running shake is killed and the shaker recentred first, so shakes never stack or leave
		// a residual offset.
		if( shakeTweener != null && !shakeTweener.destroyed)
			shakeTweener.Kill();
		
		camShaker.transform.position = Vector3.zero;
		
		SetupShake(shakeParams, camShaker, out shakeTweener);
	}
	
	private void SetupShake(ShakeCameraParams shakeParams, GameObject shaker, out Tweener tweener)
	{
		
		TweenParms parms = new TweenParms ();
		// Relative vertical strength scales with camera distance. Example: z = -10 with
		// DistanceMultiplier 0.1 gives 1 unit.
		parms.Prop ("localPosition", new Vector3(0f, -transform.localPosition.z*shakeParams.DistanceMultiplier, 0f), true);
		parms.UpdateType (UpdateType.Update);
		
		tweener = HOTween.Shake (shaker.transform, shakeParams.Duration, parms, shakeParams.Amplitude, shakeParams.Period);
		// Auto-kill marks finished tweens destroyed, which is what the checks in Shake and
		// ResetActor test.
		tweener.autoKillOnComplete = true;

	}
	#endregion
	
	#region screen effects
	
	public void PlayNoEffect()
	{
		effectAnimator.Play ("None");
	}
	
	public void PlayDeathEffect()
	{
		effectAnimator.Play ("Death");
	}
	
	public void PlayPauseEffect()
	{
		effectAnimator.Play ("Pause");
	}
	
	public void PlayVortexEffect()
	{
		// Reset before each Vortex play, so readers see only states set after this play started.
		VortexState = VortexEffectState.None;
		effectAnimator.Play ("Vortex");
	}
	
	public VortexEffectState VortexState
	{ get; private set; }
	
	private void SetVoretxEffectState(VortexEffectState s)
	{
		VortexState = s;
	}
	
	private void ScreenFadeOut(float duration)
	{
		HUD.Instance.ScreenFadeOut (duration);
	}
	
	private void ScreenFadeIn(float duration)
	{
		HUD.Instance.ScreenFadeIn (duration);
	}
	
	
	
	/// <summary>
	/// Plays any Animator state by name; the fixed effects above are shortcuts for specific names.
	/// </summary>
	public void PlayEffect(string effect)
	{
		effectAnimator.Play (effect);
	}
	
	#endregion
	
}
