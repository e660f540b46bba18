using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The game's data assets and prefabs, built in code in their plainest working form: blank sprites and silent clips
/// where art and sound are missing.
/// </summary>
public static partial class Assets
{
	public static GameData GameData;
	public static Sprite Blank;
	public static AudioClip Silence;
	/// <summary>The particle system that every feedback plays.</summary>
	public static GameObject Particles;
	static readonly Color Clear = new Color(1, 1, 1, 0);
	/// <summary>The paint shots' layer: a built-in one that nothing else uses.</summary>
	static readonly int ShotLayer = LayerMask.NameToLayer("TransparentFX");

	public static void Build()
	{
		// The project's physics setting: the player's jump and fall rules are tuned to it.
		Physics.gravity = new Vector3(0, -60, 0);
		// The layer collision matrix: the level bounds (on Ignore Raycast) meet the player, not paint shots or props.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Default"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), ShotLayer);
		// Player zones (checkpoints, power zones, wind, exits) meet the player's box only, once: paint shots fly through them.
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerZone"), LayerMask.NameToLayer("Default"));
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerZone"), ShotLayer);
		Physics.IgnoreLayerCollision(LayerMask.NameToLayer("PlayerZone"), LayerMask.NameToLayer("Player"));
		// Paint shots have a layer of their own that ignores itself: the drops a burst spawns at one point don't meet.
		Physics.IgnoreLayerCollision(ShotLayer, ShotLayer);
		// The script execution order: the HUD and its icons start first (VictimeManager.Start marks the icons HUD.Start makes).
		Engine.ExecutionOrder[typeof(HUD)] = -100;
		Engine.ExecutionOrder[typeof(SplasherIcon)] = -90;
		// The egg starts before its ElectronicTrigger, which copies the Life that Egg.Start sets into its remaining life.
		Engine.ExecutionOrder[typeof(Egg)] = -10;
		Blank = Sprite.Create(Disc(64, Color.white, Color.white), new Rect(0, 0, 64, 64), Vector2.one * 0.5f, GameManager.PIXEL_TO_UNIT);
		Blank.name = "blank";
		Silence = AudioClip.Create("silence", 44100, 1, 44100, false);
		Engine.BuildAssets(() => Particles = Particle("Particles"));
		GameData gd = Data<GameData>();
		gd.LevelsData = new[] { Level("Level1", "First steps"), Level("Level2", "Second steps") };
		int paintTypes = Enum.GetValues(typeof(PaintType)).Length;
		gd.PaintColors = Enumerable.Range(0, paintTypes).Select(i => (Color)new Color32((byte)(40 + 20 * i), (byte)(200 - 20 * i), 120, 255)).ToList();
		gd.PaintMaskColors = Enumerable.Range(0, paintTypes).Select(i => (Color)new Color32((byte)(10 + i), 0, 0, 255)).ToList();
		gd.PaintTextures = new List<Texture2D> { Disc(64, Color.white, Clear) };
		gd.PaintTexturesSmall = new List<Texture2D> { Disc(32, Color.white, Clear) };
		gd.PaintMaskTextures = gd.PaintMaskColors.Select(c => Disc(64, c, Clear)).ToList();
		gd.WaterMask = Disc(64, Color.black, Color.white);
		gd.digitSprites = Enumerable.Range(0, 10).Select(i => Blank).ToArray();
		GameData = gd;
		Engine.BuildAssets(() => { HudPrefab(gd); PlayerPrefabs(gd); LevelPrefabs(gd); ProgressPrefabs(gd); MechanismPrefabs(gd); EnemyPrefabs(gd); });
	}

	// The prefabs, one part each (HudPrefab.cs, PlayerPrefab.cs, LevelPrefabs.cs, Level1Progress.cs, MechanismPrefabs.cs,
	// EnemyPrefabs.cs).
	static partial void HudPrefab(GameData gd);
	static partial void PlayerPrefabs(GameData gd);
	static partial void LevelPrefabs(GameData gd);
	static partial void ProgressPrefabs(GameData gd);

	static LevelMetaData Level(string scene, string name)
	{
		LevelMetaData level = Data<LevelMetaData>();
		level.SceneName = scene;
		level.LevelName = name;
		return level;
	}

	/// <summary>A prefab object holding a particle system that plays once.</summary>
	public static GameObject Particle(string name)
	{
		GameObject go = new GameObject(name);
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		ps.loop = false;
		ps.duration = 1;
		ps.startLifetime = 0.5f;
		go.AddComponent<ParticleSystemRenderer>();
		return go;
	}

	/// <summary>A feedback that plays the shared particle system.</summary>
	public static Feedback Effect(string name)
	{
		Feedback feedback = Data<Feedback>();
		feedback.name = name;
		feedback.particles = Particles;
		return feedback;
	}

	/// <summary>A square texture holding a disc of one colour on another.</summary>
	public static Texture2D Disc(int size, Color inside, Color outside)
	{
		Texture2D texture = new Texture2D(size, size);
		Color[] pixels = new Color[size * size];
		for (int y = 0; y < size; y++)
			for (int x = 0; x < size; x++)
				pixels[y * size + x] = (x - size / 2 + 0.5f) * (x - size / 2 + 0.5f) + (y - size / 2 + 0.5f) * (y - size / 2 + 0.5f) < size * size / 4 ? inside : outside;
		texture.SetPixels(pixels);
		texture.Apply();
		return texture;
	}

	/// <summary>A data asset with its missing sub-assets, sprites, clips and textures filled with blanks.</summary>
	public static T Data<T>() where T : ScriptableObject { return (T)Data(typeof(T)); }

	static ScriptableObject Data(Type type)
	{
		ScriptableObject asset = ScriptableObject.CreateInstance(type);
		asset.name = type.Name;
		foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.GetValue(asset) is UnityEngine.Object o && o) continue;
			if (f.FieldType == typeof(Sprite)) f.SetValue(asset, Blank);
			else if (f.FieldType == typeof(AudioClip)) f.SetValue(asset, Silence);
			else if (f.FieldType == typeof(Texture2D)) f.SetValue(asset, Blank.texture);
			else if (f.FieldType == typeof(Feedback)) f.SetValue(asset, Effect(f.Name));
			else if (f.FieldType == typeof(SoundEffect)) { SoundEffect s = Data<SoundEffect>(); s.clips = new[] { Silence }; s.name = f.Name; f.SetValue(asset, s); }
			else if (typeof(ScriptableObject).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(LevelMetaData)) f.SetValue(asset, Data(f.FieldType));
		}
		return asset;
	}
}
