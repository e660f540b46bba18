/*
 * An enemy that turns a canon toward the player and fires anti-water paint. Its stats come from
 * GD.ShooterData through virtual getters, which ShooterWater overrides. Each frame, sight follows
 * the walking direction while idle, and UpdateCanonTransform points the canon along sight and
 * places gunAnchor ahead of the muzzle; while aiming, it also eases sight toward the player.
 * Coroutine_Aiming builds up a lock delay only while grounded and not bouncing, shows the announce
 * particles in its last half second, then switches to Attacking, which fires once and returns to
 * Aiming.
 */
using UnityEngine;
using System.Collections;

public class Shooter : Sentinel
{
	#region Stats
	protected override float Get_MoveSpeed(){ return GD.ShooterData.MoveSpeed; }
	protected override float Get_MoveSpeed_Idle(){ return GD.ShooterData.MoveSpeed_Idle; }
	protected override int Get_CollectableCount(){ return GD.ShooterData.CollectableCount; }
	protected override int Get_Life(){ return GD.ShooterData.Life; }
	protected override float Get_VoidDetectionOffset(){ return GD.ShooterData.VoidDetectionOffset; }
	protected override float Get_VoidDetectionOffset_Idle(){ return GD.ShooterData.VoidDetectionOffset_Idle; }
	
	/// <summary>
	/// These getters are virtual, unlike LockDelay and ProjectileOffset, which always read
	/// ShooterData.
	/// </summary>
	public float ProjectileVelocity { get{ return Get_ProjectileVelocity(); } }
	protected virtual float Get_ProjectileVelocity(){ return GD.ShooterData.ProjectileVelocity; }
	public float AimAccuracy { get{ return Get_AimAccuracy(); } }
	protected virtual float Get_AimAccuracy(){ return GD.ShooterData.AimAccuracy; }
	public float LockDelay { get{ return GD.ShooterData.LockDelay; } }
	public float ShootDelay { get{ return Get_ShootDelay(); } }
	protected virtual float Get_ShootDelay(){ return GD.ShooterData.ShootDelay; }
	public GameObject PrefabCanon { get{ return Get_PrefabCanon(); } }
	protected virtual GameObject Get_PrefabCanon(){ return GD.ShooterData.PrefabCanon; }
	
	protected override Feedback Get_Feedback_Gallop(){ return GD.ShooterData.Feedback_Gallop; }
	protected override Feedback Get_Feedback_GallopPaint(){ return GD.ShooterData.Feedback_GallopPaint; }
	
	protected override SoundEffect Get_SoundEffect_Detect(){ return GD.ShooterData.SoundEffect_Detect; }
	protected override SoundEffect Get_SoundEffect_Attack(){ return GD.ShooterData.SoundEffect_Attack; }
	
	protected override ReskinData Get_ReskinData(){ return GD.ShooterData.WaterproofReskinData; }
	
	public float ProjectileOffset{ get{ return GD.ShooterData.ProjectileOffset; } }
	public float PlayerMinDistance{ get{ return GD.ShooterData.PlayerMinDistance; } }
	
	#endregion

	private Transform gunPosition;
	protected GameObject canon;
	protected Vector3 sight, gunAnchor;
	private ParticleSystem announce;
	ParticleSystem.EmissionModule announce_em;
	
