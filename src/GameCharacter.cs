/*
 * Provides shared behavior for physics-driven characters that walk, ride wind and geysers, and
 * react to painted surfaces and paint bullets by sticking, bouncing or gluing. CurrentState is a
 * state machine: its setter runs an Exit_ handler for the old state and then an Enter_ handler for
 * the new one, and most handlers start or stop a coroutine by its string name. Update polls
 * ground, ceiling and wall contact with raycasts, testing one of three probe points per surface on
 * each call. Those checks read the surface paint through GM and switch state from it. Awake caches
 * components and the initial pose, Start creates the wind particles and the death object and snaps
 * to the ground, and ResetActor restores that pose and restarts coroutines on a checkpoint reset.
 */
using UnityEngine;
using System.Collections;

public abstract class GameCharacter : GameActor, CheckpointListener
{
    /// <summary>
    /// BeatingPlayer is served by the Exit_Eating, Enter_Eating and Coroutine_Eating members; None
    /// is only the starting value and has no handlers.
    /// </summary>
    public enum State
    {
        Attacking,
        Aiming,
        Idle,
        BeatingPlayer,
        StuckToWall,
        StuckToCeiling,
        Sliding,
        Glued,
        Dead,
        None
    }

    /// <summary>
    /// Static, so one value is shared by every character: the length of each wall and ceiling probe
    /// ray.
    /// </summary>
    public static float ColRaycastDist = 1f;

    // Overridable properties.
    protected abstract int Get_CollectableCount();

    /// <summary>
    /// Vertical speed given by bouncy ground and ceilings, and horizontal speed given by bouncy
    /// walls.
    /// </summary>
    protected abstract float Get_BounceImpulse();
    
    protected abstract float Get_BulletBounceImpulse();

    public abstract void OnCheckpoint(Checkpoint p);

    protected abstract void SetOnGeyserSpeed();

    // Enemy/GC drop.
    public int DropCount { get { return Get_DropCount(); } }
    /// <summary>
    /// Defaults to 0 for characters that drop nothing.
    /// </summary>
    protected virtual int Get_DropCount() { return 0; }

    // Enemy/GC values.
    public int CollectableCount { get { return Get_CollectableCount(); } }
    public float BounceImpulse { get { return Get_BounceImpulse(); } }
    public float BulletBounceImpulse { get { return Get_BulletBounceImpulse(); } }
    public float UnstickImpulse { get { return GD.CommonEnemyData.UnstickImpulse; } }
    public float WaterRadius { get { return GD.CommonEnemyData.WaterRadius; } }
    public float BounceControlDelay { get { return GD.CommonEnemyData.BounceControlDelay; } }
    public float StickControlDelay { get { return GD.CommonEnemyData.StickControlDelay; } }
    public float GroundSpeedLerpCoef { get { return Get_GroundSpeedLerpCoef(); } }
    /// <summary>
    /// Picks the ground coefficient while OnGround is true and the shared air coefficient
    /// otherwise; Coroutine_Glued uses it to damp horizontal speed.
    /// </summary>
    public float SpeedLerpCoef { get { return OnGround ? GroundSpeedLerpCoef : GD.CommonEnemyData.AirSpeedLerpCoef; } }
    public virtual float WindAcceleration { get { return GD.CommonEnemyData.WindAcceleration; } }

    // Enemy/GC effects.
    public Feedback PaintFreeParticles { get { return GD.CommonEnemyData.PaintFreeParticles; } }
    public Feedback AntiwaterSplash { get { return Get_AntiwaterSplash(); } }

    // Enemy/GC skin.
    public ReskinData ReskinData { get { return Get_ReskinData(); } }

    // Enemy/GC additional overridable properties with default values.
    protected virtual float Get_GroundSpeedLerpCoef() { return GD.CommonEnemyData.SpeedLerpCoef; }

    protected virtual Feedback Get_AntiwaterSplash() { return GD.FeedbackData.AntiwaterSplash; }

    protected virtual ReskinData Get_ReskinData() { return null; }

    // EXTENSION Set or Get these values outside State switch, in coroutine, etc.
    protected PaintType paint_Ground = PaintType.None;
    /// <summary>
    /// paint_Wall and paint_Ceiling, like paint_Ground, hold the paint last sampled at that
    /// contact; the OnGround, OnWall and OnCeiling setters reset each one to None when contact is
    /// lost.
    /// </summary>
    protected PaintType paint_Wall = PaintType.None;
    protected PaintType paint_Ceiling = PaintType.None;

    /// <summary>
    /// Ranges from 0 to 1. Coroutine_Bounce holds it at 0 right after a bounce and then ramps it
    /// back to 1. It scales glued damping, gates re-bouncing from bullets and blocks the wall-exit
    /// shift.
    /// </summary>
    protected float bounceControl = 1f;

    /// <summary>
    /// The corner and edge points drop the bounds' z and use 0, so probe rays stay on the z = 0
    /// gameplay plane.
    /// </summary>
    public Vector3 ColliderTopLeft { get { return new Vector3(colliderComponent.bounds.min.x, colliderComponent.bounds.max.y, 0); } }
    public Vector3 ColliderTopRight { get { return new Vector3(colliderComponent.bounds.max.x, colliderComponent.bounds.max.y, 0); } }
    public Vector3 ColliderBottomRight { get { return new Vector3(colliderComponent.bounds.max.x, colliderComponent.bounds.min.y, 0); } }
    public Vector3 ColliderBottomLeft { get { return new Vector3(colliderComponent.bounds.min.x, colliderComponent.bounds.min.y, 0); } }
    public Vector3 ColliderMiddleLeft { get { return new Vector3(colliderComponent.bounds.min.x, colliderComponent.bounds.center.y, 0); } }
    public Vector3 ColliderMiddleTop { get { return new Vector3(colliderComponent.bounds.center.x, colliderComponent.bounds.max.y, 0); } }
    public Vector3 ColliderMiddleRight { get { return new Vector3(colliderComponent.bounds.max.x, colliderComponent.bounds.center.y, 0); } }
    public Vector3 ColliderMiddleBottom { get { return new Vector3(colliderComponent.bounds.center.x, colliderComponent.bounds.min.y, 0); } }
    /// <summary>
    /// Unlike the points above, this keeps the bounds' own z.
    /// </summary>
    public Vector3 ColliderCenter { get { return colliderComponent.bounds.center; } }

    // States & other bools.
    public bool snapOnGround = true;
    /// <summary>
    /// When true, the character is reparented to the ground it lands on and unparented when it
    /// leaves the ground.
    /// </summary>
    public bool parentToGround = true;
    /// <summary>
    /// Holds the state being left during an Exit_ call and keeps it afterward; the setter writes
    /// it, and the code shown never reads it.
    /// </summary>
    protected State previousState = State.None;

    private State currentState = State.None;

