/*
 * Handles the player's shooting and the paint projectiles. SauceMachine turns a button press into
 * a PaintBullet spawned at the player's gun anchor, and a coroutine gates refiring by counting
 * time only on frames where Fire was called. PaintBullet grows from initScale and flies with
 * optional gravity, steering toward Target for player shots. When it hits level collision it
 * passes the splash point to GM.PaintSpot or GM.PaintWaterRadius. Trigger contacts hand it to
 * splashers, electronic triggers, sentinels, windmills or mucus before Kill destroys it.
 * DirtinkAssist is a one-use object that spawns an Essence and removes itself when a bullet or
 * paint spot reaches it.
 */
using System.Collections;
using UnityEngine;

public class SauceMachine : GameActor
{
	public bool water;
	public bool stickyPaint;
	public bool bouncyPaint;

	/// <summary>
	/// This is the wait between shots. It is set to CD.FireDelayMin on each shot and on every frame
	/// without fire input, and to CD.FireDelayMax by ResetFireDelay.
	/// </summary>
	private float fireDelay;
	/// <summary>
	/// Every Fire call sets this, even a refused one, and the coroutine clears it each frame, so it
	/// means that fire was held this frame.
	/// </summary>
	private bool firingInput;
	private bool _canShoot = true;
	private float fireElapsedTime;
	private ControllerData _cd;

	public ControllerData CD { get { return _cd; } set { _cd = value; } }
	public bool CanShoot { get { return _canShoot; } private set { _canShoot = value; } }

	public override void ResetActor()
	{
		// Stopping all coroutines first keeps a second Coroutine_UpdateFireDelay from running
		// alongside the new one.
		StopAllCoroutines();
		CanShoot = true;
		StartCoroutine(Coroutine_UpdateFireDelay());
	}

	protected override void Start()
	{
		base.Start();
		StartCoroutine(Coroutine_UpdateFireDelay());
	}

	public PaintBullet Fire(Vector3 dir, string button)
	{
		// Set before the CanShoot check, so holding fire during the cooldown still advances it.
		firingInput = true;

		if (!CanShoot)
			return null;

		PaintType type = PaintType.None;

		// B and Y need their paint unlocked; any button other than B, Y or X returns null and
		// leaves CanShoot untouched.
		if (button == "B" && stickyPaint)
		{
			// Send sticky paint bullet
			type = PaintType.StickyPaint;
		}
		else if (button == "Y" && bouncyPaint)
		{
			// Send bouncy paint bullet
			type = PaintType.BouncyPaint;
		}
		else if (button == "X")
		{
			// Send water bullet
			type = PaintType.Water;
		}
		else return null;

		PaintBullet pb = Instantiate(GD.PrefabPaintBullet, PlayerController.Instance.GunProjectileAnchor, GD.PrefabPaintBullet.transform.localRotation) as PaintBullet;
		pb.PaintType = type;
		pb.Launch(dir, CD.BulletVelocity);

		// The shot is consumed here; the coroutine re-enables shooting once fireElapsedTime
		// reaches fireDelay.
		CanShoot = false;
		fireDelay = CD.FireDelayMin;

		return pb;
	}

	private IEnumerator Coroutine_UpdateFireDelay()
	{
		fireDelay = CD.FireDelayMin;
		fireElapsedTime = 0;

		while (true)
		{
			// This runs after the frame's Fire calls. For example, with FireDelayMin at 0.2 and 60
			// fps, about 12 held frames of roughly 0.0167 s each pass before CanShoot returns.
			yield return new WaitForEndOfFrame();

			if (firingInput)
			{
				fireElapsedTime += Time.deltaTime;
				if (fireElapsedTime >= fireDelay)
				{
					CanShoot = true;
					fireElapsedTime = 0f;
				}

				firingInput = false;
			}
			else
			{
				// fireElapsedTime keeps its partial count here, so a later press resumes from it.
				fireDelay = CD.FireDelayMin;
			}
		}
	}

	public bool RequestedShootAvailable(string button)
	{
		return (button == "B" && stickyPaint) || (button == "Y" && bouncyPaint) || (button == "X" && water);
	}

	public void ResetFireDelay()
	{
		// The next shot then waits for FireDelayMax of held fire; releasing fire for one frame
		// drops the wait back to CD.FireDelayMin.
		fireDelay = CD.FireDelayMax;
		fireElapsedTime = 0;
		CanShoot = false;
	}
}

