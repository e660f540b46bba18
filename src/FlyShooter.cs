/*
 * A Fly variant that keeps its distance and fires paint bullets instead of chasing. The aim vector
 * sight drives it: it copies direction while idle, is eased toward the player's capsule during
 * Aiming, and sets facing, canon rotation and the bullet spawn point gunAnchor. Aiming holds
 * position for LockDelay of undisturbed time, shows a warning effect in its last half second, then
 * Attacking fires once and returns to Aiming. Start builds the canon and warning effect before
 * base.Start, and several state entries clear that effect.
 */
using UnityEngine;
using System.Collections;

public class FlyShooter : Fly {
    #region "Shooter's properties"
    /// <summary>
    /// Virtual getters let subclasses swap tuning; the public properties always route through them.
    /// </summary>
    protected virtual float Get_ProjectileVelocity() { return GameActor.GD.ShooterData.ProjectileVelocity; }
    public float ProjectileVelocity { get { return Get_ProjectileVelocity(); } }

    protected virtual float Get_AimAccuracy() { return GameActor.GD.ShooterData.AimAccuracy; }
    public float AimAccuracy { get { return Get_AimAccuracy(); } }

    protected virtual float Get_ShootDelay() { return GameActor.GD.ShooterData.ShootDelay; }
    public float ShootDelay { get { return Get_ShootDelay(); } }

    protected virtual GameObject Get_PrefabCanon() {
        return GameActor.GD.ShooterData.PrefabCanon;
    }
    public GameObject PrefabCanon { get { return Get_PrefabCanon(); } }

    public float LockDelay { get { return GameActor.GD.ShooterData.LockDelay; } }
    public float ProjectileOffset { get { return GameActor.GD.ShooterData.ProjectileOffset; } }
    public float PlayerMinDistance { get { return GameActor.GD.ShooterData.PlayerMinDistance; } }

    /// <summary>
    /// Reskin data comes from FlyData, not ShooterData.
    /// </summary>
    protected override ReskinData Get_ReskinData() { return GameActor.GD.FlyData.FlyShooterReskinData_WP; }
    #endregion



    #region "Internal variables"
    Transform gunPosition;
    GameObject canon;
    protected Vector3 sight;
    /// <summary>
    /// gunPosition plus sight * ProjectileOffset, refreshed in UpdateCanonTransform; spawn point
    /// for bullets and the muzzle effect.
    /// </summary>
    protected Vector3 gunAnchor;

    ParticleSystem announce;
    /// <summary>
    /// Cached emission module; toggling enabled turns the warning effect on and off.
    /// </summary>
    ParticleSystem.EmissionModule announce_em;
    #endregion



    protected override void Start() {
        // The following lines need a child named GunPosition.
        gunPosition = transform.FindChild("GunPosition");
        canon = Instantiate(PrefabCanon) as GameObject;
        canon.transform.parent = transform;
        announce = ((GameObject)Instantiate(GameActor.GD.ShooterData.PrefabAnounce, gunPosition.position, Quaternion.identity)).GetComponent<ParticleSystem>();
        announce.transform.parent = gunPosition;
        announce_em = announce.emission;
        UpdateCanonTransform();
        base.Start();
    }

    #region "MonoBehaviour functions"

    public override void ResetActor() {
        base.ResetActor();
        // Shooter-specific visuals are left untouched when NoReset is set.
        if (NoReset)
            return;
        announce.Clear();
        announce_em.enabled = false;
        canon.GetComponent<Renderer>().enabled = true;
    }

    protected override void Update() {
        // A dead shooter skips base.Update too.
        if (CurrentState != State.Dead) {
            // While idle the canon points where the fly is moving.
            if (CurrentState == State.Idle)
                sight = direction;
            base.Update();
            UpdateCanonTransform();
        }
    }