    /// <summary>
    /// The setter ignores a repeated value. While FreezeBehavior is set it also ignores every value
    /// except Idle and Dead, so Die and the reset to Idle still work.
    /// </summary>
    public State CurrentState
    {
        get { return currentState; }
        protected set
        {
            // Note: Freeze behaviour protects switch from unwanted states during level creation.
            if (value == currentState || (FreezeBehavior && value != State.Idle && value != State.Dead))
                return;

            // Exit previous state:
            previousState = currentState;
            // Dead and None have no exit handler, so leaving Dead, as ResetActor does, stops
            // nothing.
            switch (previousState)
            {
                case State.Idle: Exit_Idle(value); break;
                case State.Attacking: Exit_Attacking(value); break;
                case State.Aiming: Exit_Aiming(value); break;
                case State.BeatingPlayer: Exit_Eating(value); break;
                case State.StuckToWall: Exit_StuckToWall(value); break;
                case State.StuckToCeiling: Exit_StuckToCeiling(value); break;
                case State.Sliding: Exit_Sliding(value); break;
                case State.Glued: Exit_Glued(value); break;
            }

            // Enter next state:
            currentState = value;
            // currentState is assigned before the Enter_ call, so handlers and coroutines started
            // here already see the new state.
            switch (currentState)
            {
                case State.Idle: Enter_Idle(); break;
                case State.Attacking: Enter_Attacking(); break;
                case State.Aiming: Enter_Aiming(); break;
                case State.BeatingPlayer: Enter_Eating(); break;
                case State.StuckToWall: Enter_StuckToWall(); break;
                case State.StuckToCeiling: Enter_StuckToCeiling(); break;
                case State.Sliding: Enter_Sliding(); break;
                case State.Dead: Enter_Dead(); break;
                case State.Glued: Enter_Glued(); break;
            }
        }
    }

    /// <summary>
    /// The string-based StopCoroutine only stops coroutines started with the matching string
    /// StartCoroutine, which the Enter_ handlers below use. Overrides should keep each pair
    /// matched.
    /// </summary>
    protected virtual void Exit_Attacking(State newState) { StopCoroutine("Coroutine_Attacking"); }
    protected virtual void Exit_Aiming(State newState) { StopCoroutine("Coroutine_Aiming"); }
    protected virtual void Exit_Idle(State newState) { StopCoroutine("Coroutine_Idle"); }
    protected virtual void Exit_Eating(State newState) { StopCoroutine("Coroutine_Eating"); }
    protected virtual void Exit_Sliding(State newState) { StopCoroutine("Coroutine_Sliding"); }
    protected virtual void Exit_Glued(State newState) { StopCoroutine("Coroutine_Glued"); }

    /// <summary>
    /// Undoes Enter_StuckToWall: restores the Awake constraints and detaches from the wall collider
    /// that CheckWall parented to.
    /// </summary>
    protected virtual void Exit_StuckToWall(State newState)
    {
        // direction was set away from the wall on entry, so this moves the character one unit off
        // the wall. The shift is skipped when going to Idle and while bounceControl is 0, which
        // Coroutine_Bounce holds for 0.25 s after a bounce.
        if (newState != State.Idle && bounceControl != 0)
        {
            // Shift the character after exiting the wall to avoid checks hell.
            transform.position += direction;
        }

        StopCoroutine("Coroutine_StuckToWall");
        // Removes the FreezeAll set on entry so physics moves the body again.
        rigBody.constraints = initConstraints;
        transform.parent = null;
    }

    /// <summary>
    /// Same cleanup as the wall exit, but with no positional shift.
    /// </summary>
    protected virtual void Exit_StuckToCeiling(State newState)
    {
        StopCoroutine("Coroutine_StuckToCeiling");
        rigBody.constraints = initConstraints;
        transform.parent = null;
    }

    /// <summary>
    /// Each default Enter_ handler starts the coroutine of the same name by string, so the matching
    /// Exit_ can stop it.
    /// </summary>
    protected virtual void Enter_Attacking() { StartCoroutine("Coroutine_Attacking"); }
    protected virtual void Enter_Aiming() { StartCoroutine("Coroutine_Aiming"); }
    protected virtual void Enter_Idle() { StartCoroutine("Coroutine_Idle"); }
    protected virtual void Enter_Eating() { StartCoroutine("Coroutine_Eating"); }
    protected virtual void Enter_Sliding() { StartCoroutine("Coroutine_Sliding"); }
    protected virtual void Enter_Glued() { StartCoroutine("Coroutine_Glued"); }

    /// <summary>
    /// Zeroes velocity and freezes every axis so the body hangs still; Coroutine_StuckToWall then
    /// keeps re-checking the wall.
    /// </summary>
    protected virtual void Enter_StuckToWall()
    {
        rigBody.velocity = Vector3.zero;
        rigBody.constraints = RigidbodyConstraints.FreezeAll;

        PlayAnim("Stuck");

        // Needs OnWall already non-zero, which CheckWall guarantees by setting it before switching
        // state. OnWall = 1 (wall on the left) gives +x, so the sprite faces away from the wall.
        direction = Vector3.right * OnWall;
        transform.rotation = direction.x > 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.up);

