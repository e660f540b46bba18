using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Level1's progress parts: six splashers listed in the VictimeManager, placed essences, a mine whose explosion drops
/// essences, a star fill trigger with its bar and switch, a gold ink line, and a backdrop the flying letters aim at.
/// </summary>
public static partial class Scenes
{
	static partial void ProgressParts(GameManager gm, PlayerController player)
	{
		// Splashers stand on the ground (top at y 10): near checkpoint 0, under the ceiling, past checkpoint 1, past the pit.
		float[] splashers = { 20, 30, 48, 60, 92, 104 };
		gm.GetComponent<VictimeManager>().splashers = splashers.Select(x => ((GameObject)Object.Instantiate(Assets.GameData.Splasherdata.PrefabSplasher.gameObject,
			new Vector3(x, 10.5f, 0), Quaternion.identity)).GetComponent<Splasher>()).ToList();

		foreach (float x in new[] { 23f, 24.5f, 26f })
			Object.Instantiate(Assets.GameData.CollectableData.PrefabCollectabe.gameObject, new Vector3(x, 11.5f, 0), Quaternion.identity);

		// The mine: a water shot destroys its switch, which drops the mine's essences.
		GameObject mine = Make("Mine", null, new Vector3(54, 11, 0));
		mine.layer = LayerMask.NameToLayer("Targetable");
		mine.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		mine.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1);
		mine.AddComponent<ElectronicTrigger>();
		mine.AddComponent<Mine>();

		// The star fill trigger: star shots aim at its AimingRadius; its Rigidbody is the essences' target.
		GameObject fill = Make("StarFillTrigger", null, new Vector3(66, 10, 0));
		fill.AddComponent<Rigidbody>().isKinematic = true;
		TriggerBox("AimingRadius", fill, new Vector3(0, 2, 0), new Vector3(2, 4, 2), "AimingAssist").tag = GameManager.TAG_STARFILLTRIGGER;
		GameObject bar = Make("Bar", fill, new Vector3(1.5f, 0, 0));
		bar.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		bar.transform.localScale = new Vector3(0.5f, 0.1f, 1);
		LifeBar lifeBar = bar.AddComponent<LifeBar>();
		lifeBar.endY = 2;
		lifeBar.endScaleY = 4;
		Text(Make("ScoreTxt", fill), "");
		Make("Switch", fill, new Vector3(0, 4, 0)).AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		fill.transform.Find("Switch").gameObject.AddComponent<ElectronicTrigger>();
		fill.AddComponent<StarFillTrigger>();

		// A line of gold ink on the ground before the exit (cast down from y 11): paint over one of its drops for an essence.
		GameObject gold = Make("GoldInk", null, new Vector3(119, 11, 0));
		gold.transform.rotation = Quaternion.AngleAxis(180, Vector3.forward);
		PaintSpawner goldLine = gold.AddComponent<PaintSpawner>();
		goldLine.paintType = PaintType.Goldink;
		goldLine.to = Make("GoldInkEnd", null, new Vector3(125, 11, 0));

		// The time trial's finish line before the exit (it switches itself off out of that mode).
		// Crossing it stops the player, who then restarts (X) or goes back to the hub (B).
		Chronometer finish = TriggerBox("Chronometer", null, new Vector3(126, 12, 0), new Vector3(2, 4, 4)).AddComponent<Chronometer>();
		finish.lockType = LockControlType.NoInputs;
		finish.triggerOnce = true;

		// The backdrop behind the level: the flying letters cast through their HUD icon onto the Default layer.
		Make("Backdrop", null, new Vector3(LevelWidth / 2, LevelHeight / 2, 10)).AddComponent<BoxCollider>().size = new Vector3(LevelWidth * 4, LevelHeight * 4, 1);
	}
}

