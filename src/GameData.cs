using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game data holds the Scriptable Objects and the general settings/references available globaly in the codebase.
/// </summary>
public class GameData : ScriptableObject
{	
	/// <summary>
	/// The singleton of the game data, a nice-to-have to avoid too much linking in the scene(s).
	/// </summary>
	public static GameData Instance;
	
	/// <summary>
	/// The water detection sensibility set in pixel.
	/// </summary>
	public float WaterRadius = 3f;
	
	/// <summary>
	/// The ray cast length set in distace units.
	/// </summary>
    public float BulletRaycastLength = 4f;
	
	/// <summary>
	/// The collision detection sensibility set in pixel.
	/// </summary>
    public int DetectionMinPxelCount = 32;
	
	/// <summary>
	/// Auto-particle-systems sensibility set in pixel.
	/// </summary>
    public int ParticlesMinPxelCount = 100;
	
	/// <summary>
	/// The default max distance of any raycast.
	/// </summary>
	public float RaycastMaxDist = 200;
	
	/// <summary>
	/// Toggle all image effects.
	/// </summary>
    public bool useImageEffects = true;
	
    // Datas
	/// <summary>
	/// The SFX data within to get the AudioClips and play sounds.
	/// </summary>
	public SoundData SoundData;
	
	/// <summary>
	/// The FX data within to get the Feedback.
	/// </summary>
	public FeedbackData FeedbackData;
	
	/// <summary>
	/// Common enemies settings.
	/// </summary>
	public CommonEnemyData CommonEnemyData;
	
	/// <summary>
	/// Chicken data.
	/// </summary>
	public ChickenData ChickenData;
	
	/// <summary>
	/// Goombase data.
	/// </summary>
	public GoombaseData GoombaseData;
	
	/// <summary>
	/// Fly data.
	/// </summary>
	public FlyData FlyData;
	
	/// <summary>
	/// Shooter data.
	/// </summary>
	public ShooterData ShooterData;
	
	/// <summary>
	/// The Shooter Water data.
	/// </summary>
	public ShooterWaterData ShooterData_Water;
	
	/// <summary>
	/// Egg data.
	/// </summary>
	public EggData EggData;
	
	/// <summary>
	/// Mine data.
	/// </summary>
	public MineData MineData;
	
	/// <summary>
	/// Canon data.
	/// </summary>
	public CanonData CanonData;
	
	/// <summary>
	/// Laser data.
	/// </summary>
	public LaserData LaserData;
	
	/// <summary>
	/// Moulin data.
	/// </summary>
	public MoulinData MoulinData;
	
	/// <summary>
	/// Electronic trigger data.
	/// </summary>
	public ElectronicTriggerData ElectronicTriggerData;
	
	/// <summary>
	/// Splasher data.
	/// </summary>
	public SplasherData Splasherdata;
	
	/// <summary>
	/// Checkpoint data.
	/// </summary>
	public CheckpointData CheckpointData;
	
	/// <summary>
	/// Geyser data.
	/// </summary>
	public GeyserData GeyserData;
	
	/// <summary>
	/// Mucus data.
	/// </summary>
	public MucusData MucusData;
	
	/// <summary>
	/// Paint spawner data.
	/// </summary>
	public PaintSpawnerData PaintSpawnerData;
	
	/// <summary>
	/// HUB data holds the medal and door sprites and the medal colors.
	/// </summary>
	public HubData HubData;
	
	/// <summary>
	/// Collectable data.
	/// </summary>
	public CollectableData CollectableData;
	
	/// <summary>
	/// Medal colors.
	/// </summary>
	public Color GetMedalColor(Medal m) {
		// The medal enum value is the index here, so MedalColors must have an entry for every
		// Medal value in enum order, or this throws.
		return HubData.MedalColors[(int)m];
	}
	
	/// <summary>
	/// The levels meta datas.
	/// </summary>
	public LevelMetaData[] LevelsData;
	
	// Tile Sets
	/// <summary>
	/// The tile sets list avaialbe.
	/// </summary>
    public List<TileSet> TileSets;
	
	/// <summary>
	/// The prefab overlay.
	/// </summary>
    public GameObject PrefabOverlay;

	/// <summary>
	/// The prefab tile of any collidable surface.
	/// </summary>
    public GameObject PrefabCollisionTile;
	
	/// <summary>
	/// The prefab tile of any grid surface used in a specifics tile set.
	/// </summary>
	public GameObject PrefabGridTile;

	/// <summary>
	/// The prefab tile of any paintable surface.
	/// </summary>
    public GameObject PrefabPaintTile;

