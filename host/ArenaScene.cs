using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public static partial class Scenes
{
	public const float ArenaWidth = 840, ArenaHeight = 48;

	/// <summary>
	/// Build index 5: ground (top at y 10) from a left wall to a right wall, one part every 70 units so that each is
	/// alone on screen. The player spawns at (4, 10) by checkpoint 0; a zone at x 16 pauses the spawner, a zone at
	/// x 28 starts it (at x 50, three waves) with the arena music; checkpoint 1 at x 76; then a Goombase on patrol
	/// (x 110), a Fly (x 180), an Egg (x 250), a splasher (x 306) in the line of fire of a Shooter (x 320) and five
	/// behind it (x 326-334), a sticky wall (x 360-362) and a ShooterWater (x 385), a FlyShooter
	/// (x 460), a sticky wall (x 500-502) and a FlyShooterWater (x 520), a RandomSpawner (x 600, zone at x 580), under a
	/// ceiling (y 30) a MucusSpawner (x 650), a MucusAreaSpawner (x 670) over a MucusLaser, a PaintCanon (x 740)
	/// sweeping between its anchors, a PaintSpawner (x 780-790) and a FireworkZone (x 820, zone at x 805).
	/// </summary>
	static void Arena()
	{
		GameManager gm = LevelBase(ArenaWidth, ArenaHeight);
		gm.GetComponent<AudioManager>().levelMusic.arena = new AudioLayer { clip = AudioClip.Create("arena", 44100, 1, 44100, false) };

		Tiles(0, ArenaWidth, 8, GameManager.TAG_BASIC, "Collision", 1);
		Tiles(0, 2, 10, GameManager.TAG_BASIC, "Collision", 13);
		Tiles(ArenaWidth - 2, ArenaWidth, 10, GameManager.TAG_BASIC, "Collision", 13);
		// Sticky walls the player clings to, for the water shooters.
		Tiles(360, 362, 10, GameManager.TAG_STICKY, "Collision", 10);
		Tiles(500, 502, 10, GameManager.TAG_STICKY, "Collision", 10);
		Tiles(630, 700, 30, GameManager.TAG_BASIC, "Collision", 1);
		gm.checkPoints = new List<Checkpoint> { Checkpoint("Checkpoint0", 8), Checkpoint("Checkpoint1", 76) };

		GameObject playerObject = (GameObject)Object.Instantiate(Assets.Player, new Vector3(4, 10, 0), Quaternion.identity);
		PlayerController player = playerObject.GetComponent<PlayerController>();
		SauceMachine gun = playerObject.GetComponent<SauceMachine>();
		gun.water = gun.stickyPaint = gun.bouncyPaint = true;

		// ---- the spawner's part ----
		GameObject arenaSounds = Make("ArenaSounds", null, new Vector3(50, 20, 0));
		arenaSounds.AddComponent<ArenaSounds>();
		GameObject spawnerObject = Make("EnemySpawner", null, new Vector3(50, 14, 0));
		Animated(spawnerObject, "Idle", Clip("Idle", 1), Clip("Open", 0.5f, "PlayDoorOpenSound", 0), Clip("Close", 0.5f, "PlayDoorCloseSound", 0), Clip("Finished", 1));
		EnemySpawner spawner = spawnerObject.AddComponent<EnemySpawner>();
		spawner.toTrigger = new GameObject[0];
		spawner.collectableCount = 4;
		// The arena music is ArenaSounds': on with the zone, off when the spawner's core pays out to it.
		spawner.playMusic = false;
		spawner.enemies = new[]
		{
			new EnemySet { enemyType = Enemy.Fly, spawnDelay = 1 },
			new EnemySet { enemyType = Enemy.Shooter, spawnDelay = 1 },
			new EnemySet { enemyType = Enemy.Goombase, spawnDelay = 1, waitForClean = true },
		};
		GameObject electro = Make("SpawnerCore", spawnerObject);
		electro.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		electro.AddComponent<ElectronicTrigger>().toTrigger = new[] { arenaSounds };
		Animated(Make("Gyro", electro), "GyroOff", Clip("GyroOff", 1), Clip("GyroOn", 1));
		PlayerDetectZone startZone = Assets.Zone("SpawnerZone", new Vector3(4, 12, 4), null, new Vector3(28, 15, 0));
		startZone.toTrigger = new[] { spawnerObject, arenaSounds };
		startZone.triggerOnce = true;
		GameObject pause = Make("PauseSpawner");
		pause.AddComponent<PauseSpawner>().spawners = new[] { spawner };
		Assets.Zone("PauseZone", new Vector3(2, 12, 4), null, new Vector3(16, 15, 0)).toTrigger = new[] { pause };

		// ---- one enemy of each type ----
		Sentinel Place(Sentinel prefab, float x, float y)
		{
			return (Sentinel)Object.Instantiate(prefab, new Vector3(x, y, 0), Quaternion.AngleAxis(180, Vector3.up));
		}
		CommonEnemyData ced = Assets.GameData.CommonEnemyData;
		Place(ced.PrefabGoombase, 110, 10.5f).patrol = true;
		Place(ced.PrefabFly, 180, 16);
		Egg();
		Place(ced.PrefabShooter, 320, 10.5f);
		// The level's six splashers, on the HUD: the first in the Shooter's line of fire, the others behind it.
		gm.GetComponent<VictimeManager>().splashers = new[] { 306f, 326, 328, 330, 332, 334 }.Select(x => ((GameObject)Object.Instantiate(
			Assets.GameData.Splasherdata.PrefabSplasher.gameObject, new Vector3(x, 10.5f, 0), Quaternion.identity)).GetComponent<Splasher>()).ToList();
		Place(ced.PrefabShooterWater, 385, 10.5f);
		Place(ced.PrefabFlyShooter, 460, 18);
		Place(ced.PrefabFlyShooterWater, 520, 18);

		GameObject random = Make("RandomSpawner", null, new Vector3(600, 14, 0));
		Animated(random, "Idle", Clip("Idle", 1), Clip("Open", 0.5f, "PlayDoorOpenSound", 0), Clip("Close", 0.5f, "PlayDoorCloseSound", 0));
		random.AddComponent<RandomSpawner>();
		PlayerDetectZone randomZone = Assets.Zone("RandomZone", new Vector3(2, 12, 4), null, new Vector3(580, 15, 0));
		randomZone.toTrigger = new[] { random };
		randomZone.triggerOnce = true;

		// ---- mucus ----
		PlayerDetectZone mucusZone = Assets.Zone("MucusZone", new Vector3(70, 20, 4), null, new Vector3(665, 20, 0));
		GameObject mucus = Make("MucusSpawner", null, new Vector3(650, 20, 0));
		mucus.tag = GameManager.TAG_BOUNCY;
		MucusSpawner mucusSpawner = mucus.AddComponent<MucusSpawner>();
		mucusSpawner.zone = mucusZone;
		mucusSpawner.maxCount = 12;
		GameObject area = TriggerBox("MucusAreaSpawner", null, new Vector3(670, 24, 0), new Vector3(5, 2, 1));
		area.tag = GameManager.TAG_DEADLY;
		area.AddComponent<MucusAreaSpawner>().zone = mucusSpawner.zone;
		GameObject laser = TriggerBox("MucusLaser", null, new Vector3(670, 12, 0), new Vector3(0.5f, 1, 1), GameManager.TAG_LASER);
		laser.tag = GameManager.TAG_LASER;
		laser.AddComponent<LineRenderer>();
		laser.AddComponent<MucusLaser>();

		// ---- paint emitters ----
		GameObject canon = Make("PaintCanon", null, new Vector3(740, 20, 0));
		canon.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		canon.AddComponent<HOTweenComponent>().tweenDatas.Add(new HOTweenManager.HOTweenData { duration = 2, loops = -1, loopType = LoopType.Yoyo, easeType = EaseType.Linear });
		PaintCanon paintCanon = canon.AddComponent<PaintCanon>();
		paintCanon.paintType = PaintType.StickyPaint;
		paintCanon.activeDistance = 30;
		paintCanon.fireDelay = 0.3f;
		paintCanon.angleStart = Make("AngleStart", canon, new Vector3(-6, -8, 0)).AddComponent<AngleAnchor>();
		paintCanon.angleEnd = Make("AngleEnd", canon, new Vector3(6, -8, 0));
		GameObject line = Make("PaintSpawner", null, new Vector3(780, 11, 0));
		line.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
		PaintSpawner paintSpawner = line.AddComponent<PaintSpawner>();
		paintSpawner.paintType = PaintType.BouncyPaint;
		paintSpawner.to = Make("PaintSpawnerEnd", null, new Vector3(790, 11, 0));
		GameObject fireworks = TriggerBox("FireworkZone", null, new Vector3(820, 22, 0), new Vector3(20, 16, 1));
		fireworks.AddComponent<FireworkZone>();
		PlayerDetectZone fireZone = Assets.Zone("FireworkTrigger", new Vector3(2, 12, 4), null, new Vector3(805, 15, 0));
		fireZone.toTrigger = new[] { fireworks };
		fireZone.triggerOnce = true;

		status = () => ArenaStatus(player, spawner);
	}

	// The egg: a shaking bulb (trigger) that hatches a fly at its SpawnPosition; child 0 is its solid shell.
	static void Egg()
	{
		GameObject egg = Make("Egg", null, new Vector3(250, 11, 0));
		egg.tag = GameManager.TAG_ENEMY;
		egg.layer = LayerMask.NameToLayer("Enemies");
		egg.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		Animated(egg, "Stand", Clip("Stand", 1), Clip("Shake", 1), Clip("Hatch", 1));
		SphereCollider bulb = egg.AddComponent<SphereCollider>();
		bulb.isTrigger = true;
		bulb.radius = 1;
		Make("Shell", egg).AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1);
		Make("SpawnPosition", egg, new Vector3(0, 3, 0));
		egg.AddComponent<ElectronicTrigger>().toTrigger = new GameObject[0];
		egg.AddComponent<Egg>();
	}

	/// <summary>The level status, the enemies within 40 units of the player with their states (an egg with its life), and
	/// the spawner's.</summary>
	static string ArenaStatus(PlayerController player, EnemySpawner spawner)
	{
		if (!player) return "";
		Vector3 at = player.transform.position;
		IEnumerable<string> near = Object.FindObjectsOfType<Sentinel>().Where(s => Vector3.Distance(s.transform.position, at) < 40)
			.OrderBy(s => s.transform.position.x).Select(s => string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.0}, {2:0.0}) {3}", s.name.Replace("(Clone)", ""), s.transform.position.x, s.transform.position.y, s.CurrentState))
			.Concat(Object.FindObjectsOfType<Egg>().Where(e => Vector3.Distance(e.transform.position, at) < 40).Select(e => "Egg life " + e.GetComponent<ElectronicTrigger>().RemainingLife));
		Sentinel[] spawned = Object.FindObjectsOfType<Sentinel>().Where(s => s.ParentSpawner == spawner).ToArray();
		return LevelStatus(player) + ", near [" + string.Join(", ", near) + "], spawner " + (spawner.Destroyed ? "finished" : spawner.EnableEmission ? "on" : spawner.Started ? "paused" : "off")
			+ " spawned " + spawned.Length + " alive " + spawned.Count(s => s.CurrentState != GameCharacter.State.Dead)
			+ ", arena music " + (GameManager.Instance.AudioManager.AudioObject.GetComponent<AudioSource>().isPlaying ? "on" : "off");
	}
}
