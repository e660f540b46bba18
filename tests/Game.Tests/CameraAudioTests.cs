/*
 * Integration tests that boot Level1 in a stepped engine host and check camera following and
 * zoning, music layer fades and muting, effect playback, looping sound priority, joystick
 * detection and position recording. Each test starts with StartLevel and moves time forward only
 * through Engine.Step. Put teleports the player and steps one frame so triggers react. Input comes
 * through the host's fake Input calls. The static properties read the singletons on every access,
 * so they still work after the scene is reloaded. Most tests end by requiring Engine.Errors to be
 * empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraAudioTests
{
	static PlayerController Player { get { return PlayerController.Instance; } }
	static PlayerCamera Cam { get { return PlayerCamera.Instance; } }
	static AudioManager Audio { get { return GameManager.Instance.AudioManager; } }
	/// <summary>
	/// Picks the AudioSource at the enum's integer value among the audio object's components, so it
	/// relies on the components being ordered like MusicLayerID.
	/// </summary>
	static AudioSource Layer(MusicLayerID layer) { return Audio.AudioObject.GetComponents<AudioSource>()[(int)layer]; }
	/// <summary>
	/// Projects the viewport's bottom-left corner at a depth of minus the camera's z, which is the
	/// distance to the z = 0 plane the player moves in. The result is the world x of the view's
	/// left border at play depth; with the camera at z -14 the depth is 14.
	/// </summary>
	static float LeftEdge { get { return Cam.Camera.ViewportToWorldPoint(new Vector3(0, 0, -Cam.transform.position.z)).x; } }

	/// <summary>Level1 from the host's start, with the walk-in to checkpoint 0 done.</summary>
	static void StartLevel()
	{
		Boot.Scene("Level1");
		Engine.Step(60);
	}

	static void Put(float x, float y)
	{
		Player.transform.position = new Vector3(x, y, 0);
		// One frame lets physics and trigger zones see the new position before the caller asserts
		// anything.
		Engine.Step(1);
	}

	static void Press(KeyCode key)
	{
		// The key is held for exactly one frame and released for one, so a toggle bound to the key
		// sees a single press and two calls in a row toggle twice.
		Input.SetKey(key, true);
		Engine.Step(1);
		Input.SetKey(key, false);
		Engine.Step(1);
	}

	[Fact]
	public void TheCameraFollowsThePlayerKeepsToItsZonesEdgesAndACloserZoneOfHigherPriorityTakesOver()
	{
		StartLevel();
		Assert.Equal("CameraZone_Start", Cam.CurrentZone.name);
		// The start zone's distance shows as the camera's z, compared to one decimal place.
		Assert.Equal(-14f, Cam.transform.position.z, 1);
		float x = Cam.transform.position.x;
		// Half a second of full right stick, then a second at rest, must carry the camera more
		// than 5 units. The camera must end between 1 unit behind and 5.5 units ahead of the
		// player, a lead window rather than exact centring.
		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		Engine.Step(30);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Engine.Step(60);
		Assert.True(Cam.transform.position.x > x + 5);
		Assert.InRange(Cam.transform.position.x - Player.transform.position.x, -1, 5.5f);

		// Past the low wall the field zone's left edge (x 36) holds the view: the camera stops short of the player.
		Put(44, 10);
		Engine.Step(120);
		Assert.Equal("CameraZone_Field", Cam.CurrentZone.name);
		Assert.True(LeftEdge >= 35.9f && LeftEdge < 37);
		Assert.True(Cam.transform.position.x > 50);

		// The close-up inside it has priority 1 and a distance of 10.
		Put(59, 10);
		Engine.Step(120);
		Assert.Equal("CameraZone_CloseUp", Cam.CurrentZone.name);
		// The close-up's distance of 10 appears as z -10.
		Assert.Equal(-10f, Cam.transform.position.z, 0);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheLookoutTurnsTheCameraToThePitAndBackAndTheRumbleShakesItThenSettles()
	{
		StartLevel();
		// The player waits at x 50 before stepping to 53, so entering the lookout is a fresh
		// trigger. 90 frames later the camera looks past x 74 at the pit, and after 270 more it is
		// back near the player.
		Put(50, 10);
		Engine.Step(60);
		Put(53, 10);
		Engine.Step(90);
		Assert.True(Cam.transform.position.x > 74);
		Engine.Step(270);
		Assert.InRange(Cam.transform.position.x, 52, 55);
		// Back at the player on its own, the next visit turns it to the pit again.
		Put(50, 10);
		Put(53, 10);
		Engine.Step(90);
		Assert.True(Cam.transform.position.x > 74);

		// The camera's parent carries the shake, so the shake is read as the parent's distance
		// from the origin, where it rests.
		Transform shaker = Cam.transform.parent;
		Put(65, 10);
		float moved = 0;
		// Keeps the peak offset over 50 frames, because a single sample could catch the shake as
		// it crosses zero.
		for (int i = 0; i < 50; i++) { Engine.Step(1); moved = Mathf.Max(moved, shaker.position.magnitude); }
		Assert.True(moved > 0.1f);
		Engine.Step(20);
		// The shake must settle exactly on zero, not just close to it.
		Assert.Equal(Vector3.zero, shaker.position);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheWideViewZoneSetsTheFieldOfViewAndTheCameraLetterboxesTo16By9()
	{
		StartLevel();
		Assert.Equal(new Rect(0, 0, 1, 1), Cam.Camera.rect);
		Put(86, 10);
		// Put's one frame is enough, so the field of view is set at once and not tweened.
		Assert.Equal(45f, Cam.Camera.fieldOfView);

		// 1280x1024 is 5:4, narrower than 16:9, so the view keeps full width and its height
		// shrinks to 1.25 / 1.778, about 0.703, centred with y = (1 - 0.703) / 2, about 0.148. The
		// scene is reloaded so the camera sees the new size at start.
		Screen.SetSize(1280, 1024);
		Engine.LoadScene("Level1");
		Rect view = Cam.Camera.rect;
		Assert.Equal(0f, view.x);
		Assert.Equal(1f, view.width);
		Assert.Equal((1 - view.height) / 2, view.y, 4);
		Assert.Equal(16f / 9, Cam.Camera.aspect, 3);
	}

	[Fact]
	public void TheMusicPlaysItsIntroThenItsLoopFadesAndComesBackAsSavedAtTheCheckpointAfterADeath()
	{
		StartLevel();
		AudioSource music = Layer(MusicLayerID.MUSIC0);
		Assert.True(music.isPlaying);
		Assert.Equal("intro 0", music.clip.name);
		// 120 frames let the intro end and the source switch to the looping clip.
		Engine.Step(120);
		Assert.True(music.isPlaying);
		Assert.Equal("loop 0", music.clip.name);
		Assert.True(music.loop);

		// A fade-down starts the stopped bass on its intro, which goes on to its loop.
		Audio.VolumeFade(MusicLayerID.MUSIC1, 0.4f, 0.5f);
		Engine.Step(130);
		Assert.True(Layer(MusicLayerID.MUSIC1).isPlaying);
		Assert.Equal("loop 1", Layer(MusicLayerID.MUSIC1).clip.name);

		// The bass joins before checkpoint 1, the drums after it; the quiet zone fades the first layer to 0.3 in 2 s.
		Put(38, 10);
		Put(42, 10);
		Put(49, 10);
		Assert.True(Layer(MusicLayerID.MUSIC1).isPlaying);
		Assert.True(Layer(MusicLayerID.MUSIC2).isPlaying);
		Put(61, 10);
		Engine.Step(60);
		// One second into the two-second fade, the volume must lie between the ends, which leaves
		// room for frame timing and the fade's curve.
		Assert.InRange(music.volume, 0.5f, 0.8f);
		// 62 more frames pass the 120-frame mark by two frames, and the volume must sit exactly on
		// the target.
		Engine.Step(62);
		Assert.Equal(0.3f, music.volume);

		// After death and respawn, the layers must match the checkpoint 1 state: the first layer
		// at 1, the bass at 0.8, and the drums, which joined after that checkpoint, stopped.
		Player.Die();
		Engine.Step(160);
		Assert.Equal(1f, music.volume);
		Assert.True(music.isPlaying);
		Assert.True(Layer(MusicLayerID.MUSIC1).isPlaying);
		Assert.Equal(0.8f, Layer(MusicLayerID.MUSIC1).volume);
		Assert.False(Layer(MusicLayerID.MUSIC2).isPlaying);

		// Pitch fades of no duration land on their end pitch at once.
		Audio.MusicPitchFadeOut(0);
		Engine.Step(1);
		Assert.Equal(0f, music.pitch);
		Audio.MusicPitchFadeIn(0);
		Engine.Step(1);
		Assert.Equal(1f, music.pitch);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MutingTheLayersSilencesTheNormalOnesUntilUnmutedAndMTogglesTheListener()
	{
		StartLevel();
		// Muted on its intro, the first layer waits there; the bass brought in meanwhile stops again on unmute.
		Audio.MuteLayers(0.5f);
		Audio.VolumeFade(MusicLayerID.MUSIC1, 0.8f, 0.5f);
		Engine.Step(40);
		Assert.False(Layer(MusicLayerID.MUSIC0).isPlaying);
		Assert.Equal("intro 0", Layer(MusicLayerID.MUSIC0).clip.name);
		Audio.UnmuteLayers(0.5f);
		Engine.Step(2);
		Assert.True(Layer(MusicLayerID.MUSIC0).isPlaying);
		Assert.False(Layer(MusicLayerID.MUSIC1).isPlaying);

		Put(38, 10);
		Engine.Step(130);
		// 32 frames are just over the half-second mute fade at the 60 frames per second the
		// timings here imply. Normal layers end at volume 0 and stopped, while the ambiance layer
		// keeps playing.
		Audio.MuteLayers(0.5f);
		Engine.Step(32);
		Assert.Equal(0f, Layer(MusicLayerID.MUSIC0).volume);
		Assert.False(Layer(MusicLayerID.MUSIC0).isPlaying);
		Assert.False(Layer(MusicLayerID.MUSIC1).isPlaying);
		Assert.True(Layer(MusicLayerID.AMBIANCE).isPlaying);
		Audio.UnmuteLayers(0.5f);
		Engine.Step(32);
		// Unmuting brings back each layer's own volume, not a shared one.
		Assert.Equal(1f, Layer(MusicLayerID.MUSIC0).volume);
		Assert.Equal(0.8f, Layer(MusicLayerID.MUSIC1).volume);
		Assert.True(Layer(MusicLayerID.MUSIC1).isPlaying);

		// M toggles the global mute flag through AudioListener.volume.
		Press(KeyCode.M);
		Assert.True(AudioManager.IsMute);
		Assert.Equal(0f, AudioListener.volume);
		Press(KeyCode.M);
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void FxLayersPlayEffectsAtTheirPitchAndAnEffectReplayedWithinItsDelayIsDropped()
	{
		StartLevel();
		SoundEffect beep = ScriptableObject.CreateInstance<SoundEffect>();
		// 22050 samples at 44100 Hz make a half-second clip.
		beep.clips = new[] { AudioClip.Create("beep", 22050, 1, 44100, false) };
		// Equal min and max pitch remove randomness, so the pitch can be asserted exactly.
		beep.minPitch = beep.maxPitch = 1.5f;
		beep.minimumPlayDelay = 1;
		// The effect plays on layer 1, so its replay on layer 2 right after is dropped: the
		// one-second delay belongs to the effect, not to the layer.
		Audio.PlayFX(beep, 1);
		Assert.True(Audio.FXLayer(1).isPlaying);
		Assert.Equal(1.5f, Audio.FXLayer(1).pitch);
		Audio.SetFxLayerPitch(1, 0.5f);
		Assert.Equal(0.5f, Audio.FXLayer(1).pitch);

		Audio.PlayFX(beep, 2);
		Assert.False(Audio.FXLayer(2).isPlaying);
		// 61 frames are just over the one-second delay.
		Engine.Step(61);
		Audio.PlayFX(beep, 2);
		Assert.True(Audio.FXLayer(2).isPlaying);
		Assert.Equal("beep", Audio.FXLayer(2).clip.name);
	}

	[Fact]
	public void TheBellsSwingAnimEventRingsItsChimeEachLoop()
	{
		StartLevel();
		AudioSource sound = GameObject.Find("Chime").GetComponent<AudioSource>();
		int rings = 0;
		// Counts frames where the chime goes from silent to playing; 240 frames must give exactly
		// two such starts.
		for (int i = 0; i < 240; i++) { bool was = sound.isPlaying; Engine.Step(1); if (sound.isPlaying && !was) rings++; }
		Assert.Equal(2, rings);
	}

	[Fact]
	public void TheWaterfallLoopDropsToTheLowestPriorityFarFromThePlayerAndGetsItsOwnBackNear()
	{
		StartLevel();
		AudioSource waterfall = GameObject.Find("Waterfall").GetComponent<LoopingSound>().AudioSource;
		Assert.True(waterfall.isPlaying);
		// Far from the player the loop sits at priority 255, and near x 98 it takes its own 64.
		// One frame of Put is enough for each switch.
		Assert.Equal(255, waterfall.priority);
		Put(98, 10);
		Assert.Equal(64, waterfall.priority);
		Put(60, 10);
		Assert.Equal(255, waterfall.priority);
	}

	[Fact]
	public void PluggingAndUnpluggingAJoystickSwitchesKeyboardModeAndRaisesSwitchJoystick()
	{
		StartLevel();
		GameData gd = GameManager.Instance.gameData;
		int switches = 0;
		GameManager.Instance.GamepadManager.SwitchJoystick += () => switches++;
		Assert.True(gd.KeyboardMode);
		// Five frames give the gamepad manager time to poll the fake joystick list.
		Input.JoystickNames = new[] { "Pad" };
		Engine.Step(5);
		Assert.False(gd.KeyboardMode);
		Assert.Equal(1, switches);
		Input.JoystickNames = new string[0];
		Engine.Step(5);
		Assert.True(gd.KeyboardMode);
		Assert.Equal(2, switches);
		// An unplugged pad can leave an empty name in the list.
		Input.JoystickNames = new[] { "Pad" };
		Engine.Step(5);
		// A list holding only an empty name counts as no pad, so keyboard mode returns. Every plug
		// and unplug raises the event, so the count reaches 4.
		Input.JoystickNames = new[] { "" };
		Engine.Step(5);
		Assert.True(gd.KeyboardMode);
		Assert.Equal(4, switches);
	}

	[Fact]
	public void AfterTheFirstBounceTheRecorderSamplesThePlayersPositionsIntoItsPointList()
	{
		StartLevel();
		MetricPointList list = Player.GetComponent<MetricRecorder>().pointList;
		Engine.Step(30);
		// Nothing is recorded before the first bounce.
		Assert.Empty(list.points);

		// Landing while aiming down with Y held paints the ground bouncy under the feet: the player bounces.
		Player.SauceMachine.bouncyPaint = true;
		// Dropping from y 16 gives a landing during which down and Y are held.
		Put(20, 16);
		Input.SetAxis("Joypad_Analog_Vertical", -1);
		Input.Press("Y");
		// Steps until the bounce starts, for at most 60 frames.
		for (int i = 0; i < 60 && Player.State != PlayerState.GroundBouncing; i++) Engine.Step(1);
		Input.Release("Y");
		Input.SetAxis("Joypad_Analog_Vertical", 0);
		Assert.Equal(PlayerState.GroundBouncing, Player.State);
		Engine.Step(60);
		// 60 frames must yield 9 to 12 points, one sample every 5 to about 7 frames. The first
		// point sits near ground height, and a point above 12 shows the bounce arc was captured.
		Assert.InRange(list.points.Count, 9, 12);
		Assert.InRange(list.points[0].y, 10, 11);
		Assert.True(list.points.Max(p => p.y) > 12);
		Engine.Step(180);
		// 180 more frames would add far more samples at that rate, so exactly 30 shows the list
		// stops at 30.
		Assert.Equal(30, list.points.Count);
		Assert.Contains("RECORDING", Engine.LogLines);
		Assert.Empty(Engine.Errors);
	}
}
