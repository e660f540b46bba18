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
			Assert.Equal("--:--:--", data.GetLevelBestTime(level.SceneName));
			data.GetLevelScore(level.SceneName, out bool[] rescued);
			Assert.All(rescued, Assert.False);
		}

		data.SetGameProgression(GameProgression.Stickink);
		data.SetLevelState("Level2", HubDoorState.Finished);
		data.SavePlayerData();
		data.InitializePlayerData(false);

		Assert.Equal(GameProgression.Stickink, data.GetGameProgression());
		Assert.Equal(HubDoorState.Finished, data.GetLevelState("Level2"));
		Assert.Equal(HubDoorState.Locked, data.GetLevelState("Level1"));
	}
}
