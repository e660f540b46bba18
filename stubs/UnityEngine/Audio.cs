// Stand-in for the Unity engine (UnityEngine): AudioSource, AudioClip, AudioListener. Nothing is heard; a source keeps
// what is set on it and times its playback in real (unscaled) time as Unity's audio does: isPlaying is true from
// Play until the clip's length / |pitch| has passed from the start position (for ever when looping), false after
// Stop or Pause, and while the source is disabled. The host makes a silent clip with AudioClip.Create(name,
// lengthSamples, channels, frequency, stream): its length is lengthSamples / frequency seconds. Enabling: a source
// stops when it or its object is disabled, and plays again on re-enable when playOnAwake (true by default) and it has
// a clip; on its first enable it plays by itself only when copied from a prefab asset, so the host calls Play() for
// a scene source that should play on awake (a source added at run time has no clip yet when Unity enables it).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public sealed class AudioClip : Object
	{
		[SerializeField] float seconds;

		AudioClip() { }

		public float length { get { return seconds; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, seconds = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public class AudioListener : Behaviour
	{
		static float listenerVolume = 1f;
		public static float volume { get { return listenerVolume; } set { listenerVolume = value; } }
	}

	public class AudioSource : Behaviour
	{
		static readonly List<AudioSource> all = new List<AudioSource>();

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public int priority = 128;
		public float spatialBlend;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float dopplerLevel = 1f;
		public float spread;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		[SerializeField] float pitchValue = 1f;
		[SerializeField] bool fromAsset;

		// Playback: while playing, the clip position is `position` at unscaled time `since`, advancing at |pitch|.
		[NonSerialized] bool playing, paused, wasLive, seen, seek;
		[NonSerialized] double position, since, seekTo, oneShotsUntil;

		public AudioSource()
		{
			fromAsset = Engine.BuildingAssets;
			all.Add(this);
		}

		static double Now { get { return Time.unscaledTime; } }
		float Length { get { return clip ? clip.length : 0f; } }

		public float pitch
		{
			get { return pitchValue; }
			set { if (playing && !paused) { position = Position(); since = Now; } pitchValue = value; }
		}

		public bool isPlaying
		{
			get
			{
				Sync();
				return (playing && !paused && !Ended()) || oneShotsUntil > Now;
			}
		}

		public float time
		{
			get
			{
				Sync();
				if (playing && !Ended()) return (float)Position();
				return (float)(seek ? seekTo : 0);
			}
			set
			{
				seek = true;
				seekTo = value;
				if (playing && !paused) { position = value; since = Now; }
			}
		}

		public void Play()
		{
			Sync();
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			Begin();
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Sync();
			if (!clip || !isActiveAndEnabled) return;
			oneShotsUntil = Math.Max(oneShotsUntil, Now + clip.length / Math.Abs(pitchValue));
		}

		public void Stop()
		{
			Sync();
			Halt();
		}

		public void Pause()
		{
			Sync();
			if (!playing || paused || Ended()) return;
			position = Position();
			paused = true;
		}

		void Begin()
		{
			if (!clip) return;
			playing = true;
			paused = false;
			position = seek ? Math.Max(0, Math.Min(seekTo, Length)) : 0;
			since = Now;
			seek = false;
		}

		void Halt()
		{
			playing = paused = seek = false;
			position = seekTo = 0;
			oneShotsUntil = 0;
		}

		double Position()
		{
			if (paused) return position;
			double p = position + (Now - since) * Math.Abs(pitchValue);
			if (loop && Length > 0) return p % Length;
			return Math.Min(p, Length);
		}

		bool Ended()
		{
			if (!playing || paused || loop || !clip) return !playing || !clip;
			if (position + (Now - since) * Math.Abs(pitchValue) < Length - 1e-6) return false;
			playing = false;
			return true;
		}

		// Follows the source being enabled and disabled (at each use and once a frame).
		void Sync()
		{
			if (owner == null || destroyed) return;
			bool live = isActiveAndEnabled && !gameObject.IsAsset;
			if (live && !wasLive)
			{
				if ((seen || fromAsset) && playOnAwake && clip) Begin();
				seen = true;
			}
			else if (!live && wasLive) Halt();
			wasLive = live;
		}

		internal static void UpdateAll()
		{
			all.RemoveAll(s => s.destroyed);
			foreach (AudioSource s in all.ToArray()) s.Sync();
		}
	}
}
