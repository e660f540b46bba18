/*
 * Plays a level's music as stacked layers and short effects on a pool of sources, all attached to
 * one object created in Awake. Layer 0 holds the arena track, layer 1 the ambiance, which starts
 * at once, and layers 2 and up one normal track each; ten effect sources rank below them in
 * priority. Update drives every layer each frame and, while a global fade runs, ramps the listener
 * volume in real time. Checkpoints save layer state from layer 1 up, and Reset and UnmuteLayers
 * restore it.
 */
using UnityEngine;
using System;

public class AudioManager : MonoBehaviour, CheckpointListener {
	/// <summary>
	/// Shared by all instances. ToggleMute zeroes the listener volume, and while muted Update never
	/// advances a global fade.
	/// </summary>
	private static bool Mute = false;
	public static void ToggleMute () {
		Mute = !Mute;
		AudioListener.volume = Mute ? 0f : 1f;
	}

	public static bool IsMute {
		get { return Mute; }
	}

	/// <summary>
	/// When true, MuteLayers and UnmuteLayers do nothing; Reset clears it.
	/// </summary>
	[NonSerialized]
	public bool IgnoreLayerMuting = false;

	public MusicSet levelMusic;
	public bool autoMusicStart;

	private const float DefaultFadeDuration = 0.5f;

	private GameObject _audioObject;
	public GameObject AudioObject {
		get { return _audioObject; }
	}

	private MusicLayer[] musicLayers;
	private AudioSource[] fxLayers;

	private float volFadeElapsedTime;
	private float volFadeDuration;
	private bool volFadeIn;
	private bool volFadeOut;
	private float volMin;

	private float lastTime;

	/// <summary>
	/// Awake sets this one past the lowest-ranked effect source: three normal tracks give music
	/// priorities 0 to 4, effects 5 to 14 and a value of 16.
	/// </summary>
	public static int MinimumAudioPriority = 0;

	public AudioSource FXLayer (int layerIndex) {
		return fxLayers[layerIndex];
	}

	/// <summary>
	/// Layer 0 is stopped outright, while layers 1 and up fade back to their saved state over half
	/// a second.
	/// </summary>
	public void Reset () {
		StopLayer(MusicLayerID.ARENA);

		for (int i = 1 ; i < musicLayers.Length ; i++) {
			musicLayers[i].Restore(DefaultFadeDuration, false);
		}

		for (int i = 0 ; i < fxLayers.Length ; i++) {
			StopFX(i);
		}

		IgnoreLayerMuting = false;
	}
	
	void Awake () {
		Checkpoint.Register(this);

		// Create our music parent object
		_audioObject = new GameObject("Music");
		_audioObject.transform.position = Vector3.left * 8f;

		// Create all our music sources and store them as references in our musicLayers array
		musicLayers = new MusicLayer[levelMusic.normal.Length + 2];
		for (int i = 0 ; i < levelMusic.normal.Length + 2 ; i++) {
			var source = _audioObject.AddComponent<AudioSource>();
			source.priority = i;
			if (i == 0) { // The first track is always the arena music
				musicLayers[i] = new MusicLayer(source, levelMusic.arena.neverPause);
				musicLayers[i].SetMusic(levelMusic.arena.clip, levelMusic.arena.introClip, levelMusic.arena.volume, true);
			} else if (i == 1) {
				musicLayers[i] = new MusicLayer(source, levelMusic.ambiance.neverPause);
				musicLayers[i].SetMusic(levelMusic.ambiance.clip, levelMusic.ambiance.introClip, levelMusic.ambiance.volume, true);
				musicLayers[i].Restart();
			} else {
				musicLayers[i] = new MusicLayer(source, levelMusic.normal[i - 2].neverPause);
				musicLayers[i].SetMusic(levelMusic.normal[i - 2].clip, levelMusic.normal[i - 2].introClip, levelMusic.normal[i - 2].volume, true);
			}
		}

		// Create the source for our sound fx
		fxLayers = new AudioSource[10];
		for (int i = 0; i < fxLayers.Length; i++) {
			fxLayers[i] = _audioObject.AddComponent<AudioSource>();
			fxLayers[i].spatialBlend = 0;
			fxLayers[i].priority = musicLayers.Length + i;
		}

		if (!Mute) {
			AudioListener.volume = 1f;
		}

		MinimumAudioPriority = musicLayers.Length + fxLayers.Length + 1;
	}

	/// <summary>
	/// Layer 2 is the first normal track, so this needs levelMusic.normal to hold at least one
	/// entry.
	/// </summary>
	void Start () {
		if (autoMusicStart) {
			musicLayers[2].Restart();
		}
	}
	
	void Update () {
		// The flags survive muting, so a fade that was running resumes once sound returns.
		if (Mute == false && (volFadeIn || volFadeOut)) {
			// Musics will be set based on volume and we dont want to take volume into account so we are updating the music without volume
			foreach (MusicLayer layer in musicLayers) {
				layer.Update(false);
			}
			
			// Uses real time rather than game time so the fade keeps moving while the game is
			// paused or time-scaled, and the clamp makes the equality checks below end the fade
			// exactly. A zero duration (the pause's fade-out) is done at once.
			volFadeElapsedTime = Mathf.Min(volFadeElapsedTime + Time.realtimeSinceStartup - lastTime, volFadeDuration);
			// The equality test avoids dividing zero by zero. With duration 2 and elapsed 0.5,
			// fade is 0.25, and fading in with volMin 0.2 gives 0.2 + 0.8 × 0.25 = 0.4.
			float fade = volFadeElapsedTime == volFadeDuration ? 1f : volFadeElapsedTime / volFadeDuration;
			if (volFadeIn) {
				AudioListener.volume = volMin + (1f - volMin) * fade;
				if (volFadeElapsedTime == volFadeDuration) { volFadeIn = false; }
			} else if (volFadeOut) {
				AudioListener.volume = 1f - (1f - volMin) * fade;
				if (volFadeElapsedTime == volFadeDuration) { volFadeOut = false; }
			}
		} else {
			foreach (MusicLayer layer in musicLayers) {
				layer.Update(true);
			}
		}

		// Saved every frame, fading or not, so the first fading frame measures only one frame of
		// real time.
		lastTime = Time.realtimeSinceStartup;
	}

