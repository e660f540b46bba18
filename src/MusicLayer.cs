using UnityEngine;

/// <summary>
/// Wraps one AudioSource with timed pitch and volume fades, an optional intro clip played once
/// before the looping main clip, and two saved states (normal and soft).
/// </summary>
public class MusicLayer {
	//=================================
	// protected
	private AudioSource audio;
	private bool neverPause;

	private float  pitchFadeElapsedTime = 0			; // Time passed since the fade started.
	private float  pitchFadeDuration    = 0			; // How long the fade will take.
	private bool   pitchFadeIn          = false		; // Set to true during fade-in and false the rest of the time
	private bool   pitchFadeOut         = false		; // Set to true during fade-out and false the rest of the time

	private float  volFadeElapsedTime	= 0			; // Time passed since the fade started.
	private float  volFadeDuration		= 0			; // How long the fade will take.
	private bool   volFadeIn			= false		; // Set to true during fade-in and false the rest of the time
	private bool   volFadeOut			= false		; // Set to true during fade-out and false the rest of the time

	private float  previousVolume		= 0			; // Volume before starting the fade, need it for the interpolation

	private float  referenceVol			= 0			; // volume to reach

	//===================
	// audio
	private AudioClip mainClip = null;
	private AudioClip introClip = null;
	private bool playingIntro = false;

	//===================
	// Stored config
	private	bool  lastWasPlaying		= false			;
	private float lastVolume			= 0				;
	private bool  lastWasLooping		= false			;
	private bool  lastWasPlaying_soft	= false			;
	private float lastVolume_soft		= 0				;
	private bool  lastWasLooping_soft	= false			;

	//===================
	// access

	public MusicLayer (AudioSource source, bool noPause) {
		audio = source;
		referenceVol = Audio.volume;
		Audio.volume = 0.0f;
		neverPause = noPause;
	}

	public AudioSource Audio {
		get {
			return (audio);
		}
	}

	public bool  FadingPitch {
		get {
			return (pitchFadeIn || pitchFadeOut);
		}
	}

	public bool PitchFadingIn {
		get {
			return (pitchFadeIn);
		}
	}

	public bool PitchFadingOut {
		get {
			return (pitchFadeOut);
		}
	}

	public float  Pitch {
		get {
			return (Audio.pitch);
		}
	}

	public bool  VolFading {
		get {
			return (volFadeIn || volFadeOut);
		}
	}

	public bool  VolFadingIn {
		get {
			return (volFadeIn);
		}
	}

	public bool  VolFadingOut {
		get {
			return (volFadeOut);
		}
	}

	public float  ReferenceVolume {
		get {
			return (referenceVol);
		}
	}

	//==================
	// public functions

	public void SetMusic (AudioClip main, AudioClip intro, float volume, bool loop) {
		mainClip = main;
		introClip = intro;
		// With an intro clip the source must not loop, or the intro would never end and hand over
		// to the main clip.
		SetConfig(volume, intro ? false : loop);
		Audio.clip = intro ? introClip : mainClip;
	}

	public void SetConfig (float volume, bool loop) {
		referenceVol = volume;
		Audio.volume = volume;
		volFadeOut = false;
		volFadeIn = false;
		Audio.loop = loop;
	}

	public void Update (bool updateFades) {
		// The intro has ended once the source stops playing, unless it was paused at silence, so the
		// main clip takes over, looping, and both saved states record looping so a restore keeps it.
		if (playingIntro && !Audio.isPlaying && (Audio.volume != 0 || neverPause)) {
			Audio.clip = mainClip;
			Audio.loop = true;
			lastWasLooping_soft = true; lastWasLooping = true;
			Play();
		}

		if (!updateFades)
			return;

		//===================
		// Pitch
		if (pitchFadeIn || pitchFadeOut)
			pitchFadeElapsedTime = Mathf.Min(pitchFadeElapsedTime + Time.deltaTime, pitchFadeDuration);

		// Pitch ramps linearly: a 2 s fade-in at 0.5 s elapsed gives pitch 0.25, and a fade-out at
		// that point gives 0.75.
		if (pitchFadeIn) {
			Audio.pitch = pitchFadeElapsedTime == pitchFadeDuration ? 1 : pitchFadeElapsedTime / pitchFadeDuration;
			// The exact equality holds because elapsed time is clamped to the duration above.
			if (pitchFadeElapsedTime == pitchFadeDuration)
				pitchFadeIn = false;
		} else if (pitchFadeOut) {
			Audio.pitch = pitchFadeElapsedTime == pitchFadeDuration ? 0 : 1 - pitchFadeElapsedTime / pitchFadeDuration;
			if (pitchFadeElapsedTime == pitchFadeDuration)
				pitchFadeOut = false;
		}

		//===================
		// Volume
		if(volFadeIn || volFadeOut) {
			volFadeElapsedTime = Mathf.Min(volFadeElapsedTime + Time.deltaTime, volFadeDuration);
			// Interpolates from the volume captured when the fade began: from 0.2 to 0.8 over 2 s,
			// 1 s in gives 0.5.
			Audio.volume = Mathf.Lerp(previousVolume, referenceVol, (volFadeElapsedTime / volFadeDuration));

			if(volFadeElapsedTime == volFadeDuration) {
				volFadeIn = false;
				volFadeOut = false;
				// Reaching silence pauses the source unless it is marked never to pause.
				if (Audio.volume == 0) {
					if (!neverPause)
						Audio.Pause();
				}
			}
		}
	}