public class DirtinkAssist : GameActor
{
	/// <summary>
	/// This stops a second Use from spawning another Essence before the deferred Destroy takes
	/// effect at the end of the frame.
	/// </summary>
	private bool used = false;
	
	ParticleSystem particles;
	ParticleSystem.EmissionModule particles_em;

	public override void ResetActor()
	{
		Destroy(gameObject);
	}

	protected override void Start()
	{
		base.Start();

		particles = GetComponent<ParticleSystem>();
		particles_em = particles.emission;
		StartCoroutine(Coroutine_FX());
	}

	public void Use()
	{
		if (!used)
		{
			used = true;
			Essence.Spawn(transform.position, false);
			Destroy(gameObject);
		}
	}

	IEnumerator Coroutine_FX()
	{
		// A random start delay staggers instances, so their bursts don't line up.
		yield return new WaitForSeconds(Random.Range(0f, 0.25f));

		particles_em.enabled = true;

		while (true)
		{
			// The integer Range excludes its max, so this picks 0 to 2: one chance in three every
			// 0.25 s to restart the burst.
			if (Random.Range(0, 3) == 2)
			{
				particles.Clear();
				particles.Play();
			}
			yield return new WaitForSeconds(0.25f);
		}
	}
}

/// <summary>
/// Pairs a position with a paint type; GameManager queues these in spotsToPaint and drains them in
/// PaintWaitingSpots.
/// </summary>
public class PaintSpot
{
	public Vector3 position;
	public PaintType paintType;

	public PaintSpot(Vector3 p, PaintType t)
	{
		position = p;
		paintType = t;
	}
}

public class PaintBullet : GameActor
{
	public float initScale = 0.1f;
	public float gravity = 10.0f;
	public bool useGravity = true;

	private Vector3 velocityVector;
	private float baseVelocity;
	private Vector3 direction;
	private float elapsedTime;
	private float targetScale;
	private PaintType _paintType = PaintType.None;

	/// <summary>
	/// This is the full trail lifetime, read from the trail when PaintType is set; Update ramps the
	/// live lifetime from 0 up to it during growth.
	/// </summary>
	private float targetTrailTime;
	private Collider target;
	/// <summary>
	/// For this many seconds after spawn, trigger contacts only react to Liquid or Chaser barriers.
	/// </summary>
	private float _noTriggerDelay;
	private bool senderIsPlayer = false;
	private GameObject sender;

	private SpriteRenderer spriteRenderer;
	private int dropId;

	ParticleSystem trailParticles;
	Collider colliderComponent;
	Collider lastCollided;
	float outOfScreenElapsedTime;

	public float TargetTrailTime { get { return targetTrailTime; } set { targetTrailTime = value; } }
	public Collider Target { get { return target; } set { target = value; } }
	public float NoTriggerDelay { get { return _noTriggerDelay; } set { _noTriggerDelay = value; } }
	/// <summary>
	/// Disables physics contact between this bullet and every collider of the sender that is
	/// enabled at that moment. It relies on colliderComponent, which Awake fills during
	/// Instantiate.
	/// </summary>
	public GameObject Sender
	{
		get { return sender; }
		set
		{
			sender = value;

			if (sender)
			{
				senderIsPlayer = sender == PlayerController.Instance.gameObject;

				Collider[] cols = sender.GetComponentsInChildren<Collider>();
				foreach (Collider col in cols)
				{
					if (col.enabled)
						Physics.IgnoreCollision(colliderComponent, col);
				}
			}
		}
	}

	public Vector3 Direction
	{
		get
		{
			// Includes gravity's effect, so it can differ from the launch direction kept in
			// direction.
			return velocityVector.normalized;
		}
	}