	public void PlayFX(SoundEffect effect, int layer) {
		effect.Setup(FXLayer(layer), 0, true);
	}

	/// <summary>
	/// Uses the first idle source in array order; when all ten are playing, the effect is dropped
	/// without error.
	/// </summary>
	public void PlayFX(SoundEffect effect) {
		foreach (AudioSource fxLayer in fxLayers) {
			// Find an empty spot
			if (!fxLayer.isPlaying) {
				effect.Setup(fxLayer, 0, true);
				return;
			}
		}
	}

	public void StopFX (int layer) {
		FXLayer(layer).Stop();
	}


	public void SetFxLayerPitch (int layer, float pitch) {
		FXLayer(layer).pitch = pitch;
	}
	
	public void SetMusicPitch (float pitch) {
		// A missing or destroyed object tests false, so this method and the other guarded ones do
		// nothing before Awake or after teardown.
		if (!_audioObject) return;

		foreach (MusicLayer layer in musicLayers) {
			layer.SetPitch(pitch);
		}
	}

	public void SetMusicPitch (MusicLayerID layer, float value) {
		if (!_audioObject) return;

		musicLayers[(int)layer].SetPitch(value);
	}

	public void MusicPitchFadeOut (float duration) {
		if (!_audioObject) return;

		foreach (MusicLayer layer in musicLayers) {
			layer.PitchFadeOut(duration);
		}
	}

	public void MusicPitchFadeIn (float duration) {
		if (!_audioObject) return;

		foreach (MusicLayer layer in musicLayers) {
			layer.PitchFadeIn(duration);
		}
	}
	
	public void VolumeFade (MusicLayerID layer, float targetVolume, float duration) {
		if (!_audioObject) return;

		musicLayers[(int)layer].VolumeFade(targetVolume, duration);
	}

	public void VolumeFade (MusicLayerID layer, float duration) {
		if (!_audioObject) return;

		musicLayers[(int)layer].VolumeFade(duration);
	}

	public void VolumeFade (int layer, float targetVolume, float duration) {
		if (!_audioObject) return;

		musicLayers[layer].VolumeFade(targetVolume, duration);
	}

	public void VolumeFade (int layer, float duration) {
		if (!_audioObject) return;

		musicLayers[layer].VolumeFade(duration);
	}
	
	public float GetVolume (MusicLayerID layer) {
		if (!_audioObject) return 0f;

		return musicLayers[(int)layer].ReferenceVolume;
	}
	
	public void GlobalFadeOut (float duration, float minimum) {
		volMin = minimum;
		volFadeDuration = duration;
		// Starts the clock where the current volume already sits on the ramp. With volMin 0.2 and
		// volume 0.6, half the duration counts as elapsed, and Update's 1 − 0.8 × 0.5 gives 0.6
		// again, so the volume does not jump.
		volFadeElapsedTime = duration * (1f - (AudioListener.volume - volMin) / (1f - volMin));
		volFadeIn = false;
		volFadeOut = true;
	}
	
	public void GlobalFadeIn (float duration) {
		volFadeDuration = duration;
		// Reuses volMin from the last fade-out; at volume 0.2 with volMin 0.2, the fade starts
		// from zero elapsed time.
		volFadeElapsedTime = duration * ((AudioListener.volume - volMin) / (1f - volMin));
		volFadeOut = false;
		volFadeIn = true;
	}

	public void SetLayerConfig (MusicLayerID layer, float volume, bool loop) {
		if (!_audioObject) return;

		musicLayers[(int)layer].SetConfig(volume, loop);
	}

	public void SetLayerConfig (int layer, float volume, bool loop) {
		if (!_audioObject) return;

		musicLayers[layer].SetConfig(volume, loop);
	}

	/// <summary>
	/// Has no audio-object guard, so Awake must have run first.
	/// </summary>
	public void RestartLayer (int layer) {
		musicLayers[layer].Restart();
	}

	public void RestartLayer (MusicLayerID layer) {
		musicLayers[(int)layer].Restart();
	}

	public void StopLayer (MusicLayerID layer) {
		musicLayers[(int)layer].Stop();
	}

	public void OnCheckpoint (Checkpoint checkpoint) {
		// A checkpoint takes a hard save, unlike the soft save that MuteLayers makes.
		SaveLayers(false);
	}
	
	public void SaveLayers (bool soft = false) {
		if (!_audioObject) return;

		// Starts at 1, so the arena layer's state is never saved.
		for (int i = 1 ; i < musicLayers.Length ; i++) {
			musicLayers[i].Save(soft);
		}
	}

	public void MuteLayers (float fadeDuration) {
		if (IgnoreLayerMuting) return;

		// Soft-saves first so UnmuteLayers can restore the volumes that the loop then fades to
		// zero; layers 0 and 1 keep playing.
		SaveLayers(true);
		for (int i = 2 ; i < musicLayers.Length ; i++) {
			musicLayers[i].VolumeFade(0f, fadeDuration);
		}
	}

	public void UnmuteLayers (float fadeDuration) {
		if (IgnoreLayerMuting) return;

		for (int i = 2 ; i < musicLayers.Length ; i++) {
			musicLayers[i].Restore(fadeDuration, true);
		}
	}
}
