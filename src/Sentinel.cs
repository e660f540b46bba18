/*
 * Base class for enemy characters that run on GameCharacter's state machine. They patrol between
 * randomly chosen points bounded by detected drops and walls, switch to Aiming when a sphere cast
 * reaches the player or when they bump an alerted sentinel, and hand their hit points and death to
 * an ElectronicTrigger component. Update runs the void, wall and sight checks each frame.
 * Coroutines drive the idle patrol, standing pauses, geyser damage and drift particles. Tuning
 * values come either from abstract getters that subclasses implement or from the shared
 * CommonEnemyData.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

/// <summary>
/// Subclasses tune speeds, life, void-detection distances and sounds by implementing the abstract
/// Get_ methods. The public properties below only forward to those methods.
/// </summary>
public abstract class Sentinel : GameCharacter
{
    // ============================================================================================================================================
    // HIERARCHY VARIABLES
    // ============================================================================================================================================

    protected EnemySpawner _parentSpawner;

    /// <summary>
    /// When true, Start enters Aiming instead of Idle.
    /// </summary>
    private bool _startAlerted;
    
    // ============================================================================================================================================
    // PUBLIC VARIABLES
    // ============================================================================================================================================
    
    public bool patrol;
    /// <summary>
    /// A passive sentinel starts with FreezeBehavior set. Awake also hides its AimingRadius child
    /// and puts it on the no-kill enemy layer.
    /// </summary>
    public bool passive;
    /// <summary>
    /// Width and height of the player-detection box built in Start. The box center is shifted by
    /// half the width on x, so a 50 x 50 zone spans local x from 0 to 50, ahead of the sentinel
    /// rather than around it.
    /// </summary>
    public Vector2 zoneSize = new Vector2(50f, 50f);
    /// <summary>
    /// Cleared during a Coroutine_Stand pause. The idle loop neither moves nor starts another pause
    /// until the pause sets it back to true.
    /// </summary>
    protected bool canMove = true;
    
    // ============================================================================================================================================
    // NON-PUBLIC VARIABLES
    // ============================================================================================================================================

    // Detection
    protected float voidLeft;
    /// <summary>
    /// World x where a drop was last detected on the left or right side, with 0 meaning none.
    /// ComputeIdlePosition prefers these values over its own raycast hits.
    /// </summary>
    protected float voidRight;
    protected bool voidDetected;
    /// <summary>
    /// Collider found ahead within the detection offset, or null when nothing was found.
    /// </summary>
    protected Collider wallDetected;
    /// <summary>
    /// Only updated while gravity is off, by casting along direction.y.
    /// </summary>
    protected bool groundOrCeilingDetected;
    protected Vector3 targetIdlePosition;
    /// <summary>
    /// Created in Start. While Idle, sight checks only run when the player is inside this zone.
    /// </summary>
    protected PlayerDetectZone zone;

    /// <summary>
    /// Written by CheckIfPlayerIsOnSight. Other sentinels read it in OnCollisionEnter to decide
    /// whether to alert this one.
    /// </summary>
    protected bool playerOnSight;
    /// <summary>
    /// True for one second after the forward cast in CheckVoidAndCloseWall(true) hits the player
    /// capsule.
    /// </summary>
    protected bool playerIsClose;
    
    // Electronic params
    protected ElectronicTrigger _electronicTrigger;

    // Private instance fields
    private Vector3 previousPosition;
    private bool alerted;
    /// <summary>
    /// Layer captured in Awake before the passive override. Glued, stuck-to-wall and reset paths
    /// restore it.
    /// </summary>
    private int initLayer;
    /// <summary>
    /// Set when a Splasher collider kills this sentinel, which suppresses the Great feedback in
    /// Enter_Dead. Cleared on reset.
    /// </summary>
    private bool killedBySplasher;
    
    // ============================================================================================================================================
    // PUBLIC INSTANCE FIELDS
    // ============================================================================================================================================

    [System.NonSerialized]
    public bool isSpawned;
    /// <summary>
    /// Static, so a single counter is shared by every sentinel.
    /// </summary>
    public static int AlertedEnemyCount = 0;
    /// <summary>
    /// When false, Enter_Dead skips the Great feedback.
    /// </summary>
    [System.NonSerialized]
    public bool playGreat = true;

    // Abstract getters
    public float MoveSpeed { get { return Get_MoveSpeed(); } }
    public float MoveSpeed_Idle { get { return Get_MoveSpeed_Idle(); } }
    public int Life { get { return Get_Life(); } }
    public float VoidDetectionOffset { get { return Get_VoidDetectionOffset(); } }
    public float VoidDetectionOffset_Idle { get { return Get_VoidDetectionOffset_Idle(); } }
    public float BackToIdleDelay { get { return Get_BackToIdleDelay(); } }

    /// <summary>
    /// Virtual with a shared default, so a subclass can override just this delay.
    /// </summary>
    protected virtual float Get_BackToIdleDelay()
    {
        return GameActor.GD.CommonEnemyData.BackToIdleDelay;
    }

    public float AirSpeedCoef { get { return Get_AirSpeedCoef(); } }

    protected virtual float Get_AirSpeedCoef()
    {
        return GameActor.GD.CommonEnemyData.AirSpeedCoef;
    }

    public float SlideSpeedCoef { get { return GameActor.GD.CommonEnemyData.SlideSpeedCoef; } }
    public float IdleStandDelay { get { return GameActor.GD.CommonEnemyData.IdleStandDelay; } }
    public float StuckSpeedCoef { get { return GameActor.GD.CommonEnemyData.StuckSpeedCoef; } }
    public GameObject PrefabGyrolight { get { return GameActor.GD.CommonEnemyData.PrefabGyrolight; } }
    public GameObject PrefabPlayerZone { get { return GameActor.GD.CommonEnemyData.PrefabPlayerZone; } }

    protected override float Get_BounceImpulse()
    {
        return GameActor.GD.CommonEnemyData.BounceImpulse;
    }

    protected override float Get_BulletBounceImpulse()
    {
        return GameActor.GD.CommonEnemyData.BulletBounceImpulse;
    }

    public float AfterDetectDelay { get { return GameActor.GD.CommonEnemyData.AfterDetectDelay; } }
    public Feedback Feedback_Gallop { get { return Get_Feedback_Gallop(); } }

    /// <summary>
    /// Returns null by default. The gallop and paint variants are meant to be supplied by
    /// subclasses.
    /// </summary>
    protected virtual Feedback Get_Feedback_Gallop()
    {
        return null;
    }

    public Feedback Feedback_GallopPaint { get { return Get_Feedback_GallopPaint(); } }

    protected virtual Feedback Get_Feedback_GallopPaint()
    {
        return null;
    }

    public SoundEffect SoundEffect_Attack { get { return Get_SoundEffect_Attack(); } }
    public SoundEffect SoundEffect_Detect { get { return Get_SoundEffect_Detect(); } }

    protected abstract float Get_MoveSpeed();
    protected abstract float Get_MoveSpeed_Idle();
    protected abstract int Get_Life();
    protected abstract float Get_VoidDetectionOffset();
    protected abstract float Get_VoidDetectionOffset_Idle();
    protected abstract SoundEffect Get_SoundEffect_Attack();
    protected abstract SoundEffect Get_SoundEffect_Detect();

    // ============================================================================================================================================
    // STATES MANAGEMENT
    // ============================================================================================================================================

    protected override void Exit_Idle(State newState)
    {
        // Detect feedback plays on any exit from Idle except into Dead or the two stuck states.
        if(newState != State.Dead && newState != State.StuckToCeiling && newState != State.StuckToWall)
        {
             PlayFeedback_Detect();
        }
        
        // The idle and stand coroutines are stopped by name, which only works because they were
        // started by string. Resetting canMove keeps an interrupted stand pause from leaving
        // movement disabled.
        StopCoroutine("Coroutine_Idle");
        StopCoroutine("Coroutine_Stand");
        canMove = true;
    }

    protected override void Exit_Sliding(State newState)
    {
        base.Exit_Sliding(newState);
        // Resets the sprite tint to white on leaving Sliding.
        spriteRenderer.color = Color.white;
    }

    protected override void Exit_Glued(State newState)
    {
        base.Exit_Glued(newState);
        PlayAnim("Detect");
        GameActor.GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform);
        // Undoes the no-kill layer set in Enter_Glued.
        gameObject.layer = initLayer;
    }

    protected override void Exit_StuckToWall(State newState)
    {
        base.Exit_StuckToWall(newState);
        // Undoes the LAYER_MUCUS set in Enter_StuckToWall.
        gameObject.layer = initLayer;
    }

    protected override void Enter_Aiming()
    {
        // The Detect animation plays only when coming straight from Idle.
        if(previousState == State.Idle)
        {
            PlayAnim("Detect");
        }

        base.Enter_Aiming();
    }

    protected override void Enter_StuckToWall()
    {
        // Cancels any pending return to Idle so the state does not flip to Idle while the sentinel
        // is stuck.
        StopCoroutine("Coroutine_BackToIdle");
        base.Enter_StuckToWall();
        gameObject.layer = GameManager.LAYER_MUCUS;
    }

    protected override void Enter_StuckToCeiling()
    {
        StopCoroutine("Coroutine_BackToIdle");
        base.Enter_StuckToCeiling();
    }

    protected override void Enter_Eating()
    {
        base.Enter_Eating();
        PlayAnim("HitPlayer");
    }

    protected override void Enter_Sliding()
    {
        base.Enter_Sliding();

        // Takes the slide direction from movement since the previous Update, because
        // previousPosition is saved at the end of Update. For example, moving from x = 3 to x =
        // 2.5 gives -1. No movement gives 1, since Mathf.Sign(0) is 1.
        direction.x = Mathf.Sign(transform.position.x - previousPosition.x);
        PlayAnim("Slide");

        // Stopping the bounce and setting bounceControl to 1 makes Speed lerp fully to its target
        // while sliding.
        StopCoroutine("Coroutine_Bounce");
        bounceControl = 1.0f;
    }

    protected override void Enter_Glued()
    {
        base.Enter_Glued();
        PlayAnim("Glued");
        GameActor.GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform);
        // Glued sentinels sit on the no-kill layer until Exit_Glued restores initLayer.
        gameObject.layer = GameManager.LAYER_ENEMIES_NOKILL;
    }

    protected override void Enter_Dead()
    {
        // Is this actor and electric one?
        if(ElectroTrigger == null)
        {
            // Without an electronic trigger, only the base death runs.
            base.Enter_Dead();
            return;
        }

        // The collectable multiplier is tripled only when the trigger is not already marked
        // destroyed. The Great feedback additionally requires playGreat, a living player and a
        // death not caused by a Splasher.
        if(!ElectroTrigger.Destroyed)
        {
            ElectroTrigger.CollectableMultiplier = 3;

            if(playGreat && PlayerController.Instance.State != PlayerState.Dead && !killedBySplasher)
            {
                GameActor.GD.CommonEnemyData.GreatFeedback.Play(spriteRenderer.bounds.center);
            }
        }

        ElectroTrigger.Finish();
        anim.enabled = false;

        // With no killing liquid, a bulb explosion plays at the sprite center. Otherwise a splash
        // plays at the enemy's x and the liquid's top surface, deathPotato moves here, and the
        // liquid reference is cleared so a later death does not reuse it.
        if(killedByLiquid == null)
        {
            GameActor.GD.FeedbackData.BulbExplode.Play(spriteRenderer.bounds.center);
        }
        else
        {
            GameActor.GD.FeedbackData.AntiwaterSplash_Big.Play(new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0f));
            deathPotato.transform.position = transform.position;
            killedByLiquid = null;
        }

        UpdateAlertedEnemyCount(false);
        // The spawner is not told about the removal while the player is dead.
        if(ParentSpawner != null)
        {
            if(PlayerController.Instance.State != PlayerState.Dead)
            {
                ParentSpawner.RemoveEnemy(this);
            }
        }

        base.Enter_Dead();
    }

    protected override IEnumerator Coroutine_Idle()
    {
        canMove = true;

        // A patroller waits until it is grounded (or has gravity off) and is on screen before
        // picking its first target.
        if(patrol)
        {
            while((rigBody.useGravity && !OnGround) || !isOnScreen)
            {
                yield return null;
            }

            ComputeIdlePosition();

            while(true)
            {
                // On wind over painted ground with gravity on, only the slide animation plays and
                // no idle velocity is set.
                if(OnWind && paint_Ground != PaintType.None && rigBody.useGravity)
                {
                    PlayAnim("Slide");
                }
                else if(OnGround || !rigBody.useGravity)
                {
                    // Moves only while away from the target, allowed to move, on screen and not on
                    // wind.
                    if(targetIdlePosition != colliderComponent.bounds.center && canMove && isOnScreen && !OnWind)
                    {
                        // A drop, an obstacle, ground or ceiling ahead, or being within 1 unit of
                        // the target starts a stand pause. The pause clears canMove so it is not
                        // restarted each frame, and it picks a new target when it ends.
                        if(voidDetected || groundOrCeilingDetected || wallDetected != null || (Vector3.Distance(colliderComponent.bounds.center, targetIdlePosition) < 1f))
                        {
                            StartCoroutine("Coroutine_Stand");
                        }
                        else
                        {
                            PlayAnim((OnGround || !rigBody.useGravity) ? "Idle_Move" : "Slide");
                            // Replaces horizontal velocity with SpeedIdle each frame.
                            UpdateIdleVelocity();
                        }
                    }
                }
                yield return null;
            }
        }
        else
        {
            while(true)
            {
                // Non-patrolling sentinels only pick animations: Slide when on wind over painted
                // ground or when airborne with gravity, otherwise Idle_Stand.
                PlayAnim((OnWind && paint_Ground != PaintType.None && rigBody.useGravity) ? "Slide" : ((OnGround || !rigBody.useGravity) ? "Idle_Stand" : "Slide"));
                yield return null;
            }
        }
    }

    protected override void CheckWall()
    {
        base.CheckWall();
        // While sliding, horizontal direction takes the wall-contact value OnWall, so Speed's
        // target sign follows it.
        if(CurrentState == State.Sliding && OnWall != 0)
        {
            direction.x = OnWall;
        }
    }

    protected override IEnumerator Coroutine_Sliding()
    {
        // While on SpeedyPaint, velocity x moves toward Speed each frame. Leaving that paint ends
        // the slide by entering Aiming.
        while(paint_Ground == PaintType.SpeedyPaint)
        {
            rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef * Time.deltaTime), rigBody.velocity.y, 0f);
            yield return null;
        }
        CurrentState = State.Aiming;
    }

    protected virtual void UpdateIdleVelocity()
    {
        // Only x is replaced. y is kept so gravity or other vertical motion continues.
        rigBody.velocity = new Vector3(SpeedIdle, rigBody.velocity.y, 0f);
    }

    // ============================================================================================================================================
    // COROUTINES
    // ============================================================================================================================================

    protected virtual IEnumerator Coroutine_BackToIdle()
    {
        // StuckToWall, StuckToCeiling and a fresh sighting stop this by name before the delay runs
        // out.
        yield return new WaitForSeconds(BackToIdleDelay);
        CurrentState = State.Idle;
        UpdateAlertedEnemyCount(false);
    }

    private IEnumerator Coroutine_Stand()
    {
        // Holds still for IdleStandDelay, then re-enables movement and picks a new patrol target.
        PlayAnim("Idle_Stand");
        canMove = false;
        yield return new WaitForSeconds(IdleStandDelay);
        canMove = true;
        ComputeIdlePosition();
    }
    
    // ============================================================================================================================================
    // RUNTIME GETTERS/SETTERS
    // ============================================================================================================================================

    public float Speed
    {
        // Returns 0 on a geyser. Otherwise the target is MoveSpeed times AirSpeedCoef in the air.
        // On the ground it is MoveSpeed times StuckSpeedCoef on unpainted ground, times
        // SlideSpeedCoef while sliding, and plain MoveSpeed otherwise. It is signed by direction.x
        // and lerped from the current velocity by bounceControl.
        get
        {
            if(OnGeyser)
            {
                return 0f;
            }
            
            float speed;
            if(!OnGround)
            {
                speed = Mathf.Lerp(rigBody.velocity.x, MoveSpeed * AirSpeedCoef * direction.x, bounceControl);
            }
            else
            {
                speed = Mathf.Lerp(rigBody.velocity.x, (paint_Ground == PaintType.None ? MoveSpeed * StuckSpeedCoef : (CurrentState == State.Sliding ? MoveSpeed * SlideSpeedCoef : MoveSpeed)) * direction.x, bounceControl);
            }

            // When already moving the chosen way, the larger magnitude wins, so this never slows
            // existing motion. With MoveSpeed 10, direction 1 and bounceControl 1: velocity 15
            // returns 15, and velocity -5 returns 10.
            if(Mathf.Sign(direction.x) == Mathf.Sign(rigBody.velocity.x))
            {
                return Mathf.Sign(direction.x) * Mathf.Max(Mathf.Abs(speed), Mathf.Abs(rigBody.velocity.x));
            }
            else
            {
                return speed;
            }
            
        }
    }

    public float SpeedIdle
    {
        // Same computation as Speed, but based on MoveSpeed_Idle.
        get
        {
            if(OnGeyser)
            {
                return 0f;
            }

            float speed;
            if(!OnGround)
            {
                speed = Mathf.Lerp(rigBody.velocity.x, MoveSpeed_Idle * AirSpeedCoef * direction.x, bounceControl);
            }
            else
            {
                speed = Mathf.Lerp(rigBody.velocity.x, (paint_Ground == PaintType.None ? MoveSpeed_Idle * StuckSpeedCoef : (CurrentState == State.Sliding ? MoveSpeed_Idle * SlideSpeedCoef : MoveSpeed_Idle)) * direction.x, bounceControl);
            }

            if(Mathf.Sign(direction.x) == Mathf.Sign(rigBody.velocity.x))
            {
                return Mathf.Sign(direction.x) * Mathf.Max(Mathf.Abs(speed), Mathf.Abs(rigBody.velocity.x));
            }
            else
            {
                return speed;
            }
        }
    }

    // ============================================================================================================================================
    // HIERARCHY GETTERS/SETTERS
    // ============================================================================================================================================

    public EnemySpawner ParentSpawner { get { return _parentSpawner; } set { _parentSpawner = value; } }
    public bool StartAlerted { get { return _startAlerted; } set { _startAlerted = value; } }
    public ElectronicTrigger ElectroTrigger { get { return _electronicTrigger; } }
    /// <summary>
    /// Spawned sentinels report true here.
    /// </summary>
    protected override bool DestroyIfNoReset { get { return isSpawned; } }

    // ============================================================================================================================================
    // UNITY CALLBACKS
    // ============================================================================================================================================
    
    override public void ResetActor()
    {
        base.ResetActor();

        // With NoReset set, the sentinel-specific fields below are left as they are.
        if (NoReset)
        {
            return;
        }

        gameObject.layer = initLayer;

         // Detection
        voidLeft = 0f;
        voidRight = 0f;
        voidDetected = false;
        wallDetected = null;
        groundOrCeilingDetected = false;

        playerOnSight = false;
        playerIsClose = false;
        
        // Passive sentinels are frozen again after each reset.
        if(passive)
        {
            FreezeBehavior = true;
        }

        alerted = false;
        killedBySplasher = false;
        
        base.ResetActor();
        // Restarts the drift particle loop.
        StartCoroutine(Coroutine_DriftParticles());
    }

    protected override void Awake()
    {
        base.Awake();
        
        // Captured before the passive branch changes the layer.
        initLayer = gameObject.layer;

        if(passive)
        {
            FreezeBehavior = true;
            transform.FindChild("AimingRadius").gameObject.SetActive(false);
            gameObject.layer = GameManager.LAYER_ENEMIES_NOKILL;
        }

        _electronicTrigger = GetComponent<ElectronicTrigger>();
        // The trigger owns hit points, so the subclass's Life is copied into it.
        ElectroTrigger.Life = Life;

        // The collectable count is overwritten only when the trigger already has a nonzero count.
        if(ElectroTrigger.CollectableCount != 0)
        {
            ElectroTrigger.CollectableCount = CollectableCount;
        }
    }

    protected override void Start()
    {
        base.Start();

        // Spawned sentinels opt out of resets.
        if(isSpawned)
        {
            NoReset = true;
        }

        // The detection zone is instantiated, parented to the sentinel and sized from zoneSize.
        zone = ((GameObject)Instantiate(PrefabPlayerZone, transform.position, transform.localRotation)).GetComponent<PlayerDetectZone>();
        zone.transform.parent = transform;
        zone.Box.size = new Vector3(zoneSize.x, zoneSize.y, 1f);
        zone.Box.center = new Vector3(zoneSize.x / 2f, 0f, 0f);
        StartCoroutine(Coroutine_DriftParticles());

        if(StartAlerted)
        {
            CurrentState = State.Aiming;
        }
        else
        {
            CurrentState = State.Idle;
        }

        // Starts the off-screen collision check loop.
        StartCoroutine(Coroutine_OutOfScreenUniqueColCheck());
    }

    private IEnumerator Coroutine_ChangeSortingOrder()
    {
        // Moves the sprite to the Background layer at order 3 for 0.25 s, then restores the saved
        // order on the Default layer.
        int order = spriteRenderer.sortingOrder;
        spriteRenderer.sortingLayerName = "Background";
        spriteRenderer.sortingOrder = 3;

        yield return new WaitForSeconds(0.25f);

        spriteRenderer.sortingOrder = order;
        spriteRenderer.sortingLayerName = "Default";
    }

    protected override void Update()
    {
        // Dead or out-of-bounds sentinels skip everything, including the previousPosition update.
        if(CurrentState == State.Dead || outOfBounds)
        {
            return;
        }

        base.Update();

        // Stuck sentinels skip detection entirely.
        if(CurrentState != State.StuckToWall && CurrentState != State.StuckToCeiling)
        {
            // An idle sentinel that is off screen skips void and wall checks.
            if(CurrentState != State.Idle || isOnScreen)
            {
                CheckVoidAndCloseWall();
            }

            if(zone.PlayerInside || CurrentState != State.Idle)
            {
                CheckIfPlayerIsOnSight();
            }

            // Alerting uses a fixed 50-unit distance from the player's box center, both here and
            // for clearing.
            if(!alerted && CurrentState != State.Idle && Vector3.Distance(transform.position, PlayerController.Instance.BoxCenter) < 50f)
            {
                UpdateAlertedEnemyCount(true);
            }
        }

        if(alerted && Vector3.Distance(transform.position, PlayerController.Instance.BoxCenter) > 50f)
        {
            UpdateAlertedEnemyCount(false);
        }

        // Read by Enter_Sliding to choose the slide direction.
        previousPosition = transform.position;
    }

    protected override void LateUpdate()
    {
        // Once the trigger reports destroyed, the sentinel dies and base LateUpdate does not run
        // that frame.
        if(ElectroTrigger.Destroyed)
        {
            Die();
            return;
        }

        base.LateUpdate();
    }

    protected override bool IsReskined()
    {
        return false;
    }

    // ============================================================================================================================================
    // SENTINEL METHODS/FUNCTIONS
    // ============================================================================================================================================

    protected virtual void ComputeIdlePosition()
    {
        // The sentinel's own layer is swapped only for the duration of these casts and restored at
        // the end.
        int layer = gameObject.layer;
        gameObject.layer = GameManager.LAYER_AIM_ASSIST;
        RaycastHit voidRightHit, voidLeftHit;

        // A new target is chosen only when both sides have either a cast hit or a stored void.
        // Otherwise the old target stays.
        if(Physics.SphereCast(ColliderCenter, 0.25f, Vector3.left, out voidLeftHit, GameActor.GD.RaycastMaxDist, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER) || voidLeft != 0f)
        {
            if(Physics.SphereCast(ColliderCenter, 0.25f, Vector3.right, out voidRightHit, GameActor.GD.RaycastMaxDist, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER) || voidRight != 0)
            {
                // A stored void x takes priority over the hit point.
                float left = voidLeft != 0f ? voidLeft : voidLeftHit.point.x;
                float right = voidRight != 0f ? voidRight : voidRightHit.point.x;

                // A coin flip picks a side. On the first branch, a left bound more than 6 units
                // away gives a random x between left+2 and center-2. Otherwise a far right bound
                // gives a random x between center+2 and right-2. Otherwise the sentinel stays put.
                // For example, center 10, left 7, right 30 gives 3 on the left, then 20 on the
                // right, so a random x in 12..28.
                targetIdlePosition = new Vector3(Random.Range(0f,1f) < 0.5f ? (Mathf.Abs(ColliderCenter.x - left) > 6f ? Random.Range(left + 2f, ColliderCenter.x - 2f) : (Mathf.Abs(right - ColliderCenter.x) > 6f ? Random.Range(ColliderCenter.x + 2f, right - 2f) : ColliderCenter.x)) : (Mathf.Abs(ColliderCenter.x - right) > 6f ? Random.Range(right - 2f, ColliderCenter.x + 2f) : (Mathf.Abs(left - ColliderCenter.x) > 6f ? Random.Range(ColliderCenter.x - 2f, left + 2f) : ColliderCenter.x)), ColliderCenter.y, 0f);
                // Faces the target. A target at the center gives 1.
                direction.x =  Mathf.Sign(targetIdlePosition.x - ColliderCenter.x);
            }
        }
        gameObject.layer = layer;
    }

    private void CheckIfPlayerIsOnSight()
    {
        if(CurrentState != State.StuckToWall && CurrentState != State.StuckToCeiling && CurrentState != State.Dead)
        {
            bool wasOnSight = playerOnSight;
            RaycastHit hit;
            // Sight means: on screen, a cast toward the player capsule whose first hit is that
            // capsule, and behavior not frozen.
            if(isOnScreen && Physics.SphereCast(ColliderCenter, 0.25f, (PlayerController.Instance.Capsule.bounds.center - ColliderCenter).normalized, out hit, GameActor.GD.RaycastMaxDist, GameManager.LM_PLAINCOL_PLAYER) && hit.collider == PlayerController.Instance.Capsule && !FreezeBehavior)
            {
                playerOnSight = true;
            }
            else
            {
                // Otherwise sight is forced true only for a frozen sentinel allowed to unfreeze,
                // with the player dead and the sentinel on screen.
                playerOnSight = FreezeBehavior && AllowUnfreeze && PlayerController.Instance.State == PlayerState.Dead && GameManager.Instance.IsOnScreen(transform.position);
            }
        

            // Acts only on the frame sight begins: it unfreezes, cancels the return to Idle and
            // moves Idle into Aiming.
            if(playerOnSight && wasOnSight == false)
            {
                FreezeBehavior = false;
                StopCoroutine("Coroutine_BackToIdle");
                if(CurrentState == State.Idle)
                {
                    CurrentState = State.Aiming;
                }
            }
        }
    }

    protected virtual void CatchPlayer()
    {
        // Touching the player kills both the player and this sentinel.
        PlayerController.Instance.Die();
        Die();
    }

    protected virtual void CheckVoidAndCloseWall()
    {
        CheckVoidAndCloseWall(false);
    }

    protected void CheckVoidAndCloseWall(bool checkPlayer)
    {
        float offset;

        // A zero offset disables all void and wall checks for the current state.
        offset = CurrentState == State.Idle ? VoidDetectionOffset_Idle : VoidDetectionOffset;

        if(offset == 0f)
        {
            return;
        }

        // The offset is scaled by StuckSpeedCoef on unpainted ground, matching the reduced speed
        // there.
        if(paint_Ground == PaintType.None)
        {
            offset *= StuckSpeedCoef;
        }

        int layer = gameObject.layer;
        // Placed after the zero-offset return, so every path that swaps the layer reaches the
        // restore at the end.
        gameObject.layer = GameManager.LAYER_IGNORE_RAYCAST;
        RaycastHit wallHit;

        if(checkPlayer)
        {
            // The player mask is included here, but a player hit does not count as a wall. It
            // restarts a one-second playerIsClose window instead.
            wallDetected = Physics.SphereCast(ColliderCenter, 0.25f, new Vector3(direction.x, 0f, 0f), out wallHit, offset, GameManager.LM_COLLISIONS_PLAYER_AllENEMIES_GEYSERCAST_LASER) && wallHit.collider.tag != "Player" ? wallHit.collider : null;
            if(wallHit.collider == PlayerController.Instance.Capsule)
            {
                StopCoroutine("Coroutine_PlayerIsClose");
                StartCoroutine("Coroutine_PlayerIsClose");
            }
        }
        else
        {
            wallDetected = Physics.SphereCast(ColliderCenter, 0.25f, new Vector3(direction.x, 0f, 0f), out wallHit, offset, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER) ? wallHit.collider : null;
        }

        if(!rigBody.useGravity)
        {
            // With gravity off, the cast follows direction.y to find ground or ceiling.
            groundOrCeilingDetected = Physics.SphereCast(ColliderCenter, 0.25f, new Vector3(0f, direction.y, 0f), out wallHit, offset, GameManager.LM_COLLISIONS_AllENEMIES_GEYSERCAST_LASER);
        }
        else if(wallHit.collider == null && OnGround)
        {
            // Casts 2 units down from a point offset ahead and 0.5 up. No hit counts as a void,
            // and so does a hit tagged Deadly, Laser or WaterGeyser.
            voidDetected = Physics.SphereCast(transform.position + new Vector3(direction.x * offset, 0.5f, 0f), 0.25f, Vector3.down, out wallHit, 2, GameManager.LM_COLLISIONS_StaticENEMIES_GEYSERCAST_LASER) ? wallHit.collider.tag == "Deadly" || wallHit.collider.tag == "Laser" || wallHit.collider.tag == "WaterGeyser" : true;
            if(!voidDetected && CurrentState == State.Idle)
            {
                // In Idle, any change in ground height also counts as a void, which keeps patrols
                // on one level.
                voidDetected = groundY != wallHit.point.y;
            }

            // Records the void on the facing side. Center 4, offset 1.5, facing left gives
            // voidLeft 2.5.
            if(voidDetected)
            {
                if(direction.x < 0)
                {
                    voidLeft = ColliderCenter.x - offset;
                }
                else
                {
                    voidRight = ColliderCenter.x + offset;
                }
            }
        }
        else
        {
            // With a wall ahead or while airborne, the facing side's stored void is cleared.
            voidDetected = false;
            if(direction.x < 0)
            {
                voidLeft = 0f;
            }
            else
            {
                voidRight = 0f;
            }
        }
        gameObject.layer = layer;
    }

    private IEnumerator Coroutine_PlayerIsClose()
    {
        playerIsClose = true;
        yield return new WaitForSeconds(1f);
        playerIsClose = false;
    }

    protected override void OnCollisionEnter(Collision c)
    {
        // An idle sentinel bumped by a non-idle one starts Aiming if the other sees the player or
        // this one has gravity on.
        if(c.gameObject.tag == "Enemy" && CurrentState == State.Idle)
        {
            Sentinel enemy = c.gameObject.GetComponent<Sentinel>();
            if(enemy.CurrentState != State.Idle)
            {
                if(enemy.playerOnSight || rigBody.useGravity)
                {
                    CurrentState = State.Aiming;
                }
            }
        }
        else if(c.collider.tag == "Splasher")
        {
            // A Splasher kill skips the base collision handling and suppresses the Great feedback.
            killedBySplasher = true;
            Die();
            return;
        }
        else if(c.collider == PlayerController.Instance.Capsule && !PlayerController.Instance.Invincible)
        {
            // Contact with a non-invincible player calls CatchPlayer and skips the base handling.
            CatchPlayer();
            return;
        }
        base.OnCollisionEnter(c);
    }

    public override void OnCheckpoint(Checkpoint p)
    {
        if(CurrentState == State.Dead)
        {
            // Dead at a checkpoint means NoReset, so ResetActor returns early and the sentinel
            // stays dead.
            NoReset = true;
        }
    }

    protected override void SetOnGeyser(bool on)
    {
        base.SetOnGeyser(on);
        if(OnGeyser)
        {
            // Starts the damage loop each time the sentinel lands on a geyser.
            StartCoroutine(Coroutine_OnGeyserHits());
        }
    }

    private IEnumerator Coroutine_OnGeyserHits()
    {
        // Every 0.1 s while on a geyser and on screen, the trigger takes 1 hit in a random
        // direction. With life 5, that is about half a second. A survivor is forced into Aiming.
        while(OnGeyser)
        {
            if(isOnScreen)
            {
                ElectroTrigger.Hit(1, new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f).normalized);
                if(ElectroTrigger.RemainingLife != 0)
                {
                    if(CurrentState != State.Aiming)
                    {
                        CurrentState = State.Aiming;
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    protected override void SetOnGeyserSpeed()
    {
        // x is damped toward 0 while y lerps toward the player's geyser climb speed.
        rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, 0f, GameActor.GD.CommonEnemyData.GeyserXSpeedLerp), Mathf.Lerp(rigBody.velocity.y, PlayerController.Instance.CD.GeyserClimbSpeed, SpeedLerpCoef), 0f);
    }

    protected void PlayFeedback_Detect()
    {
        // Pops the Exclamation child's animation and plays the detect sound.
        transform.FindChild("Exclamation").GetComponent<Animator>().Play("Pop");
        SoundEffect_Detect.Setup(audioSource, 0, true);
    }

    protected void PlayFeedback_Gallop()
    {
        // Gallop feedback only plays on the ground. On painted ground, the paint variant is tinted
        // with the paint color, and a null particle system is tolerated.
        if (!OnGround)
        {
            return;
        }
        if(paint_Ground != PaintType.None)
        {
            ParticleSystem p = Feedback_GallopPaint.Play(transform.position, transform.parent);

            if (p == null)
            {
                return;
            }

            p.startColor = GameActor.GD.GetPaintColor(paint_Ground);
        }
        else
        {
            Feedback_Gallop.Play(transform.position, transform.parent);
        }
    }

    protected void PlayFeedback_Attack()
    {
        SoundEffect_Attack.Setup(audioSource, 0, true);
    }

    private IEnumerator Coroutine_DriftParticles()
    {
        // Waits until the sentinel is grounded, in Aiming and moving at least 1 unit/s
        // horizontally.
        while(!OnGround || CurrentState != State.Aiming || Mathf.Abs(rigBody.velocity.x) < 1f)
        {
            yield return null;
        }

        ParticleSystem p;

        if(paint_Ground == PaintType.None)
        {
            p = Instantiate(PlayerController.Instance.CD.ParticlesPlayerScratch, transform.position, Quaternion.identity) as ParticleSystem;
        }
        else
        {
            p = Instantiate(PlayerController.Instance.CD.ParticlesPlayerScratchPaint, transform.position, Quaternion.identity) as ParticleSystem;
            p.startColor = GameActor.GD.GetPaintColor(paint_Ground);
        }

        p.transform.parent = transform.parent;
        // The particle is destroyed after its duration plus start lifetime plus 0.1 s.
        Destroy(p.gameObject, p.duration + p.startLifetime + 0.1f);

        yield return new WaitForSeconds(0.1f);
        // Re-arms itself after 0.1 s, giving up to ten bursts per second while the conditions
        // hold.
        StartCoroutine(Coroutine_DriftParticles());
    }

    private void UpdateAlertedEnemyCount(bool add)
    {
    }
   
    protected override void OnSetNoReset()
    {
        base.OnSetNoReset();
        // NoReset is passed on to the trigger so it stays in step with the sentinel.
        ElectroTrigger.NoReset = true;
    }
}
