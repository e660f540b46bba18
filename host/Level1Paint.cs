using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Level1's paint parts, past the deadly pit (ground x 82-110, top at y 10): a power zone for each paint
	/// (water x 85, sticky x 89, bouncy x 93), a wall hanging from y 14 to y 30 at x 98-100 (the player walks under
	/// it), a ceiling at y 16-18 over x 102-106, a geyser at x 108 switched on by a zone at its foot, and high up a
	/// wind zone blowing right over x 84-98 (y 20-26) whose left end (x 84-88) is a NoWind zone.
	/// </summary>
	static partial void PaintParts(GameManager gm, PlayerController player)
	{
		PowerZone("WaterPower", 85, CheckpointNewPower.PaintPower.Water);
		PowerZone("StickyPower", 89, CheckpointNewPower.PaintPower.Sticky);
		PowerZone("BouncyPower", 93, CheckpointNewPower.PaintPower.Bouncy);

		Tiles(98, 100, 14, GameManager.TAG_BASIC, "Collision", 8);
		Tiles(102, 106, 16, GameManager.TAG_BASIC, "Collision", 1);

		// The geyser: base on the ground, head (with its collision plane) 12 above; off until its zone is entered.
		GameObject geyser = Make("Geyser", null, new Vector3(108, 10, 0));
		geyser.tag = GameManager.TAG_WATERGEYSER;
		geyser.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		GameObject head = Make("Geyser", geyser, new Vector3(0, 12, 0));
		head.AddComponent<ParticleSystem>();
		Make("CollisionPlane", head);
		geyser.AddComponent<Geyser>();
		TriggerBox("GeyserSwitch", null, new Vector3(108, 11, 0), new Vector3(2, 4, 4)).AddComponent<PlayerDetectZone>().toTrigger = new[] { geyser };

		// Wind blows along the zone's up: turned a quarter clockwise, it blows right.
		GameObject wind = TriggerBox("Wind", null, new Vector3(91, 23, 0), new Vector3(6, 14, 4));
		wind.tag = GameManager.TAG_WIND;
		wind.transform.rotation = Quaternion.Euler(0, 0, -90);
		wind.AddComponent<Wind>();
		TriggerBox("NoWind", null, new Vector3(86, 23, 0), new Vector3(4, 6, 4)).tag = GameManager.TAG_NOWIND;
	}

	/// <summary>A zone on the ground that locks the controls and grants a power once; the player's PowerGet animation
	/// unlocks them.</summary>
	static CheckpointNewPower PowerZone(string name, float x, CheckpointNewPower.PaintPower power)
	{
		GameObject zone = TriggerBox(name, null, new Vector3(x, 12, 0), new Vector3(2, 4, 4));
		Make("Capsule", Make("Visual", zone, Vector3.up * 2)).AddComponent<SpriteRenderer>();
		CheckpointNewPower checkpoint = zone.AddComponent<CheckpointNewPower>();
		checkpoint.power = power;
		checkpoint.lockType = LockControlType.NoInputs;
		checkpoint.triggerOnce = checkpoint.onlyOnce = true;
		return checkpoint;
	}
}