	/// <summary>
	/// The FX prefab tile of any paintable surface.
	/// </summary>
	public GameObject PrefabPaintTile_FX;
	
	/// <summary>
	/// The spike FX particle system.
	/// </summary>
	public ParticleSystem SpikeFX;

	/// <summary>
	/// The ambiant occlusion corner sprite.
	/// </summary>
	public Sprite AmbiantOcclusionCorner;

	/// <summary>
	/// The white ambiant occlusion corner sprite.
	/// </summary>
	public Sprite AmbiantOcclusionCorner_White;

	/// <summary>
	/// The water bullet material/trail.
	/// </summary>
	public Material WaterBulletTrailMaterial;
	
	/// <summary>
	/// The water bullet mask.
	/// </summary>
	public Material WaterBulletMaterial;

	/// <summary>
	/// The water bullet mask sprite.
	/// </summary>
	public Sprite WaterBulletSprite;

	/// <summary>
	/// The prefab bullet.
	/// </summary>
	public PaintBullet PrefabPaintBullet;
	
	/// <summary>
	/// The prefab bullet anti water.
	/// </summary>
	public PaintBullet PrefabPaintBullet_Antiwater;

	/// <summary>
	/// The paint colors.
	/// </summary>
	public List<Color> PaintColors;
	
	/// <summary>
	/// The colors of the paint mask.
	/// </summary>
	public List<Color> PaintMaskColors;
	
	/// <summary>
	/// The paint textures.
	/// </summary>
	public List<Texture2D> PaintTextures;
	
	/// <summary>
	/// The paint textures small.
	/// </summary>
	public List<Texture2D> PaintTexturesSmall;
	
	/// <summary>
	/// The paint mask textures.
	/// </summary>
	public List<Texture2D> PaintMaskTextures;

	/// <summary>
	/// The water mask texture.
	/// </summary>
	public Texture2D WaterMask;
	
	public GameObject GoldinkAssit;
	public GameObject Debug3DText;
	public GameObject PrefabScrollingLetter;
	public GameObject PrefabScrollingSprite;
	
	/// <summary>
	/// The color indices.
	/// </summary>
	public static Dictionary<Color, int> MaskColorIndices;
	
	/// <summary>
	/// Gets the paint texture.
	/// </summary>
	/// <returns>The paint texture.</returns>
	public Texture2D GetPaintTexture() {
        // The int overload of Random.Range excludes the upper bound, so every entry can be picked.
        // An empty list throws.
        return PaintTextures[UnityEngine.Random.Range(0, PaintTextures.Count)];
    }
	
	/// <summary>
	/// Gets the paint texture small.
	/// </summary>
	/// <returns>The paint texture small.</returns>
    public Texture2D GetPaintTextureSmall() {
        return PaintTexturesSmall[UnityEngine.Random.Range(0, PaintTexturesSmall.Count)];
    }
	
	/// <summary>
	/// Gets the paint mask texture.
	/// </summary>
	/// <returns>The paint mask texture.</returns>
	/// <param name="paintType">Paint type.</param>
    public Texture2D GetPaintMaskTexture(PaintType paintType) {
        // PaintMaskTextures, PaintColors and PaintMaskColors are all indexed by PaintType, so each
        // list must follow the enum order.
        return PaintMaskTextures[(int)paintType];
    }
	
	/// <summary>
	/// Gets the color of the paint.
	/// </summary>
	/// <returns>The paint color.</returns>
	/// <param name="paintType">Paint type.</param>
    public Color GetPaintColor(PaintType paintType) {
        return PaintColors[(int)paintType];
    }
	
	/// <summary>
	/// Gets the color of the paint mask.
	/// </summary>
	/// <returns>The paint mask color.</returns>
	/// <param name="paintType">Paint type.</param>
    public Color GetPaintMaskColor(PaintType paintType) {
        return PaintMaskColors[(int)paintType];
    }
	
	/// <summary>
	/// Gets the default tile set.
	/// </summary>
	/// <value>The default tile set.</value>
	public TileSet DefaultTileSet {
        get {
            // An empty or null list lands in the catch. The error is logged and null is returned,
            // so callers must handle null.
            try { return TileSets[0]; }
            catch { Debug.LogError("Le projet ne comporte aucun tile set"); }
            return null;
        }
    }
	
	/// <summary>
	/// The players data list of string (bool as '1' or '0').
	/// </summary>
	static Dictionary<string, string> PlayerPrefs_Strings;
	
