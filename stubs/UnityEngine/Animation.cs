// Stand-in for the Unity engine (UnityEngine): Animator, AnimationClip, AnimationEvent, AnimatorStateInfo and their
// enums. The controller asset is not modelled: a state is a name, parameters are a name -> value table, nothing is
// blended or posed. How the host attaches clips and events: Engine.Animate(animator, defaultState, clips) sets the
// Animator's clips (a plain stand-in for runtimeAnimatorController.animationClips); the clip named like a
// state is that state's motion, timing it (a state without a clip lasts 1 s) and carrying its AnimationEvents.
// `defaultState` (the controller's default state) is entered when the Animator first runs and again each time it is
// re-enabled or its object re-activated, unless Play was called meanwhile. Entering a state: Play/CrossFade(name)
// (at once, no blend; Play of the current state without a normalizedTime keeps it running, as Unity);
// SetTrigger(name) enters the clip named like the trigger if there is one (the trigger is then consumed, else it
// stays set); SetBool(name, true) enters the clip named like the bool if there is one and it is not current, and
// SetBool(name, false) in that state goes back to the default state.
// Each frame (Animator.UpdateAll, after Update and coroutines) a live Animator advances each layer's state by the
// scaled delta times speed and sends every event whose time it has reached
// to all MonoBehaviours of its object, with the parameter that the method takes (string, float, int, enum from
// intParameter, Object, or the AnimationEvent); a looping clip fires its events again each loop. cullingMode is kept
// as data (nothing is ever off screen here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public sealed class AnimationEvent
	{
		public string functionName = "";
		public float time;
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
	}

	public sealed class AnimationClip : Object
	{
		[SerializeField] List<AnimationEvent> eventList = new List<AnimationEvent>();

		/// <summary>Seconds. Settable here (Unity derives it from the curves).</summary>
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Default;

		public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
		public AnimationEvent[] events
		{
			get { return eventList.ToArray(); }
			set { eventList = value == null ? new List<AnimationEvent>() : value.ToList(); }
		}
		public void AddEvent(AnimationEvent evt) { if (evt != null) eventList.Add(evt); }
		internal List<AnimationEvent> EventList { get { return eventList; } }
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal float stateLength, stateTime;
		internal bool looping;

		public bool IsName(string name) { return stateName != null && (name == stateName || name.EndsWith("." + stateName)); }
		public float normalizedTime { get { return stateLength > 0 ? stateTime / stateLength : 0; } }
		public float length { get { return stateLength; } }
		public bool loop { get { return looping; } }
	}

	public class Animator : Behaviour
	{
		sealed class State
		{
			public string name;
			public AnimationClip clip;
			public double time;
			public bool started;
			public float Length { get { return clip ? clip.length : 1f; } }
			public bool Loops { get { return clip && clip.isLooping && clip.length > 0; } }
		}

		static readonly List<Animator> all = new List<Animator>();

		/// <summary>The clips of this Animator's controller: a clip named like a state is that state's motion.</summary>
		internal List<AnimationClip> clips = new List<AnimationClip>();
		/// <summary>The state entered when the Animator starts running (and when re-enabled); empty for none.</summary>
		internal string defaultState = "";
		public float speed = 1f;
		public AnimatorCullingMode cullingMode = AnimatorCullingMode.AlwaysAnimate;

		[NonSerialized] Dictionary<int, State> layers = new Dictionary<int, State>();
		[NonSerialized] Dictionary<int, float> weights = new Dictionary<int, float>();
		[NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
		[NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();
		[NonSerialized] bool wasLive, played;

		public Animator() { all.Add(this); }

		// ---- states ----

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			int index = layer < 0 ? 0 : layer;
			played = true;
			if (float.IsNegativeInfinity(normalizedTime) && layers.TryGetValue(index, out State current) && current.name == stateName) return;
			Enter(index, stateName, float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime);
		}
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTimeOffset);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!layers.TryGetValue(layerIndex, out State s)) return new AnimatorStateInfo { stateLength = 1f };
			return new AnimatorStateInfo { stateName = s.name, stateLength = s.Length, stateTime = (float)s.time, looping = s.Loops };
		}

		public void SetLayerWeight(int layerIndex, float weight) { weights[layerIndex] = weight; }
		public float GetLayerWeight(int layerIndex) { return weights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f; }

		internal string StateName { get { return layers.TryGetValue(0, out State s) ? s.name : ""; } }

		AnimationClip Clip(string name) { return clips.FirstOrDefault(c => c && c.name == name); }

		void Enter(int layer, string stateName, float normalizedTime)
		{
			State s = new State { name = stateName, clip = Clip(stateName) };
			s.time = normalizedTime * s.Length;
			layers[layer] = s;
		}

		// ---- parameters ----

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
			bool current = layers.TryGetValue(0, out State s) && s.name == name;
			if (value && Clip(name) && !current) { played = true; Enter(0, name, 0); }
			else if (!value && current && !string.IsNullOrEmpty(defaultState)) Enter(0, defaultState, 0);
		}
		public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }
		public void SetTrigger(string name)
		{
			bools[name] = true;
			if (Clip(name)) { bools[name] = false; played = true; Enter(0, name, 0); }
		}
		public void ResetTrigger(string name) { bools[name] = false; }

		// ---- the frame ----

		internal static void UpdateAll(float dt)
		{
			all.RemoveAll(a => a.destroyed);
			foreach (Animator a in all.ToList())
				if (!a.destroyed && a.owner != null && !a.gameObject.IsAsset) a.Tick(dt);
		}

		void Tick(float dt)
		{
			if (!enabled || !gameObject.activeInHierarchy) { wasLive = false; return; }
			if (!wasLive && !played && !string.IsNullOrEmpty(defaultState)) Enter(0, defaultState, 0);
			wasLive = true;
			played = false;
			float step = dt * speed;
			foreach (int layer in layers.Keys.OrderBy(k => k).ToList()) Advance(layer, step);
		}

		void Advance(int layer, float step)
		{
			State s = layers[layer];
			double from = s.time, to = s.time + step;
			bool first = !s.started;
			s.started = true;
			s.time = to;
			if (!s.clip || (step <= 0 && !first)) return;
			double len = s.clip.length;
			List<KeyValuePair<double, AnimationEvent>> due = new List<KeyValuePair<double, AnimationEvent>>();
			foreach (AnimationEvent ev in s.clip.EventList)
			{
				long k0 = s.Loops ? (long)Math.Floor((from - 1e-6) / len) : 0, k1 = s.Loops ? (long)Math.Floor((to + 1e-6) / len) : 0;
				for (long k = k0; k <= k1; k++)
				{
					double at = k * (s.Loops ? len : 0) + ev.time;
					if ((at > from + 1e-6 || (first && at >= from - 1e-6)) && at <= to + 1e-6) due.Add(new KeyValuePair<double, AnimationEvent>(at, ev));
				}
			}
			foreach (KeyValuePair<double, AnimationEvent> d in due.OrderBy(d => d.Key))
			{
				if (destroyed || !enabled || !gameObject.activeInHierarchy || layers[layer] != s) return;
				Fire(s.clip, d.Value);
			}
		}

		void Fire(AnimationClip clip, AnimationEvent ev)
		{
			bool received = false;
			foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
			{
				if (!mb) continue;
				MethodInfo m = Engine.FindMethod(mb.GetType(), ev.functionName);
				if (m == null) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				Engine.Send(mb, ev.functionName, ps.Length == 0 ? null : Argument(ev, ps[0].ParameterType), true);
			}
			if (!received && ev.messageOptions == SendMessageOptions.RequireReceiver)
				Debug.LogError("'" + gameObject.name + "' AnimationEvent '" + ev.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
		}

		static object Argument(AnimationEvent ev, Type type)
		{
			if (type == typeof(AnimationEvent)) return ev;
			if (type == typeof(string)) return ev.stringParameter;
			if (type == typeof(float)) return ev.floatParameter;
			if (type == typeof(int)) return ev.intParameter;
			if (type.IsEnum) return Enum.ToObject(type, ev.intParameter);
			if (typeof(Object).IsAssignableFrom(type)) return type.IsInstanceOfType(ev.objectReferenceParameter) ? ev.objectReferenceParameter : null;
			return null;
		}
	}
}