	public void PitchFadeOut (float duration) {
		if (!Audio.clip)
			return;
		pitchFadeDuration = duration;
		pitchFadeElapsedTime = 0;
		pitchFadeIn = false;
		pitchFadeOut = true;
	}

	public void PitchFadeIn (float duration) {
		if (!Audio.clip)
			return;
		pitchFadeDuration = duration;
		pitchFadeElapsedTime = 0;
		pitchFadeOut = false;
		pitchFadeIn = true;
	}

	public void VolumeFade (float targetVolume, float duration) {
		if (!Audio.clip)
			return;
		referenceVol = targetVolume;
		VolumeFade(duration);
	}

	public void VolumeFade (float duration) {
		if (!Audio.clip)
			return;

		// The direction of the fade comes from comparing the target with the current volume; equal
		// values apply it at once and start playback if it is audible.
		if (referenceVol < Audio.volume) {
			VolFadeOut(duration);
		} else if (referenceVol > Audio.volume) {
			VolFadeIn(duration);
		} else { // reference == current
			SetVolume(referenceVol);
			if (referenceVol != 0 && !Audio.isPlaying)
				Play();
		}
	}

	private void VolFadeOut (float duration) {
		// A stopped source fading to silence is left alone; otherwise it is started so the fade
		// can be heard.
		if (!Audio.isPlaying) {
			if (referenceVol == 0)
				return;
			Play();
		}
		// A zero duration sets the volume at once, which also avoids dividing by zero in Update.
		if (duration == 0) {
			SetVolume(referenceVol); // Set the final volume instantaneously
		} else {
			previousVolume = Audio.volume;
			volFadeDuration = duration;
			volFadeElapsedTime = 0;
			volFadeOut = true;
		}
		volFadeIn = false;
	}

	private void VolFadeIn (float duration) {
		if (!Audio.isPlaying)
			Play();
		if (duration == 0) {
			SetVolume(referenceVol); // Set the final volume instantaneously
		} else {
			previousVolume = Audio.volume;
			volFadeDuration = duration;
			volFadeElapsedTime = 0;
			volFadeIn = true;
		}
		volFadeOut = false;
	}

	public void  SetVolume (float value) {
		if (!Audio.clip)
			return;
		Audio.volume = value;
		if (Audio.volume == 0 && !neverPause) {
			Audio.Pause();
		}
	}

	public void SetLoop (bool value) {
		if (!Audio.clip)
			return;
		Audio.loop = value;
	}

	public void SetPitch (float value) {
		if (!Audio.clip)
			return;
		Audio.pitch = value;
	}

	public bool IsPlaying () {
		// A source playing at target volume 0 counts as not playing, so Save records a silenced
		// layer as stopped.
		return (Audio.isPlaying && referenceVol != 0);
	}

	public void  Save (bool soft) {
		if (soft) {
			lastWasPlaying_soft = IsPlaying();
			lastVolume_soft = referenceVol;
			lastWasLooping_soft = Audio.loop;
		} else {
			lastWasPlaying = IsPlaying();
			lastVolume = referenceVol;
			lastWasLooping = Audio.loop;
		}
	}

	/// <summary>
	/// Any running fade is cancelled first so the restored target is not overwritten by an old
	/// fade.
	/// </summary>
	public void  Restore (float fadeDuration, bool soft) {
		pitchFadeIn = false;
		pitchFadeOut = false;
		volFadeIn = false;
		volFadeOut = false;

		if (soft) {
			Audio.loop = lastWasLooping_soft;
			referenceVol = lastVolume_soft;
			if (!Audio.clip)
				return;
			if (lastWasPlaying_soft) {
				VolumeFade(fadeDuration);
				if (!Audio.isPlaying)
					Play();
			} else {
				// Layers that never pause are muted rather than stopped, so they keep their
				// playback position.
				if (neverPause)
					Audio.volume = 0;
				else
					Stop();
			}
		} else {
			Audio.loop = lastWasLooping;
			referenceVol = lastVolume;
			if (!Audio.clip)
				return;
			if (lastWasPlaying) {
				VolumeFade(fadeDuration);
				if (!Audio.isPlaying)
					Play();
			} else  {
				if (neverPause)
					Audio.volume = 0;
				else
					Stop();
			}
		}
	}

	public void Play () {
		// Records whether the intro is the current clip so Update knows when to switch to the main
		// clip.
		playingIntro = Audio.clip == introClip;
		Audio.Play();
	}

	public void Stop () {
		playingIntro = false;
		Audio.Stop();
	}

	public void Restart () {
		// Restarting goes back to the intro when one exists, again without looping.
		Audio.time = 0;
		if (introClip != null) {
			Audio.clip = introClip;
			Audio.loop = false;
		}
		Play();
	}
}
