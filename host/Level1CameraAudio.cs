using System.Globalization;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Level1's camera and sound: a close zone over the start, a field zone past the low wall (left and bottom edges)
	/// with a higher-priority close-up inside, zones that turn the camera to the pit and back, shake it and set its
	/// field of view, music zones that start layers (one before checkpoint 1, one after) and quiet the first before
	/// the pit, a looping waterfall sound, a bell under the ceiling whose swing rings its chime, a 16:9 letterbox, and
	/// a metric recorder on the player.
	/// </summary>
	static partial void CameraAudioParts(GameManager gm, PlayerController player, GameObject cam)
	{
		cam.AddComponent<CameraForceAspect>();
		CameraZone start = CamZone("CameraZone_Start", 0, 34, 0, 40, 0);
		start.distance = 14;
		CameraZone field = CamZone("CameraZone_Field", 36, 70, 6, 30, 0);
		field.distance = 16;
		field.leftConstraint = field.bottomConstraint = true;
		CameraZone closeUp = CamZone("CameraZone_CloseUp", 56, 64, 6, 20, 1);
		closeUp.distance = 10;

		GameObject pitView = Make("PitView", null, new Vector3(76, 8, 0));
		SetCameraTarget look = Make("LookAtPit").AddComponent<SetCameraTarget>();
		look.target = pitView.transform;
		look.autoTimer = 2;
		Zone("LookAtPitZone", 52, 54, look.gameObject);
		ShakeCamera shake = Make("Rumble").AddComponent<ShakeCamera>();
		shake.shakeParams = new ShakeCameraParams(1, 2, 0.25f, 0.05f);
		Zone("RumbleZone", 64, 66, shake.gameObject);
		SetCameraFOV fov = Make("WideView").AddComponent<SetCameraFOV>();
		fov.fov = 45;
		Zone("WideViewZone", 84, 88, fov.gameObject);

		Zone("MusicZone_Bass", 37, 39, Music("Bass", MusicLayerID.MUSIC1, 0.8f, 2));
		Zone("MusicZone_Drums", 48, 50, Music("Drums", MusicLayerID.MUSIC2, 0.7f, 1));
		Zone("MusicZone_Quiet", 60, 62, Music("Quiet", MusicLayerID.MUSIC0, 0.3f, 2));

		LoopingSound waterfall = Make("Waterfall", null, new Vector3(100, 12, 0)).AddComponent<LoopingSound>();
		waterfall.AddSound();
		SoundEffect rush = Assets.Data<SoundEffect>();
		rush.clips = new[] { Track("waterfall", 4) };
		rush.loop = true;
		rush.priority = 64;
		rush.maxDistance = 20;
		rush.ForceSetup(waterfall.AudioSource, 0);

		GameObject bell = Make("Bell", null, new Vector3(28, 20, 0));
		bell.AddComponent<AnimSoundPlay>();
		AudioSource chime = Make("Chime", bell).AddComponent<AudioSource>();
		chime.clip = Track("chime", 0.5f);
		chime.playOnAwake = false;
		AnimationClip swing = Clip("Swing", 2, "PlayChildSound:Chime", 0.5f);
		swing.wrapMode = WrapMode.Loop;
		Animated(bell, "Swing", swing);

		player.gameObject.AddComponent<MetricRecorder>().pointList = Assets.Data<MetricPointList>();
	}

	/// <summary>The level's music: an ambiance loop, an arena layer, and three normal layers with an intro before
	/// their loop (the first starts with the level; the others are faded in by the music zones or the powers).</summary>
	internal static MusicSet LevelMusic()
	{
		MusicSet set = Assets.Data<MusicSet>();
		set.ambiance = new AudioLayer { clip = Track("ambiance", 6), neverPause = true, volume = 0.5f };
		set.arena = new AudioLayer { clip = Track("arena", 8) };
		float[] volumes = { 1, 0.8f, 0.7f };
		set.normal = Enumerable.Range(0, 3).Select(i => new AudioLayer { introClip = Track("intro " + i, 2), clip = Track("loop " + i, 8), volume = volumes[i] }).ToArray();
		return set;
	}

	static AudioClip Track(string name, float seconds) { return AudioClip.Create(name, (int)(44100 * seconds), 2, 44100, false); }

	static CameraZone CamZone(string name, float x0, float x1, float y0, float y1, int priority)
	{
		CameraZone camZone = TriggerBox(name, null, new Vector3((x0 + x1) / 2, (y0 + y1) / 2, 0), new Vector3(x1 - x0, y1 - y0, 20)).AddComponent<CameraZone>();
		camZone.priority = priority;
		return camZone;
	}

	/// <summary>A zone on the ground from x0 to x1 that triggers the receivers on the given object each time the
	/// player enters it.</summary>
	static PlayerDetectZone Zone(string name, float x0, float x1, GameObject receivers)
	{
		PlayerDetectZone detect = Assets.Zone(name, new Vector3(x1 - x0, 8, 4), null, new Vector3((x0 + x1) / 2, 12, 0));
		detect.toTrigger = new[] { receivers };
		return detect;
	}

	static GameObject Music(string name, MusicLayerID layer, float volume, float fade)
	{
		SetMusic music = Make(name).AddComponent<SetMusic>();
		music.layer = layer;
		music.newVolume = volume;
		music.fadeDuration = fade;
		return music.gameObject;
	}

	/// <summary>The camera (its position, zone, field of view, viewport rect when not the whole screen), the music
	/// layers' volumes and clips (intro, loop or off) and the listener's volume, for the level's status line.</summary>
	static string CameraAudioStatus()
	{
		PlayerCamera camera = PlayerCamera.Instance;
		GameManager gm = GameManager.Instance;
		if (!camera || !gm) return "";
		Vector3 at = camera.transform.position;
		string text = string.Format(CultureInfo.InvariantCulture, ", camera ({0:0.0}, {1:0.0}, {2:0.0}) {3}", at.x, at.y, at.z, camera.CurrentZone ? camera.CurrentZone.name : "level");
		if (camera.Camera.fieldOfView != 60) text += " fov " + camera.Camera.fieldOfView;
		Rect rect = camera.Camera.rect;
		if (rect.width < 1 || rect.height < 1) text += string.Format(CultureInfo.InvariantCulture, " rect ({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", rect.x, rect.y, rect.width, rect.height);
		AudioSource[] sources = gm.AudioManager.AudioObject.GetComponents<AudioSource>();
		string[] names = { "amb", "m0", "m1", "m2" };
		text += ", music";
		for (int i = 0; i < names.Length; i++)
		{
			AudioSource layer = sources[(int)MusicLayerID.AMBIANCE + i];
			text += string.Format(CultureInfo.InvariantCulture, " {0} {1:0.00} {2}", names[i], layer.volume,
				!layer.isPlaying ? "off" : layer.clip.name.Contains("intro") ? "intro" : "loop");
		}
		return text + string.Format(CultureInfo.InvariantCulture, ", listener {0:0.0}", AudioListener.volume);
	}
}
