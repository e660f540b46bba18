using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemy prefabs (Goombase, Fly, FlyShooter, FlyShooterWater, Shooter, ShooterWater, Chicken), the player zone every
/// Sentinel instantiates, the shooters' canon and warning particles, the mucus blobs, and what electronic triggers
/// instantiate (smoke, unlock feedback). The enemy data assets keep their class values.
/// </summary>
public static partial class Assets
{
	static void EnemyPrefabs(GameData gd)
	{
		CommonEnemyData ced = gd.CommonEnemyData;
		// The fly steers with these as per-second rates (x Time.deltaTime): the class defaults (0.1) would turn and
		// speed it up by 0.1/60 a frame, so it drifted away on its spawn heading; 6 a second is 0.1 a frame.
		ced.AirSpeedLerpCoef = 6;
		gd.FlyData.DirectionLerpCoef = 6;
		ced.PrefabPlayerZone = Zone("PlayerZone", Vector3.one).gameObject;
		ced.PrefabGoombase = Enemy<Goombase>("Goombase", true);
		Scenes.Make("SolidCollision", ced.PrefabGoombase.gameObject, new Vector3(0, 1, 0)).AddComponent<BoxCollider>().size = new Vector3(1.6f, 1.6f, 1);
		ced.PrefabChicken = Enemy<Chicken>("Chicken", true);
		ced.PrefabShooter = Enemy<Shooter>("Shooter", true);
		ced.PrefabShooterWater = Enemy<ShooterWater>("ShooterWater", true);
		ced.PrefabFly = Enemy<Fly>("Fly", false);
		ced.PrefabFlyShooter = Enemy<FlyShooter>("FlyShooter", false);
		ced.PrefabFlyShooterWater = Enemy<FlyShooterWater>("FlyShooterWater", false);

		GameObject canon = new GameObject("EnemyCanon");
		canon.AddComponent<SpriteRenderer>().sprite = Blank;
		gd.ShooterData.PrefabCanon = canon;
		gd.ShooterData.PrefabAnounce = Particle("Anounce");
		// The water shooters are reskinned by sprite name: the blank sprite maps to itself.
		gd.ShooterData_Water.WaterReskinData.sprites = new List<Sprite> { Blank };
		gd.FlyData.FlyShooterWaterReskinData.sprites = new List<Sprite> { Blank };

		gd.MucusData.PrefabBouncyMucus = Mucus(GameManager.TAG_BOUNCY);
		gd.MucusData.PrefabStickyMucus = Mucus(GameManager.TAG_STICKY);
		gd.MucusData.PrefabDeadlyMucus = Mucus(GameManager.TAG_DEADLY);
		gd.MucusData.ParticlesMucusExplode = Particle("MucusExplode");

		ElectronicTriggerData etd = gd.ElectronicTriggerData;
		if (!etd.SmokeParticles) etd.SmokeParticles = Particle("Smoke");
		if (!etd.Prefab_UnlockFeedback) { etd.Prefab_UnlockFeedback = new GameObject("UnlockFeedback"); etd.Prefab_UnlockFeedback.AddComponent<UnlockFeedback>(); }
	}

	/// <summary>A PlayerDetectZone on a player zone's trigger box (it tests the player's position itself).</summary>
	internal static PlayerDetectZone Zone(string name, Vector3 size, GameObject parent = null, Vector3 position = default(Vector3))
	{
		PlayerDetectZone detect = Scenes.TriggerBox(name, parent, position, size).AddComponent<PlayerDetectZone>();
		detect.toTrigger = new GameObject[0];
		return detect;
	}

	/// <summary>An enemy: a 2x2 solid body (feet at the pivot for walkers, centred for flyers) on the Enemies layer,
	/// its ElectronicTrigger (life), the "Exclamation" pop, the "AimingRadius" the player's aim locks on, and the
	/// "GunPosition" shooters fire from.</summary>
	static T Enemy<T>(string name, bool walker) where T : Sentinel
	{
		GameObject root = new GameObject(name);
		root.tag = GameManager.TAG_ENEMY;
		root.layer = LayerMask.NameToLayer("Enemies");
		root.AddComponent<SpriteRenderer>().sprite = Blank;
		Scenes.Animated(root, "Idle_Stand", Scenes.Clip("Idle_Stand", 1), Scenes.Clip("Idle_Move", 1), Scenes.Clip("Detect", 0.3f), Scenes.Clip("Attack_Stand", 1),
			Scenes.Clip("Attack_Move", 1), Scenes.Clip("Slide", 1), Scenes.Clip("Glued", 1), Scenes.Clip("Stuck", 1), Scenes.Clip("Stuck_Ceiling", 1), Scenes.Clip("HitPlayer", 1));
		Rigidbody body = root.AddComponent<Rigidbody>();
		body.useGravity = walker;
		body.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
		BoxCollider box = root.AddComponent<BoxCollider>();
		box.size = new Vector3(2, 2, 1);
		box.center = walker ? Vector3.up : Vector3.zero;
		root.AddComponent<ElectronicTrigger>().toTrigger = new GameObject[0];
		T enemy = root.AddComponent<T>();
		Vector3 middle = box.center;
		Scenes.Animated(Scenes.Make("Exclamation", root, middle + Vector3.up * 2), "", Scenes.Clip("Pop", 0.5f));
		GameObject aim = Scenes.Make("AimingRadius", root, middle);
		aim.layer = LayerMask.NameToLayer("AimingAssist");
		SphereCollider radius = aim.AddComponent<SphereCollider>();
		radius.isTrigger = true;
		radius.radius = 1.5f;
		Scenes.Make("GunPosition", root, middle + Vector3.up * 0.5f);
		return enemy;
	}

	// A mucus blob of the given kind (its tag): a falling ball on the Mucus layer with its particles.
	static GameObject Mucus(string tag)
	{
		GameObject blob = Particle("Mucus" + tag);
		blob.tag = tag;
		blob.layer = LayerMask.NameToLayer("Mucus");
		blob.AddComponent<SphereCollider>().radius = 0.5f;
		blob.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePositionZ;
		blob.AddComponent<Mucus>();
		return blob;
	}
}