        StartCoroutine("Coroutine_StuckToWall");
    }

    /// <summary>
    /// Same freeze as the wall case; no facing change is needed for a ceiling.
    /// </summary>
    protected virtual void Enter_StuckToCeiling()
    {
        rigBody.velocity = Vector3.zero;
        rigBody.constraints = RigidbodyConstraints.FreezeAll;

        PlayAnim("Stuck_Ceiling");

        StartCoroutine("Coroutine_StuckToCeiling");
    }

    /// <summary>
    /// StopAllCoroutines also ends Coroutine_WindParticles, so the emission switched off next stays
    /// off until ResetActor restarts it. The collider is disabled so a dead body no longer
    /// collides.
    /// </summary>
    protected virtual void Enter_Dead()
    {
        StopAllCoroutines();

        wind_particles_em.enabled = false;
        rigBody.constraints = RigidbodyConstraints.FreezeAll;
        colliderComponent.enabled = false;
    }

    // State Machine Coroutines.
    protected virtual IEnumerator Coroutine_Attacking() { yield return null; }
    /// <summary>
    /// These defaults yield one frame and finish, so a state whose coroutine is not overridden does
    /// nothing after it is entered.
    /// </summary>
    protected virtual IEnumerator Coroutine_Aiming() { yield return null; }
    protected virtual IEnumerator Coroutine_Idle() { yield return null; }
    protected virtual IEnumerator Coroutine_Eating() { yield return null; }
    protected virtual IEnumerator Coroutine_Sliding() { yield return null; }

    /// <summary>
    /// Glue lasts StickControlDelay seconds and then hands control back through Aiming; a water
    /// bullet or a fresh sticky bullet cuts it short or restarts it.
    /// </summary>
    protected virtual IEnumerator Coroutine_Glued()
    {
        float elapsedTime = 0;
        while (elapsedTime < StickControlDelay)
        {
            elapsedTime += Time.deltaTime;
            // Outside wind, each frame pulls horizontal speed toward 0 by
            // SpeedLerpCoef·dt·bounceControl; with coefficient 5, dt 0.02 and full control, vx 10
            // becomes 9. In wind, Update drives vx instead.
            if (!OnWind)
                rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, 0f, SpeedLerpCoef * Time.deltaTime * bounceControl), rigBody.velocity.y, 0);
            yield return null;
        }
        // The setter runs Exit_Glued, which stops this same coroutine; that is harmless because it
        // is already finishing.
        CurrentState = State.Aiming;
    }

    /// <summary>
    /// Update returns early in stuck states, so this loop is the only place wall contact is
    /// re-checked while stuck. WakeUp keeps a sleeping frozen body simulated, and off-screen the
    /// check is skipped.
    /// </summary>
    protected virtual IEnumerator Coroutine_StuckToWall()
    {
        while (CurrentState == State.StuckToWall)
        {
            if (isOnScreen)
            {
                rigBody.WakeUp();
                CheckWall();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Ceiling counterpart of Coroutine_StuckToWall; CheckCeiling can switch to Aiming, which ends
    /// the loop.
    /// </summary>
    protected virtual IEnumerator Coroutine_StuckToCeiling()
    {
        while (CurrentState == State.StuckToCeiling)
        {
            if (isOnScreen)
            {
                rigBody.WakeUp();
                CheckCeiling();
            }
            yield return null;
        }
    }

    protected bool _onGround = false, _onGeyser = false;
    /// <summary>
    /// 1 means a wall on the character's left side, found by the leftward rays; -1 means one on its
    /// right; 0 means no wall.
    /// </summary>
    protected int _onWall = 0;
    protected bool _onCeiling = false;

    /// <summary>
    /// Sign of the current wind zone's up.x, either +1 or -1, multiplied into the wind
    /// acceleration.
    /// </summary>
    protected float windDirection; // Not moved to Enemy.cs, because unique to GameCharacter.

    /// <summary>
    /// Set while inside a NoWind trigger; while set, Wind triggers are ignored.
    /// </summary>
    private bool noWindZone = false; // Not moved to Enemy.cs, because unique to GameCharacter.
    /// <summary>
    /// The wind trigger currently pushing the character, or null; OnWind reads this field.
    /// </summary>
    protected Collider _windZone = null; // Not moved to Enemy.cs, because unique to GameCharacter.
    protected ParticleSystem wind_particles;
    /// <summary>
    /// Cached emission module so Coroutine_WindParticles and Enter_Dead can toggle emission without
    /// fetching it again.
    /// </summary>
    protected ParticleSystem.EmissionModule wind_particles_em;

    protected bool _bouncing = false;

    /// <summary>
    /// Facing and movement sign: only its x sign is read for rotation, but Exit_StuckToWall adds
    /// the whole vector to the position.
    /// </summary>
    protected Vector3 direction;
    protected Collider groundCollider;
    /// <summary>
    /// Y of the last ground hit, used to pull the character up onto crossable ground.
    /// </summary>
    protected float groundY;

    protected Vector3 initialPosition = Vector3.zero;
    protected Quaternion initialRotation = Quaternion.identity;
    /// <summary>
    /// Constraints captured in Awake, restored when a stuck state ends and on reset.
    /// </summary>
    protected RigidbodyConstraints initConstraints;

    /// <summary>
    /// Set by Coroutine_OutOfBounds; while true, Update does nothing.
    /// </summary>
    protected bool outOfBounds = false;

    /// <summary>
    /// Records the deadly collider when it belongs to a Liquid or Chaser, so death handling
    /// elsewhere can tell that case apart.
    /// </summary>
    protected Collider killedByLiquid = null;
    /// <summary>
    /// Created in Start and parked at x = -50 until used. ResetActor assumes it exists.
    /// </summary>
    protected BuzzSaw deathPotato;

    protected SpriteRenderer spriteRenderer;

    private bool _allowUnFreeze = true; // Not in Start for order execution.

    /// <summary>
    /// While true, the CurrentState setter only accepts Idle and Dead.
    /// </summary>
    public bool FreezeBehavior
    {
        get { return _freezeBehavior; }
        set { _freezeBehavior = value; }
    }
    private bool _freezeBehavior = false;

    // Components.
    protected Rigidbody rigBody;
    protected AudioSource audioSource;
    protected Animator anim;
    protected Collider colliderComponent;
    /// <summary>
    /// Null unless the character's collider is a SphereCollider.
    /// </summary>
    protected SphereCollider sphere;

    protected Collider repealCollider = null;

    /// <summary>
    /// Refreshed at the top of each Update from the collider's bounding sphere; it gates off-screen
    /// work.
    /// </summary>
    protected bool isOnScreen = false;

    protected GameCharacter() { }

    /// <summary>
    /// The setter only calls SetOnGround on a real change, so overrides of SetOnGround do not run
    /// every frame.
    /// </summary>
    public bool OnGround
    {
        get { return _onGround; }
        set { if (value != _onGround) { SetOnGround(value); } }
    } 

    /// <summary>
    /// Parenting to the ground's transform makes the character follow any motion of that transform.
    /// groundCollider must be set before the flag turns on, as Start and CheckGround do.
    /// </summary>
    protected virtual void SetOnGround(bool val)
    {
        _onGround = val;

        if (val)
        {
            if (parentToGround && groundCollider)
                transform.parent = groundCollider.transform;
        }
        else
        {
            if (parentToGround)
                transform.parent = null;
            
            paint_Ground = PaintType.None;
        }
    }

    public bool OnGeyser
    {
        get { return _onGeyser; }
        set { if (value != _onGeyser) { SetOnGeyser(value); } }
    }

    /// <summary>
    /// The particle coroutine is started and stopped by name, so entering a geyser twice without
    /// leaving cannot happen because the property ignores repeated values.
    /// </summary>
    protected virtual void SetOnGeyser(bool on)
    {
        _onGeyser = on;

        if (on)
        {
            StartCoroutine("Coroutine_GeyserParticles");
        }
        else
        {
            StopCoroutine("Coroutine_GeyserParticles");
            // Leaving a geyser also clears ground contact, so the next ground check decides the
            // contact afresh.
            OnGround = false;
        }
    }

    public int OnWall
    {
        get { return _onWall; }
        set { if (value != _onWall) { SetOnWall(value); } }
    }

    /// <summary>
    /// Losing the wall clears the sampled wall paint, so a later contact counts as new paint for
    /// feedback.
    /// </summary>
    protected virtual void SetOnWall(int val)
    {
        _onWall = val;

        if (val == 0)
            paint_Wall = PaintType.None;
    }

    public bool OnCeiling
    {
        get { return _onCeiling; }
        set { if (value != _onCeiling) { SetOnCeiling(value); } }
    }

    protected virtual void SetOnCeiling(bool val)
    {
        _onCeiling = val;

        if (!val)
        {
            paint_Ceiling = PaintType.None;
        }
    }

    /// <summary>
    /// Derived from _windZone rather than stored separately.
    /// </summary>
    public bool OnWind
    {
        get { return _windZone != null; }
    }

    public bool Bouncing { get { return _bouncing; } }

    public bool AllowUnfreeze
    {
        get { return _allowUnFreeze; }
        set { _allowUnFreeze = value; }
    }

    /// <summary>
    /// Controls what ResetActor does when NoReset is set: true destroys the character and its
    /// helpers, false only hides the helpers.
    /// </summary>
    protected virtual bool DestroyIfNoReset { get { return true; } }
        
    /// <summary>
    /// Returns the character to its Awake/Start pose and state for a checkpoint reset. Contact
    /// setters are called rather than fields assigned, so their cleanup (unparenting, clearing
    /// paint, stopping geyser particles) runs.
    /// </summary>
    public override void ResetActor()
    {
        if (NoReset)
        {
            if (DestroyIfNoReset)
            {
                Destroy(wind_particles.gameObject);
                Destroy(deathPotato.gameObject);
                Destroy(gameObject);
            }
            else
            {
                wind_particles.gameObject.SetActive(false);
                deathPotato.gameObject.SetActive(false);
            }
            return;
        }

        // Must come before the resets below because running coroutines could overwrite the
        // restored values; it also kills the wind and geyser coroutines, which are restarted at
        // the end.
        StopAllCoroutines();

        colliderComponent.enabled = true;

        // Reset values.
        rigBody.velocity = Vector3.zero;
        // initialPosition may be the snapped ground point from Start, not the editor position.
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        rigBody.constraints = initConstraints;
        direction = transform.right;

        // OnGround is still the value from before the reset here, so the idle pose plays only if
        // the character was grounded.
        if (OnGround)
        {
            PlayAnim("Idle_Stand");
        }

        OnGeyser = false;
        OnWall = 0;
        OnCeiling = false;
        _windZone = null;
        noWindZone = false;
        anim.enabled = true;
        bounceControl = 1f;

        outOfBounds = false;

        // The setter ignores Idle when already Idle, and StopAllCoroutines above killed
        // Coroutine_Idle, so it is restarted by hand in that case.
        if (CurrentState != State.Idle)
        {
            CurrentState = State.Idle;
        }
        else
        {
            StartCoroutine("Coroutine_Idle");
        }

        // Restarting the rotation makes the first probes after reset the middle ones.
        groundColTest = ceilingColTest = wallColTest = 0;

        // Parks the death object off to the side with a fresh random rotation.
        deathPotato.transform.position = Vector3.left * 50;
        deathPotato.RandomizeRotation();

        // These two are started with IEnumerator calls, not by name, so only StopAllCoroutines
        // ends them.
        StartCoroutine(Coroutine_OutOfScreenUniqueColCheck());
        StartCoroutine(Coroutine_WindParticles());
    }

    /// <summary>
    /// After a short wait for physics to settle at the reset position, runs one ground, ceiling and
    /// wall check. Only the middle probes are tested because the counters were just reset. The
    /// ground check is crossable-only.
    /// </summary>
    protected IEnumerator Coroutine_OutOfScreenUniqueColCheck()
    {
        yield return new WaitForSeconds(0.05f);

        CheckGround(true);
        CheckCeiling();
        CheckWall();
    }

    /// <summary>
    /// Round-robin indices, each cycling 0, 1, 2: 0 is the middle probe, 1 the left or top-left one
    /// and 2 the right or top-right one. Each check call tests only the probe its index selects.
    /// </summary>
    private int groundColTest = 0, wallColTest = 0, ceilingColTest = 0;

    /// <summary>
    /// Caches components and records the pose ResetActor returns to. Start may later replace
    /// initialPosition with a snapped one.
    /// </summary>
    protected virtual void Awake()
    {
        rigBody = GetComponent<Rigidbody>();
        // Starts asleep; Update wakes it when it is on screen or out of Idle.
        rigBody.Sleep();

        initialPosition = transform.position;
        initialRotation = transform.rotation;
        initConstraints = rigBody.constraints;
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Adds a new AudioSource instead of reading an existing one.
        audioSource = gameObject.AddComponent<AudioSource>();

        // Only x is taken, so direction starts as (±1, 0, 0) when the transform is unrotated or
        // turned about y.
        direction.x = (transform.right).x;

        anim = GetComponent<Animator>();

        colliderComponent = GetComponent<Collider>();

        sphere = colliderComponent as SphereCollider;
    }
    
    /// <summary>
    /// Runs after every Awake, so the player's data and shared enemy data can be read here.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // Registers for OnCheckpoint calls.
        Checkpoint.Register(this);

        // Each character gets its own copy of the player's wind particle prefab, named after the
        // character so it can be found in the hierarchy.
        wind_particles = Instantiate(PlayerController.Instance.CD.ParticlesWind);
        wind_particles.name = "wind_particles_" + name;
        wind_particles_em = wind_particles.emission;

        StartCoroutine(Coroutine_WindParticles());

        // Snap character on ground when possible (avoid bug with kinematic gizmo, check only down height).
        RaycastHit hit;
        // Snaps only gravity-driven characters with snapOnGround set, and only to collision-layer
        // ground within 4 units below the pivot.
        if (rigBody.useGravity && snapOnGround && Physics.Raycast(transform.position, Vector3.down, out hit, 4f, GameManager.LM_COLLISIONS))
        {
            transform.position = hit.point;
            // The snapped point becomes the reset position.
            initialPosition = transform.position;

            // Set before OnGround so SetOnGround can parent to this collider.
            groundCollider = hit.collider;
            OnGround = true;
        }

        // Spawned at x = -50, out of the play area, matching where ResetActor parks it.
        deathPotato = Instantiate(GD.CommonEnemyData.DeathPotato, Vector3.left * 50, Quaternion.identity) as BuzzSaw;
    }

    public override int GetCollectableCount()
    {
        return CollectableCount;
    }

    /// <summary>
    /// Per-frame physics and contact polling. Dead or out-of-bounds characters are skipped
    /// entirely, and stuck characters rely on their state coroutine.
    /// </summary>
    protected virtual void Update()
    {
        if (CurrentState == State.Dead || outOfBounds)
            return;

        // The collider's half height serves as the radius of the visibility sphere.
        isOnScreen = GameManager.Instance.IsSphereOnScreen(ColliderCenter, colliderComponent.bounds.extents.y);

        // Stuck on wall/ceiling: no checks.
        if (currentState == State.StuckToWall || currentState == State.StuckToCeiling)
        {
            return;
        }

        // Wind pushes unless the character stands on sticky paint, but a Glued character is pushed
        // regardless. With windDirection +1, WindAcceleration 20 and dt 0.02, vx rises 0.4 per
        // frame, clamped to ±MaxHorizontalSpeed from the player's data.
        if (OnWind 
            && (!GameManager.IsSticky(paint_Ground) || CurrentState == State.Glued))
        {
            // Special override: lerp must be different on wind.
            rigBody.velocity = new Vector3(Mathf.Clamp(rigBody.velocity.x + windDirection * WindAcceleration * Time.deltaTime, -PlayerController.Instance.CD.MaxHorizontalSpeed, PlayerController.Instance.CD.MaxHorizontalSpeed), rigBody.velocity.y, 0);
        }

        // Full checks run when the character is on screen or in any state but Idle; an off-screen
        // Idle character takes the cheaper branch below.
        if (CurrentState != State.Idle || isOnScreen)
        {
            if (rigBody.IsSleeping())
            {
                rigBody.WakeUp();
            }

            // Rotation.
            if (CurrentState != State.Glued)
                UpdateRotation();

            // Collisions.
            if (rigBody.velocity.y <= 0 && !OnGeyser)
            {
                // Ground is tested only while not rising and not in a geyser, so a geyser or jump
                // lift is not cancelled by a ground hit.
                CheckGround(false);
            }
            // The ceiling is tested while rising, still, or falling slower than 1 unit/s.
            if (rigBody.velocity.y > -1)
            {
                CheckCeiling();
            }

            CheckWall();
        }
        else if (!rigBody.IsSleeping())
        {
            // Update out of screen ONLY collision check (otherwise Idle avoids triggering spawner, until inside screen).
            CheckGround(true);

            // Sleeps once it needs no more simulation: no gravity, or grounded with vertical speed
            // under 0.5. A sleeping off-screen Idle body skips both branches.
            if (!rigBody.useGravity || (OnGround && Mathf.Abs(rigBody.velocity.y) < 0.5f))
                rigBody.Sleep();
        }

        // Geyser.
        if (OnGeyser)
        {
            // Applied every frame while OnGeyser is set, in addition to the OnTriggerStay call.
            SetOnGeyserSpeed();
        }
    }

    protected virtual bool IsReskined() { return false; }

    /// <summary>
    /// Runs after the Animator has set this frame's sprite, so the swap is not overwritten. A
    /// reskinned character without ReskinData is tinted cyan instead.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (CurrentState != State.Dead && IsReskined())
        {
            if (ReskinData)
            {
                spriteRenderer.sprite = ReskinData.GetReskinedSprite(spriteRenderer.sprite);
            }
            else
            {
                spriteRenderer.color = Color.cyan;
            }
        }
    }

    protected virtual void UpdateRotation()
    {
        transform.rotation = direction.x > 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.up);
    }

    /// <summary>
    /// Mathf.Sign returns 1 for 0, so a player exactly above faces the character right.
    /// </summary>
    public void WatchPlayer()
    {
        transform.rotation = Mathf.Sign(PlayerController.Instance.BoxCenter.x - transform.position.x) > 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.up);
    }

    /// <summary>
    /// FreezeBehavior lets Dead through, so this always reaches Enter_Dead unless the character is
    /// already dead.
    /// </summary>
    public void Die()
    {
        CurrentState = State.Dead;
    }

    /// <summary>
    /// Tests one ground probe per call and updates OnGround, groundCollider, groundY and
    /// paint_Ground. With onlyCheckCrossable set, it stops after the crossable snap, so paint,
    /// landing feedback and ground bounces are skipped.
    /// </summary>
    protected virtual void CheckGround(bool onlyCheckCrossable)
    {
        bool prevTestOnGround = OnGround;
        PaintType prevPaint = paint_Ground;
        RaycastHit hit = new RaycastHit();

        // A probe starts 1.5 units above the bottom and casts down 2, so it finds ground from 1.5
        // above to 0.5 below the bottom edge. The hit is then rejected if an upward ray from 0.5
        // below the bottom meets a non-crossable surface within 1 unit.
        bool col0 = (groundColTest == 0 && Physics.Raycast(ColliderMiddleBottom + Vector3.up * 1.5f, Vector3.down, out hit, 2f, GameManager.LM_COLLISIONS_ENEMIES) 
            && !Physics.Raycast(ColliderMiddleBottom - Vector3.up * 0.5f, Vector3.up, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)); 
        bool col1 = (groundColTest == 1 && Physics.Raycast(new Vector3(ColliderBottomLeft.x + 0.5f, ColliderBottomLeft.y + 1.5f, 0), Vector3.down, out hit, 2f, GameManager.LM_COLLISIONS_ENEMIES)
            && !Physics.Raycast(new Vector3(ColliderBottomLeft.x + 0.5f, ColliderBottomLeft.y - 0.5f, 0), Vector3.up, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        bool col2 = (groundColTest == 2 && Physics.Raycast(new Vector3(ColliderBottomRight.x - 0.5f, ColliderBottomRight.y + 1.5f, 0), Vector3.down, out hit, 2f, GameManager.LM_COLLISIONS_ENEMIES)
            && !Physics.Raycast(new Vector3(ColliderBottomRight.x - 0.5f, ColliderBottomRight.y - 0.5f, 0), Vector3.up, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE));

        // The probe index advances before any early return, so the rotation continues even after
        // Die.
        groundColTest++;
        if (groundColTest > 2)
            groundColTest = 0;

        // hit.collider is null when the selected probe's down ray found nothing.
        groundCollider = hit.collider;

        // Only the selected probe can be true, so OnGround reflects this call's single probe.
        OnGround = col0 || col1 || col2;

        if (OnGround)
        {
            // Landing on a Deadly surface kills at once, before any paint or snap.
            if (hit.collider.tag == "Deadly")
            {
                Die();
                return;
            }

            Vector3 pos = new Vector3(transform.position.x, hit.point.y, 0);
            groundY = pos.y;

            // If the character has sunk below a crossable platform's top while falling, it is
            // lifted onto the top and its fall stopped. Rising through the platform is left alone.
            if (groundCollider.gameObject.layer == GameManager.LAYER_CROSSABLE)
            {
                if (transform.position.y < groundY)
                {
                    if (rigBody.velocity.y < 0)
                    {
                        transform.position = new Vector3(transform.position.x, groundY, 0);
                        rigBody.velocity = new Vector3(rigBody.velocity.x, 0, 0); // Stop falling!
                    }
                }
            }

            // The off-screen and reset path stops here.
            if (onlyCheckCrossable)
                return;

            paint_Ground = groundCollider.tag != "Enemy" ? GM.GetPaintType(pos, colliderComponent.bounds.size.x, 0.5f) : PaintType.None; // Enemy case: prevents walking on enemies, but allows passing through them without systematic bonus paint effect.

            if (!prevTestOnGround || (paint_Ground != PaintType.None && prevPaint != paint_Ground)) // Play land if first time on ground / or paint changed.
            {
                if (!groundCollider.GetComponent<GameCharacter>()
                    && groundCollider.tag != "Enemy" && groundCollider.tag != "Deadly" && groundCollider.tag != "Player")
                    Feedback_PlayLand(paint_Ground, pos);
            }

            // Bouncy ground launches the character upward and clears OnGround. The position is
            // clamped down to the surface first so the bounce starts from it.
            if (paint_Ground == PaintType.BouncyPaint)
            {
                OnGround = false; // To avoid bug with particles
                if (transform.position.y > pos.y)
                {
                    transform.position = pos;
                }
                // Horizontal speed gains 0.2 times the impulse in its own direction. For
                // example, with vx = 3 and BounceImpulse = 10, the new velocity is (3 + 0.2·10,
                // 10) = (5, 10). A character with vx = 0 bounces straight up.
                float xSpeed = rigBody.velocity.x != 0 ? Mathf.Sign(rigBody.velocity.x) : 0; // avoid totally 0 bounce when on paint
                // Bounce() then zeroes bounceControl, which blocks re-bouncing from bullets for a
                // while.
                rigBody.velocity = new Vector3(rigBody.velocity.x + xSpeed * 0.2f * BounceImpulse, BounceImpulse, 0);
                Bounce();
                if (groundCollider.GetComponent<TilePaint>())
                    groundCollider.GetComponent<TilePaint>().AnimateBounce();
            }
        }
    }

    /// <summary>
    /// Tests one wall probe per call on each side and updates OnWall and paint_Wall. It can stick,
    /// unstick or bounce the character depending on the paint found.
    /// </summary>
    protected virtual void CheckWall()
    {
        bool prevTestOnWall = OnWall != 0;
        PaintType prevPaint = paint_Wall;
        RaycastHit hit = new RaycastHit();

        // Start by testing right side.
        bool colRight0 = (wallColTest == 0 && Physics.Raycast(new Vector3(ColliderMiddleLeft.x + 0.5f, ColliderMiddleLeft.y, 0), Vector3.left, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
            && !Physics.Raycast(new Vector3(ColliderMiddleLeft.x - 0.5f, ColliderMiddleLeft.y, 0), Vector3.right, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        bool colRight1 = (wallColTest == 1 && Physics.Raycast(new Vector3(ColliderTopLeft.x + 0.5f, ColliderTopLeft.y - 0.5f, 0), Vector3.left, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
            && !Physics.Raycast(new Vector3(ColliderTopLeft.x - 0.5f, ColliderTopLeft.y - 0.5f, 0), Vector3.right, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        bool colRight2 = (wallColTest == 2 && Physics.Raycast(new Vector3(ColliderBottomLeft.x + 0.5f, ColliderBottomLeft.y + 0.5f, 0), Vector3.left, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
            && !Physics.Raycast(new Vector3(ColliderBottomLeft.x - 0.5f, ColliderBottomLeft.y + 0.5f, 0), Vector3.right, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));

        // The rays just cast go leftward from 0.5 inside the left edge, each rejected if a
        // rightward ray from 0.5 outside hits; a left-side wall gives OnWall = 1.
        OnWall = colRight0 || colRight1 || colRight2 ? 1 : 0;

        bool colLeft0 = false;

        // Try left side if no right collider.
        if (OnWall == 0)
        {
            // The right side is tried only when no left-side wall was found, so a character
            // between two walls reports only the left one.
            colLeft0 = (wallColTest == 0 && Physics.Raycast(new Vector3(ColliderMiddleRight.x - 0.5f, ColliderMiddleRight.y, 0), Vector3.right, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
                && !Physics.Raycast(new Vector3(ColliderMiddleRight.x + 0.5f, ColliderMiddleRight.y, 0), Vector3.left, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));
            bool colLeft1 = (wallColTest == 1 && Physics.Raycast(new Vector3(ColliderTopRight.x - 0.5f, ColliderTopRight.y - 0.5f, 0), Vector3.right, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
                && !Physics.Raycast(new Vector3(ColliderTopRight.x + 0.5f, ColliderTopRight.y - 0.5f, 0), Vector3.left, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));
            bool colLeft2 = (wallColTest == 2 && Physics.Raycast(new Vector3(ColliderBottomRight.x - 0.5f, ColliderBottomRight.y + 0.5f, 0), Vector3.right, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
                && !Physics.Raycast(new Vector3(ColliderBottomRight.x + 0.5f, ColliderBottomRight.y + 0.5f, 0), Vector3.left, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));

            OnWall = colLeft0 || colLeft1 || colLeft2 ? -1 : 0;
        }

        // Loop
        wallColTest++;
        if (wallColTest > 2)
            wallColTest = 0;

        // hit now belongs to whichever side succeeded, because the right-side casts run only when
        // the left side missed.
        if (OnWall != 0)
        {
            if (hit.collider.tag == "Deadly")
            {
                Die();
                return;
            }

            // Paint is sampled in a strip 0.5 wide and as tall as the collider, at the wall hit's
            // x and the collider's center height.
            Vector3 pos = new Vector3(hit.point.x, ColliderCenter.y, 0);
            // Overwritten below by SetOnWall when OnWall is reset to 0, so the feedback block at
            // the end is skipped on unstick and bounce.
            paint_Wall = GM.GetPaintType(pos, 0.5f, colliderComponent.bounds.size.y);

            // A stuck character whose wall paint is gone (no sticky, no bouncy) is pushed away
            // from the wall and regains control.
            if (CurrentState == State.StuckToWall && paint_Wall != PaintType.StickyPaint && paint_Wall != PaintType.BouncyPaint)
            {
                // OnWall is non-zero here, so this is +1 away from a left-side wall and -1 away
                // from a right-side one; Exit_StuckToWall reads direction.
                direction.x = Mathf.Sign(OnWall);
                rigBody.velocity = Vector3.right * UnstickImpulse * OnWall;
                OnWall = 0;
                CurrentState = State.Aiming;
            }
            else if (paint_Wall == PaintType.StickyPaint)
            {
                // Only the middle probes stick the character, so brushing sticky paint with a
                // corner probe does nothing. The transform is placed half the collider width from
                // the hit point, on the side away from the wall, and parented to the wall.
                if (CurrentState != State.StuckToWall && (colRight0 || colLeft0))
                {
                    // Stuck character on wall.
                    transform.position = new Vector3(pos.x + OnWall * colliderComponent.bounds.extents.x, transform.position.y, 0);
                    transform.parent = hit.collider.transform;

                    CurrentState = State.StuckToWall;
                }
            }
            else if (paint_Wall == PaintType.BouncyPaint)
            {
                // Bounces only when the character is still or moving toward the wall (vx sign
                // differs from OnWall), so a character already flying away is not bounced twice.
                if (rigBody.velocity.x == 0 || Mathf.Sign(rigBody.velocity.x) != OnWall)
                {
                    transform.position = new Vector3(pos.x + OnWall * colliderComponent.bounds.extents.x, transform.position.y, 0);
                    rigBody.velocity = new Vector3(BounceImpulse * OnWall, rigBody.velocity.y, 0);
                    // Velocity was computed from OnWall just above; clearing OnWall before the
                    // state change keeps that order.
                    OnWall = 0;
                    CurrentState = State.Aiming;
                    Bounce();
                    if (hit.collider.GetComponent<TilePaint>())
                        hit.collider.GetComponent<TilePaint>().AnimateBounce();
                }
            }

            // Feedback plays on a new wall contact or a paint change, and only for painted walls.
            if (paint_Wall != PaintType.None)
            {
                if (!prevTestOnWall || prevPaint != paint_Wall)
                {   
                    Feedback_PlayLand(paint_Wall, pos);
                }
            }
        }

    }

    /// <summary>
    /// Tests one ceiling probe per call and updates OnCeiling and paint_Ceiling. It can bounce the
    /// character down, stick it, or release it from a ceiling.
    /// </summary>
    protected void CheckCeiling()
    {
        bool prevTestOnCeiling = OnCeiling;
        RaycastHit hit = new RaycastHit();

        // Probes start 0.5 below the top edge and cast up; each is rejected if a downward ray from
        // 0.5 above hits a non-crossable surface.
        bool col0 = (ceilingColTest == 0 && Physics.Raycast(ColliderMiddleTop + Vector3.down * 0.5f, Vector3.up, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
            && !Physics.Raycast(ColliderMiddleTop + Vector3.up * 0.5f, Vector3.down, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        bool col1 = (ceilingColTest == 1 && Physics.Raycast(new Vector3(ColliderTopLeft.x + 0.5f, ColliderTopLeft.y - 0.5f, 0), Vector3.up, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
            && !Physics.Raycast(new Vector3(ColliderTopLeft.x + 0.5f, ColliderTopLeft.y + 0.5f, 0), Vector3.down, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        bool col2 = (ceilingColTest == 2 && Physics.Raycast(new Vector3(ColliderTopRight.x - 0.5f, ColliderTopRight.y - 0.5f, 0), Vector3.up, out hit, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE)
            && !Physics.Raycast(new Vector3(ColliderTopRight.x - 0.5f, ColliderTopRight.y + 0.5f, 0), Vector3.down, ColRaycastDist, GameManager.LM_COLLISIONS_NO_CROSSABLE));

        ceilingColTest++;
        if (ceilingColTest > 2)
            ceilingColTest = 0;

        // As with the ground, only this call's single probe decides OnCeiling.
        OnCeiling = col0 || col1 || col2;

        if (OnCeiling)
        {
            if (hit.collider.tag == "Deadly")
            {
                Die();
                return;
            }

            Vector3 pos = new Vector3(transform.position.x, hit.point.y, 0);
            // Samples a strip 1 unit narrower than the collider and 1 unit tall at the hit height.
            paint_Ceiling = GM.GetPaintType(pos, colliderComponent.bounds.size.x - 1f, 1f);

            // Releasing sets OnCeiling false, which also resets paint_Ceiling to None, so neither
            // paint branch below runs on that call.
            if (CurrentState == State.StuckToCeiling && paint_Ceiling != PaintType.StickyPaint)
            {
                OnCeiling = false;
                CurrentState = State.Aiming;
            }

            if (paint_Ceiling == PaintType.BouncyPaint)
            {
                OnGround = false; // To avoid bug with particles
                // The transform sits a full collider height below the hit, matching the ground
                // case where the transform stands on the ground hit point. A character at or below
                // that height is moved up to it.
                if (transform.position.y <= pos.y - colliderComponent.bounds.size.y)
                {
                    transform.position = new Vector3(transform.position.x, pos.y - colliderComponent.bounds.size.y, 0);
                }
                // Keeps horizontal speed and sends the character down at BounceImpulse.
                rigBody.velocity = new Vector3(rigBody.velocity.x, -BounceImpulse, 0);
                Bounce();
                if (hit.collider.GetComponent<TilePaint>())
                    hit.collider.GetComponent<TilePaint>().AnimateBounce();
            }
            else if (paint_Ceiling == PaintType.StickyPaint)
            {
                // Sticks once: places the character a collider height below the hit, parents it to
                // the ceiling, then enters the frozen stuck state.
                if (CurrentState != State.StuckToCeiling)
                {
                    // Stuck character on ceiling.
                    transform.position = new Vector3(transform.position.x, pos.y - colliderComponent.bounds.size.y, 0);
                    transform.parent = hit.collider.transform;

                    CurrentState = State.StuckToCeiling;
                }
            }

            // Unlike the wall and ground checks, feedback plays only on a new contact, not when
            // the paint changes.
            if (!prevTestOnCeiling)
            {
                Feedback_PlayLand(paint_Ceiling, pos);
            }
        }
        else
        {
            paint_Ceiling = PaintType.None;
        }
    }

    /// <summary>
    /// Entering a collision gets the same deadly check as staying in one.
    /// </summary>
    protected virtual void OnCollisionEnter(Collision c) { OnCollisionStay(c); }

    /// <summary>
    /// Kills on contact with a Deadly-tagged object or a Laser-tagged collider.
    /// </summary>
    protected virtual void OnCollisionStay(Collision c) // Only for deadly collisions
    {
        if (c.gameObject.tag == "Deadly")
        {
            // The collider is remembered only for Liquid or Chaser hazards; other deadly contacts
            // leave killedByLiquid unchanged.
            if (c.collider.GetComponentInParent<Liquid>() || c.collider.GetComponentInParent<Chaser>())
            {
                killedByLiquid = c.collider;
            }
            Die();
        }
        else if (c.collider.tag == "Laser")
        {
            Die();
        }
    }

    /// <summary>
    /// Geyser entry sets the flag directly; Wind and NoWind entries are routed to OnTriggerStay so
    /// the first frame is handled like later ones.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider c) { if (c.tag == "WaterGeyser") OnGeyser = true; else if (c.tag == "Wind" || c.tag == "NoWind") OnTriggerStay(c); }

    /// <summary>
    /// Geysers keep applying their speed every frame. NoWind overrides any wind, and a Wind zone is
    /// adopted only when it differs from the current one and no NoWind zone is active.
    /// </summary>
    protected virtual void OnTriggerStay(Collider c)
    {
        if (c.tag == "WaterGeyser")
        {
            SetOnGeyserSpeed();
        }
        else if (c.tag == "NoWind")
        {
            // Clearing _windZone turns OnWind off at once; the flag keeps later Wind triggers out
            // until the NoWind zone is left.
            noWindZone = true;
            _windZone = null;
        }
        else if (c.tag == "Wind" && _windZone != c && !noWindZone)
        {
            // Direction is read once on adoption, not every frame.
            _windZone = c;
            // For a positive direction the particle prefab's rotation is mirrored 180° about y;
            // otherwise the prefab rotation is used unchanged.
            windDirection = Mathf.Sign(_windZone.transform.up.x);

            if (windDirection > 0)
            {
                // Mirror windParticles.
                wind_particles.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up) * PlayerController.Instance.CD.ParticlesWind.transform.localRotation;
            }
            else
            {
                wind_particles.transform.localRotation = PlayerController.Instance.CD.ParticlesWind.transform.localRotation;
            }
        }
    }

    /// <summary>
    /// Leaving the current wind zone clears it only when no NoWind zone is active. Leaving NoWind
    /// does not restore wind until a Wind trigger is reported again.
    /// </summary>
    protected virtual void OnTriggerExit(Collider c) { if (c.tag == "WaterGeyser") OnGeyser = false; else if (c.tag == "NoWind") noWindZone = false; else if (c.tag == "Wind" && _windZone == c && !noWindZone) { _windZone = null; } }

    /// <summary>
    /// Handles a paint bullet hit. Early returns come first: AntiWater kills, water frees a glued
    /// character, and water on a stuck character paints water at the contact. Bouncy bullets may
    /// paint a spot, then the shared block below aggroes, bounces or glues.
    /// </summary>
    public virtual void ReceivePaintBullet(PaintBullet bullet)
    {
        // Special case : Antiwater kills drones instantly, whatever their behavior
        if (bullet.PaintType == PaintType.AntiWater)
        {
            Die();
            return;
        }
        // Water while glued only ends the glue, with no aggro direction change.
        if (CurrentState == State.Glued && (bullet.PaintType == PaintType.Water))
        {
            CurrentState = State.Aiming;
            return;
        }

        // Extension of Wall/Ceiling paint bullet behaviors (see below).
        if (CurrentState == State.StuckToWall || CurrentState == State.StuckToCeiling)
        {
            // The contact point is the collider edge touching the wall (the side opposite
            // direction OnWall) or the top edge for a ceiling.
            if (bullet.PaintType == PaintType.Water)
            {
                Vector3 pos = CurrentState == State.StuckToWall
                    ? ColliderCenter - Vector3.right * colliderComponent.bounds.extents.x * OnWall
                    : ColliderCenter + Vector3.up * colliderComponent.bounds.extents.y;

                GM.PaintWaterRadius(pos, true);
                return;
            }
        }

        // Bouncy bullets first paint the surface the character touches, so the surface checks
        // later bounce it off the paint.
        if (bullet.PaintType == PaintType.BouncyPaint) // Changing if-else statement for bounce (avoids the repetition of bounceControl error check)
        {
            if (CurrentState == State.StuckToWall || CurrentState == State.StuckToCeiling)
            {
                // Without enough control, the whole hit is dropped, including the velocity change
                // below.
                if (bounceControl > GD.CommonEnemyData.ReBounceMinControl)
                {
                    Vector3 pos = CurrentState == State.StuckToWall 
                        ? ColliderCenter - Vector3.right * colliderComponent.bounds.extents.x * OnWall
                        : ColliderCenter + Vector3.up * colliderComponent.bounds.extents.y;

                    GM.PaintSpot(pos, PaintType.BouncyPaint, true);
                }
                else
                    return;
            }
            else if (OnGround)
            {
                // A grounded character paints bouncy paint under its feet only for a downward
                // bullet within 60° of straight down.
                if (bullet.Direction.y < 0 && Vector3.Angle(Vector3.down, bullet.Direction) < 60)
                    GM.PaintSpot(ColliderCenter - Vector3.up * colliderComponent.bounds.extents.y, PaintType.BouncyPaint, true);
            }
        }

        // Paint types declared before AntiWater in PaintType get the full reaction; any other type
        // reaches the else branch, which only aggroes an Idle character.
        if (bullet.PaintType < PaintType.AntiWater)
        {
            if (CurrentState == State.Idle) // Aggro.
                direction.x = Mathf.Sign(PlayerController.Instance.transform.position.x - transform.position.x);
            
            if (bullet.PaintType == PaintType.BouncyPaint)
            {
                if (bounceControl > GD.CommonEnemyData.ReBounceMinControl)
                {
                    Vector3 dir = bullet.Direction;
                    // A grounded character hit from above keeps only the horizontal part of the
                    // bullet's direction. For example, direction (0.6, -0.8) gives
                    // 0.6·BulletBounceImpulse sideways; in the air the full direction is used.
                    rigBody.velocity = (OnGround && dir.y < 0 ? Vector3.right * dir.x : dir) * BulletBounceImpulse;
                    
                    Bounce();

                    if (CurrentState == State.Idle)
                    {
                        CurrentState = State.Aiming; // Aggro.
                    }
                }
            }
            else if (bullet.PaintType == PaintType.StickyPaint && CurrentState != State.StuckToWall && CurrentState != State.StuckToCeiling)
            {
                // Gluing cancels any bounce recovery and restores full control, so the glue
                // damping in Coroutine_Glued works at full strength.
                StopCoroutine("Coroutine_Bounce");
                bounceControl = 1f;

                if (CurrentState != State.Glued)
                {
                    CurrentState = State.Glued;
                }
                else // Glued again: restart bounceControl counter.
                {
                    // The state is already Glued, so the setter would ignore it; restarting by
                    // name resets the StickControlDelay timer.
                    StopCoroutine("Coroutine_Glued");
                    StartCoroutine("Coroutine_Glued");
                }
            }
        }
        else if (CurrentState == State.Idle) // Aggro.
        {
            // Any other paint only aggroes an idle character.
            CurrentState = State.Aiming;
        }
    }

    /// <summary>
    /// Freezes updates at once through outOfBounds and kills after 0.5 s.
    /// </summary>
    protected IEnumerator Coroutine_OutOfBounds()
    {
        outOfBounds = true;

        yield return new WaitForSeconds(0.5f);

        Die();
    }

    /// <summary>
    /// Restarting instead of stacking means a new bounce resets the recovery timeline.
    /// </summary>
    protected virtual void Bounce()
    {
        StopCoroutine("Coroutine_Bounce");
        StartCoroutine("Coroutine_Bounce");
    }

    /// <summary>
    /// Timeline: bounceControl is 0 for 0.25 s, then rises linearly over BounceControlDelay and
    /// ends at exactly 1.
    /// </summary>
    protected IEnumerator Coroutine_Bounce()
    {
        bounceControl = 0f;

        // Delay, wait for enemy to be away from the collider.
        yield return new WaitForSeconds(0.25f);

        float elapsedTime = 0;
        // With BounceControlDelay 0.5, control is 0.5 after 0.25 s of the ramp, that is 0.5 s
        // after the bounce.
        while (elapsedTime < BounceControlDelay)
        {
            elapsedTime += Time.deltaTime;
            bounceControl = elapsedTime / BounceControlDelay;
            yield return null;
        }
        // Sets the exact end value, since the last ramp step can fall short of 1.
        bounceControl = 1f;
    }

    protected virtual void PlayAnim(string animName)
    {
        anim.Play(animName);
    }

    /// <summary>
    /// Plays landing particles at a contact, parented to the character's current parent: painted
    /// contacts use the paint effect tinted with the paint's color, unpainted ones the plain
    /// effect.
    /// </summary>
    protected void Feedback_PlayLand(PaintType paintType, Vector3 position)
    {
        if (paintType != PaintType.None)
        {
            // The returned system is tinted only when Play gives one back.
            ParticleSystem ps = GD.FeedbackData.PlayerLand_Paint.Play(position, transform.parent, true);
            
            if (!ps)
                return;

            ps.startColor = GD.GetPaintColor(paintType);
        }
        else
        {
            GD.FeedbackData.PlayerLand.Play(position, transform.parent, true);
        }
    }

    /// <summary>
    /// Runs until SetOnGeyser(false) stops it by name; every 0.2 s, while on screen, it spawns a
    /// geyser particle system attached to the character.
    /// </summary>
    protected IEnumerator Coroutine_GeyserParticles()
    {
        while (true)
        {
            if (isOnScreen)
            {
                ParticleSystem p = Instantiate(PlayerController.Instance.CD.ParticlesWaterGeyser, ColliderCenter, Quaternion.identity) as ParticleSystem;
                p.transform.parent = transform;
                // The copy is destroyed after one full emission plus the particle lifetime and a
                // 0.1 s margin, so its last particles finish first.
                Destroy(p.gameObject, p.duration + p.startLifetime + 0.1f);
            }

            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Runs every frame until StopAllCoroutines in Enter_Dead or ResetActor; Start and ResetActor
    /// each start it.
    /// </summary>
    private IEnumerator Coroutine_WindParticles()
    {
        while (true)
        {
            // Emission follows OnWind, and the system tracks the collider center since it is not
            // parented to the character.
            wind_particles_em.enabled = OnWind;
            wind_particles.transform.position = colliderComponent.bounds.center;
            yield return null;
        }
    }
}
