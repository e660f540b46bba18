using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Registers itself with Checkpoint in Awake, so OnCheckpoint is the callback through which each
/// reached checkpoint becomes the respawn point.
/// </summary>
public class PlayerController : GameActor, CheckpointListener
{
    /// <summary>
    /// Chooses which point of the collision box the jump trail and the particle trail are placed
    /// on; TopStuck is the top middle raised by CD.CeilingOffset, matching the lower hanging
    /// position used while stuck to a ceiling.
    /// </summary>
    private enum TrailAnchor
    {
        Top,
        TopStuck,
        Left,
        Right,
        Bottom,
        Middle
    }

    #region Public Members
    /// <summary>
    /// Assigned in Awake with no check, so if several players exist the last one to wake is the one
    /// other code reaches.
    /// </summary>
    public static PlayerController Instance;
    public ControllerData CD;
    #endregion

    #region Private Members
    //CONTROLLER
    private CapsuleCollider capsule;
    private BoxCollider box;
    /// <summary>
    /// Units per second, integrated by hand in UpdateTransform; the Rigidbody does not move the
    /// player. Many methods write single axes of this field directly, bypassing the Velocity
    /// property.
    /// </summary>
    private Vector3 _velocity = Vector3.zero;
    private PaintType paint_Ground = PaintType.None;
    private PaintType paint_Wall = PaintType.None;
    private PaintType paint_Ceiling = PaintType.None;
    private PlayerState _state = PlayerState.Grounded;
    private bool canJumpOutOfground = true;
    /// <summary>
    /// Recomputed every input frame as either Auto or None; the branches that test for Manual only
    /// take effect if another writer sets it.
    /// </summary>
    private PositionFreezeType positionFreeze = PositionFreezeType.None;
    private Vector3 initialPosition;
    private Vector3 initialDirection;
    /// <summary>
    /// Set by OnCheckpoint; ManualReset reads PlayerPosition from it, so a checkpoint must have
    /// been reached before a manual reset.
    /// </summary>
    private Checkpoint lastCheckpoint;
    //ANIMATION
    private SpriteRenderer spriteRenderer;
    private Animator animator;
    private Animator backpackAnimator;
    private Animator trail;
    private TrailAnchor _trailAnchor;
    private ParticleSystem particleTrail;
    private ParticleSystem.EmissionModule particleTrail_em;
    //BOUNCYNESS
    private float _sprintFactor = 1f;
    /// <summary>
    /// The sign of the current wind zone's up.x, so it is -1 or +1. Because Mathf.Sign returns 1
    /// for zero, a zone whose up vector points straight up counts as blowing right.
    /// </summary>
    private float windDirection;
    private Collider _windZone;
    private bool noWindZone;
    private Collider groundCollider;
    private Collider wallCollider;
    private Collider ceilingCollider;
    private BuzzSaw deathPotato;
    private Collider killedByLiquid;
    private bool autoStickCorner;
    private bool autoStickVoid;
    /// <summary>
    /// The Y position recorded in LateUpdate while airborne and rising, or while flying;
    /// CheckGround lets a crossable platform catch the player only if this is zero, at or above the
    /// platform, or the platform is moving up.
    /// </summary>
    private float lastNoGroundY;
    /// <summary>
    /// The parent's XY at the previous LateUpdate; CheckUnparent subtracts it from the current
    /// position to get how far the platform moved in one frame.
    /// </summary>
    private Vector2 lastParentXY;
    private Transform lastParent;
    //JUMP VARIABLES
    private int jumpOrientation;
    private bool wallJumping;
    private bool canPressJump;
    /// <summary>
    /// 0 while the jump button is up; once the hold window runs out it becomes 2 if a wall is
    /// touched without ground, else 1. While it is 2, ground and coyote jumps are refused until the
    /// button is released.
    /// </summary>
    private int pressForWallJump;
    private float jumpElapsedTime;
    private float airElapsedTime;
    /// <summary>
    /// The horizontal direction in which holding the stick earns the extra CD.AirAddSpeed in the
    /// air; set by bounces and switched by U-turns in UpdateVelocity.
    /// </summary>
    private float bounceAssistDirection;
    private float airSpeedElapsedTime;
    //SAUCE
    private float bounceControl = 1f;
    private PaintType gettingPower = PaintType.None;
    //STICK WALL/CEILING
    private short onWall;
    /// <summary>
    /// True when the strip of wall just above (top) or below (bottom) the player is sticky, or is
    /// closed off by a ceiling or ground collider; UpdateVelocity only lets the player slide toward
    /// a side flagged true.
    /// </summary>
    private bool wallTopStick;
    private bool wallBottomStick;
    private Vector3 prevWallObjPos;
    /// <summary>
    /// The ceiling counterpart of the wall stick flags, describing the sticky strip at the box's
    /// left and right top corners.
    /// </summary>
    private bool ceilingLeftStick;
    private bool ceilingRightStick;
    //STATE DEAD
    private bool crushed;
    //CONTROLS: Joypad and Keyboard commons
    private Vector2 leftJoystickAxis;
    /// <summary>
    /// The per-axis sign (-1, 0 or 1) of the previous frame's stick input, captured before the new
    /// input is read; Coroutine_SprintFactor compares it with the new sign to detect a change of
    /// direction.
    /// </summary>
    private Vector2 oldLeftJoyDir;
    private Vector2 lastDirection = Vector2.zero;
    private float leftJoystickAngle;
    private Vector2 leftJoystickSign;
    private bool canPlayJumpFeedback = true;
    //SAURON BULLETS
    private string shootButtonPressed;
    /// <summary>
    /// The wait between star shots; each star shot shortens it toward CD.StarShootMinDelay, and it
    /// snaps back to CD.StarShootMaxDelay whenever a normal shot is fired or no shoot button is
    /// held.
    /// </summary>
    private float shootStarsDelay;
    private bool freezeJump;
    //GUN
    private Animator gunObject;
    private SpriteRenderer canonSprite;
    private LineRenderer gunLine;
    private SpriteRenderer gunCross;
    private Vector3 gunLineDestination;
    private Transform gunPivot;
    private SauceMachine sauceMachine;
    /// <summary>
    /// Computed in LateUpdate, so the shot fired in Update starts from the previous frame's anchor.
    /// </summary>
    private Vector3 gunProjectileAnchor;
    private Vector3 aimDirection;
    private Collider aimingAssistCollider;
    private bool keepTarget;
    /// <summary>
    /// After a shot, remanentElapsed holds CD.WallRemInputDelay, clamped to at most 1, and counts
    /// down in CheckWall. While it is nonzero, wall contact acts as if the matching shoot button
    /// were still held. The first CheckWall pass that reaches the shooting step resets it to zero.
    /// </summary>
    private PaintType remanentAssist = PaintType.None;
    private float remanentElapsed;
    private bool canShoot = true;
    private bool canShootStars = true;
    /// <summary>
    /// The geyser trigger being ridden; geyserfromBottom tells whether the player rose into it from
    /// below or arrived on top, and geyserCycleStart sets the phase of the bobbing at the summit.
    /// </summary>
    private Collider currentGeyser;
    private float geyserCycleStart = 0f;
    private bool geyserfromBottom;
    private Animator reticule;
    //FEEDBACK
    private ParticleSystem wind_particles;
    private ParticleSystem.EmissionModule wind_particles_em;
    private GameObject audioListener;
    private AudioSource audioSource;
    //WIND
    private float speedClampWind;
    /// <summary>
    /// Set once the stick first goes against bounceAssistDirection after a bounce; from then on
    /// air-speed timer resets no longer require the stick to be held.
    /// </summary>
    private bool uturnedOnce;
    #endregion