    protected override void UpdateRotation() {
        // sight.x of exactly 0 counts as facing left.
        transform.rotation = sight.x > 0 ? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.up);
    }
    #endregion



    #region "Coroutines"
    /// <summary>
    /// Fires a single shot only if the player is still in sight, then hands back to Aiming.
    /// </summary>
    protected override IEnumerator Coroutine_Attacking() {
        if (playerOnSight)
            Shoot(PaintType.AntiWater);
        CurrentState = State.Aiming;
        yield return null;
    }

    // Function which instanciate a bullet, initializes it, and launch it
    protected void Shoot(PaintType paintType) {
        // AntiWater uses its own prefab; every other paint type shares the standard bullet prefab.
        PaintBullet bullet = Instantiate(paintType == PaintType.AntiWater ? GameActor.GD.PrefabPaintBullet_Antiwater : GameActor.GD.PrefabPaintBullet, gunAnchor, Quaternion.identity) as PaintBullet;
        bullet.initScale = GameActor.GD.CanonData.BulletStartScale;
        bullet.PaintType = paintType;
        bullet.Sender = gameObject;
        bullet.Launch(sight, ProjectileVelocity);

        ParticleSystem shot = GameActor.GD.FeedbackData.PaintGunShot.Play(gunAnchor, transform, true);
        // If no muzzle effect comes back, setup stops here; the bullet is already launched.
        if (!shot) return;
        // Combining rotations points the muzzle effect along the barrel.
        shot.transform.rotation = canon.transform.rotation * shot.transform.rotation;
        if (paintType == PaintType.Water) {
            shot.GetComponent<Renderer>().material = GameActor.GD.WaterBulletMaterial;
        }
        else shot.startColor = GameActor.GD.GetPaintColor(paintType);
    }

    protected override IEnumerator Coroutine_Aiming() {
        float elapsedTime = 0f;
        if (previousState == State.Idle || previousState == State.Glued)
            yield return new WaitForSeconds(AfterDetectDelay);
        PlayAnim("Attack_Move");
        while (elapsedTime < LockDelay) {
            // Keeps a distance band: with PlayerMinDistance 4, 3 units away retreats, 12
            // approaches, 7 leaves steering untouched; out of sight it heads to the last known
            // position.
            if (playerOnSight) {
                if (Vector3.Distance(transform.position, PlayerController.Instance.transform.position) < PlayerMinDistance)
                    ComputeDirectionAndSpeed(FlyMoveType.AwayFromPlayer, false);
                else if (Vector3.Distance(transform.position, PlayerController.Instance.transform.position) > PlayerMinDistance + 6)
                    ComputeDirectionAndSpeed(FlyMoveType.TargetPlayer, false);
            }
            else
                ComputeDirectionAndSpeed(FlyMoveType.TargetPlayer, false);
            // The lock timer advances only while bounceControl is exactly 1; any other value
            // restarts it from zero.
            if (bounceControl == 1.0f)
                elapsedTime += Time.deltaTime;
            else
                elapsedTime = 0f;
            // With LockDelay 2 the warning starts after 1.5 s, playing the attack feedback once,
            // and stops at lock.
            if (elapsedTime >= LockDelay)
                announce_em.enabled = false;
            else if (!announce.emission.enabled && elapsedTime > LockDelay - 0.5f) {
                PlayFeedback_Attack();
                announce_em.enabled = true;
            }
            yield return null;
        }
        CurrentState = State.Attacking;
    }

    /// <summary>
    /// Empty override; the shooter always passes noise false, so noisedDirection isn't needed.
    /// </summary>
    protected override IEnumerator CoroutineNoiseVector() {
        yield return null;
    }
    #endregion


    #region "Death"
    protected override void Enter_Dead() {
        base.Enter_Dead();
        canon.GetComponent<Renderer>().enabled = false;
        announce.Clear();
        announce_em.enabled = false;
    }
    #endregion


    #region "OnStates"
    protected override void Enter_StuckToWall() {
        base.Enter_StuckToWall();
        announce.Clear();
        announce_em.enabled = false;
    }

    protected override void Enter_StuckToCeiling() {
        base.Enter_StuckToCeiling();
        announce.Clear();
        announce_em.enabled = false;
    }
    #endregion

    public override void ReceivePaintBullet(PaintBullet bullet) {
        base.ReceivePaintBullet(bullet);
        // Bouncy or water paint cancels the warning effect.
        if (bullet.PaintType == PaintType.BouncyPaint || bullet.PaintType == PaintType.Water) {
            announce.Clear();
            announce_em.enabled = false;
        }
    }

    #region "Helpers"
    void UpdateCanonTransform() {
        // Vector3.Angle is unsigned, so left and right aims give the same local angle; the body's
        // 180° flip mirrors it. Sight (1,0,0) gives 90, hence no rotation.
        float realAngle = Vector3.Angle(Vector3.up, sight);
        canon.transform.localRotation = Quaternion.AngleAxis(realAngle - 90, Vector3.back);
        // gunAnchor uses sight before this frame's easing.
        gunAnchor = gunPosition.position + sight * ProjectileOffset;
        canon.transform.position = gunPosition.position;
        if (CurrentState == State.Aiming) {
            Vector3 PlayerDir = (PlayerController.Instance.Capsule.bounds.center - gunPosition.position).normalized;
            // AimAccuracy is a per-frame fraction, not scaled by deltaTime: 0.1 closes 10% of the
            // gap each frame.
            sight = Vector3.Lerp(sight, PlayerDir, AimAccuracy);
        }
    }
    #endregion
}
