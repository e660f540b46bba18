// Stand-in for the Unity engine (UnityEngine): ParticleSystem with its emission module and MinMaxCurve. No particle is
// simulated; the system keeps what is set on it and times its playback in game time:
// isPlaying is true from Play until duration + startLifetime have passed (for ever when looping), false after Stop
// and after Simulate (which, as Unity, fast-forwards from the start and leaves the system paused). A system plays by
// itself when its object first becomes active (and again on each re-activation) when playOnAwake; it stops when its
// object is deactivated. The module structs are views on the system, so `var em = ps.emission; em.enabled = false;`
// changes the system. Play/Stop/Clear/Simulate act on the child systems too unless withChildren is false.
// Unity's defaults: duration 5, loop, lifetime 5, speed 5, size 1, white, emission on at rate 10.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			float min, max;

			public MinMaxCurve(float constant) { min = max = constant; }

			public float constantMin { get { return min; } set { min = value; } }
			public float constantMax { get { return max; } set { max = value; } }
			public float constant { get { return max; } set { min = max = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem system;

			internal EmissionModule(ParticleSystem system) { this.system = system; }

			public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
			public MinMaxCurve rate { get { return system.emissionRate; } set { system.emissionRate = value; } }
		}

		static readonly List<ParticleSystem> all = new List<ParticleSystem>();

		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		public float startLifetime = 5f;
		public float startSpeed = 5f;
		public float startSize = 1f;
		public float startRotation;
		public Color startColor = Color.white;
		[SerializeField] bool emissionEnabled = true;
		[SerializeField] MinMaxCurve emissionRate = new MinMaxCurve(10f);

		// Playback: `elapsed` seconds of the system's time at game time `since`; it advances only while running.
		[NonSerialized] bool running, paused, wasLive;
		[NonSerialized] double elapsed, since;

		public ParticleSystem() { all.Add(this); }

		public EmissionModule emission { get { return new EmissionModule(this); } }

		public bool isPlaying { get { Sync(); return running && !paused && (loop || Elapsed() < duration + startLifetime); } }

		public float time
		{
			get
			{
				Sync();
				double t = Elapsed();
				return (float)(loop && duration > 0 ? t % duration : Math.Min(t, duration));
			}
			set { elapsed = value; since = Time.time; }
		}

		public void Play(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) ps.PlaySelf(); }
		public void Stop(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) { ps.Sync(); ps.running = ps.paused = false; } }
		public void Clear(bool withChildren = true) { foreach (ParticleSystem ps in Systems(withChildren)) ps.Sync(); }
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (ParticleSystem ps in Systems(withChildren))
			{
				ps.Sync();
				ps.elapsed = (restart ? 0 : ps.Elapsed()) + t;
				ps.since = Time.time;
				ps.running = ps.paused = true;
			}
		}

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		void PlaySelf()
		{
			Sync();
			if (running && paused) { paused = false; since = Time.time; return; }
			if (running && (loop || Elapsed() < duration + startLifetime)) return;
			Restart();
		}

		void Restart()
		{
			running = true;
			paused = false;
			elapsed = 0;
			since = Time.time;
		}

		double Elapsed() { return running && !paused ? elapsed + (Time.time - since) : elapsed; }

		// Follows the object being activated and deactivated (at each use and once a frame).
		void Sync()
		{
			if (owner == null || destroyed) return;
			bool live = gameObject.activeInHierarchy && !gameObject.IsAsset;
			if (live && !wasLive && playOnAwake) Restart();
			else if (!live && wasLive) running = paused = false;
			wasLive = live;
		}

		internal static void UpdateAll()
		{
			all.RemoveAll(p => p.destroyed);
			foreach (ParticleSystem p in all.ToArray()) p.Sync();
		}
	}
}