public static partial class Assets
{
	/// <summary>The splasher prefab and its letter, trail and data; the switches' smoke; the hub's named sprites.</summary>
	static partial void ProgressPrefabs(GameData gd)
	{
		// Root: feet at the pivot (the character snaps onto the ground below), a solid box the player's body touches.
		GameObject root = new GameObject("Splasher");
		root.layer = LayerMask.NameToLayer("Splashers");
		root.AddComponent<SpriteRenderer>().sprite = Blank;
		BoxCollider box = root.AddComponent<BoxCollider>();
		box.center = new Vector3(0, 0.8f, 0);
		box.size = new Vector3(1.2f, 1.6f, 1);
		root.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		// The rescue: the letter leaves at DetachLetter, the rocket at TakeOff.
		Scenes.Animated(root, "Idle_Stand", Scenes.Clip("Idle_Stand", 1), Scenes.Clip("Jump", 1), Scenes.Clip("Fall", 1), Scenes.Clip("WaterSplash", 0.5f),
			Scenes.Clip("Glued", 1), Scenes.Clip("Die", 1), Scenes.Clip("Collect", 1, "DetachLetter", 0.3f, "TakeOff", 0.8f));
		Scenes.TriggerBox("AimingAssist", root, new Vector3(0, 0.8f, 0), new Vector3(2, 2, 2), "AimingAssist");
		GameObject backpackParent = Scenes.Make("BackpackParent", root, new Vector3(-0.4f, 0.8f, 0));
		Scenes.Make("RocketTrailAnchor", backpackParent, new Vector3(0, -0.5f, 0));
		Scenes.Animated(Scenes.Make("Backpack", backpackParent), "Idle", Scenes.Clip("Idle", 1), Scenes.Clip("Start", 1));
		Scenes.Animated(Scenes.Make("Icon", root, new Vector3(0, 2.5f, 0)), "Idle", Scenes.Clip("Idle", 1), Scenes.Clip("Help", 1), Scenes.Clip("Death", 1));
		Scenes.Text(Scenes.Make("Letter", root, new Vector3(0, 2, 0)), "");
		SplasherData sd = gd.Splasherdata;
		sd.PrefabSplasher = root.AddComponent<Splasher>();
		sd.RocketTrail = Particle("RocketTrail").GetComponent<ParticleSystem>();
		sd.LetterFeedback = Scenes.Text(new GameObject("SplasherLetter"), "").gameObject.AddComponent<SplasherLetterFeedback>();
		sd.SpecialSparkles = Particle("SpecialSparkles");
		if (!gd.ElectronicTriggerData.SmokeParticles) gd.ElectronicTriggerData.SmokeParticles = Particle("Smoke");
		// The time trial's finish flag, its pole a line.
		GameObject flag = new GameObject("ChronoFlag");
		Scenes.Animated(flag, "Idle", Scenes.Clip("Idle", 1), Scenes.Clip("Appear", 1));
		Scenes.Make("Pole", flag).AddComponent<LineRenderer>();
		gd.CheckpointData.ChronoVisual = flag;
		// A gold ink drop: painting over it gives an essence.
		GameObject goldDrop = Particle("GoldinkAssist");
		goldDrop.layer = LayerMask.NameToLayer("AimingAssist");
		SphereCollider dropSphere = goldDrop.AddComponent<SphereCollider>();
		dropSphere.isTrigger = true;
		dropSphere.radius = 0.5f;
		goldDrop.AddComponent<DirtinkAssist>();
		gd.GoldinkAssit = goldDrop;
		// A star fill the level's essences can fill.
		gd.CollectableData.StarFillCount = 10;

		// The hub's medals and door sprites, named so the hub shows which one a door holds.
		foreach (FieldInfo f in typeof(HubData).GetFields().Where(f => f.FieldType == typeof(Sprite)))
		{
			Sprite s = Sprite.Create(Blank.texture, new Rect(0, 0, 64, 64), Vector2.one * 0.5f, GameManager.PIXEL_TO_UNIT);
			s.name = f.Name.Replace("_Sprite", "");
			f.SetValue(gd.HubData, s);
		}
		gd.HubData.MedalColors = new[] { Color.white, new Color(0.8f, 0.5f, 0.2f, 1), new Color(0.75f, 0.75f, 0.75f, 1), new Color(1, 0.85f, 0, 1) };
	}
}
