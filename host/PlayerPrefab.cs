using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player prefab (PlayerController, SauceMachine, its box, body and children as the controller reads them), its
/// ControllerData with the prefabs the controller instantiates (canon, reticule, trail, particles), and the death
/// potato every PlayerController and GameCharacter instantiates.
/// </summary>
public static partial class Assets
{
	/// <summary>The player prefab: the level scene instantiates it after its GameManager, camera and checkpoints.</summary>
	public static GameObject Player;

	static partial void PlayerPrefabs(GameData gd)
	{
		int playerLayer = LayerMask.NameToLayer(GameManager.TAG_PLAYER);

		GameObject Part(string name, GameObject parent, Vector3 position, int layer, string tag = "Untagged")
		{
			GameObject go = Scenes.Make(name, parent, position);
			go.layer = layer;
			go.tag = tag;
			return go;
		}
		SpriteRenderer Visual(GameObject go) { SpriteRenderer sr = go.AddComponent<SpriteRenderer>(); sr.sprite = Blank; return sr; }
		// A one-shot effect (the controller destroys it after duration + startLifetime), or a looping one.
		ParticleSystem Effect(string name, bool loop, bool emitting = true)
		{
			ParticleSystem ps = Particle(name).GetComponent<ParticleSystem>();
			ps.loop = loop;
			ps.duration = loop ? 5f : 0.3f;
			ps.startLifetime = loop ? 1f : 0.3f;
			ParticleSystem.EmissionModule em = ps.emission;
			em.enabled = emitting;
			return ps;
		}

		// ---- ControllerData: the tuning asset and the prefabs the controller instantiates ----
		ControllerData cd = Data<ControllerData>();
		// Ground and air steering: the class defaults (0.06) are used as per-second rates (x Time.deltaTime), which
		// from standstill gives 18 x 0.06 / 60 = 0.018 u/s, below the controller's 0.2 snap to 0: the player could
		// never start running. 0.06 a frame at 60 frames a second is 3.6 a second.
		cd.GroundControl = 0.06f * 60f;
		cd.AirControl = 0.06f * 60f;
		// The power pickup swaps the player's sprite for its reskin by name: the blank sprite maps to itself.
		cd.PowerGetReskin_Sticky.sprites = new List<Sprite> { Blank };
		cd.PowerGetReskin_Bouncy.sprites = new List<Sprite> { Blank };

		// The gun: turned and placed at GunPivot each frame; its aim line (a LineRenderer child) and "Cross" are detached.
		GameObject canon = new GameObject("Canon");
		Visual(canon);
		Scenes.Animated(canon, "Idle", Scenes.Clip("Idle", 1), Scenes.Clip("Shoot", 0.2f));
		Scenes.Make("AimLine", canon).AddComponent<LineRenderer>();
		Visual(Scenes.Make("Cross", canon));
		cd.CanonObject = canon;
		cd.CanonParticles = Effect("CanonParticles", false).gameObject;

		GameObject reticule = new GameObject("Reticule");
		Visual(reticule);
		cd.Reticule = Scenes.Animated(reticule, "Hidden", Scenes.Clip("Hidden", 1), Scenes.Clip("TargetOn", 0.5f), Scenes.Clip("TargetOnStar", 0.5f));

		// The jump trail: played, coloured through its renderer's material and destroyed after 1 s.
		GameObject trail = new GameObject("Trail");
		Visual(trail);
		Scenes.Animated(trail, "", Scenes.Clip("Jump", 1), Scenes.Clip("JumpSmall", 1));
		cd.Trail = trail;

		cd.ParticlesPlayerScratch = Effect("ParticlesPlayerScratch", false);
		cd.ParticlesPlayerScratchPaint = Effect("ParticlesPlayerScratchPaint", false);
		cd.ParticlesPlayerLandPaint = Effect("ParticlesPlayerLandPaint", false);
		cd.ParticlesPlayerMucus = Effect("ParticlesPlayerMucus", false);
		cd.ParticlesWaterGeyser = Effect("ParticlesWaterGeyser", false);
		cd.ParticlesMucusSwim = Effect("ParticlesMucusSwim", false);
		cd.ParticlesDash = Effect("ParticlesDash", false);
		// Follows the player; the controller switches its emission on while in wind.
		cd.ParticlesWind = Effect("ParticlesWind", true, false);

		// ---- the death potato: the marker left where a liquid killed the player or an enemy ----
		GameObject potato = new GameObject("DeathPotato");
		Visual(potato);
		gd.CommonEnemyData.DeathPotato = potato.AddComponent<BuzzSaw>();

		// ---- the player ----
		// Root: the controller's box (feet at the root's position, centred on x, as the ground/wall/ceiling snaps assume)
		// is a trigger for hazards, zones and the level bounds, on "Ignore Raycast" so enemy sight and laser casts
		// (masks with the Player layer, expecting the capsule) pass it; a kinematic body: the controller moves the
		// transform itself, the body only makes the trigger and contact messages.
		GameObject root = Part("Player", null, Vector3.zero, LayerMask.NameToLayer("Ignore Raycast"), GameManager.TAG_PLAYER);
		BoxCollider box = root.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0f, 0.9f, 0f);
		box.size = new Vector3(1.5f, 1.8f, 1f);
		Rigidbody body = root.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		root.AddComponent<SauceMachine>();
		PlayerController controller = root.AddComponent<PlayerController>();
		controller.CD = cd;

