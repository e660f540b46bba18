using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Build index 1: the hub. The player walks in to checkpoint 0 (x 8); the door to Level1 (x 20) with its screen
	/// above, a door locked for the demo (Level2, which has no scene in the build list, x 26), a door to no level yet
	/// (no scene name, x 30), the bell (x 34) that wakes the secretary (x 38), and the exit to the main menu (x 56).
	/// </summary>
	static void Hub()
	{
		GameManager gm = LevelBase(60, 30);
		Tiles(0, 60, 6, GameManager.TAG_BASIC, "Collision", 2);
		Tiles(0, 2, 10, GameManager.TAG_BASIC, "Collision", 8);
		Tiles(58, 60, 10, GameManager.TAG_BASIC, "Collision", 8);
		gm.checkPoints = new System.Collections.Generic.List<Checkpoint> { Checkpoint("Checkpoint0", 8) };
		PlayerController player = LevelStart();

		LevelMetaData noScene = Assets.Data<LevelMetaData>();
		noScene.SceneName = "";
		Hub hub = Make("Hub").AddComponent<Hub>();
		hub.doors = new[] { Door(20, Assets.GameData.LevelsData[0]), Door(26, Assets.GameData.LevelsData[1]), Door(30, noScene) };
		hub.doors[1].lockForDemo = true;
		hub.progressionTxt = Text(Make("Progression", hub.gameObject), "");
		hub.fakeSplashers = Make("FakeSplashers", hub.gameObject);
		HubScreen screen = HubScreen(new Vector3(20, 18, 0));

		GameObject secretary = Make("Secretary", null, new Vector3(38, 10, 0));
		Animated(secretary, "Idle", Clip("Idle", 1), Clip("Detect", 1));
		HubSecretaire secretaire = secretary.AddComponent<HubSecretaire>();
		secretaire.buble = Animated(Make("Buble", secretary, new Vector3(0, 3, 0)), "Closed", Clip("Closed", 1), Clip("Open", 0.5f), Clip("Close", 0.5f));
		GameObject bell = Zone("Bell", new Vector3(34, 10, 0), 2);
		Animated(bell, "Idle", Clip("Idle", 1), Clip("Ding", 1));
		bell.AddComponent<HubBell>().secretaire = secretaire;

		Zone("Exit", new Vector3(56, 10, 0), 2).AddComponent<Exit>();

		status = () => !player ? "" : string.Format(CultureInfo.InvariantCulture, "player ({0:0.0}, {1:0.0}) {2}", player.transform.position.x, player.transform.position.y, player.State)
			+ ", " + string.Join(", ", hub.doors.Select(d => "door " + d.levelData.SceneName + " " + d.State + " medal " + d.medal.sprite.name + " " + Engine.StateOf(d.medal.GetComponent<Animator>()) + (d.button.enabled ? " [A]" : "")))
			+ ", saved Level1 rescued " + GameActor.GD.GetLevelRescued("Level1") + " " + GameActor.GD.GetLevelState("Level1")
			+ ", screen " + ScreenStatus(screen) + ", bell " + Engine.StateOf(bell.GetComponent<Animator>())
			+ ", secretary " + Engine.StateOf(secretary.GetComponent<Animator>()) + (HUD.Instance ? ", fade " + HUD.Instance.blackScreen.color.a.ToString("0.0", CultureInfo.InvariantCulture) : "");
	}

	// The screen's state; while shown, what it shows: the level's name and rescued icons (1 saved), its best time and
	// medals.
	static string ScreenStatus(HubScreen screen)
	{
		string state = Engine.StateOf(screen.GetComponent<Animator>());
		if (state != "Show") return state;
		if (screen.levelName.gameObject.activeSelf)
			state += " " + screen.levelName.text + " " + string.Concat(screen.splasherIcons.Select(a => Engine.StateOf(a) == "SavedIdle" ? "1" : "0"));
		if (screen.bestTime.gameObject.activeSelf)
			state += " best " + screen.bestTime.text + " " + string.Join("/", screen.medals.Take(3).Select(m => m.sprite.name));
		return state;
	}

	// A player zone standing on the ground at position (the player's body enters it).
	static GameObject Zone(string name, Vector3 position, float width)
	{
		GameObject go = TriggerBox(name, null, position, new Vector3(width, 4, 4));
		go.GetComponent<BoxCollider>().center = new Vector3(0, 2, 0);
		return go;
	}

	// A door: its animator opens and closes it, its medal flips (turning to the door's medal halfway), its button shows
	// when A can be pressed.
	static Door Door(float x, LevelMetaData level)
	{
		GameObject go = Zone("Door " + level.SceneName, new Vector3(x, 10, 0), 3);
		Animated(go, "Idle", Clip("Idle", 1), Clip("Open", 1), Clip("Close", 1));
		Door door = go.AddComponent<Door>();
		door.levelData = level;
		door.leds = Enumerable.Range(0, 3).Select(i => SpriteOn(Make("Led" + i, go, new Vector3(i - 1, 5, 0)))).ToArray();
		door.medal = SpriteOn(Make("Medal", go, new Vector3(0, 4, 0)));
		Animated(door.medal.gameObject, "Idle", Clip("Idle", 1), Clip("Flip", 1, "ParentExecute:UpdateMedal", 0.5f), Clip("FlipShort", 0.5f));
		door.medal.gameObject.AddComponent<ParentExecuteFunction>().parentObject = go;
		door.button = SpriteOn(Make("Button", go, new Vector3(0, 6, 0)));
		door.newTxt = Make("New", go, new Vector3(0, 7, 0));
		door.txt1 = Text(Make("Txt1", go, new Vector3(0, 3, 0)), level.LevelName);
		door.txt2 = Text(Make("Txt2", go, new Vector3(0, 2, 0)), "");
		return door;
	}

	// The screen over the doors: a level's name, its six rescued icons, its best time and medals.
	static HubScreen HubScreen(Vector3 position)
	{
		GameObject go = Make("HubScreen", null, position);
		Animated(go, "Hidden", Clip("Hidden", 1), Clip("Show", 0.5f), Clip("Hide", 0.5f));
		HubScreen screen = go.AddComponent<HubScreen>();
		screen.basics = Make("Basics", go);
		screen.levelName = Text(Make("LevelName", screen.basics, new Vector3(0, 2, 0)), Assets.GameData.LevelsData[0].LevelName);
		screen.splasherIcons = Enumerable.Range(0, 6).Select(i => Animated(Make("Icon" + i, screen.basics, new Vector3(i * 1.5f - 4, 0, 0)), "NotSavedIdle",
			Clip("NotSavedIdle", 1), Clip("SavedIdle", 1))).ToArray();
		screen.bestTime = Text(Make("BestTime", go, new Vector3(0, -2, 0)), "");
		screen.medals = Enumerable.Range(0, 4).Select(i => SpriteOn(Make("Medal" + i, go, new Vector3(i * 2 - 3, -4, 0)))).ToArray();
		return screen;
	}

	static SpriteRenderer SpriteOn(GameObject go)
	{
		SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = Assets.Blank;
		return sr;
	}
}
