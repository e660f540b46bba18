/*
 * Checks that GameData's player data survives a save and reload, and what defaults it gives for
 * missing entries. NewGameData calls Engine.Reset and builds two levels named Level1 and Level2,
 * so the first InitializePlayerData starts from empty prefs. SaveAcrossRunsTests runs the host as
 * two separate processes that share one prefs file through GAME_PREFS.
 */
using UnityEngine;
using Xunit;

public class SaveDataTests
{
	static GameData NewGameData()
	{
		Engine.Reset();
		GameData data = ScriptableObject.CreateInstance<GameData>();
		data.LevelsData = new LevelMetaData[2];
		for (int i = 0; i < 2; i++)
		{
			data.LevelsData[i] = ScriptableObject.CreateInstance<LevelMetaData>();
			data.LevelsData[i].SceneName = "Level" + (i + 1);
		}
		// Two mask colours are supplied, one per paint colour slot the game data is asked for.
		data.PaintMaskColors = new System.Collections.Generic.List<Color> { Color.red, Color.green };
		return data;
	}

	[Fact]
	public void EmptyPrefsGiveDefaultsAndSavedValuesComeBack()
	{
		GameData data = NewGameData();
		data.InitializePlayerData(false);
		Assert.Equal(GameProgression.Initialized, data.GetGameProgression());
		foreach (LevelMetaData level in data.LevelsData)
		{
			Assert.Equal(HubDoorState.Locked, data.GetLevelState(level.SceneName));
			Assert.Equal(0, data.GetLevelRescued(level.SceneName));
			Assert.Equal(Medal.None, data.GetLevelMedal(level.SceneName));
			// An empty save reports this placeholder as the best time.
			Assert.Equal("--:--:--", data.GetLevelBestTime(level.SceneName));
			data.GetLevelScore(level.SceneName, out bool[] rescued);
			Assert.All(rescued, Assert.False);
		}

		data.SetGameProgression(GameProgression.Stickink);
		data.SetLevelState("Level2", HubDoorState.Finished);
		data.SavePlayerData();
		// Saving and then initializing again reads the values back out of the prefs.
		data.InitializePlayerData(false);

		Assert.Equal(GameProgression.Stickink, data.GetGameProgression());
		Assert.Equal(HubDoorState.Finished, data.GetLevelState("Level2"));
		Assert.Equal(HubDoorState.Locked, data.GetLevelState("Level1"));
	}

	[Fact]
	public void LevelScoresKeepSixSlotsAndALevelAddedAfterASaveReadsEmpty()
	{
		GameData data = NewGameData();
		LevelMetaData[] levels = data.LevelsData;
		data.LevelsData = new[] { levels[0] };
		data.InitializePlayerData(false);
		data.SavePlayerData();

		// A score is written straight into the prefs after a save made with Level1 as the only
		// level.
		PlayerPrefs.SetString("LevelScore_Level1", "101");
		data.LevelsData = levels;
		data.InitializePlayerData(false);

		data.GetLevelScore("Level1", out bool[] rescued);
		// Each character of the stored string fills one of six slots, so "101" sets slots 0 and 2
		// and leaves the rest false.
		Assert.Equal(new[] { true, false, true, false, false, false }, rescued);
		data.GetLevelScore("Elsewhere", out rescued);
		Assert.Equal(6, rescued.Length);
		Assert.All(rescued, Assert.False);
		// A level added after the save reads an empty best time, not the placeholder.
		Assert.Equal("", data.GetLevelBestTime("Level2"));
		Assert.Equal(HubDoorState.Locked, data.GetLevelState("Level2"));
		// An unknown level still gets six empty score slots, but asking for its rescued count
		// throws.
		Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => data.GetLevelRescued("Elsewhere"));
	}
}

public class SaveAcrossRunsTests
{
	static string RunHost(string prefs, string scene, string input)
	{
		string inputFile = System.IO.Path.GetTempFileName();
		System.IO.File.WriteAllText(inputFile, input);
		// Runs Host.dll from the test output folder, passing the scene name and the input file
		// path, with its output captured.
		var start = new System.Diagnostics.ProcessStartInfo("dotnet", "Host.dll " + scene + " " + inputFile) { RedirectStandardOutput = true, WorkingDirectory = System.AppContext.BaseDirectory };
		start.Environment["GAME_PREFS"] = prefs;
		using (var process = System.Diagnostics.Process.Start(start))
		{
			// The output is read to the end before waiting, so a full output pipe cannot block the
			// host from exiting.
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void ASaveWrittenInOneRunIsReadByTheNext()
	{
		string prefs = System.IO.Path.GetTempFileName();
		System.IO.File.WriteAllText(prefs, "Progression\t4\n");
		RunHost(prefs, "Festival", "5\n2 LeftControl Delete\n5\n");
		// The first run rewrites the saved progression from 4 to 1.
		Assert.Contains("Progression\t1", System.IO.File.ReadAllText(prefs));

		// The second run reads that save: the title plays its after-start animation, not the hub
		// variant, and reports no exceptions.
		string output = RunHost(prefs, "Title", "150\n2 Start\n5\n");
		Assert.Contains("title anim AfterStart", output);
		Assert.DoesNotContain("AfterStart_Hub", output);
		Assert.Contains("0 exceptions", output);
	}
}