	/// <summary>
	/// The players data listof ints.
	/// </summary>
	static Dictionary<string, int> PlayerPrefs_Ints;
	
	/// <summary>
	/// Returns if the player data is initialized or not.
	/// </summary>
	/// <value><c>true</c> if the player data is initialized; otherwise, <c>false</c>.</value>
	public bool PlayerDataExist { get { return PlayerPrefs_Strings != null; } }
	
	/// <summary>
	/// Initializes the player data or populate from existing data.
	/// </summary>
	/// <param name="clearPrefs">Clear prefs.</param>
	public void InitializePlayerData(bool clearPrefs) {
		// Initialize player prefs mirroring in memory
		PlayerPrefs_Strings = new Dictionary<string, string>();
		// Both dictionaries are rebuilt on each call, so in-memory changes that were not saved are
		// dropped.
		PlayerPrefs_Ints = new Dictionary<string, int>();
		
		// First time init on this pc
		if(clearPrefs || PlayerPrefs.GetInt("Progression") == 0) {
		
			// Levels with an empty SceneName are skipped. Two levels with the same SceneName make
			// Add throw.
			foreach(LevelMetaData level in LevelsData) {
				if(level.SceneName != string.Empty) {
					PlayerPrefs_Ints.Add("LevelState_"+level.SceneName, 0);
					// Six zeros match the six slots GetLevelScore reads back, one per rescue.
					PlayerPrefs_Strings.Add("LevelScore_"+level.SceneName, "000000");
					PlayerPrefs_Strings.Add("LevelTime_"+level.SceneName, "--:--:--");
					PlayerPrefs_Strings.Add("LevelTimeGold_"+level.SceneName, "--:--:--");
					PlayerPrefs_Strings.Add("LevelTimeSilver_"+level.SceneName, "--:--:--");
					PlayerPrefs_Strings.Add("LevelTimeBronze_"+level.SceneName, "--:--:--");
					PlayerPrefs_Ints.Add("LevelRescued_"+level.SceneName, 0);
					PlayerPrefs_Ints.Add("LevelMedal_"+level.SceneName, 0);
				}
			}
			// Saving writes Progression as 1, so the next start reads the existing prefs instead
			// of resetting them.
			PlayerPrefs_Ints.Add("Progression", 1);
			
		} else {
			// Mirror the existing prefs in memory
			foreach(LevelMetaData level in LevelsData) {
				if(level.SceneName != string.Empty) {
					// The keys are read only for the levels listed now. A level added after a save
					// reads as PlayerPrefs defaults: 0 for ints, an empty string for strings.
					PlayerPrefs_Ints.Add("LevelState_"+level.SceneName, PlayerPrefs.GetInt("LevelState_"+level.SceneName));
					PlayerPrefs_Strings.Add("LevelScore_"+level.SceneName, PlayerPrefs.GetString("LevelScore_"+level.SceneName));
					PlayerPrefs_Strings.Add("LevelTime_"+level.SceneName, PlayerPrefs.GetString("LevelTime_"+level.SceneName));
					PlayerPrefs_Strings.Add("LevelTimeGold_"+level.SceneName, PlayerPrefs.GetString("LevelTimeGold_"+level.SceneName));
					PlayerPrefs_Strings.Add("LevelTimeSilver_"+level.SceneName, PlayerPrefs.GetString("LevelTimeSilver_"+level.SceneName));
					PlayerPrefs_Strings.Add("LevelTimeBronze_"+level.SceneName, PlayerPrefs.GetString("LevelTimeBronze_"+level.SceneName));
					PlayerPrefs_Ints.Add("LevelRescued_"+level.SceneName, PlayerPrefs.GetInt("LevelRescued_"+level.SceneName));
					PlayerPrefs_Ints.Add("LevelMedal_"+level.SceneName, PlayerPrefs.GetInt("LevelMedal_"+level.SceneName));
				}
			}
			PlayerPrefs_Ints.Add("Progression", PlayerPrefs.GetInt("Progression"));
		}
		
		// Each mask color maps back to its PaintType index. Duplicate colors make Add throw.
		MaskColorIndices = new Dictionary<Color, int>(PaintMaskColors.Count);
		for(int i=0; i<PaintMaskColors.Count; i++) {
			// MaskColorIndices is filled only here, so it stays null until InitializePlayerData
			// has run.
			MaskColorIndices.Add(PaintMaskColors[i], i);
		}
	}
	