	protected override void Start()
	{
		gunPosition = transform.FindChild("GunPosition");
		
		canon = Instantiate(PrefabCanon) as GameObject;
		canon.transform.parent = transform;
        
        announce = (Instantiate(GD.ShooterData.PrefabAnounce, gunPosition.position, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
        announce.transform.parent = gunPosition;
        // EmissionModule is a handle onto the particle system, so setting enabled on this stored
        // copy still affects the system.
        announce_em = announce.emission;
        
        // Running this here places the canon and gunAnchor before the first Update.
        UpdateCanonTransform();

        base.Start();
	}

    public override void ResetActor()
    {
        base.ResetActor();

        if (NoReset) return;

        announce.Clear();
        announce_em.enabled = false;
        canon.GetComponent<Renderer>().enabled = true;
    }

	protected override void Update()
	{
		if(CurrentState != State.Dead){
			if(CurrentState == State.Idle)
				sight = direction;

			base.Update();
			
			UpdateCanonTransform();
		}
	}
	
	protected override void UpdateRotation()
	{
		if(CurrentState == State.Idle)
			base.UpdateRotation();
		else
			transform.rotation = (direction.x < 0)? Quaternion.identity : Quaternion.AngleAxis(180, Vector3.up);
	}

	/// <summary>
	/// Spawns from gunAnchor, which is refreshed every frame by UpdateCanonTransform, so the shot
	/// starts just ahead of the muzzle along the current sight.
	/// </summary>
	protected void Shoot(PaintType paintType)
	{
        PaintBullet pb = Instantiate(paintType == PaintType.AntiWater? GD.PrefabPaintBullet_Antiwater : GD.PrefabPaintBullet, gunAnchor, Quaternion.identity) as PaintBullet;
        pb.initScale = GD.CanonData.BulletStartScale;
		pb.PaintType = paintType;
		pb.Sender = gameObject;
		pb.Launch(sight, ProjectileVelocity);

        ParticleSystem shot = GD.FeedbackData.PaintGunShot.Play(gunAnchor, transform, true);
        // The shot feedback may return no particle system; then the orientation and color steps
        // are skipped, but the bullet has already been launched.
        if (!shot) return;

        shot.transform.rotation = canon.transform.rotation * shot.transform.rotation;

        if (paintType == PaintType.Water)
            shot.GetComponent<ParticleSystemRenderer>().material = GD.WaterBulletMaterial;
        else
            shot.startColor = GD.GetPaintColor(paintType);
	}
	
	protected override IEnumerator Coroutine_Attacking()
	{
        // A single anti-water shot is fired and the state goes straight back to Aiming, which
        // restarts the lock timer.
        announce_em.enabled = false;
        Shoot(PaintType.AntiWater);
        CurrentState = State.Aiming;

		yield return null;
	}
	
	protected override IEnumerator Coroutine_Aiming()
	{
        float elapsedTime = 0;
        if (previousState == State.Idle || previousState == State.Glued)
        {
            yield return new WaitForSeconds(AfterDetectDelay);
        }

        // The loop ends only once the lock delay has passed and the player is on sight; after the
        // lock, the shooter holds its attack pose until the player is seen again.
        while (!playerOnSight || elapsedTime < LockDelay)
        {
            direction.x = -Mathf.Sign(sight.x);

            if (elapsedTime >= LockDelay)
            {
                PlayAnim(OnGround ? "Attack_Stand" : "Slide");
                announce_em.enabled = false;
            }
            else
            {
                // The timer advances only while grounded with bounceControl equal to 1; otherwise
                // it drops to zero and the warning stops, so the lock must build without
                // interruption.
                if (OnGround && bounceControl == 1)
                    elapsedTime += Time.deltaTime;
                else
                {
                    elapsedTime = 0;
                    announce_em.enabled = false;
                }

                // With a LockDelay of 1.5, the attack feedback and announce particles start once
                // elapsedTime passes 1.0.
                if (!announce_em.enabled && elapsedTime > LockDelay - 0.5f)
                {
                    PlayFeedback_Attack();
                    announce_em.enabled = true;
                }

                // The shooter moves, lerping its x velocity toward Speed, only when it is
                // grounded, no wall or void is detected, the player is on sight and closer than
                // PlayerMinDistance.
                if (OnGround && !wallDetected && !voidDetected && playerOnSight && Vector3.Distance(transform.position, PlayerController.Instance.BoxMiddleBottom) < PlayerMinDistance)
                {
                    PlayAnim(OnGround ? "Attack_Move" : "Slide");
                    rigBody.velocity = new Vector3(Mathf.Lerp(rigBody.velocity.x, Speed, SpeedLerpCoef * Time.deltaTime), rigBody.velocity.y, 0);
                }
                else PlayAnim(OnGround ? "Attack_Stand" : "Slide");
            }
            yield return null;
        }

        CurrentState = State.Attacking;
	}
	
	public override void ReceivePaintBullet (PaintBullet bullet)
	{
        base.ReceivePaintBullet(bullet);
		// BouncyPaint or StickyPaint cancels a warning in progress.
		if (bullet.PaintType == PaintType.BouncyPaint || bullet.PaintType == PaintType.StickyPaint)
        {
            announce.Clear();
            announce_em.enabled = false;
        }
	}

	protected override void Exit_Idle(State newState)
	{
		base.Exit_Idle(newState);
		// On leaving Idle, direction.x takes the sign opposite to sight.x, or the same sign when
		// on a wall.
		direction.x = (OnWall != 0)? Mathf.Sign(sight.x) : -Mathf.Sign(sight.x);
	}

	protected override void Enter_Dead()
	{
		base.Enter_Dead();
		canon.GetComponent<Renderer>().enabled = false;
        announce.Clear();
        announce_em.enabled = false;
	}
    protected override void Enter_StuckToWall()
    {
        base.Enter_StuckToWall();

        announce.Clear();
        announce_em.enabled = false;
    }
    protected override void Enter_StuckToCeiling()
    {
        base.Enter_StuckToCeiling();

        announce.Clear();
        announce_em.enabled = false;
    }

    void UpdateCanonTransform()
	{
		// Vector3.Angle is unsigned (0 to 180), so sight pointing straight up gives a local angle
		// of -90 and horizontal sight gives 0; left and right are mirrored by the parent's 180°
		// turn in UpdateRotation.
		float angle = Vector3.Angle( Vector3.up , sight);
        canon.transform.localRotation = Quaternion.AngleAxis(angle - 90, Vector3.back);
		gunAnchor = gunPosition.position + sight * ProjectileOffset;
		canon.transform.position = gunPosition.position;
		
		if(CurrentState == State.Aiming)
		{
			Vector3 playerDir = (PlayerController.Instance.Capsule.bounds.center - gunPosition.position).normalized;
			// The lerp factor is applied per frame and not scaled by time; an AimAccuracy of 0.1
			// closes 10% of the gap each frame.
			sight = Vector3.Lerp( sight, playerDir, AimAccuracy);
		}
	}
}
