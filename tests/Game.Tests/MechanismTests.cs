/*
 * Drives the Mechanisms scene to check its scripted devices: the switchboard and its clients, lock
 * zones, destructible switches and the gate, lasers and the trap, windmills and what they drive,
 * the arena vortex, a geyser built at runtime, the lift and decor scripts. Objects are looked up
 * by scene name on every call, so a renamed object breaks the tests. Put moves the player along
 * the ground line at y 10, ShootUpUntil fires upward until a device responds, and a death followed
 * by 150 steps serves as the full respawn and reset.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MechanismTests
{
	static PlayerController Player { get { return PlayerController.Instance; } }
	/// <summary>
	/// GameObject.Find returns only active objects; a miss makes Part throw on the null result.
	/// </summary>
	static GameObject Find(string name) { return GameObject.Find(name); }
	static T Part<T>(string name) { return Find(name).GetComponent<T>(); }

	/// <summary>The Mechanisms scene from the host's start, with the walk-in to checkpoint 0 done.</summary>
	static void StartLevel()
	{
		Boot.Scene("Mechanisms");
		Engine.Step(60);
	}

	static void Put(float x)
	{
		Player.transform.position = new Vector3(x, 10, 0);
		Engine.Step(1);
	}

	/// <summary>Shoots water straight up until the condition holds (at most the given frames).</summary>
	static void ShootUpUntil(System.Func<bool> done, int frames = 120)
	{
		Input.SetAxis("Joypad_Analog_Vertical", 1);
		Input.Press("X");
		// The condition is checked before each step, so nothing is fired if it already holds; the
		// frame budget ends the loop otherwise.
		for (int i = 0; i < frames && !done(); i++) Engine.Step(1);
		Input.Release("X");
		Input.SetAxis("Joypad_Analog_Vertical", 0);
		// One more step so the release is seen before the caller asserts.
		Engine.Step(1);
	}

	[Fact]
	public void EnteringTheSwitchboardFiresEachClientOnceAndADeathRestoresThem()
	{
		StartLevel();
		GameObject[] lamps = Part<ActivationTrigger>("Lights").toTrigger;
		ParticleSystem sparks = Part<ParticleSystem>("SparkFX");
		Animator sign = Part<Animator>("Sign");
		Transform door = Find("Door").transform, crate = Find("Crate").transform;
		// Walks into the switchboard, whose clients all act within 30 steps.
		Put(20);
		Engine.Step(30);
		// Each lamp has its active state flipped: the first goes off, the second comes on.
		Assert.False(lamps[0].activeSelf);
		Assert.True(lamps[1].activeSelf);
		Assert.True(sparks.emission.enabled);
		Assert.Equal("Lit", Engine.StateOf(sign));
		Assert.Equal(new Vector3(24, 16, 0), crate.position);
		Assert.True(Find("Chime").transform.childCount > 0);
		Assert.Equal(0.5f, GameManager.Instance.AudioManager.GetVolume(MusicLayerID.MUSIC1), 1);
		// The door has moved up to y 18.
		Assert.Equal(18, door.position.y, 1);

		Player.Die();
		// The death's reset puts every client back: lamps flipped again, sparks off, sign dark and
		// crate at its start (40, 30).
		Engine.Step(150);
		Assert.True(lamps[0].activeSelf);
		Assert.False(lamps[1].activeSelf);
		Assert.False(sparks.emission.enabled);
		Assert.Equal("Dark", Engine.StateOf(sign));
		Assert.Equal(new Vector3(40, 30, 0), crate.position);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheGenericTriggerFiresOncePerEntryAndTheLockZoneLocksThenItsReleaseUnlocks()
	{
		StartLevel();
		GameObject lampOn = Part<ActivationTrigger>("Lights").toTrigger[0];
		Put(20);
		Engine.Step(20);
		Assert.False(lampOn.activeSelf);
		// Stepping out to 16 and back makes a new entry, which flips the lamp on again: the
		// trigger fires per entry, not per step.
		Put(16);
		Put(20);
		Engine.Step(2);
		Assert.True(lampOn.activeSelf);

		// Each entry into the cut-scene zone locks the controls, and its release unlocks them a second later.
		for (int entry = 0; entry < 2; entry++)
		{
			// Starting outside the zone at 32 makes each pass a fresh entry.
			Put(32);
			Put(36);
			Engine.Step(2);
			Assert.Equal(LockControlType.NoInputs, GameManager.LockControl);
			Engine.Step(60);
			Assert.Equal(LockControlType.None, GameManager.LockControl);
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShotsWearTheSwitchesDownAndTheirUnlockFeedbacksOpenTheGateWhenBothAreDown()
	{
		StartLevel();
		ElectronicTrigger first = Part<ElectronicTrigger>("Switch1"), second = Part<ElectronicTrigger>("Switch2");
		Animator lockAnim = Find("Lock").GetComponentInChildren<Animator>();
		Transform gate = Find("Gate").transform;
		Put(50);
		// Stops at the first drop so the life can be read after a single hit.
		ShootUpUntil(() => second.RemainingLife < 2);
		Engine.Step(10);
		Assert.Equal(1, second.RemainingLife);
		ShootUpUntil(() => second.RemainingLife == 0);
		Engine.Step(60);
		Assert.True(second.Destroyed);
		Assert.True(Object.FindObjectsOfType<Essence>().Length > 0);
		Assert.Equal("Activate", Engine.StateOf(lockAnim));
		// One switch down is only half the way: the lock plays Activate and the gate sits at 13.
		Assert.Equal(13, gate.position.y, 1);

		Put(44);
		ShootUpUntil(() => first.RemainingLife == 0);
		Engine.Step(60);
		Assert.Equal("Unlock", Engine.StateOf(lockAnim));
		// With both switches down the lock plays Unlock and the gate reaches 21.
		Assert.Equal(21, gate.position.y, 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheLaserBeamEndsAtTheGroundKillsThePlayerAndBreaksWhenItsSwitchGoes()
	{
		StartLevel();
		Laser laser = Part<Laser>("Laser");
		// The beam's box has been sized to reach the ground, about 11 wide.
		Assert.Equal(11, laser.GetComponent<BoxCollider>().size.x, 1);
		Put(68);
		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		Engine.Step(15);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Assert.Equal(PlayerState.Dead, Player.State);

		// After the respawn the laser's switch is shot from 67; losing it turns the laser off and
		// its collider too.
		Engine.Step(150);
		Put(67);
		ShootUpUntil(() => laser.State == Laser.LaserState.Off);
		Assert.Equal(Laser.LaserState.Off, laser.State);
		Assert.Equal("Broken", Engine.StateOf(laser.GetComponent<Animator>()));
		Assert.False(laser.GetComponent<BoxCollider>().enabled);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ASwitchKeptByItsCheckpointAndResetDuringItsFinishCanFinishAgain()
	{
		StartLevel();
		ElectronicTrigger laserSwitch = Part<ElectronicTrigger>("LaserSwitch");
		Put(60);
		// Entering at 60 validates the checkpoint that keeps this switch.
		Assert.True(laserSwitch.NoReset);
		laserSwitch.Finish();
		// Reset starts right after Finish, while the finish is still running.
		GameManager.Instance.ResetGame();
		Engine.Step(60);
		// The reset has undone the unfinished finish, so the switch is whole again.
		Assert.False(laserSwitch.Destroyed);
		// A new trigger must finish it again, within 5 steps.
		laserSwitch.OnGenericTriggerEnter();
		Engine.Step(5);
		Assert.True(laserSwitch.Destroyed);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheTrapAlertsWhenCrossedTurnsLethalAfterTheDelayAndSleepsAgain()
	{
		StartLevel();
		LaserTrap trap = Part<LaserTrap>("LaserTrap");
		BoxCollider beam = trap.GetComponent<BoxCollider>();
		Put(79);
		Engine.Step(5);
		// Crossing sets off the alert: the animator plays Trap but the beam is not lethal yet.
		Assert.Equal("Trap", Engine.StateOf(trap.GetComponent<Animator>()));
		Assert.False(beam.enabled);
		Engine.Step(60);
		// After the delay the beam collider turns on and kills the player still on it; after the
		// respawn it is off again.
		Assert.True(beam.enabled);
		Assert.Equal(PlayerState.Dead, Player.State);
		Engine.Step(150);
		Assert.False(beam.enabled);

		// Broken by its trigger during an alert, the trap lets its alert sound loop go.
		Put(79);
		// Five steps in, the alert is running when the trigger breaks the trap.
		Engine.Step(5);
		trap.OnGenericTriggerEnter();
		Assert.False(GameManager.Instance.AudioManager.FXLayer(0).loop);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShotsSpinTheWindmillItsBridgeFollowsAndAFullTurnExplodesItAndNotifiesTheSky()
	{
		StartLevel();
		Moulin moulin = Part<Moulin>("Moulin");
		Transform bridge = Find("Bridge").transform;
		Material sky = Part<MeshRenderer>("Sky").material;
		Put(84);
		ShootUpUntil(() => moulin.GetCursor() > 0);
		Engine.Step(3);
		float cursor = moulin.GetCursor();
		Assert.InRange(cursor, 0.01f, 0.99f);
		// The bridge follows the cursor from 13 to 22: a cursor of 0.5 puts it at 17.5.
		Assert.Equal(13 + 9 * cursor, bridge.position.y, 1);
		ShootUpUntil(() => moulin.GetCursor() == 1);
		Engine.Step(2);
		// The full turn disables the windmill's collider.
		Assert.False(moulin.Collider.enabled);
		Assert.Equal(22, bridge.position.y, 1);
		float offset = sky.mainTextureOffset.x;
		Engine.Step(30);
		// The notified sky keeps scrolling its texture.
		Assert.True(sky.mainTextureOffset.x > offset);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALoopingWindmillLeftAtRestCallsThePlayer()
	{
		StartLevel();
		// A copy with nothing to drive it: loop set and tweens emptied.
		Moulin looping = Object.Instantiate(Part<Moulin>("Moulin"), new Vector3(40, 20, 0), Quaternion.identity);
		looping.loop = true;
		looping.tweens = new HOTweenComponent[0];
		// Waits CallDelay times 60 steps plus 6: a CallDelay of 2 gives 126 steps.
		Engine.Step((int)(GameData.Instance.MoulinData.CallDelay * 60) + 6);
		// The call shows as a scale-up of the windmill.
		Assert.True(looping.transform.localScale.x > 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheGoldenWindmillDropsEssencesAsItTurnsAndTheDanceWindmillFiresItsSteps()
	{
		StartLevel();
		GoldenMoulin golden = Part<GoldenMoulin>("GoldenMoulin");
		int essences = Object.FindObjectsOfType<Essence>().Length;
		Put(90);
		ShootUpUntil(() => golden.GetCursor() > 0.2f);
		// Part way round, the golden windmill has already spawned essences.
		Assert.True(golden.GetCursor() < 1);
		Assert.True(Object.FindObjectsOfType<Essence>().Length > essences);

		Moulin dancer = Part<Moulin>("DanceMoulin");
		Animator crowd = Part<Animator>("Crowd");
		GameObject spot = Part<ActivationTrigger>("DanceLights").toTrigger[0];
		Put(96);
		ShootUpUntil(() => dancer.GetCursor() > 0);
		Engine.Step(2);
		// The dance windmill's first move turns the spot on and starts Dance; past 0.4 the crowd
		// goes to Frenzy.
		Assert.True(spot.activeSelf);
		Assert.Equal("Dance", Engine.StateOf(crowd));
		ShootUpUntil(() => dancer.GetCursor() > 0.4f);
		Engine.Step(2);
		Assert.Equal("Frenzy", Engine.StateOf(crowd));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheVortexTakesThePlayerToTheArenaAndBackOnceTheSplasherThereIsFree()
	{
		StartLevel();
		ArenaVortex vortex = Part<ArenaVortex>("ArenaVortex");
		Put(160);
		Engine.Step(2);
		// Within two steps of touching the vortex the player is frozen and hidden.
		Assert.Equal(LockControlType.FreezeAllAndHide, GameManager.LockControl);
		Engine.Step(90);
		Assert.Equal(185, Player.transform.position.x, 1);
		Assert.Equal(LockControlType.None, GameManager.LockControl);
		// In the arena the return is closed until the splasher there is rescued.
		Assert.False(vortex.Collider.enabled);

		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		// Walks right until the splasher is rescued, for at most 60 steps.
		for (int i = 0; i < 60 && !vortex.splasher.Rescued; i++) Engine.Step(1);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Engine.Step(60);
		Assert.True(vortex.Collider.enabled);
		Input.SetAxis("Joypad_Analog_Horizontal", -1);
		// Walks left until the vortex takes the controls again, then waits out the trip back to
		// 160.
		for (int i = 0; i < 60 && GameManager.LockControl == LockControlType.None; i++) Engine.Step(1);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Engine.Step(120);
		Assert.Equal(160, Player.transform.position.x, 1);
		Assert.Equal(LockControlType.None, GameManager.LockControl);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AGeyserThatRaycastsEachFrameRisesFromItsOwnBaseWhenSwitchedOn()
	{
		StartLevel();
		GameObject go = new GameObject("RaycastGeyser");
		// Built at runtime: a root tagged as a water geyser at (40, 10), a child head 8 above it
		// with a particle system, and a CollisionPlane under the head.
		go.tag = GameManager.TAG_WATERGEYSER;
		go.transform.position = new Vector3(40, 10, 0);
		go.AddComponent<SpriteRenderer>();
		Transform head = new GameObject("Geyser").transform;
		head.parent = go.transform;
		head.localPosition = new Vector3(0, 8, 0);
		head.gameObject.AddComponent<ParticleSystem>();
		new GameObject("CollisionPlane").transform.parent = head;
		Geyser geyser = go.AddComponent<Geyser>();
		geyser.alwaysRaycast = true;
		// Init runs before any step, then Enter switches the geyser on.
		geyser.OnGenericTriggerInit();
		Engine.Step(2);
		geyser.OnGenericTriggerEnter();
		Engine.Step(2);
		Assert.Equal(40, head.position.x, 1);
		// The head rises from the root's own position: x stays 40 and y stays between the base at
		// 10 and the top at 18.
		Assert.InRange(head.position.y, 10, 18);
		Engine.Step(30);
		Assert.Equal(18, head.position.y, 1);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheLiftCalledFromItsStartCarriesThePlayerOverThePit()
	{
		StartLevel();
		Transform lift = Find("Lift").transform;
		Put(106);
		Engine.Step(30);
		// Offset from the lift once the player has settled on it.
		float offset = Player.transform.position.x - lift.position.x;
		Engine.Step(90);
		Assert.Equal(PlayerState.Grounded, Player.State);
		Assert.Equal(lift, Player.transform.parent);
		Assert.Equal(114, lift.position.x, 0);
		// Parented to the lift, the player rides it to 114 and keeps the same offset.
		Assert.Equal(offset, Player.transform.position.x - lift.position.x, 1);
		// The lamp follows the lift exactly.
		Assert.Equal(lift.position, Find("LiftLamp").transform.position);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheDecorPartsChangeWhatTheyAreMadeTo()
	{
		StartLevel();
		// Sixty steps at 134 let every decor script act.
		Put(134);
		Engine.Step(60);
		Assert.Equal(0.2f, Part<SpriteRenderer>("Foliage").material.color.a, 2);
		Vector3 look = Find("Dot").transform.position - Find("Eye").transform.position;
		Assert.True(look.x < 0 && look.y < 0);
		Assert.Equal("reskinned", Part<SpriteRenderer>("Poster").sprite.name);
		Assert.Equal(2, Find("Spikes").GetComponentsInChildren<ParticleSystem>().Length);
		Assert.Contains(Find("Banner").GetComponentsInChildren<TextMesh>(), t => t.transform.position.x < 155);
		Assert.True(Part<MeshRenderer>("Clouds").material.mainTextureOffset.x > 0);
		Assert.Null(Find("Surface").transform.parent);
		Assert.True(Find("Pool").GetComponentInChildren<ParticleSystem>().startLifetime != 0.8f);
		// The three fans play at different animation times.
		Assert.Equal(3, Find("Fans").GetComponentsInChildren<Animator>().Select(a => a.GetCurrentAnimatorStateInfo(0).normalizedTime).Distinct().Count());
		Assert.Equal("Open", Engine.StateOf(Part<Animator>("Tuto")));
		// Back at 60 the tutorial panel closes.
		Put(60);
		Engine.Step(2);
		Assert.Equal("Close", Engine.StateOf(Part<Animator>("Tuto")));

		DigitRenderer counter = Part<DigitRenderer>("Counter");
		counter.Number = 7;
		// The second value must fully replace the first.
		counter.Number = 42;
		SpriteRenderer[] digits = counter.GetComponentsInChildren<SpriteRenderer>();
		// Child 0 holds the units digit: 42 shows 2 there and 4 in child 1.
		Assert.Equal(GameData.Instance.digitSprites[2], digits[0].sprite);
		Assert.Equal(GameData.Instance.digitSprites[4], digits[1].sprite);
		// The third digit, unused by 42, is left empty.
		Assert.Null(digits[2].sprite);
		Assert.Empty(Engine.Errors);
	}
}