	/// <summary>
	/// Saves the player data.
	/// </summary>
	public void SavePlayerData() {
		// Nothing is written before initialization. Values are only staged in PlayerPrefs, with no
		// Save call here.
		if(PlayerPrefs_Ints == null) return;
		
		foreach(KeyValuePair<string, string> pref in PlayerPrefs_Strings) {
			PlayerPrefs.SetString(pref.Key, pref.Value);
		}
		foreach(KeyValuePair<string, int> pref in PlayerPrefs_Ints) {
			PlayerPrefs.SetInt(pref.Key, pref.Value);
		}
	}
	
	/// <summary>
	/// Gets the game progression.
	/// </summary>
	/// <returns>The game progression.</returns>
	public GameProgression GetGameProgression() {
		// The indexers below throw KeyNotFoundException when the scene was never registered, or
		// before initialization.
		return (GameProgression)PlayerPrefs_Ints["Progression"];
	}
	
	/// <summary>
	/// Sets the game progression.
	/// </summary>
	/// <param name="p">P.</param>
	public void SetGameProgression(GameProgression p) {
		PlayerPrefs_Ints["Progression"] = (int)p;
	}
	
	/// <summary>
	/// Sets the state of the level.
	/// </summary>
	/// <param name="sceneName">Scene name.</param>
	/// <param name="state">State.</param>
	public void SetLevelState(string sceneName, HubDoorState state) {
		PlayerPrefs_Ints["LevelState_"+sceneName] = (int)state;
	}
	
	/// <summary>
	/// Gets the state of the level.
	/// </summary>
	/// <returns>The level state.</returns>
	/// <param name="sceneName">Scene name.</param>
	public HubDoorState GetLevelState(string sceneName) {
		return (HubDoorState)PlayerPrefs_Ints["LevelState_"+sceneName];
	}
	
	/// <summary>
	/// Sets the current level score.
	/// </summary>
	/// <param name="rescued">Rescued.</param>
	public void SetCurrentLevelScore(bool[] rescued) {
		string score = string.Empty;
		foreach(bool b in rescued) score += b?"1":"0";
		// One character per slot, '1' for rescued. For example, {true,false,true} gives "101".
		PlayerPrefs_Strings["LevelScore_"+SceneManager.GetActiveScene().name] = score;
	}
	
	/// <summary>
	/// Gets the current level score.
	/// </summary>
	/// <param name="rescued">Rescued.</param>
	public void GetCurrentLevelScore(out bool[] rescued) {
		GetLevelScore(SceneManager.GetActiveScene().name, out rescued);
	}
	
	/// <summary>
	/// Gets the level score.
	/// </summary>
	/// <param name="sceneName">Scene name.</param>
	/// <param name="rescued">Rescued.</param>
	public void GetLevelScore(string sceneName, out bool[] rescued) {
		// The array always has six slots. A stored score longer than six characters overflows it
		// and throws.
		rescued = new bool[6];
		
		// An unknown scene gets all six slots false.
		if(!PlayerPrefs_Strings.ContainsKey("LevelScore_"+sceneName)) {
			for(int i=0; i<6; i++) rescued[i] = false;
			return;
		}
		
		string score = PlayerPrefs_Strings["LevelScore_"+sceneName];
		// A shorter string, such as the empty one loaded for a level added later, leaves its
		// remaining slots false.
		for(int i=0; i<score.Length; i++)
			rescued[i] = score[i] == '1';
	}
	
	/// <summary>
	/// Gets the current rescued count for the scene.
	/// </summary>
	/// <returns>The current level rescued.</returns>
	public int GetCurrentLevelRescued() {
		return GetLevelRescued(SceneManager.GetActiveScene().name);
	}
	
	/// <summary>
	/// Gets the level rescued count.
	/// </summary>
	/// <returns>The level rescued.</returns>
	/// <param name="sceneName">Scene name.</param>
	public int GetLevelRescued(string sceneName) {
		return PlayerPrefs_Ints["LevelRescued_"+sceneName];
	}
	
	/// <summary>
	/// Sets the current rescued count for the scene.
	/// </summary>
	/// <param name="r">Rescued.</param>
	public void SetCurrentLevelRescued(int r) {
		PlayerPrefs_Ints["LevelRescued_"+SceneManager.GetActiveScene().name] = r;
	}
	
	/// <summary>
	/// Returns the current level medal.
	/// </summary>
	/// <returns>The current level medal.</returns>
	public Medal GetCurrentLevelMedal() {
		return GetLevelMedal(SceneManager.GetActiveScene().name);
	}
	