    #region Properties
    public CapsuleCollider Capsule { get { return capsule; } }
    public BoxCollider Box { get { return box; } }
    /// <summary>
    /// The corners and edge midpoints of the box collider's world bounds with z forced to 0; the
    /// sphere-cast probes and snapping code are built from these.
    /// </summary>
    public Vector3 BoxTopLeft { get { return new Vector3(box.bounds.min.x, box.bounds.max.y, 0f); } }
    public Vector3 BoxTopRight { get { return new Vector3(box.bounds.max.x, box.bounds.max.y, 0f); } }
    public Vector3 BoxBottomRight { get { return new Vector3(box.bounds.max.x, box.bounds.min.y, 0f); } }
    public Vector3 BoxBottomLeft { get { return new Vector3(box.bounds.min.x, box.bounds.min.y, 0f); } }
    public Vector3 BoxMiddleLeft { get { return new Vector3(box.bounds.min.x, box.bounds.center.y, 0f); } }
    public Vector3 BoxMiddleTop { get { return new Vector3(box.bounds.center.x, box.bounds.max.y, 0f); } }
    public Vector3 BoxMiddleRight { get { return new Vector3(box.bounds.max.x, box.bounds.center.y, 0f); } }
    public Vector3 BoxMiddleBottom { get { return new Vector3(box.bounds.center.x, box.bounds.min.y, 0f); } }
    public Vector3 BoxCenter { get { return box.bounds.center; } }
    /// <summary>
    /// Any assignment, including the same value in a bouncing state, runs the leave case for the
    /// old state and then the enter case. The field is written only at the end, so inside the enter
    /// cases _state and State still give the previous state.
    /// </summary>
    public PlayerState State
    {
        get { return _state; }
        set
        {
            // Setting the current state again is ignored, except while WallBouncing or
            // GroundBouncing, so a second bounce re-runs the enter case and re-applies the
            // impulse.
            if (value == _state && State != PlayerState.WallBouncing && State != PlayerState.GroundBouncing) { return; }

            #region State Exited
            switch (_state)
            {
                case PlayerState.Grounded:
                    animator.SetBool("Grounded", false);
                    // Air timers restart from zero when leaving the ground, so the air-control
                    // ramp begins anew on each takeoff.
                    airElapsedTime = 0f;
                    airSpeedElapsedTime = 0f;
                    break;
                case PlayerState.StuckToWall:
                    wallBottomStick = false;
                    // The wall collider is forgotten only when moving from wall to ceiling, so the
                    // ceiling code's left and right stick checks do not treat that wall as still
                    // being touched.
                    if (value == PlayerState.StuckToCeiling)
                    { wallCollider = null; }
                    animator.SetLayerWeight(0, 1f);
                    animator.SetLayerWeight(1, 0f);
                    animator.SetBool("Wall", false);
                    break;
                case PlayerState.StuckToCeiling:
                    ceilingLeftStick = false; ceilingRightStick = false;
                    animator.SetLayerWeight(0, 1f);
                    animator.SetLayerWeight(2, 0f);
                    animator.SetBool("Ceiling", false);
                    airElapsedTime = 0f;
                    airSpeedElapsedTime = 0f;
                    break;
                case PlayerState.OnGeyser:
                    PlayWaterGeyserParticles();
                    geyserfromBottom = false;
                    animator.SetBool("OnGeyser", false);
                    break;
                case PlayerState.WallBouncing:
                    break;
                case PlayerState.GroundBouncing:
                    break;
                case PlayerState.Falling:
                    // Leaving Falling clears the wall-jump orientation, so a later ground jump
                    // does not inherit the hold boost of an earlier wall jump.
                    jumpOrientation = 0;
                    wallJumping = false;
                    break;
            }
            #endregion

            #region State Entered
            switch (value)
            {
                case PlayerState.Grounded:
                    // Cancels the coyote-time timer that entering Falling started; stopping by
                    // name works because that coroutine is also started by name.
                    StopCoroutine("Coroutine_JumpNoGround");
                    canJumpOutOfground = true;

                    if (_state == PlayerState.StuckToWall)
                    {
                        // Coming down a wall onto the ground, the player keeps walking away from
                        // the wall at CD.StuckSpeed, and the corner auto-stick briefly holds that
                        // direction whatever the stick does.
                        _velocity.x = onWall * CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                    }
                    CurrentTrailAnchor = TrailAnchor.Bottom;
                    // Blocks the jump-from-surface particles for 0.1 s after landing, so a jump
                    // right after touching down does not play them.
                    StopCoroutine("Coroutine_CanPlayJumpFeedback"); StartCoroutine("Coroutine_CanPlayJumpFeedback");
                    animator.SetBool("Grounded", true);
                    bounceAssistDirection = 0f;
                    break;
                case PlayerState.Jumping:
                    // The jump direction comes from onWall, which HandleJump reads back into
                    // lastDirection.x right after this state change.
                    jumpOrientation = onWall;
                    canJumpOutOfground = false;
                    airElapsedTime = 0f;
                    jumpElapsedTime = 0f;
                    airSpeedElapsedTime = 0f;
                    // Every jump starts at the full sprint factor; Coroutine_SprintFactor then
                    // decays it as input changes.
                    _sprintFactor = CD.SprintFactor;
                    bounceAssistDirection = 0f;
                    break;
                case PlayerState.Falling:
                    StartCoroutine("Coroutine_JumpNoGround");
                    break;
                case PlayerState.StuckToWall:
                    // The starting slide speed depends on where the player came from. From the
                    // ceiling it slides down, and from the ground it climbs up, both at
                    // CD.StuckSpeed. Otherwise stick up gives full speed, stick down gives half
                    // speed (a down stick gives -0.5 × CD.StuckSpeed), and no input stops it and
                    // makes the player face up.
                    canPressJump = false;
                    if (_state == PlayerState.StuckToCeiling)
                    {
                        _velocity.y = -CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                        lastDirection.y = -1;
                    }
                    else if (_state == PlayerState.Grounded)
                    {
                        _velocity.y = CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                    }
                    else if (leftJoystickAxis.y > 0f) { _velocity.y = leftJoystickSign.y * CD.StuckSpeed; }
                    else if (leftJoystickAxis.y < 0f) { _velocity.y = leftJoystickSign.y * CD.StuckSpeed * 0.5f; }
                    else { _velocity.y = 0f; lastDirection.y = 1f; }

                    CurrentTrailAnchor = TrailAnchor.Middle;
                    StopCoroutine("Coroutine_CanPlayJumpFeedback"); StartCoroutine("Coroutine_CanPlayJumpFeedback");
                    animator.SetBool("Wall", true);
                    animator.SetLayerWeight(0, 0f);
                    animator.SetLayerWeight(1, 1f);
                    bounceAssistDirection = 0f;
                    break;
                case PlayerState.StuckToCeiling:
                    canPressJump = false;
                    // From a wall the player walks away from it along the ceiling. Otherwise a
                    // stick held along the current travel keeps 30% of the momentum plus
                    // CD.StuckSpeed: with vx = 10 and CD.StuckSpeed = 4, vx becomes 3 + 4 = 7. A
                    // stick against the travel leaves vx unchanged.
                    if (_state == PlayerState.StuckToWall)
                    {
                        _velocity.x = onWall * CD.StuckSpeed;
                        StartAutoStickCornerCoroutine();
                    }
                    else
                    {
                        if (leftJoystickAxis.x != 0f)
                        {
                            if (leftJoystickSign.x == Mathf.Sign(Velocity.x))
                            { _velocity.x = _velocity.x * 0.3f + leftJoystickSign.x * CD.StuckSpeed; }
                        }
                    }
                    CurrentTrailAnchor = TrailAnchor.TopStuck;
                    StopCoroutine("Coroutine_CanPlayJumpFeedback"); StartCoroutine("Coroutine_CanPlayJumpFeedback");
                    animator.SetBool("Ceiling", true);
                    animator.SetLayerWeight(0, 0f);
                    animator.SetLayerWeight(2, 1f);
                    bounceAssistDirection = 0f;
                    break;
                case PlayerState.WallBouncing:
                    // Pushes away from the wall; when coming from a ceiling corner the player is
                    // also thrown downward and moved down by CD.CeilingOffset + 1.1, so it clears
                    // the ceiling it was hanging from.
                    _velocity.x = onWall * CD.BounceWallImpulseX;
                    if (_state == PlayerState.StuckToCeiling)
                    {
                        _velocity.y = -CD.BounceWallImpulseY;
                        transform.position += Vector3.down * (CD.CeilingOffset + 1.1f);
                    }
                    else
                    {
                        _velocity.y = CD.BounceWallImpulseY;
                    }

                    // Coroutine_Bounce drops control to zero and ramps it back over
                    // CD.BounceCtrlDelay, then turns a still-bouncing state into Falling.
                    StopCoroutine("Coroutine_Bounce"); StartCoroutine("Coroutine_Bounce", CD.BounceCtrlDelay);
                    canJumpOutOfground = false;
                    lastDirection.x = onWall;

                    // Detaching from any moving surface keeps a platform's motion from carrying
                    // the player after the bounce.
                    transform.parent = null;
                    animator.SetBool("Bouncing", true);
                    _sprintFactor = CD.SprintFactor;
                    // airElapsedTime starts at 1 rather than 0, so the air-control ramp
                    // airElapsedTime / CD.AirControlDelay starts partway through, or at full
                    // strength if that delay is at most 1.
                    airElapsedTime = 1f;
                    airSpeedElapsedTime = 0f;
                    bounceAssistDirection = onWall;
                    uturnedOnce = false;
                    // onWall is cleared only after the impulse, lastDirection and the assist
                    // direction have been taken from it.
                    onWall = 0;
                    autoStickCorner = false;
                    autoStickVoid = false;
                    break;
                case PlayerState.GroundBouncing:
                    // The horizontal kick scales with the current speed relative to
                    // CD.BounceXAssistMaxSpeed, capped at 1. With vx = -6, a max of 12 and an
                    // impulse of 10 the kick is -1 × 0.5 × 10 = -5, and a standing player gets 0.
                    // Coming off a wall, the full impulse goes away from the wall instead.
                    _velocity.y = CD.BounceGroundImpulseY;
                    bounceAssistDirection = lastDirection.x;
                    uturnedOnce = false;

                    if (State == PlayerState.StuckToWall) { _velocity.x = onWall * CD.BounceGroundImpulseX; }
                    else { _velocity.x = Mathf.Sign(Velocity.x) * Mathf.Min(Mathf.Abs(Velocity.x) / CD.BounceXAssistMaxSpeed, 1f) * CD.BounceGroundImpulseX; }


                    StopCoroutine("Coroutine_Bounce"); StartCoroutine("Coroutine_Bounce", CD.BounceCtrlDelay);
                    canJumpOutOfground = false;
                    transform.parent = null;
                    animator.SetBool("Bouncing", true);
                    airElapsedTime = 1f;
                    airSpeedElapsedTime = 0f;
                    autoStickCorner = false;
                    autoStickVoid = false;
                    break;

                case PlayerState.OnGeyser:
                    // Jumping out of the geyser is allowed only if the button is not already held,
                    // so a jump held while entering does not launch the player straight out again.
                    if (!Input.GetButton("A_and_Jump")) { canPressJump = true; }
                    animator.SetBool("OnGeyser", true);
                    bounceAssistDirection = 0f;
                    break;

                case PlayerState.Dead:
                    // This also stops the permanent coroutines and any auto-stick or bounce
                    // timers; ManualReset restarts the permanent ones.
                    StopAllCoroutines();
                    spriteRenderer.enabled = false;
                    animator.SetBool("Dead", true);
                    GunObject.GetComponent<Renderer>().enabled = false;
                    transform.parent = null;

                    PlayerCamera.Instance.Shake(CD.DeathShakeParameters);
                    GM.AudioManager.MusicPitchFadeOut(CD.DeathDelay);
                    reticule.Play("Hidden");
                    shootButtonPressed = null;

                    // A normal death sprays player-blood paint and a burst; a liquid death
                    // splashes at the liquid's top edge and moves the parked death object to the
                    // player.
                    if (!killedByLiquid)
                    {
                        GM.CreatePaintExplosion(20, 30f, 40f, PaintType.BloodPlayer, gameObject, transform.position);
                        ParticleSystem ps = GD.FeedbackData.BulbExplode.Play(transform.position);
                        if (ps) { ps.startColor = GD.GetPaintColor(PaintType.BloodPlayer); }
                    }
                    else
                    {
                        GD.FeedbackData.AntiwaterSplash_Big.Play(new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0f));
                        deathPotato.transform.position = transform.position;
                    }

                    EnableCollision(false);
                    wind_particles_em.enabled = false;
                    particleTrail_em.enabled = false;

                    // The thrown backpack becomes a free physics body carrying the player's last
                    // velocity and spinning at 10 rad/s about z.
                    if (!crushed && !killedByLiquid)
                    {
                        Rigidbody rb = backpackAnimator.GetComponent<Rigidbody>();
                        backpackAnimator.transform.parent = null;
                        backpackAnimator.transform.localScale = Vector3.one;
                        rb.isKinematic = false;
                        rb.velocity = Velocity;
                        rb.angularVelocity = Vector3.forward * 10f;
                        backpackAnimator.GetComponent<Collider>().enabled = true;
                    }
                    else
                    { backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false; }
                    // killedByLiquid is cleared only after the backpack test, so a liquid death
                    // hides the backpack rather than throwing it.
                    killedByLiquid = null;

                    // Started after StopAllCoroutines, so the death sequence is the one coroutine
                    // left running.
                    StartCoroutine(Coroutine_StateDead());
                    break;

            }
            #endregion

            // Stored last, so every case above could still see the previous state.
            _state = value;
        }
    }
    public Vector3 InitialPosition { get { return initialPosition; } }
    public Rigidbody Body { get; private set; }
    private TrailAnchor CurrentTrailAnchor
    {
        get { return _trailAnchor; }
        set { _trailAnchor = value; }
    }
    public Vector3 Velocity { get { return _velocity; } set { _velocity = value; } }
    public bool OnWind { get { return _windZone != null; } }
    public PaintType PaintGround { get { return paint_Ground; } }
    public PaintType PaintWall { get { return paint_Wall; } }
    public PaintType PaintCeiling { get { return paint_Ceiling; } }
    /// <summary>
    /// True only for sticky paint on the ground, not for the other sticky types
    /// GameManager.IsSticky may accept.
    /// </summary>
    public bool IsStuckToGround { get { return PaintGround == PaintType.StickyPaint; } }
    public bool AutoStick { get { return autoStickCorner || autoStickVoid; } }
    public short OnWall { get { return onWall; } }
    public bool TouchesWall { get { return onWall != 0; } }
    public float SprintFactor { get { return _sprintFactor; } }
    public bool FreezeJump { get { return freezeJump; } set { freezeJump = value; } }
    public Animator GunObject { get { return gunObject; } }
    public void DisplayCanon(bool yes) { canonSprite.enabled = yes; }
    public Vector3 GunPosition { get { return gunPivot.position; } }
    public SauceMachine SauceMachine { get { return sauceMachine; } }
    public Vector3 GunProjectileAnchor { get { return gunProjectileAnchor; } }
    public float LastOrientation { get { return lastDirection.x; } set { lastDirection.x = value; } }
    public Collider AimingAssistCollider { get { return aimingAssistCollider; } set { aimingAssistCollider = value; } }
    /// <summary>
    /// True while riding a geyser that was entered from above and the box bottom is within 3 units
    /// below the geyser's top; Coroutine_OnGeyser then bobs the player instead of UpdateTransform
    /// moving it.
    /// </summary>
    public bool OnGeyserSummit { get { return currentGeyser && !geyserfromBottom && BoxMiddleBottom.y > (currentGeyser.bounds.max.y - 3f); } }
    public bool cheatFly { get; private set; }
    public bool cheatInvincible { get; private set; }
    /// <summary>
    /// Requires cheat mode, while Die only checks the two cheat flags.
    /// </summary>
    public bool Invincible { get { return GameManager.cheatMode != CheatMode.None && (cheatFly || cheatInvincible); } }
    #endregion

    #region Public Methods
    /// <summary>
    /// Teleports the player to the last checkpoint and restores every run-time flag a death or
    /// level event may have changed. The Grounded assignment runs its enter case from Dead. The
    /// backpack is reattached as a kinematic child with its transform zeroed.
    /// </summary>
    public void ManualReset()
    {
        //LOCATION
        transform.position = lastCheckpoint.PlayerPosition;
        PlayerCamera.Instance.Shake(GD.CheckpointData.ShakeCamParameters);
        deathPotato.transform.position = Vector3.left * 50f;
        deathPotato.RandomizeRotation();
        GD.FeedbackData.PlayerRespawn.Play(transform.position);
        //STATE
        lastDirection = initialDirection;
        // Assigned early so the Grounded enter case runs before the fields below are overwritten.
        State = PlayerState.Grounded;
        spriteRenderer.enabled = true;
        animator.SetBool("Dead", false);
        backpackAnimator.transform.parent = spriteRenderer.transform.FindChild("Backpack");
        backpackAnimator.GetComponent<Rigidbody>().isKinematic = true;
        backpackAnimator.GetComponent<Collider>().enabled = false;
        backpackAnimator.transform.localScale = Vector3.one;
        backpackAnimator.transform.localPosition = Vector3.zero;
        backpackAnimator.transform.localRotation = Quaternion.identity;
        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = true;
        transform.localScale = new Vector3(initialDirection.x, 1f, 1f);
        Velocity = Vector3.zero;
        PlayerCamera.Instance.InstantFocusTarget();
        if (sauceMachine.water) { GunObject.GetComponent<SpriteRenderer>().enabled = true; }
        canPressJump = false;
        paint_Ground = PaintType.None;
        paint_Wall = PaintType.None;
        paint_Ceiling = PaintType.None;
        wind_particles_em.enabled = false;
        canPlayJumpFeedback = true;
        autoStickCorner = false;
        autoStickVoid = false;
        canShoot = true;
        canShootStars = true;
        bounceControl = 1f;
        lastNoGroundY = 0f;
        _windZone = null;
        noWindZone = false;
        AimingAssistCollider = null;
        crushed = false;
        gettingPower = PaintType.None;
        freezeJump = false;
        FreezeAnim(false);
        EnableCollision(true);
        // Stops whatever was left, including the death sequence, and then restarts the endless
        // per-frame coroutines, which StopAllCoroutines ended on death.
        StopAllCoroutines();
        StartPermanentCoroutines();
    }
    public override void ResetActor()
    {
    }
    /// <summary>
    /// Either cheat flag makes the player immune, whatever the cheat mode.
    /// </summary>
    public void Die() { if (cheatFly || cheatInvincible) { return; } State = PlayerState.Dead; }
    #endregion

    #region Unity Methods
    /// <summary>
    /// Builds the runtime objects that later code reaches without checks: the gun, aim line, cross,
    /// reticule, wind particles, audio listener and death object. The sprite, animator and backpack
    /// children must exist under these exact names.
    /// </summary>
    void Awake()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        sauceMachine = GetComponent<SauceMachine>();
        Instance = this;
        // The SauceMachine is handed the same CD, so shooting uses this controller's settings.
        sauceMachine.CD = CD;
        box = GetComponent<BoxCollider>();
        Body = GetComponent<Rigidbody>();
        Checkpoint.Register(this);
        paint_Ground = PaintType.None;
        paint_Wall = PaintType.None;

        // The line renderer and cross are detached from the gun so they can be placed in world
        // space without following the gun's rotation.
        gunObject = (Instantiate(CD.CanonObject) as GameObject).GetComponent<Animator>();
        gunLine = gunObject.GetComponentInChildren<LineRenderer>();
        gunLine.transform.parent = null;
        gunCross = gunObject.transform.FindChild("Cross").GetComponent<SpriteRenderer>();
        gunCross.transform.parent = null;
        gunLine.enabled = false;
        gunCross.enabled = false;
        canonSprite = gunObject.GetComponent<SpriteRenderer>();
        if (!sauceMachine.water) { canonSprite.enabled = false; }

        reticule = Instantiate(CD.Reticule);
        wind_particles = Instantiate(CD.ParticlesWind);
        wind_particles.name = "wind_particles_" + name;
        wind_particles_em = wind_particles.emission;

        CurrentTrailAnchor = TrailAnchor.Bottom;
        particleTrail = transform.FindChild("PlayerParticleTrail").GetComponent<ParticleSystem>();
        particleTrail.gameObject.SetActive(true);
        particleTrail_em = particleTrail.emission;

        // Starts the endless coroutines here, before Start runs, so they are already polling state
        // in the first frame.
        StartPermanentCoroutines();

        // A separate object carrying the AudioListener; UpdateTransform moves it to the box center
        // every frame.
        audioListener = new GameObject("PlayerAudioListener", typeof(AudioListener));

        //ANIM VARAIBLES
        spriteRenderer = transform.FindChild("PlayerSprite").GetComponent<SpriteRenderer>();
        animator = spriteRenderer.GetComponent<Animator>();
        capsule = spriteRenderer.GetComponentInChildren<CapsuleCollider>();
        backpackAnimator = spriteRenderer.transform.FindChild("Backpack").FindChild("BackpackAnim").GetComponent<Animator>();
        backpackAnimator.SetBool("Water", SauceMachine.water);
        backpackAnimator.SetBool("Stickink", SauceMachine.stickyPaint);
        backpackAnimator.SetBool("Bouncink", SauceMachine.bouncyPaint);
        gunPivot = backpackAnimator.transform.FindChild("GunPivot").transform;
        // The death object is parked at x = -50 until a liquid death moves it onto the player.
        deathPotato = Instantiate((UnityEngine.Object)GD.CommonEnemyData.DeathPotato, Vector3.left * 50f, Quaternion.identity) as BuzzSaw;
        cheatFly = false; cheatInvincible = false;
    }
    /// <summary>
    /// With a first checkpoint, the spawn position and facing come from it; otherwise the scene
    /// position is kept and the player faces right. The camera snaps to the player only in the
    /// checkpoint case.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        //Not Resetting cause it needs to be initialized as first action
        if (GameManager.Instance.checkPoints[0])
        {
            OnCheckpoint(GameManager.Instance.checkPoints[0]);
            transform.position = initialPosition;
            initialDirection = GameManager.Instance.checkPoints[0].transform.right;
            lastDirection = initialDirection;
            PlayerCamera.Instance.InstantFocusTarget();
        }
        else
        {
            initialPosition = transform.position;
            lastDirection = Vector2.right;
        }
        // _state already starts as Grounded, so this assignment returns at the setter's first
        // check without running an enter case.
        State = PlayerState.Grounded;
    }
    void StartPermanentCoroutines()
    {
        StartCoroutine(Coroutine_SprintFactor());
        StartCoroutine(Coroutine_OnGeyser());
        StartCoroutine(Coroutine_WallScratchParticles());
        StartCoroutine(Coroutine_GeyserParticles());
        StartCoroutine(Coroutine_AutoStickyPaintOnGround());
        StartCoroutine(Coroutine_WindParticles());
    }
    /// <summary>
    /// Toggles both colliders together; a dead player has neither enabled.
    /// </summary>
    void EnableCollision(bool val) { box.enabled = val; capsule.enabled = val; }
    /// <summary>
    /// The order matters: collisions are read against last frame's velocity, then input and
    /// velocity are updated, then the transform moves, then gravity adjusts velocity for the next
    /// frame. When controls are locked the previous velocity keeps moving the player.
    /// </summary>
    void Update()
    {
        // A full freeze skips even the camera offset.
        if (GM.Paused || GameManager.LockControl == LockControlType.FreezeAll || GameManager.LockControl == LockControlType.FreezeAllAndHide) { return; }
        if (GameManager.LockControl != LockControlType.NoInputsNoCamOffset)
        {
            // Leans the camera ahead by CD.CameraDefaultOffset on each axis moving faster than 1
            // unit/s, easing at Time.deltaTime per frame; with vx = 5 and vy = 0 the target is
            // (CD.CameraDefaultOffset, 0).
            PlayerCamera.Instance.AdditionnalOffset = Vector2.Lerp(PlayerCamera.Instance.AdditionnalOffset,
                new Vector2(Mathf.Abs(Velocity.x) > 1f ? Mathf.Sign(Velocity.x) * CD.CameraDefaultOffset : 0f,
                            Mathf.Abs(Velocity.y) > 1f ? Mathf.Sign(Velocity.y) * CD.CameraDefaultOffset : 0f), Time.deltaTime);
        }
        // A dead player still drives the camera lean above but nothing below.
        if (State == PlayerState.Dead) { return; }

        // Runs even when inputs are locked, so the player still lands and stops on walls during
        // scripted moments.
        CheckCollisions();

        if (GameManager.LockControl == LockControlType.None)
        {
            UpdateCheats();
            UpdateInputParameters();
            UpdateVelocity();
        }

        // Runs without the lock check, so aiming uses the last stick values read.
        UpdateAiming();
        UpdateTransform();

        if (GameManager.LockControl == LockControlType.None) { UpdateSauceMachine(); }
        // Runs after the move, so the vertical speed change takes effect next frame.
        ApplyGravity();
    }
    void LateUpdate()
    {
        if (State == PlayerState.Dead) { return; }
        // Placed before the pause check so the gun stays glued to the backpack while paused.
        UpdateGunTransform();
        if (GM.Paused) { return; }
        UpdateParticles();
        UpdateAnimation();

        // Records the height only while rising or flying, so the value left behind is roughly the
        // top of the last rise, which CheckGround compares with crossable platforms.
        if (State != PlayerState.Grounded)
            if (Velocity.y > 0f || cheatFly)
                lastNoGroundY = transform.position.y;
        // The first frame under a new parent only records its position. After that, CheckUnparent
        // can release an airborne player and pass on the platform's motion. The record is
        // refreshed only if a parent remains.
        if (transform.parent)
        {
            if (transform.parent != lastParent)
            {
                lastParent = transform.parent;
                lastParentXY = new Vector2(transform.parent.position.x, transform.parent.position.y);
            }
            else
            {
                CheckUnparent();
                if (transform.parent)
                    lastParentXY = new Vector2(transform.parent.position.x, transform.parent.position.y);
                else
                    lastParent = null;
            }
        }
    }
    /// <summary>
    /// Moves the transform by velocity times deltaTime and sets facing through the sign of
    /// localScale.x.
    /// </summary>
    void UpdateTransform()
    {
        #region Cheats
        if (cheatFly)
        {
            // Fly cheat: state is forced to Falling with zero velocity, and the stick moves the
            // player 2 units per frame, a step not scaled by deltaTime.
            State = PlayerState.Falling; Velocity = Vector3.zero;
            transform.position += new Vector3(Mathf.Abs(leftJoystickAxis.x) > 0.1f ? leftJoystickAxis.x * 2f : 0f,
                                              Mathf.Abs(leftJoystickAxis.y) > 0.1f ? leftJoystickAxis.y * 2f : 0f, 0f);
        }
        #endregion
        // The sprint factor scales horizontal motion always, but vertical motion only while stuck
        // to a wall, where climbing is the running axis.
        Vector3 deltaPosition = new Vector3(Velocity.x * SprintFactor, (State == PlayerState.StuckToWall) ? Velocity.y * SprintFactor : Velocity.y, 0f);
        // Skipped at a geyser summit, where Coroutine_OnGeyser sets the position itself.
        if (!cheatFly && (State != PlayerState.OnGeyser || !OnGeyserSummit)) { transform.position += deltaPosition * Time.deltaTime; }

        // On a wall, scale.x = -onWall, so the sprite faces the wall (-1 for a wall on the left).
        // Elsewhere the facing follows the stick, or the last direction when the stick is idle.
        if (State == PlayerState.StuckToWall) { transform.localScale = new Vector3(-onWall, 1f, 1f); }
        else
        {
            if (Mathf.Abs(leftJoystickAxis.x) != 0f) { transform.localScale = new Vector3(leftJoystickSign.x, 1f, 1f); }
            else { transform.localScale = new Vector3(Mathf.Sign(lastDirection.x), 1f, 1f); }
        }
        audioListener.transform.position = BoxCenter;
    }
    public void SetDirection(float sign)
    {
        lastDirection.x = sign;
    }
    void UpdateCheats()
    {
        #region Cheats en ligne de commande
        if (GameManager.cheatMode == CheatMode.None) { return; }
        if (GameManager.cheatMode == CheatMode.FlyModeOnly)
        {
            cheatFly = Input.GetButton("RB") || Input.GetKey(KeyCode.LeftShift);
        }
        else if (GameManager.cheatMode == CheatMode.Full)
        {
            cheatFly = Input.GetButton("RB") || Input.GetKey(KeyCode.LeftShift);
            if (Input.GetKeyUp(KeyCode.I) || Input.GetButtonUp("LB")) { cheatInvincible = !cheatInvincible; }
        }
        else
        {
            cheatFly = Input.GetKey(KeyCode.LeftShift);
            if (Input.GetKeyUp(KeyCode.I)) { cheatInvincible = !cheatInvincible; spriteRenderer.color = cheatInvincible ? Color.green : Color.white; }
        }

        spriteRenderer.color = cheatInvincible ? Color.green : Color.white;
        // Reset with fly held steps through the powers: none, then water, then water and sticky,
        // then all three, then none again, updating the backpack flags. Without fly it kills the
        // player.
        if (Input.GetButtonUp("Reset"))
        {
            if (cheatFly)
            {
                if (sauceMachine.bouncyPaint)
                {
                    sauceMachine.bouncyPaint = false; sauceMachine.stickyPaint = false; sauceMachine.water = false; canonSprite.enabled = false;
                    backpackAnimator.SetBool("Stickink", SauceMachine.stickyPaint);
                    backpackAnimator.SetBool("Bouncink", SauceMachine.bouncyPaint);
                    backpackAnimator.SetBool("Water", SauceMachine.water);
                }
                else if (sauceMachine.stickyPaint) { sauceMachine.bouncyPaint = true; backpackAnimator.SetBool("Bouncink", SauceMachine.bouncyPaint); }
                else if (sauceMachine.water) { sauceMachine.stickyPaint = true; backpackAnimator.SetBool("Stickink", SauceMachine.stickyPaint); }
                else { sauceMachine.water = true; canonSprite.enabled = true; backpackAnimator.SetBool("Water", SauceMachine.water); }
            }
            else { Die(); }
        }
        #endregion
    }
    void UpdateInputParameters()
    {
        // The previous frame's signs are saved before the stick is read again, for the sprint
        // reset check.
        oldLeftJoyDir = new Vector2(leftJoystickAxis.x != 0f ? Mathf.Sign(leftJoystickAxis.x) : 0f, leftJoystickAxis.y != 0f ? Mathf.Sign(leftJoystickAxis.y) : 0f);

        #region INPUT LOGICS □ ↢ В ⇡

        #region Joypad and Keyboard common controls
        // Per axis, the analog stick wins when past CD.JoystickMinimum, then the D-pad, then the
        // keyboard, where right or up beats left or down. The result lies in -1..1.
        leftJoystickAxis.x = Mathf.Abs(Input.GetAxis("Joypad_Analog_Horizontal")) > CD.JoystickMinimum ? Input.GetAxis("Joypad_Analog_Horizontal") :
                             Input.GetAxis("Joypad_DPad_Horizontal") != 0f ? Input.GetAxis("Joypad_DPad_Horizontal") :
                             Input.GetButton("Keyboard_Right") ? 1 : Input.GetButton("Keyboard_Left") ? -1 : 0;
        leftJoystickAxis.y = Mathf.Abs(Input.GetAxis("Joypad_Analog_Vertical")) > CD.JoystickMinimum ? Input.GetAxis("Joypad_Analog_Vertical") :
                             Input.GetAxis("Joypad_DPad_Vertical") != 0f ? Input.GetAxis("Joypad_DPad_Vertical") :
                             Input.GetButton("Keyboard_Up") ? 1 : Input.GetButton("Keyboard_Down") ? -1 : 0;
        // During the wall-jump hold window a purely vertical stick gains a 0.1 horizontal part of
        // -jumpOrientation: after jumping off a wall on the right (jumpOrientation -1) x becomes
        // 0.1. The stick's horizontal sign is then nonzero for the air code.
        if (wallJumping && jumpElapsedTime <= CD.JumpHoldDelay && leftJoystickAxis.x == 0f && leftJoystickAxis.y != 0f)
        { leftJoystickAxis.x = -jumpOrientation * 0.1f; }
        // Angle between the stick and straight up, 0 to 180 degrees; a zero stick gives 90. Later
        // thresholds such as above 110 pick a stick pointing downward.
        leftJoystickAngle = Vector3.Angle(leftJoystickAxis, Vector3.up);
        leftJoystickSign = new Vector2(leftJoystickAxis.x != 0f ? Mathf.Sign(leftJoystickAxis.x) : 0f, leftJoystickAxis.y != 0f ? Mathf.Sign(leftJoystickAxis.y) : 0f);
        shootButtonPressed = Input.GetButton("Y") ? "Y" : Input.GetButton("X") ? "X" : Input.GetButton("B") ? "B" : null;
        // Position freeze is Auto only when a shoot button is held, the aim-assist target belongs
        // to a Moulin with a snapPlayer, and the player is parented to that snap object, or to a
        // child of it tagged ParentGroup.
        Moulin movBridge = AimingAssistCollider ? AimingAssistCollider.GetComponentInParent<Moulin>() : null;
        positionFreeze = movBridge && movBridge.snapPlayer && shootButtonPressed != null &&
				transform.parent && (transform.parent == movBridge.snapPlayer.transform || (movBridge.snapPlayer.tag == "ParentGroup" && transform.parent.parent == movBridge.snapPlayer.transform)) ?
                         	PositionFreezeType.Auto : PositionFreezeType.None;
        // During an auto-stick lastDirection is left alone, so the auto-stick movement keeps the
        // direction it started with.
        if (AutoStick) { return; }
        if (leftJoystickAxis.x != 0f) { lastDirection.x = leftJoystickSign.x; }
        if (leftJoystickAxis.y != 0f) { lastDirection.y = leftJoystickSign.y; }
        #endregion

        #endregion
    }
    /// <summary>
    /// An idle stick aims along the last vertical direction on a wall, otherwise along the last
    /// horizontal direction; a diagonal stick is normalized to unit length.
    /// </summary>
    void UpdateAiming()
    {
        Vector2 direction = (leftJoystickAxis != Vector2.zero) ? leftJoystickAxis : (State == PlayerState.StuckToWall) ? new Vector2(0f, lastDirection.y) : new Vector2(lastDirection.x, 0f);
        aimDirection = direction.normalized;
    }
    /// <summary>
    /// HandleJump runs first so a jump's state change and impulse are in place before the per-state
    /// velocity rules. Wind, the speed clamp and a 0.2 dead zone apply last.
    /// </summary>
    void UpdateVelocity()
    {
        HandleJump();
        bool notStickDirFree;
        // Mathf.Sign(0) is 1, so a standing player counts as facing right in the drag and
        // auto-stick rules.
        float directionX = Mathf.Sign(Velocity.x);
        switch (State)
        {
            case PlayerState.Grounded:
                // Auto position freeze pins the player in place, both axes.
                if (positionFreeze != PositionFreezeType.None) { _velocity = Vector2.zero; }
                else if (autoStickCorner)
                {
                    // During the corner auto-stick the current travel continues at CD.StuckSpeed
                    // on sticky ground or CD.RunSpeed otherwise, and the stick is ignored.
                    if (Velocity.x != 0f)
                    {
						lastDirection.x = directionX;
                        if (paint_Ground == PaintType.StickyPaint) { _velocity.x = Mathf.Lerp(Velocity.x, directionX * CD.StuckSpeed, CD.StickControl * Time.deltaTime); }
                        else { _velocity.x = Mathf.Lerp(Velocity.x, directionX * CD.RunSpeed, (leftJoystickAxis.x != 0f ? OnWind ? CD.GroundControlWind : CD.GroundControl : CD.GroundControlStop) * Time.deltaTime); }
                    }
                }
                else
                {
                    // Eases toward the stick's sign times the run speed, or CD.StuckSpeed on
                    // sticky ground, at a rate per second times deltaTime. The rate is
                    // CD.GroundControl, CD.GroundControlWind in wind, or CD.GroundControlStop with
                    // no input, scaled by bounceControl.
                    if (paint_Ground == PaintType.StickyPaint) { _velocity.x = Mathf.Lerp(Velocity.x, leftJoystickSign.x * CD.StuckSpeed, CD.StickControl * Time.deltaTime * bounceControl); }
                    else { _velocity.x = Mathf.Lerp(Velocity.x, leftJoystickSign.x * CD.RunSpeed, (leftJoystickAxis.x != 0f ? OnWind ? CD.GroundControlWind : CD.GroundControl : CD.GroundControlStop) * Time.deltaTime * bounceControl); }
                }
                break;
            case PlayerState.Jumping:
            case PlayerState.Falling:
            case PlayerState.WallBouncing:
            case PlayerState.GroundBouncing:
            case PlayerState.OnGeyser:
                // lastDirection.x follows the stick whenever it is pushed, so this timer counts
                // how long a direction has been held and drops to 0 the frame the stick is
                // released.
                airElapsedTime = leftJoystickSign.x == lastDirection.x ? airElapsedTime + Time.deltaTime : 0f;
                // After a bounce, pushing against bounceAssistDirection restarts the speed-bonus
                // timer and moves the bonus to the new side. Once uturnedOnce is set, releasing
                // the stick also counts as differing and keeps restarting the timer.
                if (leftJoystickSign.x != 0f || uturnedOnce) // Donc deux Input distincts : in air VS uterned
                {
                    if (bounceAssistDirection != 0f && leftJoystickSign.x != bounceAssistDirection)
                    {
                        airSpeedElapsedTime = 0f;
                        if (leftJoystickSign.x != 0f) { bounceAssistDirection = leftJoystickSign.x; }
                        uturnedOnce = true;
                    }
                }
                airSpeedElapsedTime += Time.deltaTime;

                float airLoss;
                float airControl;
                // Drag and steering strength come from the geyser constants while inside its
                // horizontal bounds; drifting outside its sides ends the ride with normal air
                // values.
                if (State == PlayerState.OnGeyser)
                {
                    if (BoxBottomRight.x < currentGeyser.bounds.min.x || BoxBottomLeft.x > currentGeyser.bounds.max.x)
                    {
                        State = PlayerState.Falling;
                        airLoss = CD.AirLossPerSecond;
                        airControl = CD.AirControl;
                    }
                    else
                    {
                        // Rises toward CD.GeyserClimbSpeed at rate 12 per second and stops at the
                        // summit; steering is cut only when a Manual freeze holds the player at
                        // the summit.
                        _velocity.y = OnGeyserSummit ? 0f : Mathf.Lerp(_velocity.y, CD.GeyserClimbSpeed, 3f * 4f * Time.deltaTime);
                        airLoss = CD.AirLossPerSecond_Geyser;
                        airControl = OnGeyserSummit && positionFreeze == PositionFreezeType.Manual ? 0f : CD.AirControl_Geyser;
                    }
                }
                else
                {
                    airLoss = CD.AirLossPerSecond;
                    airControl = OnWind ? CD.AirControlWind : CD.AirControl;
                }

                // Drag lowers speed toward zero by airLoss per second, scaled by bounceControl. If
                // a step would cross zero the speed becomes 0: vx = 0.3 with a drag of 20 at dt =
                // 0.02 would give -0.1, which is capped to 0.
                float _clampedVelocity = Velocity.x - directionX * airLoss * Time.deltaTime * bounceControl;
                // Si interversion de direction ; cap à zero .
                if (Mathf.Sign(_clampedVelocity) != directionX) { _clampedVelocity = 0f; }

                // With no stick the player only coasts under drag.
                if (leftJoystickSign.x == 0f) { _velocity.x = _clampedVelocity; }
                else
                {
                    // Steers from the dragged speed toward the stick times CD.RunSpeed, plus up to
                    // CD.AirAddSpeed when pushing along bounceAssistDirection, growing over one
                    // second. The rate is airControl per second, ramped in by airElapsedTime /
                    // CD.AirControlDelay and scaled by bounceControl.
                    _velocity.x = Mathf.Lerp(_clampedVelocity, leftJoystickSign.x != 0f && leftJoystickSign.x == bounceAssistDirection ? leftJoystickSign.x * (CD.RunSpeed + Mathf.Clamp01(airSpeedElapsedTime) * CD.AirAddSpeed) : leftJoystickSign.x * CD.RunSpeed, Mathf.Min(airElapsedTime / CD.AirControlDelay, 1f) * airControl * Time.deltaTime * bounceControl);
					// Pushing in the direction already travelled never slows the player: if the
					// dragged speed is faster than the steered one it is kept.
					if(leftJoystickSign.x == directionX && Mathf.Abs(_clampedVelocity) > Mathf.Abs(_velocity.x))
					{_velocity.x = _clampedVelocity;}
				}

                break;
            case PlayerState.StuckToWall:
                // Wall sliding is only allowed toward a side whose stick flag is true; otherwise
                // vertical speed is zero.
                float directionY = Mathf.Sign(Velocity.y);

                // A void auto-stick slides at run speed toward the sticky strip, down when the
                // bottom is sticky, else up.
                if (autoStickVoid)
                {
                    if (wallBottomStick || wallTopStick) { _velocity.y = Mathf.Lerp(Velocity.y, (wallBottomStick ? -1f : 1f) * CD.RunSpeed, CD.StickControl * Time.deltaTime); }
                    else { _velocity.y = 0f; }
                }
                else if (autoStickCorner)
                {
                    // A corner auto-stick keeps the current vertical direction if that side is
                    // sticky and refreshes lastDirection.y to match.
                    if (Velocity.y != 0f)
                    {
                        notStickDirFree = directionY < 0f ? wallBottomStick : wallTopStick;
                        if (notStickDirFree)
                        {
                            _velocity.y = Mathf.Lerp(Velocity.y, directionY * CD.RunSpeed, CD.StickControl * Time.deltaTime);
                            lastDirection.y = Mathf.Sign(Velocity.y);
                        }
                        else { _velocity.y = 0f; }
                    }
                }
                else
                {
                    // The side checked follows the last vertical direction, not the current speed,
                    // and the target is the stick times CD.RunSpeed scaled by bounceControl.
                    notStickDirFree = lastDirection.y > 0f ? wallTopStick : wallBottomStick;
                    if (notStickDirFree) { _velocity.y = Mathf.Lerp(Velocity.y, leftJoystickSign.y * CD.RunSpeed, CD.StickControl * Time.deltaTime * bounceControl); }
                    else { _velocity.y = 0f; }
                }
                break;
            case PlayerState.StuckToCeiling:
                // The ceiling rules mirror the wall ones on the horizontal axis, using
                // ceilingLeftStick and ceilingRightStick.
                if (positionFreeze == PositionFreezeType.Manual) { _velocity = Vector2.zero; }
                else if (autoStickVoid)
                {
                    if (ceilingLeftStick || ceilingRightStick) { _velocity.x = Mathf.Lerp(Velocity.x, (ceilingLeftStick ? -1f : 1f) * CD.RunSpeed, CD.StickControl * Time.deltaTime); }
                    else { _velocity.x = 0f; }
                }
                else if (autoStickCorner)
                {
                    if (Velocity.x != 0f)
                    {
                        notStickDirFree = directionX < 0f ? ceilingLeftStick : ceilingRightStick;
                        if (notStickDirFree)
                        {
                            _velocity.x = Mathf.Lerp(Velocity.x, directionX * CD.RunSpeed, CD.StickControl * Time.deltaTime);
                            lastDirection.x = Mathf.Sign(Velocity.x);
                        }
                        else { _velocity.x = 0f; }
                    }
                }
                else
                {
                    // The left strip is checked when moving or facing left, otherwise the right
                    // one.
                    notStickDirFree = directionX < 0f || lastDirection.x < 0f ? ceilingLeftStick : ceilingRightStick;
                    if (notStickDirFree) { _velocity.x = Mathf.Lerp(Velocity.x, leftJoystickSign.x * CD.RunSpeed, CD.StickControl * Time.deltaTime * bounceControl); }
                    else { _velocity.x = 0f; }
                }
                break;
        }

        // Wind pushes only when no contacted surface is sticky; sticky paint holds the player
        // against it.
        if (OnWind && !GameManager.IsSticky(PaintGround) && !GameManager.IsSticky(PaintWall) && !GameManager.IsSticky(PaintCeiling))
        {
            // The push adds CD.WindSpeed per second in the wind's direction.
            float deltaWindSpeed = CD.WindSpeed * windDirection * Time.deltaTime;
            if (State == PlayerState.Grounded) {
                // On the ground, walking with the wind lets the cap drift toward
                // CD.MaxGroundSpeedWind; otherwise it drifts back toward CD.RunSpeed, at 1 /
                // CD.WindSpeedClampDelay per second.
                speedClampWind = leftJoystickSign.x == windDirection ? Mathf.Lerp(speedClampWind, CD.MaxGroundSpeedWind, Time.deltaTime / CD.WindSpeedClampDelay) : Mathf.Lerp(speedClampWind, CD.RunSpeed, Time.deltaTime / CD.WindSpeedClampDelay);
            } else
            {
                speedClampWind = CD.MaxAirSpeedWind;
            }
            // Clamped symmetrically, so walking into the wind is capped at the same magnitude.
            _velocity.x = Mathf.Clamp(_velocity.x + deltaWindSpeed, -speedClampWind, speedClampWind);
        }
        else
        {
            // Reset to run speed outside wind, so the next wind zone's ground cap starts from
            // there.
            speedClampWind = CD.RunSpeed;
            _velocity.x = Mathf.Clamp(_velocity.x, -CD.MaxHorizontalSpeed, CD.MaxHorizontalSpeed);
        }

        // Speeds under 0.2 on either axis are zeroed, which also ends slow lerp tails.
        if (Mathf.Abs(Velocity.x) < 0.2f) { _velocity.x = 0f; }
        if (Mathf.Abs(Velocity.y) < 0.2f) { _velocity.y = 0f; }
    }
    /// <summary>
    /// Holding jump works only while canPressJump is true, and that is only set again once the
    /// button is released, so every jump needs a fresh press. The button does different things on a
    /// geyser summit, a wall, the ground or in coyote time, on a ceiling, and while still rising
    /// from a jump.
    /// </summary>
    void HandleJump()
    {
        // Counts even while jumps are frozen; the hold window is measured from the moment Jumping
        // was entered.
        jumpElapsedTime += Time.deltaTime;
        if (FreezeJump) { return; }
        if (Input.GetButton("A_and_Jump") && canPressJump)
        {
            if (State == PlayerState.OnGeyser)
            {
                // Only a summit rider can jump off a geyser: the stick adds CD.JumpImpulseX,
                // clamped to the run speed, with CD.GeyserOutImpulse upward.
                if (OnGeyserSummit)
                {
                    _velocity.x = Mathf.Clamp(_velocity.x + leftJoystickAxis.x * CD.JumpImpulseX, -CD.RunSpeed, CD.RunSpeed);
                    _velocity.y = CD.GeyserOutImpulse;
                    canPressJump = false;
                    State = PlayerState.Jumping;
                    CD.JumpSound.Setup(audioSource, 0);
                    PlayWaterGeyserParticles();
                }
            }
            else if (State == PlayerState.StuckToWall)
            {
                // On a wall under a ceiling with the stick up, the jump is skipped so the climb
                // can carry on onto the ceiling.
                if (ceilingCollider && leftJoystickAxis.y > 0f) { return; }
                // The wall jump pushes away from the wall; the Jumping enter case copies onWall
                // into jumpOrientation, which then sets the facing below.
                _velocity.y = CD.WallJumpImpulse;
                _velocity.x = onWall * CD.WallJumpImpulseX;
                Feedback_PlayJump(paint_Wall, onWall == 1 ? BoxMiddleLeft : BoxMiddleRight);

                wallJumping = true;
                State = PlayerState.Jumping;
                lastDirection.x = jumpOrientation;
            }
            else
            {
                // A ground jump, or a coyote jump while Falling within CD.JumpNoGroundDelay, is
                // refused while pressForWallJump is 2.
                if (pressForWallJump != 2 && (State == PlayerState.Grounded || (State == PlayerState.Falling && canJumpOutOfground)))
                {
                    // On bouncy ground the press does nothing and still returns, since CheckGround
                    // launches the bounce itself.
                    if (paint_Ground != PaintType.BouncyPaint)
                    {
                        _velocity.y = CD.JumpImpulse;
                        if (State == PlayerState.Grounded) { Feedback_PlayJump(paint_Ground, transform.position); }
                        State = PlayerState.Jumping;
                    }
                    return;
                }
                else if (State == PlayerState.StuckToCeiling)
                {
                    // Jumping on a ceiling lets go: the state becomes Falling with
                    // CD.CeilingJumpImpulse vertically. A stick along the current travel, or from
                    // standstill, sets full run speed that way.
                    Feedback_PlayJump(paint_Ceiling, BoxMiddleTop + Vector3.up * CD.CeilingOffset);
                    State = PlayerState.Falling;
                    _velocity.y = CD.CeilingJumpImpulse;
                    if (leftJoystickAxis.x != 0f)
                    {
                        if (leftJoystickSign.x == Mathf.Sign(Velocity.x) || Velocity.x == 0f)
                        { _velocity.x = leftJoystickSign.x * CD.RunSpeed; }
                    }
                    canPressJump = false;
                    paint_Ceiling = PaintType.None;
                }
                else if (State == PlayerState.Jumping)
                {
                    // Within CD.JumpHoldDelay, holding jump adds CD.JumpHoldImpulse per second
                    // while rising, and after a wall jump CD.WallJumpHoldImpulseX away from the
                    // wall while the stick points that way. Past the window further presses are
                    // blocked and pressForWallJump is set once.
                    if (jumpElapsedTime <= CD.JumpHoldDelay)
                    {
                        if (Velocity.y > 0f) { _velocity.y += CD.JumpHoldImpulse * Time.deltaTime; }
                        if (wallJumping && leftJoystickSign.x == jumpOrientation) { _velocity.x += jumpOrientation * CD.WallJumpHoldImpulseX * Time.deltaTime; }
                    }
                    else { canPressJump = false; if (pressForWallJump == 0) { pressForWallJump = wallCollider && !groundCollider ? 2 : 1; } }
                }

            }
        }
        else if (!Input.GetButton("A_and_Jump"))
        {
            // On release, jumping is re-armed only if there is ground, a wall, coyote time, a
            // ceiling hang or a geyser ride.
            canPressJump = (groundCollider || wallCollider || canJumpOutOfground || State == PlayerState.StuckToCeiling || State == PlayerState.OnGeyser);
            pressForWallJump = 0;
        }
    }
    /// <summary>
    /// Gravity applies only in the four airborne states and never lets vertical speed go below
    /// CD.MaxFallSpeed. As soon as the player is moving down, a jump or bounce becomes Falling.
    /// </summary>
    void ApplyGravity()
    {
        if (cheatFly) { return; }
        if (State == PlayerState.Falling || State == PlayerState.GroundBouncing || State == PlayerState.Jumping || State == PlayerState.WallBouncing)
        {
            _velocity.y = Mathf.Max(Velocity.y + Physics.gravity.y * Time.deltaTime, CD.MaxFallSpeed);
            if (Velocity.y < 0f) { State = PlayerState.Falling; }
        }
    }

    /// <summary>
    /// Wall, then ceiling, then ground: each check can change state and position before the next
    /// one reads them.
    /// </summary>
    void CheckCollisions()
    {
        if (cheatFly) { return; }
        CheckWall();
        CheckCeiling();
        CheckGround();

    }

    /// <summary>
    /// Uses three downward sphere casts from the box top, spanning the box height plus
    /// CD.GroundMargin, to find a floor. It then decides between landing, bouncing, staying
    /// grounded on a parent, or starting to fall, and refreshes the ground paint.
    /// </summary>
    void CheckGround()
    {
        // During a wall auto-stick that is moving up, the ground is not checked, so leaving the
        // ground upward along a wall is not undone.
        if (State == PlayerState.StuckToWall && AutoStick)
        {
            if (Velocity.y > 0f) { return; }
        }
        // A disabled ground collider loses its paint at once.
        bool destroyedCollider = groundCollider && !groundCollider.enabled;
        if (destroyedCollider) { paint_Ground = PaintType.None; }
        RaycastHit hit = new RaycastHit();
        RaycastHit hitExit;

        // Casts from the middle, then from 0.5 inside the right and left edges; an edge is skipped
        // on the side where a wall is touched. An edge hit is dropped if a 0.5 sphere cast upward
        // from 0.5 below the hit, at that box edge, meets non-crossable geometry. hit keeps the
        // result of the cast that succeeded.
        bool validateGround = (Physics.SphereCast(BoxMiddleTop, 0.25f, Vector3.down, out hit, CD.GroundMargin + box.bounds.size.y, GameManager.LM_COLLISIONS) && !hit.collider.isTrigger) ||
            (onWall != -1 && (Physics.SphereCast(BoxTopRight + Vector3.left * 0.5f, 0.25f, Vector3.down, out hit, CD.GroundMargin + box.bounds.size.y, GameManager.LM_COLLISIONS) && !(hit.collider.isTrigger || Physics.SphereCast(new Vector3(BoxBottomRight.x, hit.point.y - 0.5f, 0f), 0.5f, Vector3.up, out hitExit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE)))) ||
            (onWall != 1 && (Physics.SphereCast(BoxTopLeft + Vector3.right * 0.5f, 0.25f, Vector3.down, out hit, CD.GroundMargin + box.bounds.size.y, GameManager.LM_COLLISIONS) && !(hit.collider.isTrigger || Physics.SphereCast(new Vector3(BoxBottomLeft.x, hit.point.y - 0.5f, 0f), 0.5f, Vector3.up, out hitExit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE))));

        if (validateGround)
        {
            if (groundCollider != hit.collider)
            { groundCollider = hit.collider; }
            // Taken when the hit is at or above the feet, within 0.01, which includes a player who
            // has sunk into the floor.
            if (hit.point.y - box.bounds.min.y > -0.01f)
            {
                MovingObject movGround = groundCollider.GetComponentInParent<MovingObject>();
                // A crossable platform catches the player only when lastNoGroundY is 0, at or
                // above the hit, or the platform is moving up, and only while not rising. Any
                // other ground needs just a non-rising player. An already grounded player always
                // stays on.
                if (((groundCollider.gameObject.layer != GameManager.LAYER_CROSSABLE ||
                    lastNoGroundY == 0f || lastNoGroundY >= hit.point.y || (movGround && movGround.Delta.y > 0f)) &&
                    Velocity.y <= 0f) || State == PlayerState.Grounded)
                {
                    if (groundCollider.tag == "Deadly") { crushed = true; Die(); return; }

                    // Snaps the feet to the floor; the transform's origin is at the feet, which
                    // the ceiling snap relies on too.
                    transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);

                    // Washing the ground needs the stick more than 110° from up, X held, water,
                    // and paintable ground. Painting it bouncy needs more than 100°, no freeze, Y
                    // held and bouncy paint. Otherwise the paint is read over the box width plus
                    // 0.5.
                    bool stopPaint = leftJoystickAngle > 110f && GM.Paintable(groundCollider) && Input.GetButton("X") && sauceMachine.water;
                    bool bouncePaint = leftJoystickAngle > 100f && positionFreeze == PositionFreezeType.None && Input.GetButton("Y") && sauceMachine.bouncyPaint;
                    if (stopPaint) { paint_Ground = PaintType.None; }
                    else if (bouncePaint && GM.Paintable(groundCollider)) { paint_Ground = PaintType.BouncyPaint; GM.PaintSpot(transform.position, PaintType.BouncyPaint); }
                    else { paint_Ground = GM.GetPaintType(transform.position, box.bounds.size.x + 0.5f, 0.25f); }

                    // Parenting to the ground lets moving floors carry the player.
                    transform.parent = groundCollider.transform;

                    if (paint_Ground == PaintType.BouncyPaint)
                    {
                        CurrentTrailAnchor = TrailAnchor.Bottom;
                        Feedback_PlayJump(paint_Ground, transform.position);
                        if (groundCollider.GetComponent<TilePaint>()) { groundCollider.GetComponent<TilePaint>().AnimateBounce(); }
                        State = PlayerState.GroundBouncing;
                    }
                    else
                    {
                        // Landing feedback plays only on the frame of touching down.
                        if (State != PlayerState.Grounded) { Feedback_PlayLand(paint_Ground, transform.position); }
                        // A swimming or geyser-riding player is not grounded by touching a floor.
                        if (State != PlayerState.Swimming && State != PlayerState.OnGeyser)
                        {
                            State = PlayerState.Grounded;
                            _velocity.y = 0f;
                        }
                        else if (State == PlayerState.Grounded) { State = PlayerState.Falling; }
                    }
                }
                else
                {
                    // A ground that may not catch the player, such as a crossable platform
                    // approached from below, starts a fall and clears the ground paint.
                    if (State == PlayerState.Grounded) { State = PlayerState.Falling; }
                    paint_Ground = PaintType.None;
                }
            }
            else
            {
                // A floor below but not touching keeps a grounded player grounded while it is
                // still parented to that floor, since the parent carries the player down with it.
                if (transform.parent != groundCollider.transform)
                {
                    if (State == PlayerState.Grounded) { State = PlayerState.Falling; }
                    paint_Ground = PaintType.None;
                }
            }
        }
        else
        {
            if (State == PlayerState.Grounded) { State = PlayerState.Falling; }
            paint_Ground = PaintType.None; groundCollider = null;
        }
    }

    /// <summary>
    /// Probes rightward from the left edge, and only if nothing is found, leftward from the right
    /// edge, three casts each. From the hit it sets onWall, the wall collider and paint, and what
    /// shooting at the wall changes. It then either rejects the contact, snaps to the wall,
    /// bounces, or sticks with the top and bottom strips checked.
    /// </summary>
    void CheckWall()
    {
        // Counts the shot assist down, never below 0 or above 1.
        remanentElapsed = Mathf.Clamp01(remanentElapsed - Time.deltaTime);
        bool fallFromStopPaint = false;

        // If the wall paint under a clinging player is gone, it falls at once; fallFromStopPaint
        // then keeps the contact test below from rejecting the wall in this frame.
        if (State == PlayerState.StuckToWall)
        {
            PaintType newPaintType = GM.GetPaintType(onWall == 1 ? BoxMiddleLeft : BoxMiddleRight, 0.25f, box.bounds.size.y);
            if (newPaintType == PaintType.None) { State = PlayerState.Falling; fallFromStopPaint = true; paint_Wall = newPaintType; }
        }

        // Last frame's contact, used to play landing feedback only when first touching the wall.
        bool touchesWall = TouchesWall;
        RaycastHit hit = new RaycastHit();
        RaycastHit hitMid, hitTop, hitBottom;

        // Middle, 0.5 below the top, and 1 above the bottom, each spanning the box width plus
        // CD.WallMargin. A hit is dropped when a 0.5 sphere cast going back from 1 unit past the
        // hit meets non-crossable geometry. Triggers and crossable layers never count as walls.
        bool middleRight = Physics.SphereCast(BoxMiddleLeft, 0.25f, Vector3.right, out hitMid, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitMid.collider.isTrigger && !Physics.SphereCast(new Vector3(hitMid.point.x + 1f, hitMid.point.y, 0f), 0.5f, Vector3.left, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
        bool upperRight = Physics.SphereCast(BoxTopLeft + Vector3.down * 0.5f, 0.25f, Vector3.right, out hitTop, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitTop.collider.isTrigger && !Physics.SphereCast(new Vector3(hitTop.point.x + 1f, hitTop.point.y, 0f), 0.5f, Vector3.left, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
        bool lowerRight = Physics.SphereCast(BoxBottomLeft + Vector3.up, 0.25f, Vector3.right, out hitBottom, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitBottom.collider.isTrigger && !Physics.SphereCast(new Vector3(hitBottom.point.x + 1f, hitBottom.point.y, 0f), 0.5f, Vector3.left, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);

        // The middle probe's hit wins, then the top, then the bottom.
        if (middleRight) { hit = hitMid; }
        else if (upperRight) { hit = hitTop; }
        else { hit = hitBottom; }

        bool validateRight = middleRight || upperRight || lowerRight;
        bool validateLeft = false;
        if (!validateRight)
        {
            // The same probes mirrored for a wall on the left; the reused variable names now hold
            // left-side results.
            middleRight = Physics.SphereCast(BoxMiddleRight, 0.25f, Vector3.left, out hitMid, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitMid.collider.isTrigger && !Physics.SphereCast(new Vector3(hitMid.point.x - 1f, hitMid.point.y, 0f), 0.5f, Vector3.right, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
            upperRight = Physics.SphereCast(BoxTopRight + Vector3.down * 0.5f, 0.25f, Vector3.left, out hitTop, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitTop.collider.isTrigger && !Physics.SphereCast(new Vector3(hitTop.point.x - 1f, hitTop.point.y, 0f), 0.5f, Vector3.right, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);
            lowerRight = Physics.SphereCast(BoxBottomRight + Vector3.up, 0.25f, Vector3.left, out hitBottom, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitBottom.collider.isTrigger && !Physics.SphereCast(new Vector3(hitBottom.point.x - 1f, hitBottom.point.y, 0f), 0.5f, Vector3.right, out hit, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE);

            if (middleRight) { hit = hitMid; }
            else if (upperRight) { hit = hitTop; }
            else { hit = hitBottom; }
            validateLeft = middleRight || upperRight || lowerRight;
        }

        // A disabled wall collider loses its paint, and a player stuck to it falls.
        bool destroyedCollider = wallCollider && !wallCollider.enabled;
        if (destroyedCollider)
        {
            paint_Wall = PaintType.None;
            if (State == PlayerState.StuckToWall) { State = PlayerState.Falling; return; }
        }

        // No wall on either side clears all wall state.
        if (!validateRight && !validateLeft) { onWall = 0; paint_Wall = PaintType.None; wallCollider = null; return; }
        // A wall on the right gives -1, a wall on the left gives +1.
        onWall = (short)(validateRight ? -1 : 1);

        if (wallCollider != hit.collider) { wallCollider = hit.collider; }
        // Whether the wall had no paint in the previous frame, for the landing feedback.
        bool emptyWall = paint_Wall == PaintType.None;

        // Samples a 0.25-wide strip as tall as the box at the contact x, centered on the box.
        paint_Wall = GM.GetPaintType(new Vector3(hit.point.x, BoxCenter.y, 0f), 0.25f, box.bounds.size.y);
        // True when the aim points toward the wall: right for a wall on the right.
        bool aimWallCollider = (onWall < 0) ? aimDirection.x > 0f : aimDirection.x < 0f;
        bool onBouncyTile = wallCollider.tag == "Bouncy";

        PaintType shootPaintWall = PaintType.None;
        // When shooting is allowed, picks the paint the player is putting on the wall right now.
        // Bouncy tiles and grounded players get none. Water needs the stick between 20° and 160°
        // from up and X or the water assist, on a paintable wall. Bouncy needs Y or its assist, no
        // aim-assist target, and aiming at the wall. Sticky needs B or its assist, and aiming at
        // the wall or already clinging. Owning the matching power is required for each.
        if (canShoot)
        {
            shootPaintWall = onBouncyTile || State == PlayerState.Grounded ? PaintType.None :
                             (aimWallCollider && sauceMachine.water && leftJoystickAngle > 20f && leftJoystickAngle < 160f) && (Input.GetButton("X") || (remanentAssist == PaintType.Water && remanentElapsed != 0f))
                             && GM.Paintable(wallCollider) ? PaintType.Water :
                             (aimWallCollider) && (Input.GetButton("Y") || (remanentAssist == PaintType.BouncyPaint && remanentElapsed != 0f))
                             && sauceMachine.bouncyPaint && !AimingAssistCollider ? PaintType.BouncyPaint :
                             (sauceMachine.stickyPaint) && (shootButtonPressed == "B" || (remanentAssist == PaintType.StickyPaint && remanentElapsed != 0f))
                             && (aimWallCollider || State == PlayerState.StuckToWall) ? PaintType.StickyPaint : PaintType.None;
            // The assist is spent by this first wall check that reaches the shooting step.
            remanentElapsed = 0f;
        }

        if (State != PlayerState.StuckToWall)
        {
            // deltaX is how far the wall object moved since its position was last recorded. The
            // plain-contact test below applies when the wall is unpainted and not being shot
            // sticky or bouncy, or when not aiming at it, or during the bounce ramp, early in a
            // jump, or in an auto-stick.
            float deltaX = wallCollider ? wallCollider.transform.position.x - prevWallObjPos.x : 0f;
            //damned special cases
            if ((paint_Wall == PaintType.None && shootPaintWall != PaintType.StickyPaint && shootPaintWall != PaintType.BouncyPaint) ||
                (!aimWallCollider || bounceControl < 1f || ((State == PlayerState.Jumping && airElapsedTime < CD.AirControlDelay) || AutoStick)))
            {
                // The contact counts only if the box edge is within 0.01 of the hit; a wall that
                // is near but not touching is treated as absent.
                if (validateRight ? (hit.point.x - box.bounds.max.x < 0.01f) : (hit.point.x - box.bounds.min.x > -0.01f))
                {
                    // Contact is kept when pushing into the wall, moving into it, or idle beside a
                    // wall that is not moving away, or right after losing wall paint. For a wall
                    // on the right, a stick to the right keeps contact and a stick to the left
                    // drops it.
                    if ((validateRight && (leftJoystickAxis.x > 0f || (deltaX <= 0f && leftJoystickAxis.x == 0f) || Velocity.x > 0f)) ||
                        (!validateRight && (leftJoystickAxis.x < 0f || (deltaX >= 0f && leftJoystickAxis.x == 0f) || Velocity.x < 0f)) || fallFromStopPaint)
                    {
                        // Horizontal speed is zeroed only against a static wall, so a wall moving
                        // into the player keeps shoving it.
                        if (deltaX == 0f) { _velocity.x = 0f; }
                    }
                    else { onWall = 0; return; }
                }
                else { onWall = 0; paint_Wall = PaintType.None; return; }
            }
            prevWallObjPos = wallCollider ? wallCollider.transform.position : Vector3.zero;
        }
        else
        {
            // While clinging, the collider follows whichever probe hit this frame.
            if (hit.collider && wallCollider != hit.collider) { wallCollider = hit.collider; }
        }

        // Any wall contact resets the air speed-bonus timer.
        airSpeedElapsedTime = 0f;

        if (wallCollider.tag == "Deadly") { crushed = true; Die(); return; }

        // Snaps the center half a box width off the wall: for a wall on the right, x = hit.x -
        // extents.x.
        transform.position = new Vector3(hit.point.x + onWall * box.bounds.extents.x, transform.position.y, transform.position.z);

        // Box height plus CD.CeilingOffset; half of it above a bottom corner is where sticky paint
        // is sprayed onto the wall.
        float hRaycast = box.bounds.size.y + CD.CeilingOffset;

        // Water washes the wall paint here. Bouncy paints a spot at the box side facing the wall.
        // Sticky paints only while airborne, and counts as painted on any paintable wall.
        if (shootPaintWall == PaintType.Water) { paint_Wall = PaintType.None; }
        else if (shootPaintWall == PaintType.BouncyPaint && GM.Paintable(wallCollider)) { GM.PaintSpot(onWall < 0 ? BoxMiddleRight : BoxMiddleLeft, PaintType.BouncyPaint); paint_Wall = PaintType.BouncyPaint; }
        else if (GameManager.IsSticky(shootPaintWall) && GM.Paintable(wallCollider))
        {
            if (State == PlayerState.Falling || State == PlayerState.GroundBouncing || State == PlayerState.Jumping || State == PlayerState.WallBouncing)
            { GM.PaintSpot((onWall == 1 ? BoxBottomLeft : BoxBottomRight) + Vector3.up * (hRaycast / 2f), shootPaintWall); }
            paint_Wall = shootPaintWall;
        }

        // A bouncy wall starts a wall bounce, anchoring the trail on the contact side; a bouncy
        // tile also plays its bounce animation.
        if (paint_Wall == PaintType.BouncyPaint)
        {
            CurrentTrailAnchor = onWall == 1 ? TrailAnchor.Left : TrailAnchor.Right;
            Feedback_PlayJump(paint_Wall, hit.point);
            if (onBouncyTile) { wallCollider.GetComponent<TilePaint>().AnimateBounce(); }
            State = PlayerState.WallBouncing;
            return;
        }
        else
        {
            // Any other contact stops horizontal motion.
            _velocity.x = 0f;
            if (paint_Wall != PaintType.None && (emptyWall || !touchesWall)) { Feedback_PlayLand(paint_Wall, hit.point); }

            // Probes toward the wall from just above the top corner (raised by CD.CeilingOffset -
            // 0.25) and from the bottom corner, ignoring NoPaint and Bouncy surfaces, to see
            // whether the wall continues above and below the box.
            upperRight = Physics.SphereCast((onWall == 1 ? BoxTopRight : BoxTopLeft) + Vector3.up * (CD.CeilingOffset - 0.25f), 0.25f, Vector3.left * onWall, out hitTop, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && hitTop.collider.tag != "NoPaint" && hitTop.collider.tag != "Bouncy";
            lowerRight = Physics.SphereCast(onWall == 1 ? BoxBottomRight : BoxBottomLeft, 0.25f, Vector3.left * onWall, out hitBottom, CD.WallMargin + box.bounds.size.x, GameManager.LM_COLLISIONS_NO_CROSSABLE) && hitBottom.collider.tag != "NoPaint" && hitBottom.collider.tag != "Bouncy";

            if (GameManager.IsSticky(paint_Wall))
            {
                // Sticking needs the wall to continue past the box or strip flags already set, or
                // the player to be standing on the ground.
                if ((lowerRight || upperRight || wallTopStick || wallBottomStick) || State == PlayerState.Grounded)
                {
                    PaintType innerPaintType;
                    Vector3 innerPaintPos;

                    // Each strip is sticky if the paint sampled just inside it is sticky, or if
                    // the player is shooting sticky paint, which paints the spot. Without wall
                    // there, a ceiling collider closes the top and a ground collider closes the
                    // bottom.
                    if (upperRight && hitTop.collider.tag != "NoPaint")
                    {
                        innerPaintPos = new Vector3(hitTop.point.x, BoxMiddleTop.y - 0.25f, 0f);
                        innerPaintType = GM.GetPaintType(innerPaintPos, 0.5f, 0.5f);
                        wallTopStick = innerPaintType == PaintType.StickyPaint;
                        if (!wallTopStick && GameManager.IsSticky(shootPaintWall)) { GM.PaintSpot(innerPaintPos, shootPaintWall); wallTopStick = true; }
                    }
                    else { wallTopStick = ceilingCollider != null; }
                    if (lowerRight && hitBottom.collider.tag != "NoPaint")
                    {
                        innerPaintPos = new Vector3(hitBottom.point.x, BoxMiddleBottom.y + 0.25f, 0f);
                        innerPaintType = GM.GetPaintType(innerPaintPos, 0.5f, 0.5f);
                        wallBottomStick = innerPaintType == PaintType.StickyPaint;
                        if (!wallBottomStick && GameManager.IsSticky(shootPaintWall)) { GM.PaintSpot(innerPaintPos, shootPaintWall); wallBottomStick = true; }
                    }
                    else { wallBottomStick = groundCollider != null; }

                    // Parenting to the wall lets a moving wall carry the player.
                    transform.parent = wallCollider.transform;

                    // On first sticking, if a corner auto-stick is already running it keeps
                    // control. Otherwise the player slides away from an edge that lacks sticky
                    // wall: up when the bottom is missing, else down when the top is missing,
                    // under a short void auto-stick.
                    if (State != PlayerState.StuckToWall)
                    {
                        State = PlayerState.StuckToWall;
                        if (AutoStick) { return; }
                        if (!lowerRight || !wallBottomStick)
                        {
                            _velocity.y = CD.StuckSpeed;
                            StartAutoStickVoidCoroutine();
                        }
                        else if (!upperRight || !wallTopStick)
                        {
                            _velocity.y = -CD.StuckSpeed;
                            StartAutoStickVoidCoroutine();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Casts upward from the box bottom to find a ceiling, then decides between a sticky hang, a
    /// bouncy rebound, or a plain bump. Shooting sticky paint can turn the ceiling sticky in the
    /// same frame.
    /// </summary>
    void CheckCeiling()
    {
        // A wall climber moving or facing down does not look for a ceiling, and neither does a
        // faller in auto-stick.
        if (State == PlayerState.StuckToWall && (Velocity.y < 0f || lastDirection.y < 0f)) { return; }
        if (State == PlayerState.Falling && AutoStick) { return; }

        RaycastHit hitTop = new RaycastHit();
        RaycastHit hitTopLeft = new RaycastHit();
        RaycastHit hitMid = new RaycastHit();
        RaycastHit hitTopRight = new RaycastHit();

        // Middle and both shoulder casts reach the box height plus CD.CeilingOffset + 1. A
        // shoulder on the side of a touched wall is skipped. A shoulder hit is dropped if a 0.5
        // cast downward from 1 unit above it, at the box's top corner, meets geometry.
        bool onMiddleTop = Physics.SphereCast(BoxMiddleBottom, 0.25f, Vector3.up, out hitMid, CD.CeilingOffset + 1f + box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitMid.collider.isTrigger;
        bool onLeftShoulder = onWall != -1 && (Physics.SphereCast(BoxBottomRight + Vector3.left * 0.5f, 0.25f, Vector3.up, out hitTopRight, CD.CeilingOffset + 1f + box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitTopRight.collider.isTrigger
                    && !Physics.SphereCast(new Vector3(BoxTopRight.x, hitTopRight.point.y + 1f, 0f), 0.5f, Vector3.down, out hitTop, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        bool onRightShoulder = onWall != 1 && (Physics.SphereCast(BoxBottomLeft + Vector3.right * 0.5f, 0.25f, Vector3.up, out hitTopLeft, CD.CeilingOffset + 1f + box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !hitTopLeft.collider.isTrigger
                    && !Physics.SphereCast(new Vector3(BoxTopLeft.x, hitTopLeft.point.y + 1f, 0f), 0.5f, Vector3.down, out hitTop, 1f, GameManager.LM_COLLISIONS_NO_CROSSABLE));
        bool validateCeiling = onMiddleTop || onRightShoulder || onLeftShoulder;
        // The middle hit wins, then the shoulder on the box's left edge, then the right edge.
        hitTop = onMiddleTop ? hitMid : onRightShoulder ? hitTopLeft : hitTopRight;

        bool destroyedCollider = ceilingCollider && !ceilingCollider.enabled;
        if (destroyedCollider) { paint_Ceiling = PaintType.None; }

        bool validateSurface = false;
        bool destroyedSticky = false;
        bool paintSticky = false;
        bool shootSticky = false;
        bool aimCeilingCollider = onRightShoulder || onLeftShoulder || onWall == 1 || (onMiddleTop || onWall == -1);

        if (canShoot)
        {
            // Sticky shooting at the ceiling needs B held, sticky power and shooting allowed.
            shootSticky = shootButtonPressed == "B" && sauceMachine.stickyPaint;
        }

        if (validateCeiling)
        {
            if (ceilingCollider != hitTop.collider)
            { ceilingCollider = hitTop.collider; }
            if (aimCeilingCollider && ceilingCollider.tag != "Deadly")
            {

                // Within CD.CeilingOffset of the ceiling, a sticky shot paints above the player
                // unless already hanging. The paint is then read over the box width, and
                // destroyedSticky records that the read happened, so the later read is skipped.
                if (box.bounds.max.y >= hitTop.point.y - CD.CeilingOffset)
                {
                    if (State != PlayerState.StuckToCeiling && shootSticky)
                    {
                        GM.PaintSpot(new Vector3(transform.position.x, hitTop.point.y, 0f), PaintType.StickyPaint);
                    }
                    paint_Ceiling = GM.GetPaintType(new Vector3(transform.position.x, hitTop.point.y, 0f), box.bounds.size.x, 0.5f);
                    destroyedSticky = true;
                    paintSticky = GameManager.IsSticky(paint_Ceiling);
                }
            }
            // The ceiling is accepted when not falling and the box top is within 0.01 of it, or
            // whenever sticky paint is there or the player already hangs.
            if ((Velocity.y >= 0f && hitTop.point.y - box.bounds.max.y < 0.01f) || (paintSticky || GameManager.IsSticky(paint_Ceiling) || State == PlayerState.StuckToCeiling)) { validateSurface = true; }
        }

        if (validateSurface)
        {
            if (ceilingCollider.tag == "Deadly") { crushed = true; Die(); return; }
            // A hanging player sits CD.CeilingOffset lower than one merely bumping the ceiling.
            transform.position = State == PlayerState.StuckToCeiling || paintSticky ?
                                 new Vector3(transform.position.x, hitTop.point.y - box.bounds.size.y - CD.CeilingOffset, transform.position.z) :
                                 new Vector3(transform.position.x, hitTop.point.y - box.bounds.size.y, transform.position.z);

            if (!destroyedSticky)
            { paint_Ceiling = GM.GetPaintType(new Vector3(transform.position.x, hitTop.point.y, 0f), box.bounds.size.x + 0.5f, 0.5f); }
            // A sticky shot at a paintable ceiling counts as sticky even if the read above did not
            // yet see it.
            if (shootSticky && GM.Paintable(ceilingCollider)) { paint_Ceiling = PaintType.StickyPaint; }

            // A bouncy ceiling throws the player down with the ground-bounce speed. Off a wall it
            // is also shifted CD.WallMargin + 0.1 away and kicked horizontally. The bounce ramp
            // restarts, but the state becomes Falling rather than a bouncing state.
            if (paint_Ceiling == PaintType.BouncyPaint)
            {
                _velocity.y = -CD.BounceGroundImpulseY;
                if (State == PlayerState.StuckToWall) { transform.position += onWall * Vector3.right * (CD.WallMargin + 0.1f); _velocity.x = onWall * CD.BounceGroundImpulseX; }

                StopCoroutine("Coroutine_Bounce"); StartCoroutine("Coroutine_Bounce", CD.BounceCtrlDelay);
                transform.parent = null;
                CurrentTrailAnchor = TrailAnchor.Top;
                State = PlayerState.Falling;
                Feedback_PlayJump(paint_Ceiling, hitTop.point);
                if (ceilingCollider.GetComponent<TilePaint>()) { ceilingCollider.GetComponent<TilePaint>().AnimateBounce(); }
                return;
            }
            else if (GameManager.IsSticky(paint_Ceiling))
            {
                // Hanging parents the player to the ceiling and checks the strips at each top
                // corner. A strip counts if there is ceiling above that foot or a wall is touched,
                // and it is sticky or has just been painted by a sticky shot.
                if (aimCeilingCollider || State == PlayerState.StuckToCeiling)
                {

                    transform.parent = ceilingCollider.transform;

                    RaycastHit rightWallCollision, leftWallCollision;
                    PaintType innerPaintType;
                    Vector3 innerDestination;
                    float topY = hitTop.point.y;

                    // Full-height upward casts from the bottom corners tell whether the ceiling
                    // extends over each edge of the box.
                    bool belowRightFoot = Physics.SphereCast(BoxBottomRight, 0.25f, Vector3.up, out rightWallCollision, CD.CeilingOffset + 1f + box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !rightWallCollision.collider.isTrigger;
                    bool belowLeftFoot = Physics.SphereCast(BoxBottomLeft, 0.25f, Vector3.up, out leftWallCollision, CD.CeilingOffset + 1f + box.bounds.size.y, GameManager.LM_COLLISIONS_NO_CROSSABLE) && !leftWallCollision.collider.isTrigger;

                    if (belowLeftFoot || wallCollider)
                    {
                        innerDestination = new Vector3(BoxTopLeft.x, topY, 0f);
                        innerPaintType = GM.GetPaintType(innerDestination, 0.5f, 0.5f);
                        ceilingLeftStick = innerPaintType == PaintType.StickyPaint;
                        if (!ceilingLeftStick && shootSticky && GM.Paintable(leftWallCollision.collider))
                        {
                            GM.PaintSpot(innerDestination, PaintType.StickyPaint);
                            ceilingLeftStick = GameManager.IsSticky(GM.GetPaintType(innerDestination, 0.5f, 0.5f));
                        }
                    }
                    else { ceilingLeftStick = false; }
                    if (belowRightFoot || wallCollider)
                    {
                        innerDestination = new Vector3(BoxTopRight.x, topY, 0f);
                        innerPaintType = GM.GetPaintType(innerDestination, 0.5f, 0.5f);
                        ceilingRightStick = innerPaintType == PaintType.StickyPaint;
                        if (!ceilingRightStick && shootSticky && GM.Paintable(rightWallCollision.collider))
                        {
                            GM.PaintSpot(innerDestination, PaintType.StickyPaint);
                            ceilingRightStick = GameManager.IsSticky(GM.GetPaintType(innerDestination, 0.5f, 0.5f));
                        }
                    }
                    else { ceilingRightStick = false; }

                    // On first grabbing the ceiling the fall stops. Unless a corner auto-stick is
                    // running, the player slides away from an edge that lacks sticky ceiling: left
                    // when the right is missing, else right when the left is missing.
                    if (State != PlayerState.StuckToCeiling)
                    {
                        _velocity.y = 0f;
                        Feedback_PlayLand(paint_Ceiling, hitTop.point);
                        State = PlayerState.StuckToCeiling;
                        if (AutoStick) { return; }
                        if (!belowRightFoot || !ceilingRightStick)
                        {
                            _velocity.x = -CD.StuckSpeed;
                            StartAutoStickVoidCoroutine();
                        }
                        else if (!belowLeftFoot || !ceilingLeftStick)
                        {
                            _velocity.x = CD.StuckSpeed;
                            StartAutoStickVoidCoroutine();
                        }
                    }
                    // Returning here keeps paint_Ceiling set while hanging.
                    return;
                }
            }
            // A non-sticky ceiling bumps the player: downward speed of 2, jump disarmed, state
            // Falling. A wall climber only stops moving vertically.
            if (State != PlayerState.StuckToWall)
            {
                if (Velocity.y > 0f) { Feedback_PlayLand(paint_Ceiling, hitTop.point); }
                _velocity.y = -2f;
                canPressJump = false;
                State = PlayerState.Falling;
            }
            else { _velocity.y = 0f; }

            paint_Ceiling = PaintType.None;
        }
        else
        {
            // Losing the ceiling drops a hanging player.
            if (State == PlayerState.StuckToCeiling) { State = PlayerState.Falling; }
            paint_Ceiling = PaintType.None; ceilingCollider = null;
        }
    }

    /// <summary>
    /// Kills the player when the two colliders' moving objects close in. Grounded or hanging, that
    /// means the first moving up or the second moving down. On a wall it means the first moving
    /// right or the second moving left. It returns true when a death happened.
    /// </summary>
    bool CheckCrushing(Collider c1, Collider c2)
    {
        switch (State)
        {
            case PlayerState.Grounded:
            case PlayerState.StuckToCeiling:
                if (c1 && c2)
                {
                    MovingObject mobj = c1.GetComponentInParent<MovingObject>();
                    if (mobj) { if (mobj.Delta.y > 0f) { crushed = true; Die(); return true; } }
                    mobj = c2.GetComponentInParent<MovingObject>();
                    if (mobj) { if (mobj.Delta.y < 0f) { crushed = true; Die(); return true; } }
                }
                break;
            case PlayerState.StuckToWall:
                if (c1 && c2)
                {
                    MovingObject mobj = c1.GetComponentInParent<MovingObject>();
                    if (mobj) { if (mobj.Delta.x > 0f) { crushed = true; Die(); return true; } }
                    mobj = c2.GetComponentInParent<MovingObject>();
                    if (mobj) { if (mobj.Delta.x < 0f) { crushed = true; Die(); return true; } }
                }
                break;
        }
        return false;
    }
    /// <summary>
    /// Leaving a moving parent while jumping or falling hands on its motion, but only on axes where
    /// the platform moves the same way as the player. The speed added is the frame delta divided by
    /// deltaTime times CD.MovingParentSpeedFactor: moving 0.1 up in a 0.02 s frame adds 5 × factor.
    /// </summary>
    void CheckUnparent()
    {
        float deltaX = transform.parent.position.x - lastParentXY.x;
        float deltaY = transform.parent.position.y - lastParentXY.y;

        if (State == PlayerState.Jumping || State == PlayerState.Falling)
        {
            transform.parent = null;
            if (deltaY != 0f) { if (Velocity.y != 0f) { if (Mathf.Sign(deltaY) == Mathf.Sign(Velocity.y)) { _velocity.y += deltaY * (1f / Time.deltaTime) * CD.MovingParentSpeedFactor; } } }
            if (deltaX != 0f) { if (Velocity.x != 0f) { if (Mathf.Sign(deltaX) == Mathf.Sign(Velocity.x)) { _velocity.x += deltaX * (1f / Time.deltaTime) * CD.MovingParentSpeedFactor; } } }
        }
    }

    /// <summary>
    /// Each power pickup turns the ability on and hides the backpack sprite. It resets the camera
    /// lean and switches the animator to layer 3 for the pickup animation. UnlockControlAfterPower
    /// later reverses the visual part and releases the controls.
    /// </summary>
    public void GetWaterPower()
    {
        sauceMachine.water = true;
        gettingPower = PaintType.Water;
        backpackAnimator.SetBool("Water", true);
        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false;
        PlayerCamera.Instance.AdditionnalOffset = Vector2.zero;
        animator.SetLayerWeight(0, 0f);
        animator.SetLayerWeight(3, 1f);
        animator.SetBool("PowerGet", true);
    }
    public void GetStickyPower()
    {
        sauceMachine.stickyPaint = true;
        gettingPower = PaintType.StickyPaint;
        backpackAnimator.SetBool("Stickink", true);
        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false;
        canonSprite.enabled = false;
        PlayerCamera.Instance.AdditionnalOffset = Vector2.zero;
        animator.SetLayerWeight(0, 0f);
        animator.SetLayerWeight(3, 1f);
        animator.SetBool("PowerGet", true);
    }
    public void GetBouncyPower()
    {
        sauceMachine.bouncyPaint = true;
        gettingPower = PaintType.BouncyPaint;
        backpackAnimator.SetBool("Bouncink", true);
        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = false;
        canonSprite.enabled = false;
        PlayerCamera.Instance.AdditionnalOffset = Vector2.zero;
        animator.SetLayerWeight(0, 0f);
        animator.SetLayerWeight(3, 1f);
        animator.SetBool("PowerGet", true);
    }
    /// <summary>
    /// The reward color is that of the highest power owned: water if no sticky, sticky if no
    /// bouncy, else bouncy. Owning sticky changes one music layer, otherwise the ambiance and
    /// another layer, and the mix is saved.
    /// </summary>
    public void GiveRewardOnPowerGet_Water()
    {
        Essence.AddExplosion(20, spriteRenderer.transform.FindChild("RewardPosition").position, 120, GD.GetPaintColor(!sauceMachine.stickyPaint ? PaintType.Water : !sauceMachine.bouncyPaint ? PaintType.StickyPaint : PaintType.BouncyPaint));
        if (sauceMachine.stickyPaint)
        {
            GM.AudioManager.VolumeFade(MusicLayerID.MUSIC2, GM.AudioManager.levelMusic.normal[2].volume, 0f);
            GM.AudioManager.SaveLayers();
        }
        else
        {
            GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE, GM.AudioManager.levelMusic.ambiance.volume, 2f);
            GM.AudioManager.VolumeFade(MusicLayerID.MUSIC1, GM.AudioManager.levelMusic.normal[1].volume, 0f);
            GM.AudioManager.SaveLayers();
        }
    }
    public void UnlockControlAfterPower()
    {
        gettingPower = PaintType.None;
        GameManager.LockControl = LockControlType.None;
        animator.SetBool("PowerGet", false);
        animator.SetLayerWeight(0, 1f);
        animator.SetLayerWeight(3, 0f);
        backpackAnimator.GetComponentInChildren<SpriteRenderer>().enabled = true;
        canonSprite.enabled = true;
    }

    /// <summary>
    /// Points the gun at the aim-assist target if there is one, else along aimDirection, and moves
    /// the projectile anchor CD.ProjectileAnchor along that direction.
    /// </summary>
    void UpdateGunTransform()
    {
        if (!sauceMachine.water) { return; }
        Vector3 _gunDirection = AimingAssistCollider ? (AimingAssistCollider.transform.position - GunPosition).normalized : aimDirection;

        // Vector3.Angle gives 0 to 180 from up, so the rotation is mirrored by side. Aiming right
        // gives -90 + 90 = 0, aiming left gives 90 + 90 = 180, and aiming straight up gives 90.
        float angle = Vector3.Angle(Vector3.up, _gunDirection);
        GunObject.transform.rotation = _gunDirection.x <= 0f ?
                                Quaternion.AngleAxis(angle + 90f, Vector3.forward) : Quaternion.AngleAxis(-angle + 90f, Vector3.forward);
        GunObject.transform.position = GunPosition;
        gunProjectileAnchor = GunObject.transform.position + _gunDirection * CD.ProjectileAnchor;

        // The aim line and cross show only under a Manual freeze.
        bool isTuto = positionFreeze == PositionFreezeType.Manual;
        gunLine.enabled = isTuto;
        gunCross.enabled = isTuto;
        if (isTuto)
        {
            gunLine.SetPosition(0, GunObject.transform.position);
            gunLine.SetPosition(1, gunLineDestination);
            gunCross.transform.position = gunLineDestination;
            gunLine.material.mainTextureScale = new Vector2(Vector3.Distance(GunObject.transform.position, gunLineDestination) * CD.GunLineScaleFactor, 1f);
            // Scrolls the line texture one unit per second and wraps it at -1.
            gunLine.material.mainTextureOffset = new Vector2(gunLine.material.mainTextureOffset.x - Time.deltaTime, 0f);
            if (gunLine.material.mainTextureOffset.x <= -1f) { gunLine.material.mainTextureOffset = Vector2.zero; }
        }
    }
    /// <summary>
    /// Runs only with water power: picks or drops an aim-assist target along a ray as long as the
    /// camera view is wide, places the reticule and line end, and fires. Aiming at a star trigger
    /// spends stars instead of firing paint.
    /// </summary>
    void UpdateSauceMachine()
    {
        if (!sauceMachine.water || State == PlayerState.Dead) { return; }

        #region Targets & Crosses & OldShot
        RaycastHit targetHit = new RaycastHit();
        // World width of the camera view at the z = 0 plane; a zero width disables targeting.
        float cameraWidth = PlayerCamera.Instance.Camera.ViewportToWorldPoint(new Vector3(1f, 0f, -PlayerCamera.Instance.transform.position.z)).x - PlayerCamera.Instance.Camera.ViewportToWorldPoint(new Vector3(0f, 0f, -PlayerCamera.Instance.transform.position.z)).x;
        bool validTarget = cameraWidth > 0f && Physics.Raycast(GunProjectileAnchor, aimDirection, out targetHit, cameraWidth, GameManager.LM_AIM_OBSTRUCTION) && targetHit.collider.enabled;
        bool targetLocked = false;
        if (validTarget)
        {
            // Only aim-assist, targetable and enemy layers can be locked, only while on screen,
            // and star triggers only while the score is nonzero.
            if (targetHit.collider.gameObject.layer == GameManager.LAYER_AIM_ASSIST || targetHit.collider.gameObject.layer == GameManager.LAYER_TARGETABLE || targetHit.collider.gameObject.layer == GameManager.LAYER_ENEMIES)
            {
                if (GM.IsSphereOnScreen(targetHit.collider.transform.position, targetHit.collider.bounds.extents.x) &&
                    (targetHit.collider.tag != "StarFillTrigger" || GM.StarManager.CurrentScore != 0))
                {
                    if (AimingAssistCollider != targetHit.collider)
                    {
                        AimingAssistCollider = targetHit.collider;
                        reticule.Play(AimingAssistCollider.tag == "StarFillTrigger" ? "TargetOnStar" : "TargetOn");
                    }
                    // Each frame the ray stays on a target restarts the keep-target timer.
                    StopCoroutine("Coroutine_KeepTarget"); StartCoroutine("Coroutine_KeepTarget");
                    targetLocked = true;
                }
            }
        }
        // A target not hit this frame is dropped when it is disabled or outside CD.TargetMaxAngle
        // from the aim. It is also dropped when the keep-target time has run out and the ray no
        // longer hits it, or it is a star trigger with no score.
        if (!targetLocked && AimingAssistCollider)
        {
            if (!AimingAssistCollider.enabled ||
                (!keepTarget && (targetHit.collider != AimingAssistCollider ||
                AimingAssistCollider.tag == "StarFillTrigger" && GM.StarManager.CurrentScore == 0)) ||
                Vector3.Angle(aimDirection, (AimingAssistCollider.transform.position - GunPosition).normalized) >= CD.TargetMaxAngle)
            {
                AimingAssistCollider = null;
            }
        }

        // The line ends on the target, else on whatever the ray hit, else a camera width ahead of
        // the gun.
        if (!AimingAssistCollider) { reticule.Play("Hidden"); }
        if (AimingAssistCollider)
        {
            reticule.transform.position = AimingAssistCollider.bounds.center;
            gunLineDestination = reticule.transform.position;
        }
        else if (targetHit.collider) { gunLineDestination = targetHit.point; }
        else { gunLineDestination = GunPosition + aimDirection * cameraWidth; }
        #endregion

        #region Action Launch
        // Any held shoot button fires when shooting is allowed; holding none resets the star delay
        // to its maximum.
        if (canShoot && shootButtonPressed != null)
        {
            if (!AimingAssistCollider || AimingAssistCollider.tag != "StarFillTrigger")
            {
                shootStarsDelay = CD.StarShootMaxDelay;
                // Shots at a target aim at its bounds center and are handed the target; the
                // SauceMachine may decline to fire, returning null.
                PaintBullet newBullet = sauceMachine.Fire(AimingAssistCollider ? (AimingAssistCollider.bounds.center - GunPosition).normalized : aimDirection, shootButtonPressed);
                if (newBullet)
                {
                    if (AimingAssistCollider) { newBullet.Target = AimingAssistCollider; }
                    newBullet.Sender = gameObject;
                    // A shot fired while riding a geyser ignores that geyser's collider.
                    if (State == PlayerState.OnGeyser) { Physics.IgnoreCollision(newBullet.Collider, currentGeyser); }
                    PlayGunParticles(newBullet.PaintType);

                    // Stores the fired paint as the wall assist, so CheckWall still acts on it for
                    // a short time.
                    remanentAssist = newBullet.PaintType; remanentElapsed = CD.WallRemInputDelay;
                }
            }
            else if (shootButtonPressed == "X" || ((shootButtonPressed == "B" && sauceMachine.stickyPaint) || (shootButtonPressed == "Y" && sauceMachine.bouncyPaint)))
            {
                // Star shots need a button whose power is owned, X always counting, plus the star
                // delay elapsed and a nonzero score.
                if (canShootStars && GM.StarManager.CurrentScore != 0)
                {
                    Essence essence = Essence.Spawn(GunObject.transform.position, true);
                    essence.target = AimingAssistCollider.GetComponentInParent<Rigidbody>();

                    //a value between 1 and 5
                    int count = (1 + (int)((1f - Mathf.InverseLerp(CD.StarShootMinDelay, CD.StarShootMaxDelay, shootStarsDelay)) * 4f));

                    // The count grows as the delay shrinks: at CD.StarShootMaxDelay it is 1 + 0 =
                    // 1, halfway it is 1 + 2 = 3, at CD.StarShootMinDelay it is 1 + 4 = 5.
                    // StarCount is reduced by the value GM.StarManager.Add returns for -count.
                    StarFillTrigger.Instance.StarCount -= GM.StarManager.Add(-count);
                    GM.AudioManager.PlayFX(GD.SoundData.StarCollect);
                    StartCoroutine(Coroutine_ShootStarDelay());
                }
            }
        }
        else { shootStarsDelay = CD.StarShootMaxDelay; }
        #endregion
    }
    /// <summary>
    /// Keeps the newest trail on its anchor; the check on trail skips this once its object is
    /// destroyed.
    /// </summary>
    void UpdateParticles()
    {
        if (trail)
            trail.transform.position = _trailAnchor == TrailAnchor.Top ? BoxMiddleTop : _trailAnchor == TrailAnchor.TopStuck ? BoxMiddleTop + Vector3.up * CD.CeilingOffset
                : _trailAnchor == TrailAnchor.Left ? BoxMiddleLeft : _trailAnchor == TrailAnchor.Right ? BoxMiddleRight : _trailAnchor == TrailAnchor.Middle ? BoxCenter : BoxMiddleBottom;
    }
    /// <summary>
    /// Runs in LateUpdate, after the Animator has updated, so the sprite swapped during a power
    /// pickup is the one drawn.
    /// </summary>
    public void UpdateAnimation()
    {
        if (State == PlayerState.Dead || GameManager.LockControl == LockControlType.FreezeAll || GameManager.LockControl == LockControlType.FreezeAllAndHide) { return; }
        float absoluteVelocityX = Mathf.Abs(Velocity.x);
        float absoluteVelocityY = Mathf.Abs(Velocity.y);
        // Playback speeds up by half the ratio to run speed, using vertical speed on a wall:
        // running at CD.RunSpeed gives 1.5. It stays at 1 on sticky ground or while controls are
        // locked.
        animator.SetFloat("AnimationSpeed", GameManager.LockControl == LockControlType.None && paint_Ground != PaintType.StickyPaint ? 1f + (State == PlayerState.StuckToWall ? absoluteVelocityY / CD.RunSpeed : absoluteVelocityX / CD.RunSpeed) * 0.5f : 1f);

        // The gun animation shows Shoot whenever the SauceMachine reports the held button's shot
        // as available.
        GunObject.Play(SauceMachine.RequestedShootAvailable(shootButtonPressed) ? "Shoot" : "Idle");

        if (gettingPower != PaintType.None)
        {
            switch (gettingPower)
            {
                case PaintType.StickyPaint: spriteRenderer.sprite = CD.PowerGetReskin_Sticky.GetReskinedSprite(spriteRenderer.sprite); break;
                case PaintType.BouncyPaint: spriteRenderer.sprite = CD.PowerGetReskin_Bouncy.GetReskinedSprite(spriteRenderer.sprite); break;
            }
            return;
        }
        else
        {
            switch (State)
            {
                case PlayerState.Jumping:
                    animator.SetFloat("HorizontalVelocity", absoluteVelocityX);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    // Jumping shows the bounce pose when the jump had a direction and the player
                    // now faces the other way.
                    animator.SetBool("Bouncing", jumpOrientation != 0 && jumpOrientation != lastDirection.x);
                    break;
                case PlayerState.Falling:
                    animator.SetFloat("HorizontalVelocity", absoluteVelocityX);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    animator.SetBool("Bouncing", Velocity.y > 0f);
                    break;
                case PlayerState.Grounded:
                    animator.SetFloat("HorizontalVelocity", absoluteVelocityX);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    animator.SetBool("StickyGround", paint_Ground == PaintType.StickyPaint);
                    break;
                case PlayerState.StuckToWall:
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    animator.SetBool("FacingDown", lastDirection.y <= 0f);
                    break;
                case PlayerState.StuckToCeiling:
                    animator.SetFloat("HorizontalVelocity", absoluteVelocityX);
                    break;
                case PlayerState.WallBouncing: case PlayerState.GroundBouncing:
                    animator.SetFloat("HorizontalVelocity", absoluteVelocityX);
                    animator.SetFloat("VerticalVelocity", Velocity.y);
                    break;
            }
        }
    }
    public void PlayAnim(string anim) { animator.Play(anim); }
    public void FreezeAnim(bool freeze) { animator.enabled = !freeze; }
    void OnGUI()
    {
    }

    /// <summary>
    /// Hazards, geysers and wind zones are handled on the first contact frame by forwarding to
    /// OnTriggerStay. Re-entering the trigger on GM's object cancels the out-of-bounds death
    /// countdown.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {
        if (cheatFly || State == PlayerState.Dead) { return; }
        if (col.tag == "Deadly" || col.tag == "WaterGeyser" || col.tag == "NoWind" || col.tag == "Wind" || col.tag == "Laser") { OnTriggerStay(col); }
        else if (col.gameObject == GM.gameObject && !cheatFly)
            StopCoroutine("Coroutine_OutOfBounds");
    }

    public void OnTriggerStay(Collider col)
    {
        if (cheatFly || State == PlayerState.Dead) { return; }

        if (col.tag == "WaterGeyser")
        {
            // Entering a geyser counts as from the bottom when rising or when the feet are more
            // than 1 unit below its top. Otherwise the player arrives on the summit with the bob
            // phase at -π/2. A summit rider who sinks below the summit switches to
            // from-the-bottom.
            if (State != PlayerState.OnGeyser)
            {
                State = PlayerState.OnGeyser;
                currentGeyser = col;

                if (Velocity.y > 0f || BoxMiddleBottom.y < currentGeyser.bounds.max.y - 1f) { geyserfromBottom = true; }
                else { geyserCycleStart = -Mathf.PI / 2f; }
            }
            else if (!geyserfromBottom && !OnGeyserSummit) { geyserfromBottom = true; }
        }
        else if (col.tag == "Deadly")
        {
            // Recording the liquid or chaser changes the death effects and hides the backpack.
            if (col.GetComponent<Liquid>() || col.GetComponent<Chaser>()) { killedByLiquid = col; }
            Die();
        }
        else if (col.tag == "Laser")
        {
            Die();
        }
        else
        {
            // While clinging, an enemy's water bullet stops shooting for CD.NoShootDelay and skips
            // the wind handling.
            if (col.tag == "PaintBullet" && (State == PlayerState.StuckToCeiling || State == PlayerState.StuckToWall))
            {
                if (col.GetComponent<PaintBullet>().PaintType == PaintType.Water && col.GetComponent<PaintBullet>().Sender.tag == "Enemy")
                {
                    StopCoroutine("Coroutine_CantShoot"); StartCoroutine("Coroutine_CantShoot"); return;
                }
            }
            // A NoWind zone clears and blocks wind until it is left.
            if (col.tag == "NoWind") { noWindZone = true; _windZone = null; GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE, GM.AudioManager.levelMusic.ambiance.volume, 1f); }
            else if (col.tag == "Wind" && !noWindZone)
            {
                // Staying in any wind zone cancels a pending leave, so moving between overlapping
                // zones keeps the wind on.
                StopCoroutine("Coroutine_LeaveWind");
                if (_windZone != col)
                {
                    _windZone = col;
                    // Entering a new zone takes its direction and mirrors the wind particles for
                    // wind blowing right.
                    windDirection = Mathf.Sign(_windZone.transform.up.x);
                    if (windDirection > 0)
                    {
                        // Particles are mirrored for wind blowing right.
                        wind_particles.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.up) * CD.ParticlesWind.transform.localRotation;
                    }
                    else { wind_particles.transform.localRotation = CD.ParticlesWind.transform.localRotation; }
                    GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE, 1f, 0.5f);
                }
            }
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (cheatFly || State == PlayerState.Dead) { return; }
        // Leaving the trigger on GM's object starts a 0.5 s countdown to death.
        if (col.gameObject == GM.gameObject && !cheatFly)
            StartCoroutine("Coroutine_OutOfBounds");
        else if (col.tag == "WaterGeyser")
        {
            // Leaving a geyser from the bottom launches the player with CD.GeyserOutImpulse unless
            // already jumping; leaving from the summit just falls.
            if (geyserfromBottom)
            {
                if (State != PlayerState.Jumping)
                {
                    _velocity.y = CD.GeyserOutImpulse;
                    State = PlayerState.Jumping;
                    canPressJump = false;
                }
            }
            else { State = PlayerState.Falling; }
        }
        else if (col.tag == "NoWind") { noWindZone = false; }
        else if (col.tag == "Wind" && !noWindZone && _windZone == col)
        {
            // Wind is cleared at the end of the frame, giving another zone's stay event time to
            // cancel it.
            StopCoroutine("Coroutine_LeaveWind");
            StartCoroutine("Coroutine_LeaveWind");
        }
    }

    /// <summary>
    /// Each checkpoint reached becomes the respawn point and facing for ManualReset.
    /// </summary>
    public void OnCheckpoint(Checkpoint checkpoint)
    {
        lastCheckpoint = checkpoint;
        initialPosition = checkpoint.PlayerPosition;
        initialDirection = checkpoint.transform.right;
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Every frame, a change of stick direction along the movement axis (vertical on a wall) resets
    /// sprint to 1, as does being airborne in wind. Otherwise holding a direction raises it by
    /// CD.SprintAcceleration per second up to CD.SprintFactor, and releasing lowers it back to 1.
    /// </summary>
    IEnumerator Coroutine_SprintFactor()
    {
        while (true)
        {
            bool stuckToWall = State == PlayerState.StuckToWall;
            if (stuckToWall ? leftJoystickAxis.y != 0f && oldLeftJoyDir.y != leftJoystickSign.y : leftJoystickAxis.x != 0f && oldLeftJoyDir.x != leftJoystickSign.x)
            {
                _sprintFactor = 1f;
            }
            else if (State != PlayerState.Grounded && !stuckToWall && State != PlayerState.StuckToCeiling && OnWind) { _sprintFactor = 1f; }
            else
            {
                _sprintFactor = (stuckToWall ? leftJoystickAxis.y != 0f : leftJoystickAxis.x != 0f) ? Mathf.Min(_sprintFactor + Time.deltaTime * CD.SprintAcceleration, CD.SprintFactor) : Mathf.Max(_sprintFactor - Time.deltaTime * CD.SprintAcceleration, 1f);
            }
            yield return null;
        }
    }
    IEnumerator Coroutine_LeaveWind()
    {
        yield return new WaitForEndOfFrame();
        _windZone = null;
        GM.AudioManager.VolumeFade(MusicLayerID.AMBIANCE, GM.AudioManager.levelMusic.ambiance.volume, 1f);
    }
    /// <summary>
    /// The whole death lasts CD.DeathDelay: after DeathDelay - 0.5 s a 0.5 s fade runs, and once
    /// the fade ends the game is reset.
    /// </summary>
    IEnumerator Coroutine_StateDead()
    {
        //Play transition
        PlayerCamera.Instance.PlayDeathEffect();
        yield return new WaitForSeconds(CD.DeathDelay - 0.5f);
        HUD.Instance.ScreenFadeOut(0.5f);
        while(HUD.Instance.Fading) { yield return null; }
        GM.ResetGame();
    }
    IEnumerator Coroutine_OutOfBounds()
    {
        yield return new WaitForSeconds(0.5f);
        Die();
    }
    /// <summary>
    /// Coyote time: a jump stays possible for CD.JumpNoGroundDelay after falling off.
    /// </summary>
    IEnumerator Coroutine_JumpNoGround()
    {
        yield return new WaitForSeconds(CD.JumpNoGroundDelay);
        canJumpOutOfground = false;
    }
    /// <summary>
    /// While riding, an idle stick or Manual freeze eases the player toward the geyser's center. At
    /// the summit the height bobs as top - 0.5 + 0.25 × sin(4t). Below the summit t is held at
    /// geyserCycleStart / 4, so a phase of -π/2 starts the bob at its lowest point, top - 0.75.
    /// </summary>
    IEnumerator Coroutine_OnGeyser()
    {
        float elapsedTime = 0f;
        while (true)
        {
            // A geyser that gets disabled drops its rider.
            if (State == PlayerState.OnGeyser && !currentGeyser.enabled) { State = PlayerState.Falling; }
            if (State == PlayerState.OnGeyser)
            {
                if (leftJoystickAxis.x == 0f || positionFreeze == PositionFreezeType.Manual) { transform.position = new Vector3(Mathf.Lerp(transform.position.x, currentGeyser.bounds.center.x, Time.deltaTime * 2f), transform.position.y, 0f); }
                if (OnGeyserSummit)
                {
                    elapsedTime += Time.deltaTime;
                    transform.position = new Vector3(transform.position.x + Velocity.x * Time.deltaTime, currentGeyser.bounds.max.y - 0.5f + Mathf.Sin(elapsedTime * 4f) * 0.25f, 0f);
                }
                else { elapsedTime = geyserCycleStart / 4f; }
            }
            yield return null;
        }
    }
    /// <summary>
    /// Both auto-stick timers are started by name so a restart replaces the running one; the corner
    /// one lasts CD.NoStickDelay, the void one CD.NoStickDelay_Short.
    /// </summary>
    public void StartAutoStickCornerCoroutine()
    {
        StopCoroutine("Coroutine_AutoStickCorner");
        StartCoroutine("Coroutine_AutoStickCorner", CD.NoStickDelay);
    }
    public void StartAutoStickVoidCoroutine()
    {
        StopCoroutine("Coroutine_AutoStickVoid");
        StartCoroutine("Coroutine_AutoStickVoid", CD.NoStickDelay_Short);
    }
    IEnumerator Coroutine_AutoStickCorner(float delay)
    {
        autoStickCorner = true;
        StartCoroutine(Coroutine_AutoStick_JumpDisable());
        yield return new WaitForSeconds(delay);
        autoStickCorner = false;
    }
    IEnumerator Coroutine_AutoStickVoid(float delay)
    {
        autoStickVoid = true;
        yield return new WaitForSeconds(delay);
        autoStickVoid = false;
    }
    /// <summary>
    /// Disarms jumping every frame while the corner auto-stick lasts.
    /// </summary>
    IEnumerator Coroutine_AutoStick_JumpDisable()
    {
        while (autoStickCorner)
        {
            canPressJump = false;
            yield return null;
        }
    }
    IEnumerator Coroutine_CantShoot()
    {
        canShoot = false;
        yield return new WaitForSeconds(CD.NoShootDelay);
        canShoot = true;
    }
    IEnumerator Coroutine_KeepTarget()
    {
        keepTarget = true;
        yield return new WaitForSeconds(CD.KeepTargetDelay);
        keepTarget = false;
    }
    /// <summary>
    /// bounceControl rises linearly from 0 to 1 over the delay: with a 0.5 s delay it is 0.5 after
    /// 0.25 s.
    /// </summary>
    IEnumerator Coroutine_Bounce(float bounceDelay)
    {
        float bounceCtrlElapsedTime = bounceDelay;
        while (bounceCtrlElapsedTime > 0f)
        {
            bounceCtrlElapsedTime -= Time.deltaTime;
            bounceControl = 1f - (bounceCtrlElapsedTime / bounceDelay);
            yield return null;
        }
        bounceControl = 1f;
        if (State == PlayerState.GroundBouncing || State == PlayerState.WallBouncing) { State = PlayerState.Falling; }
    }
    /// <summary>
    /// Paints sticky paint 1 unit ahead of the feet every CD.FireDelayMin while grounded with B and
    /// sticky power, the stick pushed sideways, and the aim at least 110° from up, that is,
    /// pointing down and forward.
    /// </summary>
    IEnumerator Coroutine_AutoStickyPaintOnGround()
    {
        while (true)
        {
            while (State != PlayerState.Grounded || shootButtonPressed != "B" || !sauceMachine.stickyPaint || (leftJoystickAxis.x == 0f || Vector3.Angle(aimDirection, Vector3.up) < 110f)) { yield return null; }
            GM.PaintSpot(BoxMiddleBottom + Vector3.right * leftJoystickSign.x, PaintType.StickyPaint);
            yield return new WaitForSeconds(CD.FireDelayMin);
        }
    }
    /// <summary>
    /// Blocks star shots for the current delay, then shortens the next delay by
    /// CD.StarShootDelayDecrease, not below the minimum.
    /// </summary>
    IEnumerator Coroutine_ShootStarDelay()
    {
        canShootStars = false;
        yield return new WaitForSeconds(shootStarsDelay);
        shootStarsDelay = Mathf.Max(shootStarsDelay - CD.StarShootDelayDecrease, CD.StarShootMinDelay);
        canShootStars = true;
    }
    IEnumerator Coroutine_GeyserParticles()
    {
        while (true)
        {
            while (State != PlayerState.OnGeyser) { yield return null; }
            PlayWaterGeyserParticles();
            yield return new WaitForSeconds(0.2f);
        }
    }
    IEnumerator Coroutine_WallScratchParticles()
    {
        while (true)
        {
            // Plays scratch particles on the wall side every 0.1 s while airborne and touching a
            // wall, in the wall's paint color if it has one.
            while (!TouchesWall || !(State == PlayerState.Falling || State == PlayerState.GroundBouncing || State == PlayerState.Jumping || State == PlayerState.WallBouncing)) { yield return null; }
            PlayScratchOnPaintParticles(paint_Wall, BoxCenter - onWall * box.bounds.extents.x * Vector3.right);
            yield return new WaitForSeconds(0.1f);
        }
    }
    IEnumerator Coroutine_WindParticles()
    {
        while (true)
        {
            wind_particles_em.enabled = OnWind;
            wind_particles.transform.position = BoxMiddleTop;
            yield return null;
        }
    }

    public void Feedback_ShakeCamera()
    {
        PlayerCamera.Instance.Shake(CD.PowerShakeParameters);
    }
    /// <summary>
    /// Paint colors the footstep; unpainted ground chooses metal for Grid or crossable surfaces, a
    /// NoPaint variant, or the default.
    /// </summary>
    public void Feedback_PlayFootStep()
    {
        if (GameManager.LockControl == LockControlType.NoInputs) { return; }
        if (paint_Ground != PaintType.None)
        {
            ParticleSystem ps = GD.FeedbackData.PlayerFootStep_Paint.Play(transform.position, transform.parent);
            if (!ps) { return; }
            ps.startColor = GD.GetPaintColor(paint_Ground);
        }
        else if (groundCollider)
        {
            if (groundCollider.tag == "Grid" || groundCollider.gameObject.layer == GameManager.LAYER_CROSSABLE)
            {
                GD.FeedbackData.PlayerFootStep_Metal.Play(transform.position, transform.parent);
            }
            else if (groundCollider.tag == "NoPaint")
            {
                GD.FeedbackData.PlayerFootStep_NoPaint.Play(transform.position, transform.parent);
            }
            else
            {
                GD.FeedbackData.PlayerFootStep.Play(transform.position, transform.parent);
            }
        }
    }
    /// <summary>
    /// No landing effect while controls are locked; effects attach to the ceiling when one is
    /// touched, else to the player's parent.
    /// </summary>
    public void Feedback_PlayLand(PaintType paintType, Vector3 position)
    {
        if (GameManager.LockControl != LockControlType.None) { return; }
        if (paintType != PaintType.None)
        {
            ParticleSystem ps = GD.FeedbackData.PlayerLand_Paint.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
            if (!ps) { return; }
            ps.startColor = GD.GetPaintColor(paintType);
        }
        else
        {
            if (groundCollider)
            {
                if (groundCollider.tag == "Grid" || groundCollider.gameObject.layer == GameManager.LAYER_CROSSABLE) { GD.FeedbackData.PlayerLand_Metal.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent); return; }
            }
            GD.FeedbackData.PlayerLand.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
        }
    }
    /// <summary>
    /// The sound always plays. While Falling only a bouncy jump goes on to spawn a trail, which
    /// lives for 1 s. Painted jumps tint the trail and burst the particle trail for 0.2 s; the
    /// burst particles are suppressed right after landing.
    /// </summary>
    public void Feedback_PlayJump(PaintType paintType, Vector3 position)
    {
		if (paintType == PaintType.BouncyPaint) { CD.BounceSound.Setup(audioSource, 0); }
		else { CD.JumpSound.Setup(audioSource, 0); }

        if (State == PlayerState.Falling && paintType != PaintType.BouncyPaint) { return; }
        trail = (Instantiate(CD.Trail) as GameObject).GetComponent<Animator>();
        if (paintType != PaintType.None)
        {
            if (canPlayJumpFeedback)
            {
                ParticleSystem ps = GD.FeedbackData.PlayerJump_FromPaint.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
                if (ps) { ps.startColor = GD.GetPaintColor(paintType); }
            }

            trail.GetComponent<Renderer>().materials[0].color = GD.GetPaintColor(paintType);
            trail.transform.position = _trailAnchor == TrailAnchor.Top ? BoxMiddleTop : _trailAnchor == TrailAnchor.TopStuck ? BoxMiddleTop + Vector3.up * CD.CeilingOffset
                : _trailAnchor == TrailAnchor.Left ? BoxMiddleLeft : _trailAnchor == TrailAnchor.Right ? BoxMiddleRight : _trailAnchor == TrailAnchor.Middle ? BoxCenter : BoxMiddleBottom;
            // Sticky and bouncy jumps use the big trail animation, other paint the small one.
            trail.Play(paintType == PaintType.StickyPaint || paintType == PaintType.BouncyPaint ? "Jump" : "JumpSmall");
            Destroy(trail.gameObject, 1f);

            particleTrail.startColor = GD.GetPaintColor(paintType);
            particleTrail.transform.position = trail.transform.position;
            StopCoroutine("Coroutine_ActivateParticleTrail"); StartCoroutine("Coroutine_ActivateParticleTrail");
        }
        else
        {
            if (canPlayJumpFeedback)
            {
                GD.FeedbackData.PlayerJump_NoPaint.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
            }
            trail.GetComponent<Renderer>().materials[0].color = CD.TrailAirColor;
            trail.transform.position = BoxMiddleBottom;
            trail.Play("JumpSmall");
            Destroy(trail.gameObject, 1f);
        }
    }
    IEnumerator Coroutine_ActivateParticleTrail()
    {
        particleTrail_em.enabled = true;
        yield return new WaitForSeconds(0.2f);
        particleTrail_em.enabled = false;
    }
    IEnumerator Coroutine_CanPlayJumpFeedback()
    {
        canPlayJumpFeedback = false;
        yield return new WaitForSeconds(0.1f);
        canPlayJumpFeedback = true;
    }
    public void Feedback_PlayDrift(PaintType paintType, Vector3 position)
    {
        if (paintType != PaintType.None)
        {
            ParticleSystem ps = GD.FeedbackData.PlayerDrift_Paint.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
            if (!ps) { return; }
            ps.startColor = GD.GetPaintColor(paintType);
        }
        else
        {
            GD.FeedbackData.PlayerDrift.Play(position, ceilingCollider ? ceilingCollider.transform : transform.parent);
        }
    }
    public void Feedback_PlayPaddle()
    {
        if (GameManager.LockControl != LockControlType.None) { return; }
        // The paint of the surface the player is on picks the color; unpainted surfaces make no
        // effect.
        PaintType surfacePaint = State == PlayerState.StuckToWall ? paint_Wall : State == PlayerState.Grounded ? paint_Ground : paint_Ceiling;
        if (surfacePaint != PaintType.None)
        {
            ParticleSystem ps = GD.FeedbackData.PlayerPaddle.Play(State == PlayerState.StuckToWall ? (BoxCenter - (onWall * box.bounds.extents.x * Vector3.right)) : (State == PlayerState.Grounded ? transform.position : BoxMiddleTop + Vector3.up * CD.CeilingOffset), transform.parent);
            if (!ps) { return; }
            ps.startColor = GD.GetPaintColor(surfacePaint);
        }
    }

    public void PlayScratchParticles(Vector3 position)
    {
        ParticleSystem scratch = Instantiate(CD.ParticlesPlayerScratch, position, Quaternion.identity) as ParticleSystem;
        // Unparented players touching a wall attach the scratch to the wall, so it moves with it;
        // each scratch is destroyed after its duration plus lifetime plus 0.1 s.
        scratch.transform.parent = transform.parent == null && TouchesWall ?
            wallCollider.transform : transform.parent;
        Destroy(scratch.gameObject, scratch.duration + scratch.startLifetime + 0.1f);
    }

    public void PlayScratchOnPaintParticles(PaintType paintType, Vector3 position)
    {
        if (paintType == PaintType.None) { PlayScratchParticles(position); return; }
        ParticleSystem scratch = Instantiate(CD.ParticlesPlayerScratchPaint, position, Quaternion.identity) as ParticleSystem;
        scratch.startColor = GD.GetPaintColor(paintType);
        scratch.transform.parent = transform.parent == null && TouchesWall ?
            wallCollider.transform : transform.parent;
        Destroy(scratch.gameObject, scratch.duration + scratch.startLifetime + 0.1f);
    }

    public ParticleSystem PlayWaterGeyserParticles()
    {
        // Spawned on the side the player aims toward and parented to the player.
        ParticleSystem geyser = Instantiate(CD.ParticlesWaterGeyser, aimDirection.x > 0f ? BoxMiddleRight : BoxMiddleLeft, Quaternion.identity) as ParticleSystem;
        geyser.transform.parent = transform;
        Destroy(geyser.gameObject, geyser.duration + geyser.startLifetime + 0.1f);
        return geyser;
    }

    public void PlayGunParticles(PaintType paintType)
    {
        ParticleSystem gunParticles = GD.FeedbackData.PlayerGunShot.Play(gunProjectileAnchor, transform);
        if (!gunParticles) { return; }
        // Water shots swap the gun particles' material; other paint only tints them.
        if (paintType == PaintType.Water) { gunParticles.GetComponent<Renderer>().material = GD.WaterBulletMaterial; }
        else { gunParticles.startColor = GD.GetPaintColor(paintType); }
    }
    #endregion
}