	public PaintType PaintType
	{
		get { return _paintType; }
		// Also caches spriteRenderer, which PlayImpactFx reads. AntiWater skips the trail setup,
		// so trailParticles stays null and the trail checks in Update and UpdateAngle skip it.
		set
		{
			_paintType = value;

			spriteRenderer = GetComponent<SpriteRenderer>();
			if (_paintType != PaintType.AntiWater)
			{
				trailParticles = transform.GetChild(0).GetComponent<ParticleSystem>();
				targetTrailTime = trailParticles.startLifetime;
				// The lifetime starts at 0, so the trail grows with the bullet.
				trailParticles.startLifetime = 0f;
				trailParticles.startSize = transform.localScale.x;

				if (_paintType == PaintType.Water)
				{
					trailParticles.GetComponent<ParticleSystemRenderer>().material = GD.WaterBulletTrailMaterial;
					spriteRenderer.sprite = GD.WaterBulletSprite;
				}
				else
				{
					spriteRenderer.color = GD.GetPaintColor(_paintType);
					trailParticles.startColor = spriteRenderer.color;

					if (_paintType == PaintType.Blood)
						targetTrailTime += Random.Range(0.02f, 0.06f);
					else if (PaintType == PaintType.BloodPlayer)
						targetTrailTime += Random.Range(0.05f, 0.1f);
				}
			}
		}
	}

	public int DropId { get { return dropId; } set { dropId = value; } }
	public Collider Collider { get { return colliderComponent; } }

	public override void ResetActor()
	{
		colliderComponent.enabled = false;
		Destroy(gameObject);
	}

	/// <summary>
	/// The direction is kept apart from the velocity so that UpdatePosition can rebuild the speed
	/// each frame.
	/// </summary>
	public void Launch(Vector3 dir, float vel)
	{
		baseVelocity = vel;

		direction = dir;
		velocityVector = direction * baseVelocity;

		UpdateAngle();
	}

	void Awake()
	{
		// Cache components getter
		colliderComponent = GetComponent<Collider>();
	}

	protected override void Start()
	{
		base.Start();

		// The prefab's scale becomes the target and the bullet starts at initScale. For example,
		// with initScale 0.1 and target 1, at 0.1 s growFactor is 0.5, so the scale is 0.55 and
		// the trail lifetime is half of targetTrailTime.
		targetScale = transform.localScale.x;
		transform.localScale = Vector3.one * initScale;
	}

	void Update()
	{
		// If out of level bounds or player is locked, kill bullet
		if (!GM.Collider.bounds.Intersects(colliderComponent.bounds) || (GameManager.LockControl != LockControlType.None && senderIsPlayer))
		{
			colliderComponent.enabled = false;
			Destroy(gameObject);
			return;
		}

		elapsedTime += Time.deltaTime;

		// Steering runs before the move, so a new direction applies this frame.
		UpdateTargeting();

		float growTime = 0.2f;
		float growFactor = Mathf.Min(elapsedTime / growTime, 1.0f);
		float scale = Mathf.Lerp(initScale, targetScale, growFactor);

		transform.localScale = Vector3.one * scale;

		if (trailParticles)
		{
			trailParticles.startSize = scale;
			trailParticles.startLifetime = growFactor * targetTrailTime;
		}

		UpdatePosition();

		UpdateAngle();

		// If entity is player, do collisions detection and kill bullet if not on screen
		if (!senderIsPlayer) return;

		CheckCollisions();

		// Only a continuous half second off screen destroys the shot; coming back on screen resets
		// the timer.
		if (!GM.IsOnScreen(transform.position))
		{
			outOfScreenElapsedTime += Time.deltaTime;
			if (outOfScreenElapsedTime > 0.5f)
			{
				Destroy(gameObject);
			}
		}
		else
		{
			outOfScreenElapsedTime = 0;
		}
	}

	void UpdatePosition()
	{
		// For player shots while the player lives, speed is rebuilt each frame, so only one frame
		// of gravity applies. The player's speed is added when they move the same way as the
		// bullet on x or y. For example, a base of 20 with the player at (5,0) and the bullet
		// moving right gives 25.
		if (senderIsPlayer && PlayerController.Instance.State != PlayerState.Dead)
		{
			// Unity's Sign returns 1 for zero, so a zero component is mapped to 0 explicitly.
			float bulletSign = velocityVector.x != 0f ? Mathf.Sign(velocityVector.x) : 0f;
			float bulletSignY = velocityVector.y != 0f ? Mathf.Sign(velocityVector.y) : 0f;

			if ((PlayerController.Instance.Velocity.x != 0 && Mathf.Sign(PlayerController.Instance.Velocity.x) == bulletSign)
				|| (PlayerController.Instance.Velocity.y != 0 && Mathf.Sign(PlayerController.Instance.Velocity.y) == bulletSignY))
			{
				velocityVector = direction * (baseVelocity + PlayerController.Instance.Velocity.magnitude);
			}
			else
			{
				velocityVector = direction * baseVelocity;
			}
		}

		if (useGravity)
			velocityVector.y -= gravity * Time.deltaTime;

		transform.position += velocityVector * Time.deltaTime;
	}