		// Jump trail particles: their emission is switched on for 0.2 s on jumps from paint.
		ParticleSystem particleTrail = Part("PlayerParticleTrail", root, Vector3.zero, playerLayer).AddComponent<ParticleSystem>();
		ParticleSystem.EmissionModule trailEmission = particleTrail.emission;
		trailEmission.enabled = false;

		// The sprite (centred on the box) with its animator; its animation events reach the controller through
		// ParentExecuteFunction ("ParentExecute:Method"). The movement states (Grounded, Wall, Ceiling, OnGeyser) have
		// no clip: PowerGet plays on its own layer over them, and a clip named like their bools would cut it short.
		GameObject sprite = Part("PlayerSprite", root, new Vector3(0f, 0.9f, 0f), playerLayer, GameManager.TAG_PLAYER);
		Visual(sprite);
		Scenes.Animated(sprite, "Grounded", Scenes.Clip("Dead", 1),
			Scenes.Clip("PowerGet", 2.5f, "ParentExecute:Feedback_ShakeCamera", 0.5f, "ParentExecute:GiveRewardOnPowerGet_Water", 1f,
				"ParentExecute:UnlockControlAfterPower", 2.5f));
		sprite.AddComponent<ParentExecuteFunction>().parentObject = root;

		// The body enemies, shots and splashers touch (Player layer, solid): the box's extent, rounded.
		CapsuleCollider capsule = Part("PlayerCollider", sprite, Vector3.zero, playerLayer, GameManager.TAG_PLAYER).AddComponent<CapsuleCollider>();
		capsule.radius = 0.75f;
		capsule.height = 1.8f;
		capsule.direction = 1;

		Part("RewardPosition", sprite, new Vector3(0f, 1.5f, 0f), playerLayer);

		// The backpack: attached while alive (kinematic body, collider off); on death it is thrown with physics.
		GameObject backpack = Part("Backpack", sprite, new Vector3(-0.4f, 0.1f, 0f), playerLayer);
		GameObject backpackAnim = Part("BackpackAnim", backpack, Vector3.zero, playerLayer);
		Scenes.Animated(backpackAnim, "");
		Rigidbody backpackBody = backpackAnim.AddComponent<Rigidbody>();
		backpackBody.isKinematic = true;
		BoxCollider backpackBox = backpackAnim.AddComponent<BoxCollider>();
		backpackBox.size = new Vector3(0.8f, 0.8f, 1f);
		backpackBox.enabled = false;
		backpackAnim.AddComponent<Backpack>();
		Visual(Part("BackpackSprite", backpackAnim, Vector3.zero, playerLayer));
		Part("GunPivot", backpackAnim, new Vector3(0.4f, 0.3f, 0f), playerLayer);

		Player = root;
	}
}
