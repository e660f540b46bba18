/*
 * A flying enemy built on Sentinel that takes its tuning values from GameActor.GD.FlyData and,
 * while attacking, steers each frame toward the player's current or remembered position.
 * ComputeDirectionAndSpeed is the core: it refreshes a target point, turns direction toward or
 * away from it, and eases the rigidbody velocity, optionally along noisedDirection, which
 * CoroutineNoiseVector swings around direction on a sine wave. CheckBackToIdle records a trail of
 * player positions while sight is lost, so the fly can follow it. Collisions pause steering for
 * FlyBounceDuration through canMove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Fly : Sentinel {
    /// <summary>
    /// Chooses the target in ComputeDirectionAndSpeed: toward lastPlayerPosition, away from it, or
    /// straight back to initialPosition.
    /// </summary>
    public enum FlyMoveType : int { TargetPlayer, AwayFromPlayer, ToInitPos };


    #region "Movement and animation variables"
    // General variables
    protected Vector3 lastPlayerPosition;
    /// <summary>
    /// Value of playerOnSight at the previous CheckBackToIdle call, used to detect when sight is
    /// gained or lost.
    /// </summary>
    protected bool playerWasOnSight;
    /// <summary>
    /// Unit vector equal to direction rotated by a sine-varying angle; used for velocity only when
    /// noise is requested.
    /// </summary>
    protected Vector3 noisedDirection;
    /// <summary>
    /// Trail of player positions sampled every 0.5 s while out of sight; created in Start, which
    /// must run before ComputeDirectionAndSpeed reads its Count.
    /// </summary>
    Queue<Vector3> playerPositions;
    #endregion



    #region "Fly's properties"
    protected override float Get_MoveSpeed() { return GameActor.GD.FlyData.MoveSpeed; }
    protected override float Get_MoveSpeed_Idle() { return GameActor.GD.FlyData.MoveSpeed_Idle; }

    protected override int Get_CollectableCount() { return GameActor.GD.FlyData.CollectableCount; }
    protected override int Get_Life() { return GameActor.GD.FlyData.Life; }

    protected override float Get_VoidDetectionOffset() { return GameActor.GD.FlyData.VoidDetectionOffset; }
    protected override float Get_VoidDetectionOffset_Idle() { return GameActor.GD.FlyData.VoidDetectionOffset_Idle; }

    protected override float Get_BackToIdleDelay() { return GameActor.GD.FlyData.BackToIdleDelay; }

    protected override SoundEffect Get_SoundEffect_Detect() { return GameActor.GD.FlyData.SoundEffect_Detect; }
    protected override SoundEffect Get_SoundEffect_Attack() { return GameActor.GD.FlyData.SoundEffect_Attack; }

    protected override ReskinData Get_ReskinData() { return GameActor.GD.FlyData.WaterproofReskinData; }

    public float FlyBounceSpeed { get { return GameActor.GD.FlyData.FlyBounceSpeed; } }
    public float FlyBounceDuration { get { return GameActor.GD.FlyData.FlyBounceDuration; } }

    public float IdleRadius { get { return GameActor.GD.FlyData.IdleRadius; } }
    public float DirectionLerpCoef { get { return GameActor.GD.FlyData.DirectionLerpCoef; } }
    #endregion



    #region "MonoBehaviour functions"
    public override void ResetActor() {
        base.ResetActor();
        // The noise coroutine is started here as well as in Start so noisedDirection keeps
        // updating after a reset.
        StartCoroutine(CoroutineNoiseVector());
    }

    protected override void Start() {
        base.Start();
        playerPositions = new Queue<Vector3>();
        StartCoroutine(CoroutineNoiseVector());
    }

    protected override void UpdateIdleVelocity() {
        // Not scaled by deltaTime, unlike the attack movement, so the idle blend runs at a fixed
        // rate per frame.
        rigBody.velocity = Vector3.Lerp(rigBody.velocity, direction * MoveSpeed_Idle, bounceControl * SpeedLerpCoef);
    }

    /// <summary>
    /// Idle flies use the base rotation; in any other state the fly turns to watch the player.
    /// </summary>
    protected override void UpdateRotation() {
        if (CurrentState == State.Idle)
            base.UpdateRotation();
        else
            WatchPlayer();
    }
    #endregion



    #region "Coroutines"
    /// <summary>
    /// Runs until stopped from outside, chasing the player with noisy velocity every frame.
    /// </summary>
    protected override IEnumerator Coroutine_Attacking() {
        PlayAnim("Attack_Move");
        while (true) {
            ComputeDirectionAndSpeed(FlyMoveType.TargetPlayer, true);
            yield return null;
        }
    }

    protected virtual void ComputeDirectionAndSpeed(FlyMoveType moveType, bool noise) {
        // Out of sight, once the fly is within 2 units of its aim point it takes the next queued
        // position, walking the player's trail in order.
        if (playerOnSight) {
            // Aim point depends on player state: on a wall, one unit beyond the right or left box
            // middle by the sign of OnWall (OnWall 1 gives BoxMiddleRight + (1,0,0)); on the
            // ceiling, the bottom middle; otherwise the box center.
            lastPlayerPosition = PlayerController.Instance.State == PlayerState.StuckToWall ? (PlayerController.Instance.OnWall > 0 ? PlayerController.Instance.BoxMiddleRight + Vector3.right : PlayerController.Instance.BoxMiddleLeft + Vector3.left) : PlayerController.Instance.State == PlayerState.StuckToCeiling ? PlayerController.Instance.BoxMiddleBottom : PlayerController.Instance.BoxCenter;
        }
        else if (Vector3.Distance(transform.position, lastPlayerPosition) < 2f && playerPositions.Count != 0)
            lastPlayerPosition = playerPositions.Dequeue();

        // canMove is false during a bounce, so velocity is left to the collision response.
        if (canMove) {
            // ToInitPos points straight home; other types blend toward the target offset plus
            // transform.right by DirectionLerpCoef * deltaTime, e.g. coefficient 5 at 60 fps moves
            // about 8% per frame.
            if (moveType == FlyMoveType.ToInitPos)
                direction = (initialPosition - transform.position).normalized;
            else
                direction = Vector3.Lerp(
                    direction,
                    ((moveType == FlyMoveType.AwayFromPlayer ? (transform.position - lastPlayerPosition) : (lastPlayerPosition - transform.position)).normalized
                        + transform.right),    //to add dynamic to movement : the fly will always roll a bit when moving
                    DirectionLerpCoef * Time.deltaTime);

            // The blend and the added right vector aren't unit length; normalizing keeps velocity
            // magnitude at MoveSpeed.
            direction.Normalize();
            // An axis is zeroed while a wall or ground/ceiling is detected, so the fly doesn't
            // push into that surface.
            if (noise) {
                rigBody.velocity = Vector3.Lerp(rigBody.velocity,
                                               new Vector3(wallDetected ? 0f : noisedDirection.x * MoveSpeed,
                                                           groundOrCeilingDetected ? 0f : noisedDirection.y * MoveSpeed, 0f),
                                               bounceControl * SpeedLerpCoef * Time.deltaTime);
            }
            else {
                // Homing speed is capped by remaining distance, so at 0.5 units away with
                // MoveSpeed 3 the target speed is 0.5 and the fly settles.
                float moveSpeed = moveType == FlyMoveType.ToInitPos ? Mathf.Min(Vector3.Distance(transform.position, initialPosition), MoveSpeed) : MoveSpeed;
                rigBody.velocity = Vector3.Lerp(rigBody.velocity,
                                               new Vector3(wallDetected ? 0f : direction.x * moveSpeed,
                                                           groundOrCeilingDetected ? 0f : direction.y * moveSpeed, 0f),
                                               bounceControl * SpeedLerpCoef * Time.deltaTime);
            }
        }
    }

    protected virtual IEnumerator CoroutineNoiseVector() {
        // Random starting phase keeps several flies from wobbling in step.
        float elapsedTime = Random.Range(0f, GameActor.GD.FlyData.NoisePeriod);
        while (true) {
            elapsedTime += Time.deltaTime;
            // Angle is NoiseAngle * sin(2π t / NoisePeriod): at a quarter period it is the full
            // NoiseAngle about z, at half a period zero.
            noisedDirection = Quaternion.AngleAxis(GameActor.GD.FlyData.NoiseAngle * (Mathf.Sin(2 * Mathf.PI * (elapsedTime / GameActor.GD.FlyData.NoisePeriod))), Vector3.forward) * direction;
            noisedDirection.Normalize();
            // Wrapping at one period keeps the sine phase continuous, since sin(2π) equals sin(0).
            if (elapsedTime >= GameActor.GD.FlyData.NoisePeriod)
                elapsedTime = 0;
            yield return null;
        }
    }

    protected void CheckBackToIdle() {
        // Coroutines are started and stopped by name so these string-based StopCoroutine calls can
        // find them.
        if (!playerOnSight && playerWasOnSight) {
            StartCoroutine("Coroutine_BackToIdle");
            StartCoroutine("Coroutine_PlayerPositions");
        }
        else if (playerOnSight && !playerWasOnSight) {
            StopCoroutine("Coroutine_BackToIdle");
            StopCoroutine("Coroutine_PlayerPositions");
        }
        playerWasOnSight = playerOnSight;
    }

    protected override IEnumerator Coroutine_Aiming() {
        // The detection delay applies only when coming from Idle or Glued; afterwards the state
        // switches to Attacking.
        if (previousState == State.Idle || previousState == State.Glued)
            yield return new WaitForSeconds(AfterDetectDelay);
        CurrentState = State.Attacking;
    }

    protected IEnumerator Coroutine_PlayerPositions() {
        // Each loss of sight starts a fresh trail; the first sample arrives after 0.5 s.
        playerPositions.Clear();
        while (true) {
            yield return new WaitForSeconds(0.5f);
            playerPositions.Enqueue(PlayerController.Instance.transform.position);
        }
    }
    #endregion



    #region "Bounce effect"
    protected override void OnCollisionEnter(Collision c) {
        base.OnCollisionEnter(c);
        // Stopping before starting gives every collision a full FlyBounceDuration pause, so
        // repeated hits extend it.
        StopCoroutine("Coroutine_CanMove");
        StartCoroutine("Coroutine_CanMove");
    }

    IEnumerator Coroutine_CanMove() {
        canMove = false;
        yield return new WaitForSeconds(FlyBounceDuration);
        canMove = true;
    }
    #endregion



    #region "Helpers"
    protected override void ComputeIdlePosition() {
        // Idle target is a random point within IdleRadius left or right of the start, at the start
        // height with z forced to 0; direction is measured from the collider center.
        targetIdlePosition = new Vector3(initialPosition.x + Random.Range(-IdleRadius, IdleRadius),
                                         initialPosition.y,
                                         0);
        direction = (targetIdlePosition - GetComponent<Collider>().bounds.center).normalized;
    }
    #endregion
}