	void UpdateAngle()
	{
		// The sprite faces its travel direction, and the trail rotation is converted to radians
		// from the z angle.
		transform.right = velocityVector.normalized;
		if (trailParticles)
		{
			trailParticles.startRotation = Mathf.Deg2Rad * transform.rotation.eulerAngles.z;
		}
	}

	void UpdateTargeting()
	{
		// A DirtinkAssist within 1 unit is used directly. A disabled or off-screen target is
		// dropped. Otherwise direction points at it, which only changes motion in the player
		// branch of UpdatePosition.
		if (!Target) return;

		DirtinkAssist da = Target.GetComponent<DirtinkAssist>();
		if (da)
		{
			if (Vector3.Distance(Target.bounds.center, transform.position) < 1f)
			{
				da.Use();
				return;
			}
		}

		if (!Target.enabled || !GM.IsOnScreen(Target.bounds.center))
		{
			Target = null;
			return;
		}

		direction = (Target.bounds.center - transform.position).normalized;
	}

	bool CheckCollisions()
	{
		RaycastHit hit;
		float bulletRaycastLength = GD.BulletRaycastLength;
		// Sweeps a 0.5-radius sphere from half the cast length behind the bullet to half ahead;
		// with a length of 1, that is from -0.5 to +0.5 along its facing.
		if (Physics.SphereCast(transform.position - bulletRaycastLength * 0.5f * transform.right, 0.5f, transform.right, out hit, bulletRaycastLength, GameManager.LM_COLLISIONS))
		{
			// A thin collider already hit is skipped, so the bullet paints it only once while
			// passing through.
			if (lastCollided == hit.collider)
				return true;

			Vector3 splashPos = Vector3.zero;

			bool thin = hit.collider.tag == "Grid" || hit.collider.gameObject.layer == GameManager.LAYER_CROSSABLE;

			if (hit.collider.tag != "NoSplash")
				PlayImpactFx(hit.point, hit.collider.transform, thin);
			
			splashPos = hit.point;
			
			// The enabled collider doubles as an alive flag: kill paths disable it before the
			// deferred Destroy, so later calls in the same frame don't paint.
			if (colliderComponent.enabled)
			{
				switch (PaintType)
				{
					case PaintType.Water:
					case PaintType.AntiWater:

						if (GM.Paintable(hit.collider))
						{
							GM.PaintWaterRadius(splashPos, true);
						}

						break;

					default:
						GM.PaintSpot(splashPos, PaintType, senderIsPlayer);
						break;
				}
			}

			if (!thin)
			{
				colliderComponent.enabled = false;
				Destroy(gameObject);
			}
			else
				lastCollided = hit.collider;

			// Returns true on any hit, even a skipped thin one, which keeps OnTriggerStay from
			// destroying the bullet.
			return true;
		}

		return false;
	}

	void OnTriggerEnter(Collider col)
	{
		// Forwarding means the first contact frame is handled exactly like later ones.
		OnTriggerStay(col);
	}

