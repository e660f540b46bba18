using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Width and height of Level1: the camera's default constraints run from 0 to the level bounds' size.</summary>
	public const float LevelWidth = 140, LevelHeight = 48;

	/// <summary>
	/// Build index 2. The player walks in from the left (a wall at x 0-2) to checkpoint 0; the ground (top at y 10)
	/// runs under a one-way platform (top at y 13.75) and a ceiling (y 22-24) to a low wall (x 34-36, top at y 12);
	/// past it, checkpoint 1; then a pit with a deadly floor (top at y 2), more ground, a gap that falls out of the
	/// level, and the exit.
	/// </summary>
	static void Level1()
	{
		GameManager gm = LevelBase(LevelWidth, LevelHeight);
		GameObject cam = UnityEngine.Camera.main.gameObject;

		Tiles(0, 34, 6, GameManager.TAG_BASIC, "Collision", 2);
		Tiles(34, 36, 10, GameManager.TAG_BASIC, "Collision", 1);
		Tiles(0, 2, 8, GameManager.TAG_BASIC, "Collision", 14);
		Tiles(22, 36, 22, GameManager.TAG_BASIC, "Collision", 1);
		Tiles(36, 70, 6, GameManager.TAG_BASIC, "Collision", 2);
		Tiles(70, 82, 0, GameManager.TAG_DEADLY, "Collision", 1);
		Tiles(82, 110, 6, GameManager.TAG_BASIC, "Collision", 2);
		Tiles(118, 140, 6, GameManager.TAG_BASIC, "Collision", 2);
		GameObject platform = Tile("OneWayPlatform", new Vector3(25, 13.5f, 0), GameManager.TAG_GRID, "CrossableCols");
		platform.transform.localScale = new Vector3(3, 0.5f, 1);

		gm.checkPoints = new List<Checkpoint> { Checkpoint("Checkpoint0", 12), Checkpoint("Checkpoint1", 42) };

		PlayerController player = LevelStart();

		PaintParts(gm, player);
		ProgressParts(gm, player);
		CameraAudioParts(gm, player, cam);

		// A player zone: Exit takes any collider that enters, and paint shots must fly through it.
		TriggerBox("Exit", null, new Vector3(132, 11, 0), new Vector3(2, 6, 4)).AddComponent<Exit>();

		status = () => LevelStatus(player);
	}

	// What Level1 holds for the paint, progress, and camera and audio jobs, one file each.
	static partial void PaintParts(GameManager gm, PlayerController player);
	static partial void ProgressParts(GameManager gm, PlayerController player);
	static partial void CameraAudioParts(GameManager gm, PlayerController player, GameObject cam);

	/// <summary>What every level holds: the GameManager object (its bounds the level's size, from 0 to width and
	/// height) and the camera.</summary>
	internal static GameManager LevelBase(float width, float height)
	{
		GameObject managers = Make("GameManager", null, new Vector3(width / 2, height / 2, 0));
		managers.layer = LayerMask.NameToLayer("Ignore Raycast");
		GameManager gm = managers.AddComponent<GameManager>();
		gm.gameData = Assets.GameData;
		managers.AddComponent<GameGUI>();
		AudioManager audio = managers.AddComponent<AudioManager>();
		audio.levelMusic = LevelMusic();
		audio.autoMusicStart = true;
		managers.AddComponent<VictimeManager>();
		BoxCollider bounds = managers.AddComponent<BoxCollider>();
		bounds.isTrigger = true;
		bounds.size = new Vector3(width, height, 20);

		GameObject cam = Camera();
		cam.transform.position = new Vector3(20, 12, -30);
		Animated(cam, "None", Clip("None", 1), Clip("Death", 1), Clip("Pause", 1));
		cam.AddComponent<PlayerCamera>();
		return gm;
	}

	/// <summary>The player at the level's start (4, 10) and the LevelStartRitual that walks it in to checkpoint 0.</summary>
	internal static PlayerController LevelStart()
	{
		PlayerController player = ((GameObject)Object.Instantiate(Assets.Player, new Vector3(4, 10, 0), Quaternion.identity)).GetComponent<PlayerController>();
		GameObject ritual = Make("LevelStartRitual", null, new Vector3(4, 10, 0));
		ritual.AddComponent<LevelStartRitual>();
		Make("Trigger", ritual).AddComponent<Trigger>();
		return player;
	}

	/// <summary>A row of 2x2 tiles from x0 to x1 whose lowest row is centred at y, rows high.</summary>
	static void Tiles(float x0, float x1, float y, string tag, string layer, int rows)
	{
		for (int row = 0; row < rows; row++)
			for (float x = x0 + 1; x < x1; x += 2)
				Tile("Tile", new Vector3(x, y + 2 * row + 1, 0), tag, layer);
	}

	static GameObject Tile(string name, Vector3 position, string tag, string layer)
	{
		GameObject tile = Make(name, null, position);
		tile.tag = tag;
		tile.layer = LayerMask.NameToLayer(layer);
		tile.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		tile.AddComponent<SpriteRenderer>().sprite = Assets.Blank;
		return tile;
	}

	/// <summary>A checkpoint zone standing on the ground at x (its spawn point is found by a ray down).</summary>
	static Checkpoint Checkpoint(string name, float x)
	{
		return TriggerBox(name, null, new Vector3(x, 12, 0), new Vector3(4, 10, 4)).AddComponent<Checkpoint>();
	}

	static string LevelStatus(PlayerController player)
	{
		if (!player) return "";
		HUD hud = HUD.Instance;
		GameManager gm = GameManager.Instance;
		string text = string.Format(CultureInfo.InvariantCulture, "player ({0:0.0}, {1:0.0}) {2}", player.transform.position.x, player.transform.position.y, player.State);
		if (player.PaintGround != PaintType.None) text += " on " + player.PaintGround;
		text += ", controls " + GameManager.LockControl + ", input " + (GameActor.GD.KeyboardMode ? "keyboard" : "pad");
		MetricRecorder metric = player.GetComponent<MetricRecorder>();
		if (metric && metric.pointList.points?.Count > 0) text += ", metric points " + metric.pointList.points.Count;
		if (gm) text += ", checkpoint " + gm.checkPoints.IndexOf(gm.CurrentCheckpoint) + (gm.Paused ? ", PAUSED" : "");
		int dead = gm ? gm.VictimManager.splashers.Count(s => s && s.Dead) : 0;
		if (gm && gm.VictimManager.splashers.Count > 0) text += ", rescued " + gm.VictimManager.splashers.Count(s => s && s.Rescued)
			+ (dead > 0 ? " dead " + dead + " (HUD icons dead " + (hud ? hud.splasherIconsParent.GetComponentsInChildren<Animator>().Count(a => Engine.StateOf(a) == "Death") : 0) + ")" : "");
		if (hud) text += ", score " + hud.score.text + (hud.levelName.gameObject.activeInHierarchy ? ", title '" + hud.levelName.GetComponentInChildren<TextMesh>().text + "'" : "");
		return text + CameraAudioStatus();
	}
}
