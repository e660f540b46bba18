/*
 * Builds the Mechanisms test level, one part after another, each part wired to its clients through
 * toTrigger arrays, tween lists and step lists. LevelBase must run first: it creates the camera
 * whose Animator gets the vortex clip, and the GameManager whose checkpoint list and
 * VictimeManager are filled further down. LevelStart must come before the player's BoxCollider is
 * read, because that box is the only collider the two GenericTriggers check. The small factories
 * (Block, Switch, LaserPart, MoulinPart, SplasherPart) return the component that the level then
 * configures. The status closure captures the level's locals and rebuilds its text from their
 * current state on each call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Build index 6, the level machinery along one ground line (top at y 10), left to right: checkpoint 0 (x 12); a
	/// switchboard zone (x 20) whose clients open a door (x 29), switch lamps and sparks, light a sign, play an
	/// effect, lower a music layer, shake the camera and bring a crate; a cut-scene zone (x 36) that locks the
	/// controls for a second; two switches overhead (x 44, x 50) that unlock a gate (x 57); checkpoint 1 (x 60); a
	/// laser (x 71) with its switch overhead (x 67); a laser trap (x 79); windmills overhead (x 84, 90, 96); the lift
	/// over a deadly pit (x 104-124); decor; the vortex (x 160) to the arena behind the wall (x 170-172).
	/// </summary>
	static void Mechanisms()
	{
		// LevelBase builds the camera along with its Animator (None, Death and Pause clips), which
		// the next line fetches through Camera.main.
		GameManager gm = LevelBase(200, 40);
		Animator camAnim = UnityEngine.Camera.main.GetComponent<Animator>();
		// The vortex screen effect: its events drive PlayerCamera.VortexState and the HUD fades, then go back to None
		// (as the controller's exit transition would) so that the next PlayVortexEffect enters it again.
		AnimationClip vortexFx = Clip("Vortex", 2, "ScreenFadeOut", 0.3f, "SetVoretxEffectState", 0.8f, "ScreenFadeIn", 1f, "SetVoretxEffectState", 1.8f, "PlayNoEffect", 2);
		// The indices follow the times given to Clip: 0 is the fade-out, 1 the first state change,
		// 2 the fade-in, 3 the second state change. Both fades get 0.3 as their float parameter,
		// and the two state events get Half and then Finish.
		AnimationEvent[] fx = vortexFx.events;
		fx[0].floatParameter = fx[2].floatParameter = 0.3f;
		fx[1].intParameter = (int)VortexEffectState.Half;
		fx[3].intParameter = (int)VortexEffectState.Finish;
		Engine.Animate(camAnim, "None", vortexFx);

		// Tiles centres row r at y + 2r + 1. The 16 rows of this wall sit at 9 through 39 and fill
		// y 8 to 40, the whole level height. The two ground rows at y 6 are centred at 7 and 9,
		// which puts the top at 10. The single deadly row has its top at 2.
		Tiles(0, 2, 8, GameManager.TAG_BASIC, "Collision", 16);
		Tiles(0, 104, 6, GameManager.TAG_BASIC, "Collision", 2);
		Tiles(104, 124, 0, GameManager.TAG_DEADLY, "Collision", 1);
		Tiles(124, 200, 6, GameManager.TAG_BASIC, "Collision", 2);
		// The two arena walls of 15 rows each run from the ground top at 10 up to 40.
		Tiles(170, 172, 10, GameManager.TAG_BASIC, "Collision", 15);
		Tiles(198, 200, 10, GameManager.TAG_BASIC, "Collision", 15);
		// The order of this list gives the checkpoint numbers. LevelStatus reports IndexOf, and
		// noResetActors below is set on index 1.
		gm.checkPoints = new List<Checkpoint> { Checkpoint("Checkpoint0", 12), Checkpoint("Checkpoint1", 60) };

		PlayerController player = LevelStart();
		player.GetComponent<SauceMachine>().water = true;
		// This box is the only collider listed in toCheck for the switchboard and for the lift
		// call.
		Collider playerBox = player.GetComponent<BoxCollider>();

		// ---- J29: the switchboard and its clients ----
		GameObject board = Make("Switchboard", null, new Vector3(20, 12, 0));
		GenericTrigger generic = board.AddComponent<GenericTrigger>();
		generic.toCheck = new List<Collider> { playerBox };
		// The zone's trigger box lives on a child, so ChildTrigger is what sits on that child. The
		// board's GenericTrigger holds the check list and the clients.
		TriggerBox("Zone", board, Vector3.zero, new Vector3(2, 6, 4)).AddComponent<ChildTrigger>();
		// Block scales a 2x2 tile by width/2 and height/2, so this door is 2 wide and 4 high.
		// Centred at y 12, it covers 10 to 14 and stands on the ground.
		GameObject door = Block("Door", new Vector3(29, 12, 0), 2, 4);
		Tween(door, "localPosition", new Vector3(0, 6, 0), 0.5f);
		GameObject lampOn = Make("LampOn", null, new Vector3(24, 20, 0)), lampOff = Make("LampOff", null, new Vector3(26, 20, 0));
		// With LampOff inactive, the pair starts as on/off in the status line, and any switch made
		// by Lights shows up there.
		lampOff.SetActive(false);
		ActivationTrigger lights = Make("Lights", null, new Vector3(24, 18, 0)).AddComponent<ActivationTrigger>();
		lights.toTrigger = new[] { lampOn, lampOff };
		ParticleSystem sparkFx = Make("SparkFX", null, new Vector3(22, 18, 0)).AddComponent<ParticleSystem>();
		ParticleSystem.EmissionModule sparkEm = sparkFx.emission;
		// Emission starts off. The status line reads emission.enabled, so "on" there can only come
		// from the Sparks trigger.
		sparkEm.enabled = false;
		ParticleTrigger sparks = Make("Sparks", null, new Vector3(22, 18, 0)).AddComponent<ParticleTrigger>();
		sparks.toTrigger = new[] { sparkFx.gameObject };
		Animator sign = Animated(Make("Sign", null, new Vector3(20, 20, 0)), "Dark", Clip("Dark", 1), Clip("Lit", 1));
		Animate signAnimate = Make("SignAnimate", null, new Vector3(20, 20, 0)).AddComponent<Animate>();
		signAnimate.animSets = new[] { new AnimationSet { toAnimate = sign.gameObject, anim = "Lit", startAnim = "Dark" } };
		PlayFX chime = Make("Chime", null, new Vector3(20, 16, 0)).AddComponent<PlayFX>();
		chime.fx = Assets.Effect("Chime");
		SetMusic music = Make("Music", null, new Vector3(20, 16, 0)).AddComponent<SetMusic>();
		music.layer = MusicLayerID.MUSIC1;
		music.newVolume = 0.5f;
		music.fadeDuration = 0.5f;
		ShakeCamera quake = Make("Quake", null, new Vector3(20, 16, 0)).AddComponent<ShakeCamera>();
		quake.shakeParams = new ShakeCameraParams(0.5f, 0.3f, 0.1f, 0.02f);
		GameObject crate = Make("Crate", null, new Vector3(40, 30, 0));
		Teleport mover = Make("Mover", null, new Vector3(24, 16, 0)).AddComponent<Teleport>();
		mover.toTeleport = crate;
		// One board entry fires all eight clients. The door is listed directly, so its own tween
		// is what gets triggered.
		generic.toTrigger = new[] { door, lights.gameObject, sparks.gameObject, signAnimate.gameObject, chime.gameObject, music.gameObject, quake.gameObject, mover.gameObject };

		// The cut-scene zone locks the controls on each entry; its release, a lock trigger of its own, unlocks a second later.
		LockControlTrigger cutscene = TriggerBox("Cutscene", null, new Vector3(36, 12, 0), new Vector3(2, 6, 4)).AddComponent<LockControlTrigger>();
		cutscene.lockType = LockControlType.NoInputs;
		LockControlTrigger release = Make("CutsceneRelease", null, new Vector3(36, 16, 0)).AddComponent<LockControlTrigger>();
		release.delay = 1;
		// An empty array rather than null, so the release has no clients beyond its own lock
		// handling.
		release.toTrigger = new GameObject[0];
		cutscene.toTrigger = new[] { release.gameObject };

		// ---- J30: two switches overhead unlock the gate through the lock ----
		MultiTrigger lockPart = Make("Lock", null, new Vector3(54, 18, 0)).AddComponent<MultiTrigger>();
		// The lock shows no visual of its own, and only the gate is listed as its client.
		lockPart.visual = false;
		GameObject gate = Block("Gate", new Vector3(57, 13, 0), 2, 6);
		Tween(gate, "localPosition", new Vector3(0, 8, 0), 0.5f);
		lockPart.toTrigger = new[] { gate };
		ElectronicTrigger switch1 = Switch("Switch1", new Vector3(44, 17, 0), lockPart.gameObject);
		ElectronicTrigger switch2 = Switch("Switch2", new Vector3(50, 17, 0), lockPart.gameObject);
		// Switch2 alone gets a Life of 2. Its remaining life, and that of the other switches,
		// appears on the status line through Life().
		switch2.Life = 2;

		// ---- J31: a laser from above down to the ground, its switch overhead, and a trap ----
		Laser laser = LaserPart<Laser>("Laser", new Vector3(71, 21, 0));
		ElectronicTrigger laserSwitch = Switch("LaserSwitch", new Vector3(67, 17, 0), laser.gameObject);
		LaserTrap trap = LaserPart<LaserTrap>("LaserTrap", new Vector3(79, 21, 0));
		// The laser and its switch go into checkpoint 1's noResetActors list. This depends on
		// Checkpoint1 being the second entry of the list built above.
		gm.checkPoints[1].noResetActors = new GameActor[] { laser, laserSwitch };

		// ---- J32: windmills overhead: one moves a bridge and starts the sky, a golden one, one with music steps ----
		GameObject sky = Make("Sky", null, new Vector3(100, 30, 0));
		// The MeshRenderer is needed because the status line reads the sky material's
		// mainTextureOffset.x, which scrolls at 0.5 in x.
		sky.AddComponent<MeshRenderer>();
		ScrollingBackground skyScroll = sky.AddComponent<ScrollingBackground>();
		skyScroll.scrollSpeed = new Vector2(0.5f, 0);
		GameObject bridge = Block("Bridge", new Vector3(88, 13, 0), 2, 1);
		Moulin moulin = MoulinPart<Moulin>("Moulin", new Vector3(84, 17, 0));
		// autoPlay is false, so the bridge tween waits for the windmill. The 2x1 bridge spans y
		// 12.5 to 13.5.
		moulin.tweens = new[] { Tween(bridge, "localPosition", new Vector3(0, 9, 0), 2, autoPlay: false) };
		moulin.toTrigger = new[] { sky };
		GoldenMoulin golden = MoulinPart<GoldenMoulin>("GoldenMoulin", new Vector3(90, 17, 0));
		golden.turnCount = 1;
		Moulin dancer = MoulinPart<Moulin>("DanceMoulin", new Vector3(96, 17, 0));
		dancer.turnCount = 1;
		AnimMoulinController steps = dancer.gameObject.AddComponent<AnimMoulinController>();
		steps.toTrigger = new GameObject[0];
		// Four silent clips, one per entry of musicClips.
		steps.musicClips = new[] { Assets.Silence, Assets.Silence, Assets.Silence, Assets.Silence };
		Animator crowd = Animated(Make("Crowd", null, new Vector3(96, 24, 0)), "Calm", Clip("Calm", 1), Clip("Dance", 1), Clip("Frenzy", 1));
		steps.animators = new[] { crowd };
		ParticleSystem confetti = ((GameObject)Object.Instantiate(Assets.Particles, new Vector3(96, 24, 0), Quaternion.identity)).GetComponent<ParticleSystem>();
		// Step 0 plays Dance with an empty particle array. Step 1 plays Frenzy and also fires the
		// confetti system.
		steps.animSteps = new[] { new MoulinAnimStep { stepNum = 0, animation = Clip("Dance", 1), particles = new ParticleSystem[0] },
			new MoulinAnimStep { stepNum = 1, animation = Clip("Frenzy", 1), particles = new[] { confetti } } };
		ActivationTrigger danceLights = Make("DanceLights", null, new Vector3(96, 26, 0)).AddComponent<ActivationTrigger>();
		GameObject spot = Make("Spotlight", null, new Vector3(96, 28, 0));
		spot.SetActive(false);
		danceLights.toTrigger = new[] { spot };
		PlayFX fanfare = Make("Fanfare", null, new Vector3(96, 26, 0)).AddComponent<PlayFX>();
		fanfare.fx = Assets.Effect("Fanfare");
		// Three trigger steps: the first lights the spotlight, and the second and third both play
		// the fanfare.
		steps.triggerSteps = new[] { new MoulinTriggerStep { toTrigger = new List<GameObject> { danceLights.gameObject } },
			new MoulinTriggerStep { toTrigger = new List<GameObject> { fanfare.gameObject } }, new MoulinTriggerStep { toTrigger = new List<GameObject> { fanfare.gameObject } } };

		// ---- J34: the lift over the pit, called by a zone; a lamp set on it ----
		GameObject lift = Block("Lift", new Vector3(106, 9.5f, 0), 4, 1);
		Tween(lift, "localPosition", Vector3.zero, 4, -1, LoopType.Yoyo);
		TweenLine liftLine = Make("LiftLine", lift, new Vector3(16, 0, 0)).AddComponent<TweenLine>();
		liftLine.autoStart = false;
		GenericTrigger liftCall = TriggerBox("LiftCall", null, new Vector3(106, 12, 0), new Vector3(2, 6, 4)).AddComponent<GenericTrigger>();
		liftCall.toCheck = new List<Collider> { playerBox };
		liftCall.toTrigger = new[] { lift };
		GameObject liftLamp = Make("LiftLamp");
		lift.AddComponent<SetPosition>().target = liftLamp;

		// ---- J34: decor ----
		GameObject spikes = Make("Spikes", null, new Vector3(128, 20, 0));
		spikes.AddComponent<MeshRenderer>();
		// The path has two vertices 4 apart, and Spikes gets one normal and one magnitude per
		// vertex: both normals point up, with magnitudes 4 and 0.
		spikes.AddComponent<Ferr2D_Path>().pathVerts = new List<Vector2> { Vector2.zero, new Vector2(4, 0) };
		Spikes spikesPart = spikes.AddComponent<Spikes>();
		spikesPart.normals = new[] { new Vector2(0, 1), new Vector2(0, 1) };
		spikesPart.magnitudes = new[] { 4f, 0f };
		SpriteRenderer foliage = Make("Foliage", null, new Vector3(134, 12, 0)).AddComponent<SpriteRenderer>();
		Cover cover = TriggerBox("Cover", null, new Vector3(134, 12, 0), new Vector3(4, 6, 4)).AddComponent<Cover>();
		cover.renderers = new Renderer[] { foliage };
		// Cover fades only the foliage renderer, up to a maximum of 1 at a speed of 2.
		cover.fadeMax = 1;
		cover.fadeSpeed = 2;
		Eye eye = Make("Eye", null, new Vector3(138, 18, 0)).AddComponent<Eye>();
		eye.dot = Make("Dot", eye.gameObject).transform;
		GameObject saw = Make("BuzzSaw", null, new Vector3(142, 18, 0));
		saw.AddComponent<BuzzSaw>();
		SpriteRenderer poster = Make("Poster", null, new Vector3(146, 18, 0)).AddComponent<SpriteRenderer>();
		poster.sprite = Assets.Blank;
		// A 64x64 pixel rect at 32 pixels per unit gives a sprite 2 units wide.
		Sprite alt = Sprite.Create(Assets.Blank.texture, new Rect(0, 0, 64, 64), Vector2.one * 0.5f, 32);
		alt.name = "reskinned";
		// The pool starts in the Reskin role, with one set that swaps the poster's sprite for the
		// sprite named "reskinned".
		poster.gameObject.AddComponent<Reskin>().reskinPools = new List<ReskinPool> { new ReskinPool { startRole = ReskinSet.Role.Reskin, name = "Posters",
			reskinSets = new[] { new ReskinSet { toReskin = new[] { poster }, reskinWith = alt } } } };
		GameObject banner = TriggerBox("Banner", null, new Vector3(150, 24, 0), new Vector3(10, 1, 1), "LEVEL_ART");
		ScrollingMessage message = banner.AddComponent<ScrollingMessage>();
		message.text = "GO";
		message.speed = 4;
		// An empty sprite list, which ScrollingMessage receives alongside the text "GO" and a
		// speed of 4.
		message.spriteList = new List<Sprite>();
		GameObject clouds = Make("Clouds", null, new Vector3(150, 34, 0));
		clouds.AddComponent<MeshRenderer>();
		clouds.AddComponent<ScrollingBackgroundMenu>().scrollSpeed = new Vector2(0.1f, 0);
		GameObject pool = Make("Pool", null, new Vector3(154, 9, 0));
		pool.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		Make("Particules_Limit", pool);
		Make("LiquidBubbles", pool).AddComponent<ParticleSystem>();
		pool.AddComponent<DynamicLiquidScale>();
		Tween(pool, "localScale", new Vector3(0, 1, 0), 2, -1, LoopType.Yoyo);
		GameObject surface = Make("Surface", pool, new Vector3(0, 0.5f, 0));
		PlayFX splash = surface.AddComponent<PlayFX>();
		splash.fx = Assets.Effect("AntiwaterSplash");
		// parentFX is false on the splash effect, which AutoAntiwaterFX on the same surface object
		// works with.
		splash.parentFX = false;
		surface.AddComponent<AutoAntiwaterFX>();
		GameObject fans = Make("Fans", null, new Vector3(156, 20, 0));
		// The three fans sit at x offsets 0, 1 and 2 under one parent, and the AnimDesynchronizer
		// is placed on that parent.
		for (int i = 0; i < 3; i++) Animated(Make("Fan" + i, fans, new Vector3(i, 0, 0)), "Idle", Clip("Idle", 1));
		fans.AddComponent<AnimDesynchronizer>();
		GameObject tuto = Make("Tuto", null, new Vector3(132, 14, 0));
		Animated(tuto, "", Clip("Open", 0.5f), Clip("Close", 0.5f));
		Make("InfoIcon", tuto);
		tuto.AddComponent<Tuto>().radius = 6;
		GameObject counter = Make("Counter", null, new Vector3(140, 24, 0));
		// The digits are placed right to left: Digit0 at offset 0, Digit1 at -1 and Digit2 at -2,
		// so Digit0 is the rightmost.
		for (int i = 0; i < 3; i++) Make("Digit" + i, counter, new Vector3(-i, 0, 0)).AddComponent<SpriteRenderer>();
		counter.AddComponent<DigitRenderer>();

		// ---- J33: the vortex to the arena (x 172-198) and back ----
		// A player zone: paint shots and splashes pass the vortex, and the player enters it once.
		GameObject vortexZone = TriggerBox("ArenaVortex", null, new Vector3(160, 12, 0), new Vector3(2, 4, 4));
		ArenaVortex vortex = vortexZone.AddComponent<ArenaVortex>();
		vortex.toTrigger = new GameObject[0];
		// The entry point (185, 11) lies between the arena walls at x 170-172 and 198-200, one
		// unit above the ground top.
		vortex.destination = Make("ArenaEntry", null, new Vector3(185, 11, 0)).transform;
		// The arena's splashers (a level holds six): touching the first frees the way back.
		gm.GetComponent<VictimeManager>().splashers = Enumerable.Range(0, 6).Select(i => SplasherPart(new Vector3(188 + 2 * i, 12, 0))).ToList();
		// The vortex watches the first splasher in the list. The status line reports it as rescued
		// or waiting.
		vortex.splasher = gm.GetComponent<VictimeManager>().splashers[0];

		// The lambda calls the local function only when the status is asked for, so each call
		// reads the parts' current state.
		status = () => LevelStatus(player) + MechanismStatus();
		string MechanismStatus()
		{
			CultureInfo ci = CultureInfo.InvariantCulture;
			return string.Format(ci, " | door {0:0.0}, lamps {1}/{2}, sparks {3}, sign {4}, crate ({5:0},{6:0})", door.transform.position.y,
					lampOn.activeSelf ? "on" : "off", lampOff.activeSelf ? "on" : "off", sparkFx.emission.enabled ? "on" : "off", Engine.StateOf(sign), crate.transform.position.x, crate.transform.position.y)
				+ string.Format(ci, " | switches {0}/{1}/{2}, lock {3}, gate {4:0.0}", Life(switch1), Life(switch2), Life(laserSwitch),
					lockPart.GetComponentInChildren<Animator>() ? Engine.StateOf(lockPart.GetComponentInChildren<Animator>()) : "", gate.transform.position.y)
				+ string.Format(ci, " | laser {0} {1:0.0}, trap {2}", Engine.StateOf(laser.GetComponent<Animator>()), laser.GetComponent<BoxCollider>().size.x, trap.GetComponent<BoxCollider>().enabled ? "lethal" : Engine.StateOf(trap.GetComponent<Animator>()))
				+ string.Format(ci, " | moulins {0}/{1}/{2}, bridge {3:0.0}, sky {4:0.0}, crowd {5} {6}", Turn(moulin), Turn(golden), Turn(dancer),
					bridge.transform.position.y, sky.GetComponent<MeshRenderer>().material.mainTextureOffset.x, Engine.StateOf(crowd), spot.activeSelf ? "lit" : "dark")
				+ string.Format(ci, " | lift {0:0.0}, vortex {1} {2}, splasher {3}", lift.transform.position.x, vortexZone.transform.position.x,
					vortex.GetComponent<Collider>().enabled ? "open" : "closed", vortex.splasher.Rescued ? "rescued" : "waiting");
		}
	}

	/// <summary>A splasher: its body, aim-assist sphere, backpack with the rocket anchor, help icon and letter.</summary>
	static Splasher SplasherPart(Vector3 position)
	{
		GameObject go = Make("Splasher", null, position);
		go.tag = GameManager.TAG_SPLASHER;
		go.layer = LayerMask.NameToLayer("Splashers");
		go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		SphereCollider body = go.AddComponent<SphereCollider>();
		body.radius = 0.75f;
		body.center = new Vector3(0, 0.75f, 0);
		go.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		Animated(go, "Idle_Stand", Clip("Idle_Stand", 1), Clip("Collect", 1));
		GameObject aim = Make("AimingAssist", go);
		aim.tag = GameManager.TAG_SPLASHER;
		aim.layer = LayerMask.NameToLayer("AimingAssist");
		SphereCollider aimSphere = aim.AddComponent<SphereCollider>();
		aimSphere.isTrigger = true;
		aimSphere.radius = 1.5f;
		aimSphere.center = body.center;
		GameObject backpack = Make("BackpackParent", go);
		Make("RocketTrailAnchor", backpack);
		Animated(Make("Backpack", backpack), "Idle", Clip("Idle", 1), Clip("Start", 1));
		Animated(Make("Icon", go, Vector3.up * 2), "", Clip("Help", 1), Clip("Death", 1));
		Text(Make("Letter", go, Vector3.up), "");
		return go.AddComponent<Splasher>();
	}

	/// <summary>
	/// A disabled collider is reported as "exploded". Otherwise the cursor is shown as a rounded
	/// percentage: a cursor of 0.456 gives "46%".
	/// </summary>
	static string Turn(Moulin m) { return m.Collider.enabled ? (m.GetCursor() * 100).ToString("0", CultureInfo.InvariantCulture) + "%" : "exploded"; }

	static string Life(ElectronicTrigger e) { return e.Destroyed ? "destroyed" : e.RemainingLife.ToString(); }

	/// <summary>A solid block (a tile scaled to width x height).</summary>
	static GameObject Block(string name, Vector3 position, float width, float height)
	{
		GameObject block = Tile(name, position, GameManager.TAG_BASIC, "Collision");
		// The tile's box is 2x2, so a scale of (width/2, height/2) gives a block of width by
		// height. For the lift, 4x1 becomes a scale of (2, 0.5).
		block.transform.localScale = new Vector3(width / 2, height / 2, 1);
		return block;
	}

	/// <summary>A switch that shots can target.</summary>
	static ElectronicTrigger Switch(string name, Vector3 position, params GameObject[] clients)
	{
		// A 2x2x2 trigger box on the Targetable layer, which the mine and the windmills also use
		// for parts that shots can hit.
		GameObject box = TriggerBox(name, null, position, new Vector3(2, 2, 2), "Targetable");
		box.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		ElectronicTrigger e = box.AddComponent<ElectronicTrigger>();
		e.toTrigger = clients;
		return e;
	}

	/// <summary>A laser pointing down: its beam box (tag Laser) and its double, sprite and animator.</summary>
	static T LaserPart<T>(string name, Vector3 position) where T : Laser
	{
		GameObject go = TriggerBox(name, null, position, new Vector3(1, 1, 1), "Laser");
		// A -90 degree turn about z maps the local x axis onto world down. The box's x size, which
		// the status line reports for the laser, therefore runs toward the ground, 11 units below
		// y 21.
		go.transform.rotation = Quaternion.Euler(0, 0, -90);
		go.tag = GameManager.TAG_LASER;
		go.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		Animated(go, "On", Clip("On", 1), Clip("Off", 1), Clip("Broken", 1), Clip("Trap", 1));
		go.AddComponent<DoubleCollider>();
		return go.AddComponent<T>();
	}

	/// <summary>A windmill shots can hit, with its aiming radius child.</summary>
	static T MoulinPart<T>(string name, Vector3 position) where T : Moulin
	{
		GameObject go = Make(name, null, position);
		go.layer = LayerMask.NameToLayer("Targetable");
		// The radius-1 trigger on the Targetable layer is the windmill's own body. The radius-2.5
		// child on AimingAssist widens the area used for aiming.
		SphereCollider col = go.AddComponent<SphereCollider>();
		col.isTrigger = true;
		col.radius = 1;
		go.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		GameObject radius = Make("MoulinRadius", go);
		radius.layer = LayerMask.NameToLayer("AimingAssist");
		SphereCollider aim = radius.AddComponent<SphereCollider>();
		aim.isTrigger = true;
		aim.radius = 2.5f;
		T moulin = go.AddComponent<T>();
		// Both lists start empty rather than null. Callers replace them afterwards, as the bridge
		// windmill does with its tween and the sky.
		moulin.toTrigger = new GameObject[0];
		moulin.tweens = new HOTweenComponent[0];
		return moulin;
	}
}