	void OnTriggerStay(Collider col)
	{
		// Sanity check
		if (!colliderComponent.enabled) return;

		// Check if the trigger is a collider
		if (GM.IsLayerInMask(col.gameObject.layer, GameManager.LM_COLLISIONS))
		{
			// A collision-layer trigger with no cast hit destroys the bullet unless that layer is
			// crossable.
			if (!CheckCollisions())
			{
				if (!GM.IsLayerInMask(col.gameObject.layer, GameManager.LM_CROSSABLECOLLISIONS))
				{
					Destroy(gameObject);
				}
			}

			return;
		}

		// Inside the delay, barriers destroy the bullet without a splash effect, and every other
		// trigger is ignored; CreatePaintExplosion sets 0.25 s for blood.
		if (elapsedTime < NoTriggerDelay)
		{
			// Check if the trigger is a Barrier
			if (col.GetComponentInParent<Liquid>() || col.GetComponentInParent<Chaser>())
			{
				colliderComponent.enabled = false;
				Destroy(gameObject);
			}

			return;
		}

		// Check if the trigger is anti-water liquid
		if (col.GetComponentInParent<Liquid>() || col.GetComponentInParent<Chaser>())
		{
			// The splash sits at the bullet's x, on the top of the barrier collider's bounds.
			GD.FeedbackData.AntiwaterSplash_Tiny.Play(new Vector3(transform.position.x, col.bounds.max.y, 0f), null, true);

			colliderComponent.enabled = false;
			Destroy(gameObject);

			return;
		}

		if (col.tag == "Laser")
		{
			GD.FeedbackData.LaserSmoke.Play(transform.position, null, true);
			colliderComponent.enabled = false;
			Destroy(gameObject);
			return;
		}

		// If entity is not on screen, leave
		if (!GM.IsOnScreen(transform.position)) return;

		// Check if the trigger is on the aim assist layer
		if (col.gameObject.layer == GameManager.LAYER_AIM_ASSIST)
		{
			// Only Splasher-tagged aim-assist colliders react; others leave the bullet alive.
			if (col.tag == "Splasher")
			{
				col.GetComponent<Splasher>().ReceivePaintBullet(this);
				Kill(col.transform);
			}

			return;
		}

		ElectronicTrigger electronicTrigger = col.GetComponent<ElectronicTrigger>();
		if (electronicTrigger)
		{
			// Electronic triggers take every paint type, blood and Goldink included, and a
			// Sentinel on the same object is notified too.
			Sentinel s = col.GetComponent<Sentinel>();
			electronicTrigger.BulletTake(this);
			if (s) s.ReceivePaintBullet(this);
		}
		else if (PaintType != PaintType.Blood && PaintType != PaintType.BloodPlayer && PaintType != PaintType.Goldink)
		{
			// This is reached only by types other than Blood, BloodPlayer and Goldink; those go
			// straight to the Kill below.
			if (col.tag == "Player")
			{
				// Only AntiWater hurts the player; other paint passes through the player unharmed
				// and stays alive.
				if (_paintType == PaintType.AntiWater)
				{
					PlayerController.Instance.Die();
					Kill();
					return;
				}
				else
					return;
			}
			else
			{
				Splasher splasherTrigger = col.GetComponent<Splasher>();
				if (splasherTrigger)
				{
					splasherTrigger.ReceivePaintBullet(this);
					Kill(col.transform);
					return;
				}
				else
				{
					Moulin moulin = col.GetComponent<Moulin>();
					if (moulin)
					{
						moulin.Hit();
					}
					else if (col.GetComponent<Mucus>()) col.GetComponent<Mucus>().HandlePaintShot(this);
				}
			}
		}

		// Every path that reaches here destroys the shot, including an electronic trigger or a
		// windmill hit.
		Kill(col.transform);
	}

	void PlayImpactFx(Vector3 position, Transform parent, bool thin)
	{
		// Player shots on solid surfaces, thin surfaces and all remaining cases each get their own
		// effect. A null result skips the tint; water swaps the material, while other types copy
		// the bullet's sprite colour.
		ParticleSystem ps = senderIsPlayer && !thin ? GD.FeedbackData.PaintImpactFromPlayer.Play(position, parent, true) : (thin ? GD.FeedbackData.PaintImpactThin.Play(position, parent, true) : GD.FeedbackData.PaintImpact.Play(position, parent, true));
		if (!ps) return;

		if (PaintType == PaintType.Water)
		{
			ps.GetComponent<Renderer>().material = GD.WaterBulletMaterial;
		}
		else
		{
			ps.startColor = spriteRenderer.color;
		}
	}

	/// <summary>
	/// Disabling the collider first stops further contacts acting before the deferred Destroy. The
	/// effect is parented to the hit object so that it follows it.
	/// </summary>
	public void Kill(Transform parent = null)
	{
		colliderComponent.enabled = false;
		PlayImpactFx(transform.position, parent, false);

		Destroy(gameObject);
	}

	/// <summary>
	/// Parents the spawned object to the painted collider so it moves with it, and returns that
	/// object's Collider, or null if it has none.
	/// </summary>
	public static Collider AddDirtinkAssist(Vector3 position, Transform parent)
	{
		Transform go = Instantiate(GD.GoldinkAssit).transform;
		go.position = position;
		go.parent = parent;
		return go.GetComponent<Collider>();
	}
}
