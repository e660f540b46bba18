using UnityEngine;

/// <summary>
/// The level meta data are associated to a specific scene per instance and they hold time spans for speedrun and medals.
/// </summary>
public class LevelMetaData : ScriptableObject {
	/// <summary>
	/// The scene and level names
	/// </summary>
	public string SceneName;
	/// <summary>
	/// The display name returned by GetCurrentLevelName for the matching SceneName.
	/// </summary>
	public string LevelName;
	
	/// <summary>
	/// The platine time for speedurn level medal.
	/// </summary>
	public string Platine = "00:10:00";
	
	/// <summary>
	/// The gold time for speedurn level medal.
	/// </summary>
	public string Gold = "00:15:00";
	
	/// <summary>
	/// The silver time for speedurn level medal.
	/// </summary>
	public string Silver = "00:20:00";
	
	/// <summary>
	/// The bronze time for speedurn level medal.
	/// </summary>
	public string Bronze = "00:25:00";
	
	/// <summary>
	/// The levels linked to this level for unlocking.
	/// </summary>
	public LevelMetaData[] UnlockLevels;
	
	/// <summary>
	/// Gets the medal time.
	/// </summary>
	/// <returns>The medal time.</returns>
	/// <param name="medal">Medal.</param>
	public string GetMedalTime(Medal medal) {
		switch(medal) {
			// Platine and the other medals fall to the default and get an empty string, not the
			// Platine time.
			case Medal.Bronze: return Bronze;
			case Medal.Silver: return Silver;
			case Medal.Gold: return Gold;
			default: return string.Empty;
		}
	}
	
}
