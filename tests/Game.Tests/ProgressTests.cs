using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ProgressTests
{
	static PlayerController Player { get { return PlayerController.Instance; } }
	static GameData GD { get { return GameData.Instance; } }
	static int Score { get { return GameManager.Instance.StarManager.CurrentScore; } }
	static System.Collections.Generic.List<Splasher> Splashers { get { return GameManager.Instance.VictimManager.splashers; } }
	static string Icon(int i) { return Engine.StateOf(HUD.Instance.splasherIconsParent.transform.GetChild(i).GetComponent<Animator>()); }

	/// <summary>Level1 from the host's start, with the walk-in to checkpoint 0 done and its essences collected.</summary>
	static void StartLevel()
	{
		Boot.Scene("Level1");
		Engine.Step(180);
	}

	static void Put(float x, float y, int frames = 1)
	{
		Player.transform.position = new Vector3(x, y, 0);
		Engine.Step(frames);
	}

	[Fact]
	public void AnExplosionsEssencesReachThePlayerPlacedOnesCountOnceAndTheCheckpointScoreComesBackAfterADeath()
	{
		StartLevel();
		int start = Score;
		Assert.True(start > 0);
		Assert.Equal(start.ToString(), HUD.Instance.score.text);

		// A water shot destroys the mine's switch: its essences scatter, then home in on the player.
		Player.GetComponent<SauceMachine>().water = true;
		Put(50, 10, 120);
		Boot.Hold("X", 2);
		Engine.Step(30);
		Assert.True(Object.FindObjectOfType<Mine>().GetComponent<ElectronicTrigger>().Destroyed);
		Assert.Equal(start, Score);
		Engine.Step(120);
		Assert.Equal(start + GD.MineData.CollectableCount, Score);

		// The placed essences count once; checkpoint 1 saves the score with them and its own essences to come, and a
		// death brings the saved score back.
		Put(24.5f, 10, 5);
		Engine.Step(30);
		Assert.Equal(start + GD.MineData.CollectableCount + 3, Score);
		Put(42, 10, 180);
		int saved = Score;
		Assert.Equal(start + GD.MineData.CollectableCount + 3 + GD.CheckpointData.CheckpointCollectabeCount, saved);
		Put(76, 6, 160);
		Assert.Equal(saved, Score);
		Assert.Equal(saved.ToString(), HUD.Instance.score.text);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void GoldInkLaidOnTheGroundGivesAnEssenceWhenPaintedOver()
	{
		StartLevel();
		Player.GetComponent<SauceMachine>().stickyPaint = true;
		Put(119, 10, 120);
		int drops = Object.FindObjectsOfType<DirtinkAssist>().Length, start = Score;
		Assert.True(drops > 0);

		// Sticky paint laid ahead while running over the line covers drops: each gives an essence the player collects.
		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		Input.SetAxis("Joypad_Analog_Vertical", -1);
		Boot.Hold("B", 20);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Input.SetAxis("Joypad_Analog_Vertical", 0);
		Engine.Step(1);
		int used = drops - Object.FindObjectsOfType<DirtinkAssist>().Length;
		Assert.True(used > 0);
		// The essences burst out at random, then home in.
		for (int i = 0; i < 300 && Score < start + used; i++) Engine.Step(1);
		Assert.Equal(start + used, Score);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ShootingTheStarFillMovesStarsFromTheScoreIntoItsBarAndFullFiresItsSwitch()
	{
		StartLevel();
		Player.GetComponent<SauceMachine>().water = true;
		int start = Score;
		StarFillTrigger fill = StarFillTrigger.Instance;
		Transform bar = fill.transform.Find("Bar");
		float barHeight = bar.localScale.y;
		Put(63, 10, 5);

		Input.Press("X");
		for (int i = 0; i < 300 && fill.StarCount < GD.CollectableData.StarFillCount; i++) Engine.Step(1);
		Input.Release("X");
		Assert.Equal(GD.CollectableData.StarFillCount, fill.StarCount);
		Assert.Equal(start - GD.CollectableData.StarFillCount, Score);
		Engine.Step(120);
		Assert.True(bar.localScale.y > barHeight);
		Assert.True(fill.GetComponentInChildren<ElectronicTrigger>().Destroyed);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TouchingASplasherRescuesItItsLetterFliesToTheHudAndPaintKillsAnother()
	{
		StartLevel();
		Splasher first = Splashers[0];
		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		for (int i = 0; i < 60 && !first.Rescued; i++) Engine.Step(1);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Assert.True(first.Rescued);
		Assert.Equal("Validation", Icon(0));

		// DetachLetter (0.3 s into Collect) sends the letter towards its HUD icon; TakeOff (0.8 s) lights the rocket.
		Engine.Step(20);
		SplasherLetterFeedback letter = Object.FindObjectOfType<SplasherLetterFeedback>();
		Assert.Equal(0, letter.splasherIndex);
		Vector3 from = letter.transform.position;
		Engine.Step(5);
		Assert.NotEqual(from, letter.transform.position);
		float y = first.transform.position.y;
		Engine.Step(60);
		Assert.False(letter);
		Assert.True(first.transform.position.y > y + 2);

		// An anti-water shot kills the next one: it is marked dead, on the HUD too.
		PaintBullet shot = (PaintBullet)Object.Instantiate(GD.PrefabPaintBullet_Antiwater, new Vector3(26, 11, 0), Quaternion.identity);
		shot.PaintType = PaintType.AntiWater;
		shot.Launch(Vector3.right, 20);
		Engine.Step(30);
		Assert.True(Splashers[1].Dead);
		Assert.False(Splashers[1].Rescued);
		Assert.Equal("Death", Icon(1));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SplashersSavedInAnEarlierRunStartAlreadySavedOnTheHud()
	{
		Boot.Scene("Level1");
		GD.SetCurrentLevelScore(new[] { true, false, true, false, false, false });
		SceneManager.LoadScene("Level1");
		Engine.Step(2);
		Assert.True(Splashers[0].AlreadySaved);
		Assert.False(Splashers[1].AlreadySaved);
		Assert.Equal("InitAlready", Icon(2));
		Assert.NotEqual("InitAlready", Icon(1));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheHudShowsScoreIconsMessagesPauseScreenAndFades()
	{
		Boot.Scene("Level1");
		Engine.Step(2);
		Assert.True(HUD.Instance.Fading);
		Assert.Equal("0", HUD.Instance.score.text);
		Engine.Step(100);
		Assert.False(HUD.Instance.Fading);
		Assert.Equal(0f, HUD.Instance.blackScreen.color.a);
		Assert.All(Enumerable.Range(0, HUD.SplasherCount), i => Assert.True(HUD.Instance.splasherIconsParent.transform.GetChild(i).GetComponentInChildren<SpriteRenderer>().enabled));
		Assert.Equal(Score.ToString(), HUD.Instance.score.text);

		Engine.Step(80);
		Boot.Hold("Start", 1);
		Assert.True(HUD.Instance.pauseMenu.activeSelf);
		Assert.Equal(0.5f, HUD.Instance.blackScreen.color.a);
		Engine.Step(2);
		Boot.Hold("Start", 1);
		Assert.False(HUD.Instance.pauseMenu.activeSelf);

		// A message holds the player until A is pressed.
		HUD.Instance.ShowMessage("Tuto");
		Engine.Step(10);
		Assert.Equal("Tuto", Engine.StateOf(HUD.Instance.levelName));
		Assert.Equal(LockControlType.NoInputsNoCamOffset, GameManager.LockControl);
		Boot.Hold("A_and_Jump", 1);
		Assert.Equal("Hidden", Engine.StateOf(HUD.Instance.levelName));
		Assert.Equal(LockControlType.None, GameManager.LockControl);

		HUD.Instance.ScreenFadeOut(1);
		Engine.Step(30);
		Assert.True(HUD.Instance.Fading);
		Assert.Equal(0.5f, HUD.Instance.blackScreen.color.a, 1);
		Engine.Step(31);
		Assert.False(HUD.Instance.Fading);
		Assert.Equal(1f, HUD.Instance.blackScreen.color.a);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheLevelExitSavesTheResultAndLoadsTheHubWhoseExitLoadsTheMainMenu()
	{
		StartLevel();
		foreach (Splasher s in Splashers.ToList()) Put(s.transform.position.x, 10, 2);
		Engine.Step(60);
		Assert.All(Splashers, s => Assert.True(s.Rescued));
		Put(132, 10);
		Assert.Equal("Hub", Boot.Active);
		Engine.Step(5);
		Assert.Equal(6, GD.GetLevelRescued("Level1"));
		Assert.Equal(HubDoorState.Finished, GD.GetLevelState("Level1"));
		Assert.Equal(GameProgression.Water, GD.GetGameProgression());
		Assert.Same(GD.HubData.Uncomplete_Sprite, Hub.MedalFrom);

		// The hub's exit goes back to the main menu; the result was saved at the exit, so a quit from there keeps it.
		Put(56, 10, 2);
		Assert.Equal("MainMenu", Boot.Active);
		Engine.Quit();
		Assert.Equal(6, PlayerPrefs.GetInt("LevelRescued_Level1"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheExitNeverLowersTheProgressionAndWithGotoNextLoadsTheNextBuildScene()
	{
		StartLevel();
		GD.SetGameProgression(GameProgression.Stickink);
		Exit.GotoNext = true;
		Put(132, 10);
		Assert.Equal("Title", Boot.Active);
		Assert.Equal(GameProgression.Stickink, GD.GetGameProgression());
		Assert.Equal(HubDoorState.Finished, GD.GetLevelState("Level1"));
	}

	[Fact]
	public void TheSecondSaveOfACompleteLevelFlipsNoMedal()
	{
		StartLevel();
		foreach (Splasher s in Splashers.ToList()) Put(s.transform.position.x, 10, 2);
		VictimeManager victims = GameManager.Instance.VictimManager;
		victims.SaveScore();
		Assert.Same(GD.HubData.Uncomplete_Sprite, Hub.MedalFrom);
		victims.SaveScore();
		Assert.Null(Hub.MedalFrom);
		Assert.Equal(6, GD.GetCurrentLevelRescued());
	}

	[Fact]
	public void TheHubDoorShowsTheSavedResultOpensLevel1AndTheBellWakesTheSecretary()
	{
		Boot.Scene("Hub");
		Engine.Step(240);
		Door door = Object.FindObjectOfType<Hub>().doors[0];
		Assert.Same(GD.HubData.Uncomplete_Sprite, door.medal.sprite);

		// In front of the door the screen shows its level, not finished yet (no name, no icons); leaving hides it.
		Put(20, 10, 2);
		HubScreen screen = HubScreen.Instance;
		Assert.Equal("Show", Engine.StateOf(screen.GetComponent<Animator>()));
		Assert.False(screen.levelName.gameObject.activeSelf);
		Assert.All(screen.splasherIcons, a => Assert.False(a.gameObject.activeSelf));
		Assert.False(screen.bestTime.gameObject.activeSelf);

		// The door locked for the demo shows the screen too, and A there does not open it.
		Put(23, 10);
		Put(26, 10, 2);
		Door locked = Object.FindObjectOfType<Hub>().doors[1];
		Assert.Equal(HubDoorState.Locked, locked.State);
		Assert.Equal("Show", Engine.StateOf(screen.GetComponent<Animator>()));
		Boot.Hold("A_and_Jump", 2);
		Assert.Equal("Idle", Engine.StateOf(locked.GetComponent<Animator>()));

		// The bell wakes the secretary.
		Put(34, 10, 2);
		Assert.Equal("Hide", Engine.StateOf(screen.GetComponent<Animator>()));
		HubSecretaire secretary = Object.FindObjectOfType<HubSecretaire>();
		Assert.Equal("Ding", Engine.StateOf(Object.FindObjectOfType<HubBell>().GetComponent<Animator>()));
		Assert.Equal("Detect", Engine.StateOf(secretary.GetComponent<Animator>()));
		Assert.Equal("Open", Engine.StateOf(secretary.buble));

		// A in front of the door fades out and loads Level1; the exit brings the player back to that door.
		Put(20, 10, 5);
		Boot.Hold("A_and_Jump", 2);
		Assert.Equal("Open", Engine.StateOf(door.GetComponent<Animator>()));
		Engine.Step(70);
		Assert.Equal("Level1", Boot.Active);
		Engine.Step(180);
		Put(20, 10, 2);
		Put(30, 10, 2);
		Put(132, 10, 3);
		Assert.Equal("Hub", Boot.Active);
		door = Object.FindObjectOfType<Hub>().doors[0];
		Assert.Equal(door.transform.position, Player.transform.position);
		Assert.Equal("Close", Engine.StateOf(door.GetComponent<Animator>()));
		Assert.Equal("Show", Engine.StateOf(HubScreen.Instance.GetComponent<Animator>()));
		Assert.True(HubScreen.Instance.levelName.gameObject.activeSelf);
		Assert.Equal(new[] { "SavedIdle", "SavedIdle", "NotSavedIdle", "NotSavedIdle", "NotSavedIdle", "NotSavedIdle" }, HubScreen.Instance.splasherIcons.Select(Engine.StateOf));

		// The save reaches PlayerPrefs on quit.
		Engine.Quit();
		Assert.Equal("110000", PlayerPrefs.GetString("LevelScore_Level1"));
		Assert.Equal((int)HubDoorState.Finished, PlayerPrefs.GetInt("LevelState_Level1"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TimeTrialTimerRunsInMedalColoursAndTheFinishShiftsAndSavesTheBestTimesAndTheMedalTheHubDoorFlipsTo()
	{
		Boot.Scene("Level1");
		Chronometer.ChronoModeOn = true;
		// As the hub's Level1 door leaves it when entered.
		Hub.ExitingLevel = GD.LevelsData[0];
		Engine.Step(2);
		Assert.Equal("READY", HUD.Instance.chronoText.text);
		Engine.Step(120);
		Assert.Equal("GO!", HUD.Instance.levelName.GetComponentInChildren<TextMesh>().text);
		Assert.Equal(GD.GetMedalColor(Medal.Gold), HUD.Instance.chronoText.color);
		Put(127, 10);
		string first = GD.GetCurrentLevelBestTime_Gold();
		Assert.Matches("^00:01:[0-9][0-9]$", first);
		Assert.Equal("FINISH!", HUD.Instance.chronoText.text);
		Assert.Equal(first, HUD.Instance.bestTimeGold.text);
		Assert.Equal(first, PlayerPrefs.GetString("LevelTimeGold_Level1"));

		// Under the level's gold time the run earns Gold, saved; B goes back to the hub, whose Level1 door flips from
		// the medal held on entering (none) to Gold and whose screen shows the finished level's best time and medals.
		Assert.Equal((int)Medal.Gold, PlayerPrefs.GetInt("LevelMedal_Level1"));
		GD.SetLevelState("Level1", HubDoorState.Finished);
		Boot.Hold("B", 1);
		Engine.Step(2);
		Door door = Object.FindObjectOfType<Hub>().doors[0];
		Assert.Same(GD.HubData.NoMedal_Sprite, door.medal.sprite);
		Assert.Equal("Flip", Engine.StateOf(door.medal.GetComponent<Animator>()));
		Engine.Step(30);
		Assert.Same(GD.HubData.GoldMedal_Sprite, door.medal.sprite);
		Assert.Equal(first, HubScreen.Instance.bestTime.text);
		Assert.Same(GD.HubData.GoldMedal_Sprite, HubScreen.Instance.medals[2].sprite);

		// Back in the level, a faster run takes gold and shifts the first time to silver; X restarts; past the gold
		// time the timer shows silver.
		SceneManager.LoadScene("Level1");
		Engine.Step(81);
		Put(127, 10);
		Assert.Equal(first, GD.GetCurrentLevelBestTime_Silver());
		Assert.Equal(first, PlayerPrefs.GetString("LevelTimeSilver_Level1"));
		Assert.True(Chronometer.IsTimeBeaten(GD.GetCurrentLevelBestTime_Gold(), first));
		Boot.Hold("X", 1);
		Engine.Step(70);
		Assert.Equal(GD.GetMedalColor(Medal.Gold), HUD.Instance.chronoText.color);
		for (int i = 0; i < 120 && HUD.Instance.chronoText.color == GD.GetMedalColor(Medal.Gold); i++) Engine.Step(1);
		Assert.Equal(GD.GetMedalColor(Medal.Silver), HUD.Instance.chronoText.color);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ARunEarningAMedalNoBetterThanTheMedalHeldKeepsItAndFlipsNothing()
	{
		Boot.Scene("Level1");
		Chronometer.ChronoModeOn = true;
		LevelMetaData level = GD.LevelsData[0];
		level.Gold = level.Silver = "00:00:01";
		level.Bronze = "09:00:00";
		Engine.Step(120);
		GD.SetCurrentLevelMedal(Medal.Silver);
		Chronometer.InitialSessionMedal = Medal.Silver;
		Hub.MedalFrom = GD.HubData.NoMedal_Sprite;
		Put(127, 10);
		Assert.Equal(Medal.Silver, GD.GetCurrentLevelMedal());
		Assert.Null(Hub.MedalFrom);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TimesCompareByValueWithNoTimeNeverBeatingAndAlwaysBeaten()
	{
		Assert.True(Chronometer.IsTimeBeaten("00:59:99", "01:00:00"));
		Assert.False(Chronometer.IsTimeBeaten("01:00:00", "01:00:00"));
		Assert.True(Chronometer.IsTimeBeaten("09:59:99", "--:--:--"));
		Assert.False(Chronometer.IsTimeBeaten("--:--:--", "00:00:01"));
	}
}
