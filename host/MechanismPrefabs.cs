/*
 * Builds the level machinery's prefab objects once and stores them on the GameData passed in,
 * where the trigger, laser, windmill, enemy and splasher data hold them. Most parts are plain
 * GameObjects given one component, or an animator with named clips. The two laser lines come from
 * one shared helper and differ only in name. The two scrolling parts share the other helper and
 * differ only in the renderer added afterwards. Besides prefabs, it sets the two laser sleep
 * colours and makes the trap sound loop.
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Assets
{
	/// <summary>
	/// Defining declaration without a body; because the implementing declaration below exists,
	/// calls to MechanismPrefabs are compiled in rather than dropped.
	/// </summary>
	static partial void MechanismPrefabs(GameData gd);

	/// <summary>The level machinery's prefabs: switch smoke, key, lock and unlock feedback; laser lines and contact
	/// particles; the windmill hub; the vortex; spike sparkles; scrolling letters.</summary>
	static partial void MechanismPrefabs(GameData gd)
	{
		ElectronicTriggerData etd = gd.ElectronicTriggerData;
		etd.SmokeParticles = Particle("Smoke");
		etd.Prefab_Key = Scenes.Animated(new GameObject("Key"), "Idle", Scenes.Clip("Idle", 1), Scenes.Clip("Activate", 1));
		etd.Prefab_Lock = Scenes.Animated(new GameObject("Lock"), "Idle", Scenes.Clip("Idle", 1), Scenes.Clip("Activate", 1), Scenes.Clip("Unlock", 1));
		etd.Prefab_UnlockFeedback = new GameObject("UnlockFeedback");
		etd.Prefab_UnlockFeedback.AddComponent<UnlockFeedback>();

		LaserData ld = gd.LaserData;
		ld.LaserLine = LaserLine("LaserLine");
		ld.LaserLine_Trap = LaserLine("LaserLine_Trap");
		ld.ContactParticles = Particle("LaserContact");
		ld.ContactParticles_Trap = Particle("LaserContact_Trap");
		ld.SleepColor = new Color(0, 0, 1, 1);
		ld.SleepColorAlerted = Color.red;
		// The trap's alert sound loops until the trap lets it go.
		gd.SoundData.SoundEffect_Trap.loop = true;

		MoulinData md = gd.MoulinData;
		GameObject huble = new GameObject("Huble");
		md.Huble = huble.AddComponent<SpriteRenderer>();
		// Only the hub's own renderer is stored in md.Huble; this second SpriteRenderer, on the
		// object Scenes.Make builds as Point with huble passed in, is held by no field.
		Scenes.Make("Point", huble).AddComponent<SpriteRenderer>();
		// Unlike SmokeParticles and the laser contact fields, which take what Particle returns as
		// it is, this field and the rocket trail and spike fields below keep only its
		// ParticleSystem component.
		md.GoldenMoulinParticles = Particle("GoldenMoulinParticles").GetComponent<ParticleSystem>();

		// The vortex: its clips call the ArenaVortex back through ParentExecuteFunction.
		GameObject vortex = new GameObject("Vortex");
		vortex.AddComponent<ParentExecuteFunction>();
		gd.CommonEnemyData.VortexAnimation = Scenes.Animated(vortex, "On", Scenes.Clip("On", 1), Scenes.Clip("In", 0.5f),
			Scenes.Clip("Out", 1, "ParentExecute:UnfreezePlayer", 0.5f), Scenes.Clip("Appear", 1, "ParentExecute:ActivateCollider", 0.5f));

		// Digits told apart by name, for the DigitRenderer.
		gd.digitSprites = new Sprite[10];
		// Each sprite is a 64 by 64 pixel rect of Blank.texture at 32 pixels per unit, so 2 by 2
		// units with a centred pivot; all ten are identical apart from the name.
		for (int i = 0; i < 10; i++) { gd.digitSprites[i] = Sprite.Create(Blank.texture, new Rect(0, 0, 64, 64), Vector2.one * 0.5f, 32); gd.digitSprites[i].name = "digit " + i; }
		gd.Splasherdata.RocketTrail = Particle("RocketTrail").GetComponent<ParticleSystem>();
		gd.SpikeFX = Particle("SpikeFX").GetComponent<ParticleSystem>();
		// ScrollingPart adds the shared tween setup first; the renderer added next (TextMesh here,
		// SpriteRenderer below) is the only difference between the two scrolling prefabs.
		gd.PrefabScrollingLetter = ScrollingPart("ScrollingLetter");
		gd.PrefabScrollingLetter.AddComponent<TextMesh>();
		gd.PrefabScrollingSprite = ScrollingPart("ScrollingSprite");
		gd.PrefabScrollingSprite.AddComponent<SpriteRenderer>();
	}

	/// <summary>
	/// Used for both the normal and the trap laser, so the two prefabs are built alike and differ
	/// only by name; each starts in On, with Off and Sleep as its other states.
	/// </summary>
	static GameObject LaserLine(string name)
	{
		GameObject line = new GameObject(name);
		line.AddComponent<LineRenderer>();
		Scenes.Animated(line, "On", Scenes.Clip("On", 1), Scenes.Clip("Off", 1), Scenes.Clip("Sleep", 1));
		return line;
	}

	static GameObject ScrollingPart(string name)
	{
		GameObject part = new GameObject(name);
		// The single tween entry is marked not to play automatically and names only localPosition
		// as its property.
		part.AddComponent<HOTweenComponent>().tweenDatas.Add(new HOTweenManager.HOTweenData { autoPlay = false,
			propDatas = new List<HOTweenManager.HOPropData> { new HOTweenManager.HOPropData { propName = "localPosition" } } });
		return part;
	}
}