	/// <summary>
	/// Gets the level medal.
	/// </summary>
	/// <returns>The level medal.</returns>
	/// <param name="sceneName">Scene name.</param>
	public Medal GetLevelMedal(string sceneName) {
		return (Medal)PlayerPrefs_Ints["LevelMedal_"+sceneName];
	}
	
	/// <summary>
	/// Sets the current level medal.
	/// </summary>
	/// <param name="medal">Medal.</param>
	public void SetCurrentLevelMedal(Medal medal) {
		PlayerPrefs_Ints["LevelMedal_"+SceneManager.GetActiveScene().name] = (int)medal;
	}
	
	/// <summary>
	/// Gets the medal sprite.
	/// </summary>
	/// <returns>The medal sprite.</returns>
	/// <param name="medal">Medal.</param>
	public Sprite GetMedalSprite(Medal medal) {
		// Platine and any other value fall back to the no-medal sprite.
		return medal == Medal.Gold? HubData.GoldMedal_Sprite :
			medal == Medal.Silver? HubData.SilverMedal_Sprite :
				medal == Medal.Bronze? HubData.BronzeMedal_Sprite : HubData.NoMedal_Sprite;
	}
	
	/// <summary>
	/// Gets the name of the current level.
	/// </summary>
	/// <returns>The current level name.</returns>
	public string GetCurrentLevelName() {
		string sceneName = SceneManager.GetActiveScene().name;
		foreach(LevelMetaData l in LevelsData) if(l.SceneName == sceneName) return l.LevelName;
		// Returned when no level data matches the active scene.
		return "???";
	}

	/// <summary>
	/// Gets the current level best time gold.
	/// </summary>
	/// <returns>The current level best time gold.</returns>
	public string GetCurrentLevelBestTime_Gold() {
		return PlayerPrefs_Strings["LevelTimeGold_"+SceneManager.GetActiveScene().name];
	}
	
	/// <summary>
	/// Returns the current level silver best time.
	/// </summary>
	/// <returns>The current level best time silver.</returns>
	public string GetCurrentLevelBestTime_Silver() {
		return PlayerPrefs_Strings["LevelTimeSilver_"+SceneManager.GetActiveScene().name];
	}
	
	/// <summary>
	/// Returns the current level bronze best time.
	/// </summary>
	/// <returns>The current level best time bronze.</returns>
	public string GetCurrentLevelBestTime_Bronze() {
		return PlayerPrefs_Strings["LevelTimeBronze_"+SceneManager.GetActiveScene().name];
	}
	
	/// <summary>
	/// Gets the level best time.
	/// </summary>
	/// <returns>The level best time.</returns>
	/// <param name="sceneName">Scene name.</param>
	public string GetLevelBestTime(string sceneName) {
		// The best time is the gold slot, which the Chronometer's finish writes.
		return PlayerPrefs_Strings["LevelTimeGold_"+sceneName];
	}
	
	/// <summary>
	/// Sets the current level best time gold.
	/// </summary>
	/// <param name="time">Time.</param>
	public void SetCurrentLevelBestTime_Gold(string time) {
		PlayerPrefs_Strings["LevelTimeGold_"+SceneManager.GetActiveScene().name] = time;
	}
	
	/// <summary>
	/// Sets the current level best time silver.
	/// </summary>
	/// <param name="time">Time.</param>
	public void SetCurrentLevelBestTime_Silver(string time) {
		PlayerPrefs_Strings["LevelTimeSilver_"+SceneManager.GetActiveScene().name] = time;
	}
	
	/// <summary>
	/// Sets the current level best time bronze.
	/// </summary>
	/// <param name="time">Time.</param>
	public void SetCurrentLevelBestTime_Bronze(string time) {
		PlayerPrefs_Strings["LevelTimeBronze_"+SceneManager.GetActiveScene().name] = time;
	}
	
	
	/// <summary>
	/// Debug settings.
	/// </summary>
	public CheatMode Cheats;
	public bool canCheat = true;
	public bool showFPS = false;
	public GUIStyle soundDebugStyle;
	public GUIStyle fpsDebugStyle;
	
	/// <summary>
	/// Controller setting (input device vs keyboard).
	/// </summary>
	
	[HideInInspector]
	public bool KeyboardMode = true;
	
	/// <summary>
	/// Trap sound delay
	/// </summary>
	
	public float TrapDelay = 1f;
	
	/// <summary>
	/// HUD settings.
	/// </summary>
	public GameObject HudPrefab;
	/// <summary>
	/// Indexed by digit value, so ten sprites are needed, one for each digit 0 to 9.
	/// </summary>
	public Sprite[] digitSprites;
}
