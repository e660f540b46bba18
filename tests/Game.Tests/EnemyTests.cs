/*
 * Integration tests for the Arena scene's enemies and spawners: paint effects on a Goombase,
 * anti-water kills and essence drops, a fly and a hatching egg, shooters, the chicken spawner,
 * mucus spawners, a wave spawner with its music, a pause zone, and the cannon, paint spawner and
 * fireworks. StartAt boots the scene, waits 60 frames and teleports the player. Until polls frame
 * by frame with a cap. Only returns the single instance of an exact type. Shots collects the paint
 * bullets fired by one object. Tests assert on states, layers, counts and positions reached within
 * frame budgets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using State = GameCharacter.State;

public class EnemyTests
{
	static PlayerController Player { get { return PlayerController.Instance; } }

	/// <summary>The arena from the host's start, the player at x (on the ground) once the level has settled.</summary>
	static void StartAt(float x)
	{
		Boot.Scene("Arena");
		Engine.Step(60);
		Put(x, 10);
	}

	static void Put(float x, float y)
	{
		Player.transform.position = new Vector3(x, y, 0);
		Engine.Step(1);
	}

	/// <summary>
	/// FindObjectsOfType also returns derived types, so the filter keeps the exact type only.
	/// Single throws when there are none or several, which fails the test at once.
	/// </summary>
	static T Only<T>() where T : Sentinel { return UnityEngine.Object.FindObjectsOfType<T>().Single(e => e.GetType() == typeof(T)); }

	/// <summary>Steps until the condition holds (at most the given frames); false if it never did.</summary>
	static bool Until(Func<bool> condition, int frames)
	{
		// The condition is checked before each step and once more at the end. A condition already
		// true takes no step, and one that turns true after 3 steps returns true after 3 frames.
		for (int i = 0; i < frames && !condition(); i++) Engine.Step(1);
		return condition();
	}

	/// <summary>
	/// Matches bullets whose Sender is this exact GameObject, so bullets with a null Sender are
	/// never counted.
	/// </summary>
	static PaintBullet[] Shots(GameObject sender) { return UnityEngine.Object.FindObjectsOfType<PaintBullet>().Where(b => b.Sender == sender).ToArray(); }

	[Fact]
	public void PaintOnAnEnemyGluesUngluesKnocksBackAndWaterHitsTakeItsLife()
	{
		StartAt(96);
		Goombase goombase = Only<Goombase>();
		// Within a second the Goombase must leave Idle, and its first new state must be Aiming.
		Assert.True(Until(() => goombase.CurrentState != State.Idle, 60));
		Assert.Equal(State.Aiming, goombase.CurrentState);

		// A one-frame B press must glue it within a second, and a glued enemy moves to the
		// Enemies_Nokill layer.
		Boot.Hold("B", 1);
		Assert.True(Until(() => goombase.CurrentState == State.Glued, 60));
		Assert.Equal(LayerMask.NameToLayer("Enemies_Nokill"), goombase.gameObject.layer);
		int life = goombase.ElectroTrigger.RemainingLife;
		Engine.Step(10);
		// The gun fires again once the button has been held for its fire delay.
		Boot.Hold("X", 8);
		// The water hit must unglue it, put it back on the Enemies layer and cost it life.
		Assert.True(Until(() => goombase.CurrentState != State.Glued, 30));
		Assert.Equal(LayerMask.NameToLayer("Enemies"), goombase.gameObject.layer);
		Assert.True(goombase.ElectroTrigger.RemainingLife < life);

		Engine.Step(10);
		float x = goombase.transform.position.x;
		// A Y shot must make it bounce or push it more than 2 units right. The distance is checked
		// again 5 frames later because the bounce can come before the displacement.
		Boot.Hold("Y", 8);
		Assert.True(Until(() => goombase.Bouncing || goombase.transform.position.x > x + 2, 30));
		Engine.Step(5);
		Assert.True(goombase.transform.position.x > x + 2);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnAntiWaterShotKillsAnEnemyAtOnceAndItsDeathDropsItsEssences()
	{
		StartAt(96);
		Goombase goombase = Only<Goombase>();
		Engine.Step(30);
		int essences = Essence.Instances.Count;
		// The shot is spawned at x 104 and fired right at speed 30 without gravity, so it flies in
		// a straight line.
		PaintBullet shot = UnityEngine.Object.Instantiate(GameData.Instance.PrefabPaintBullet_Antiwater, new Vector3(104, 11, 0), Quaternion.identity);
		shot.PaintType = PaintType.AntiWater;
		shot.useGravity = false;
		shot.Launch(Vector3.right, 30);
		Assert.True(Until(() => goombase.CurrentState == State.Dead, 30));
		// Remaining life drops straight to 0, whatever it was.
		Assert.Equal(0, goombase.ElectroTrigger.RemainingLife);
		// Ten frames give the death time to spawn its essences.
		Engine.Step(10);
		// The trigger's count (GoombaseData) times 3 for an enemy killed while the player lives, once.
		Assert.Equal(GameData.Instance.GoombaseData.CollectableCount * 3, Essence.Instances.Count - essences);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AChargingGoombaseThatTouchesThePlayerKillsItAndDiesAndAResetRestoresIt()
	{
		// Starting at x 90 puts the player close. The Goombase must aim, then attack, and move
		// more than a unit left within 30 frames of charging.
		StartAt(90);
		Goombase goombase = Only<Goombase>();
		Vector3 start = goombase.transform.position;
		Assert.True(Until(() => goombase.CurrentState == State.Aiming, 60));
		Assert.True(Until(() => goombase.CurrentState == State.Attacking, 30));
		Engine.Step(30);
		Assert.True(goombase.transform.position.x < start.x - 1);

		// Contact must kill the player and the Goombase in the same encounter. After the respawn,
		// the Goombase must be Idle again at exactly its starting position.
		Assert.True(Until(() => Player.State == PlayerState.Dead, 400));
		Assert.Equal(State.Dead, goombase.CurrentState);
		Assert.True(Until(() => Player.State != PlayerState.Dead, 300));
		Assert.Equal(State.Idle, goombase.CurrentState);
		Assert.Equal(start, goombase.transform.position);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AGroundedGoombaseWaitsWhileThePlayerIsDead()
	{
		StartAt(90);
		Goombase goombase = Only<Goombase>();
		Assert.True(Until(() => goombase.CurrentState == State.Aiming, 60));
		Player.Die();
		// Thirty frames after the death, it must still be Aiming, neither attacking nor reset.
		Engine.Step(30);
		Assert.Equal(State.Aiming, goombase.CurrentState);
	}

	[Fact]
	public void TheFlyChasesThePlayerAndTheEggShakesWhenThePlayerComesNearThenHatchesAnAlertedFly()
	{
		StartAt(165);
		Fly fly = Only<Fly>();
		Assert.True(Until(() => fly.CurrentState == State.Attacking, 90));
		// Distance is measured to the player's box centre. Over 30 frames the fly must close by
		// more than 3 units.
		float distance = Vector3.Distance(fly.transform.position, Player.BoxCenter);
		Engine.Step(30);
		Assert.True(Vector3.Distance(fly.transform.position, Player.BoxCenter) < distance - 3);

		Put(236, 10);
		Animator egg = GameObject.Find("Egg").GetComponent<Animator>();
		Assert.True(Until(() => Engine.StateOf(egg) == "Shake", 30));
		// Before the hatch, only the original fly exists.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Fly>(), f => f.GetType() == typeof(Fly));
		Engine.Step(70);
		Assert.Equal("Hatch", Engine.StateOf(egg));
		// The bulb bursts where the egg stands.
		Assert.Contains(Feedback.InstantiatedFeedbacks, f => f && Vector3.Distance(f.transform.position, egg.transform.position) < 0.5f);
		// The hatched fly must differ from the first, carry NoReset and already be out of Idle.
		Fly hatched = UnityEngine.Object.FindObjectsOfType<Fly>().Single(f => f != fly && f.GetType() == typeof(Fly));
		Assert.True(hatched.NoReset);
		Assert.NotEqual(State.Idle, hatched.CurrentState);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AResetWhileTheEggShakesStopsItsHatch()
	{
		StartAt(236);
		Animator egg = GameObject.Find("Egg").GetComponent<Animator>();
		Assert.True(Until(() => Engine.StateOf(egg) == "Shake", 30));
		// A reset during the shake must return the egg to Stand within 90 frames with no new fly,
		// so the hatch is cancelled.
		GameManager.Instance.ResetGame();
		Engine.Step(90);
		Assert.Equal("Stand", Engine.StateOf(egg));
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Fly>(), f => f.GetType() == typeof(Fly));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheEggTakesItsLifeInWaterHits()
	{
		StartAt(226);
		ElectronicTrigger egg = GameObject.Find("Egg").GetComponent<ElectronicTrigger>();
		int life = GameData.Instance.EggData.Life;
		// X is held throughout. The first hit must cost exactly one life without destroying the
		// egg, and further hits must destroy it within 600 frames.
		Input.Press("X");
		Assert.True(Until(() => egg.RemainingLife < life, 120));
		Assert.Equal(life - 1, egg.RemainingLife);
		Assert.False(egg.Destroyed);
		Assert.True(Until(() => egg.Destroyed, 600));
		Input.Release("X");
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShootersAimAndFireAntiWaterThatKillsThePlayer()
	{
		StartAt(308);
		Shooter shooter = Only<Shooter>();
		Assert.True(Until(() => shooter.CurrentState == State.Aiming, 90));
		Assert.True(Until(() => Shots(shooter.gameObject).Length > 0, 120));
		Assert.Equal(PaintType.AntiWater, Shots(shooter.gameObject)[0].PaintType);
		// The shooter's anti-water shot must kill the player within two seconds of the first shot.
		Assert.True(Until(() => Player.State == PlayerState.Dead, 120));

		// 200 frames cover the respawn before the player is moved to the flying shooter.
		Engine.Step(200);
		Put(448, 10);
		FlyShooter flyShooter = Only<FlyShooter>();
		Assert.True(Until(() => Shots(flyShooter.gameObject).Length > 0, 240));
		Assert.Equal(PaintType.AntiWater, Shots(flyShooter.gameObject)[0].PaintType);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WaterShootersAndFlyingWaterShootersFireOnlyWhileThePlayerClingsToAWall()
	{
		StartAt(374);
		ShooterWater shooter = Only<ShooterWater>();
		Assert.True(Until(() => shooter.CurrentState == State.Aiming, 90));
		// A second of aiming with the player on the ground must fire nothing.
		Engine.Step(60);
		Assert.Empty(Shots(shooter.gameObject));

		// Holding left drives the player into a wall until it clings. Only then must water shots
		// appear within 60 frames.
		Input.SetAxis("Joypad_Analog_Horizontal", -1);
		Assert.True(Until(() => Player.State == PlayerState.StuckToWall, 120));
		Assert.True(Until(() => Shots(shooter.gameObject).Length > 0, 60));
		Assert.Equal(PaintType.Water, Shots(shooter.gameObject)[0].PaintType);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);

		Put(508, 10);
		FlyShooterWater flyShooter = Only<FlyShooterWater>();
		Assert.True(Until(() => flyShooter.CurrentState == State.Aiming, 90));
		Engine.Step(60);
		Assert.Empty(Shots(flyShooter.gameObject));
		Input.SetAxis("Joypad_Analog_Horizontal", -1);
		Assert.True(Until(() => Player.State == PlayerState.StuckToWall, 120));
		Assert.True(Until(() => Shots(flyShooter.gameObject).Length > 0, 60));
		Assert.Equal(PaintType.Water, Shots(flyShooter.gameObject)[0].PaintType);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheRandomSpawnerReleasesFrozenChickensWithChickenDataStats()
	{
		StartAt(580);
		ChickenData data = GameData.Instance.ChickenData;
		// Spawn timing varies, so the wait is capped at 3600 frames. Two extra frames let the
		// chicken finish setting up before its stats are read.
		Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<Chicken>().Any(), 60 * 60));
		Engine.Step(2);
		Chicken chicken = UnityEngine.Object.FindObjectsOfType<Chicken>().First();
		Assert.Equal(data.Life, chicken.Life);
		Assert.Equal(data.Life, chicken.ElectroTrigger.RemainingLife);
		Assert.Equal(data.MoveSpeed, chicken.MoveSpeed);
		// Spawned chickens carry no collectables, are frozen and flagged NoReset, and lose their
		// AimingRadius child.
		Assert.Equal(0, chicken.ElectroTrigger.CollectableCount);
		Assert.True(chicken.FreezeBehavior && chicken.NoReset);
		Assert.Null(chicken.transform.Find("AimingRadius"));
		Engine.Step(60);
		// While frozen, the chicken stays Idle.
		Assert.Equal(State.Idle, chicken.CurrentState);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MucusSpawnersFillTheirZoneUpToTheCapAShotBlobSplitsAndTheLaserMakesBlobsVanish()
	{
		StartAt(640);
		MucusSpawner spawner = UnityEngine.Object.FindObjectsOfType<MucusSpawner>().Single(s => !(s is MucusAreaSpawner));
		// Counts live blobs by tag. A blob counts as live only while its collider is enabled, so
		// blobs that vanished still exist but are not counted.
		Func<string, int> live = tag => UnityEngine.Object.FindObjectsOfType<Mucus>().Count(m => m.tag == tag && m.GetComponent<Collider>().enabled);
		// The area spawner filled its 5x2 grid at start; the two blobs on the laser's line vanished.
		Assert.Equal(8, live(GameManager.TAG_DEADLY));
		// After 300 frames the bouncy blobs must reach the spawner's cap exactly.
		Engine.Step(300);
		Assert.Equal(spawner.maxCount, live(GameManager.TAG_BOUNCY));

		int added = 0;
		// Subscribes to every blob's AddMucus so the split is detected. After the split, the live
		// count must still equal the cap.
		foreach (Mucus m in UnityEngine.Object.FindObjectsOfType<Mucus>()) m.AddMucus += n => added++;
		Boot.Hold("Y", 1);
		Assert.True(Until(() => added > 0, 30));
		Engine.Step(2);
		Assert.Equal(spawner.maxCount, live(GameManager.TAG_BOUNCY));

		// Killing deadly blobs drops an essence a quarter of the time.
		int essences = UnityEngine.Object.FindObjectsOfType<Essence>().Length;
		// Fresh deadly blobs are killed one a frame until an essence appears, for at most 40
		// tries. At a quarter chance each, all 40 fail with a probability of 0.75^40, about
		// 0.00001.
		for (int i = 0; i < 40 && UnityEngine.Object.FindObjectsOfType<Essence>().Length == essences; i++)
		{
			UnityEngine.Object.Instantiate(GameData.Instance.MucusData.PrefabDeadlyMucus, new Vector3(690, 20, 0), Quaternion.identity).GetComponent<Mucus>().Kill();
			Engine.Step(1);
		}
		Assert.True(UnityEngine.Object.FindObjectsOfType<Essence>().Length > essences);

		// A spawner nested in another counts the blobs it hands to it against its cap.
		GameObject nested = new GameObject("NestedMucusSpawner");
		nested.tag = GameManager.TAG_BOUNCY;
		nested.transform.parent = spawner.transform;
		nested.transform.localPosition = Vector3.right * 10;
		MucusSpawner inner = nested.AddComponent<MucusSpawner>();
		inner.zone = spawner.zone;
		inner.maxCount = spawner.maxCount;
		Engine.Step(120);
		Assert.Equal(spawner.maxCount, live(GameManager.TAG_BOUNCY));
		Assert.Empty(Engine.Errors);
	}

	static EnemySpawner Spawner { get { return UnityEngine.Object.FindObjectOfType<EnemySpawner>(); } }

	[Fact]
	public void TheSpawnersWavesComeInOrderAndTheLastDeathPaysOutAndBringsTheMusicBack()
	{
		StartAt(28);
		EnemySpawner spawner = Spawner;
		// Takes the audio sources at component indices 0 and 2.
		AudioSource arena = GameManager.Instance.AudioManager.AudioObject.GetComponents<AudioSource>()[0];
		AudioSource music = GameManager.Instance.AudioManager.AudioObject.GetComponents<AudioSource>()[2];
		Assert.True(spawner.EnableEmission);
		List<string> waves = new List<string>();
		// Every frame, each live enemy owned by the spawner is recorded by type and killed. The
		// loop ends when the spawner is destroyed, or after 1200 frames.
		for (int i = 0; i < 1200 && !spawner.Destroyed; i++)
		{
			Engine.Step(1);
			foreach (Sentinel s in UnityEngine.Object.FindObjectsOfType<Sentinel>().Where(s => s.ParentSpawner == spawner && s.CurrentState != State.Dead && s.CurrentState != State.None))
			{
				waves.Add(s.GetType().Name);
				s.Die();
			}
			// Once the first enemy has died, the arena sound must be playing and the music turned
			// down.
			if (waves.Count == 1) Assert.True(arena.isPlaying && music.volume < 1);
		}
		// Exactly one enemy per wave, in this order.
		Assert.Equal(new[] { "Fly", "Shooter", "Goombase" }, waves);
		Assert.True(spawner.Destroyed);
		int essences = Essence.Instances.Count;
		// Sixty frames give the spawner's payout time to drop essences. The arena sound must then
		// stop within 60 frames, and after 150 more the music must be back at full volume with no
		// alerted spawner left.
		Engine.Step(60);
		Assert.True(Essence.Instances.Count > essences);
		Assert.True(arena.isPlaying);
		Assert.True(Until(() => !arena.isPlaying, 60));
		Engine.Step(150);
		Assert.Equal(1f, music.volume);
		Assert.Equal(0, EnemySpawner.AlertedSpawnerCount);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DyingDuringTheFightRemovesTheSpawnedEnemiesAndResetsTheSpawnerForTheNextTry()
	{
		StartAt(28);
		EnemySpawner spawner = Spawner;
		Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<Sentinel>().Any(s => s.ParentSpawner == spawner), 300));
		Player.Die();
		Assert.True(Until(() => Player.State != PlayerState.Dead, 300));
		// One extra frame after the respawn gives the cleanup time to run. No owned enemy may
		// remain, and the spawner must be neither started nor emitting, so walking back in
		// restarts it.
		Engine.Step(1);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Sentinel>(), s => s.ParentSpawner == spawner);
		Assert.False(spawner.Started || spawner.EnableEmission);
		Put(28, 10);
		Assert.True(spawner.EnableEmission);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EnteringThePauseZoneTogglesAStartedSpawnerButNotAnIdleOne()
	{
		StartAt(16);
		EnemySpawner spawner = Spawner;
		Assert.False(spawner.Started || spawner.EnableEmission);
		Put(28, 10);
		Assert.True(spawner.EnableEmission);
		// Entering the pause zone stops emission but keeps Started. No enemy may spawn for 300
		// frames.
		Put(16, 10);
		Assert.False(spawner.EnableEmission);
		Assert.True(spawner.Started);
		Engine.Step(300);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Sentinel>(), s => s.ParentSpawner == spawner);
		// Leaving to x 22 and re-entering toggles emission back on.
		Put(22, 10);
		Put(16, 10);
		Assert.True(spawner.EnableEmission);
	}

	[Fact]
	public void TheCanonSweepsAndFiresNearThePlayerThePaintSpawnerPaintsItsLineAndTheFireworksBurst()
	{
		StartAt(700);
		PaintCanon canon = UnityEngine.Object.FindObjectOfType<PaintCanon>();
		Engine.Step(60);
		// At x 700 the player is too far, so the cannon does not fire.
		Assert.Empty(Shots(canon.gameObject));
		// A cannon lets go of all its children, so none turns with it.
		GameObject mounted = new GameObject("MountedCanon");
		new GameObject("Base").transform.parent = mounted.transform;
		new GameObject("Sight").transform.parent = mounted.transform;
		mounted.AddComponent<PaintCanon>();
		Engine.Step(1);
		Assert.Equal(0, mounted.transform.childCount);

		List<PaintType> painted = new List<PaintType>();
		GameManager.Instance.PaintSpotAdded += (p, t) => painted.Add(t);
		Put(735, 10);
		// The rotation is stored before firing, and after 60 frames it must differ, which shows
		// the sweep.
		Quaternion aim = canon.transform.rotation;
		Assert.True(Until(() => Shots(canon.gameObject).Length > 0, 60));
		Assert.Equal(PaintType.StickyPaint, Shots(canon.gameObject)[0].PaintType);
		Engine.Step(60);
		Assert.NotEqual(aim, canon.transform.rotation);
		Assert.Contains(PaintType.StickyPaint, painted);

		painted.Clear();
		Put(785, 10);
		Engine.Step(120);
		// Within 120 frames the paint spawner must add exactly 10 bouncy spots.
		Assert.Equal(10, painted.Count(t => t == PaintType.BouncyPaint));

		painted.Clear();
		Put(805, 10);
		// Within 30 frames at least 7 sender-less bullets must appear past x 808. Within 600
		// frames, both bouncy and speedy paint must land.
		Assert.True(Until(() => UnityEngine.Object.FindObjectsOfType<PaintBullet>().Count(b => b.Sender == null && b.transform.position.x > 808) >= 7, 30));
		Assert.True(Until(() => painted.Contains(PaintType.BouncyPaint) && painted.Contains(PaintType.SpeedyPaint), 600));
		// Its trigger firing again keeps one emitter going: a burst at once, then one each burstDelay.
		FireworkZone fireworks = UnityEngine.Object.FindObjectOfType<FireworkZone>();
		// The set is seeded with every existing bullet, so only new ones raise its count. Being a
		// set, a bullet seen on many frames counts once.
		HashSet<PaintBullet> drops = new HashSet<PaintBullet>(UnityEngine.Object.FindObjectsOfType<PaintBullet>());
		int flying = drops.Count;
		fireworks.OnGenericTriggerEnter();
		for (int i = 0; i < 60; i++)
		{
			Engine.Step(1);
			drops.UnionWith(UnityEngine.Object.FindObjectsOfType<PaintBullet>().Where(b => b.Sender == null && b.transform.position.x > 808));
		}
		// At least one burst and at most one at once plus one per burstDelay in the 60 frames.
		// With a burstDelay of 0.25, that is up to 5 bursts' worth of drops.
		Assert.InRange(drops.Count - flying, fireworks.dropPerBurst, fireworks.dropPerBurst * (1 + (int)(1 / fireworks.burstDelay)));
		Assert.Empty(Engine.Errors);
	}
}
