// Replacement for the HOTween tweening library (Holoville.HOTween): a small working tween engine written from src/'s calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
	/// <summary>
	/// Only these ten curves exist in this stub; HOTween's EaseType also has others, such as the
	/// expo, elastic, back and bounce eases, which code here cannot name.
	/// </summary>
	public enum EaseType { Linear, EaseInSine, EaseOutSine, EaseInOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic }
	public enum LoopType { Restart, Yoyo, Incremental }
	/// <summary>When a tween runs; all run in the one per-frame call, TimeScaleIndependentUpdate on unscaled time.</summary>
	public enum UpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }
	/// <summary>
	/// Only To exists, because this stub has no From tweens; HOTween also has HOTween.From and a
	/// From tween type.
	/// </summary>
	public enum TweenType { To }

	public static class HOTween
	{
		internal static readonly List<Tweener> tweens = new List<Tweener>();

		public static Tweener To(object target, float duration, TweenParms parms) { return Add(new Tweener(target, duration, parms, false, 0, 0)); }

		/// <summary>Shakes parms' properties around their start value by the Prop value x amplitude, decaying to rest at the end.</summary>
		public static Tweener Shake(object target, float duration, TweenParms parms, float amplitude = 0.1f, float period = 0.12f)
		{
			return Add(new Tweener(target, duration, parms, true, amplitude, period));
		}

		/// <summary>Restarts every live tween.</summary>
		public static void Restart() { foreach (Tweener t in tweens.ToArray()) t.Restart(); }

		static Tweener Add(Tweener t) { tweens.Add(t); return t; }

		internal static void Update(float dt, float unscaledDt)
		{
			foreach (Tweener t in tweens.ToArray())
			{
				if (t.destroyed) continue;
				try { t.Tick(t.updateType == UpdateType.TimeScaleIndependentUpdate ? unscaledDt : dt); }
				catch (Exception e) { Debug.LogException(e); t.Kill(); }
			}
		}

		internal static void Reset()
		{
			foreach (Tweener t in tweens) t.destroyed = true;
			tweens.Clear();
		}

		internal static float Ease(EaseType ease, float t)
		{
			const float pi = (float)Math.PI;
			switch (ease)
			{
				case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * pi / 2f);
				case EaseType.EaseOutSine: return (float)Math.Sin(t * pi / 2f);
				case EaseType.EaseInOutSine: return -((float)Math.Cos(pi * t) - 1f) / 2f;
				case EaseType.EaseInQuad: return t * t;
				case EaseType.EaseOutQuad: return 1f - (1f - t) * (1f - t);
				case EaseType.EaseInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
				case EaseType.EaseInCubic: return t * t * t;
				case EaseType.EaseOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
				case EaseType.EaseInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
				default: return t;
			}
		}
	}

	/// <summary>Settings for a tween: the properties to tween and its timing; each setter returns the parms for chaining.</summary>
	public class TweenParms
	{
		internal struct PropSpec { public string name; public object value; public bool relative; }
		internal readonly List<PropSpec> props = new List<PropSpec>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
		internal float delay, timeScale = 1f;
		internal bool autoKill = true;
		internal Action onComplete;

		public TweenParms Prop(string propName, object endValue) { return Prop(propName, endValue, false); }
		public TweenParms Prop(string propName, object endValue, bool isRelative)
		{
			props.Add(new PropSpec { name = propName, value = endValue, relative = isRelative });
			return this;
		}
		public TweenParms Ease(EaseType easeType) { ease = easeType; return this; }
		/// <summary>Loop count (-1 = infinite) and how each loop runs.</summary>
		public TweenParms Loops(int count, LoopType type = LoopType.Restart) { loops = count; loopType = type; return this; }
		public TweenParms UpdateType(UpdateType type) { updateType = type; return this; }
		public TweenParms Delay(float seconds) { delay = seconds; return this; }
		public TweenParms TimeScale(float scale) { timeScale = scale; return this; }
		public TweenParms AutoKill(bool active) { autoKill = active; return this; }
		/// <summary>
		/// Only OnComplete callbacks exist on these parms; HOTween's TweenParms also takes OnStart,
		/// OnUpdate and OnStepComplete callbacks, which this stub lacks.
		/// </summary>
		public TweenParms OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback == null ? null : new Action(callback); return this; }
		/// <summary>On completion, sends methodName to the GameObject (as GameObject.SendMessage).</summary>
		public TweenParms OnComplete(GameObject sendMessageTarget, string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			onComplete = () => { if (sendMessageTarget) sendMessageTarget.SendMessage(methodName, value, options); };
			return this;
		}
	}

	/// <summary>One running tween. Time is counted without the delay; GoTo takes a time across all loops.</summary>
	public class Tweener
	{
		enum Kind { Float, Vector2, Vector3, Color, Quaternion, Euler }
		class Prop
		{
			public string name; public Kind kind; public object value; public bool relative;
			public Func<object> get; public Action<object> set;
			public float[] start, end;
		}

		readonly object _target;
		readonly bool shake;
		readonly float shakeAmplitude, shakePeriod;
		readonly List<Prop> props = new List<Prop>();
		float _duration, _delay, delayElapsed, _fullElapsed;
		bool started, delayDone;
		Action onComplete;

		public int loops;
		public LoopType loopType;
		public EaseType easeType;
		internal UpdateType updateType;
		internal float timeScale;
		/// <summary>When true a tween that completes while playing is killed.</summary>
		public bool autoKillOnComplete;

		public float duration { get { return _duration; } }
		/// <summary>Duration of all loops (infinite when loops &lt; 0).</summary>
		public float fullDuration { get { return loops < 0 ? float.PositiveInfinity : _duration * LoopCount; } }
		/// <summary>Time within the current loop.</summary>
		public float elapsed { get; private set; }
		public bool isPaused { get; private set; }
		public bool isComplete { get; private set; }
		public bool destroyed { get; internal set; }

		int LoopCount { get { return loops == 0 ? 1 : loops; } }

		internal Tweener(object target, float duration, TweenParms parms, bool shake, float amplitude, float period)
		{
			_target = target;
			this.shake = shake;
			shakeAmplitude = amplitude;
			shakePeriod = period;
			Setup(duration, parms ?? new TweenParms());
		}

		void Setup(float duration, TweenParms p)
		{
			_duration = Math.Max(0f, duration);
			loops = p.loops; loopType = p.loopType; easeType = p.ease; updateType = p.updateType;
			_delay = p.delay; timeScale = p.timeScale; autoKillOnComplete = p.autoKill; onComplete = p.onComplete;
			props.Clear();
			foreach (TweenParms.PropSpec s in p.props)
			{
				Prop prop = Bind(s);
				if (prop != null) props.Add(prop);
			}
			started = false; isComplete = false; isPaused = false;
			_fullElapsed = 0; elapsed = 0;
			delayElapsed = 0; delayDone = _delay <= 0;
		}

		Prop Bind(TweenParms.PropSpec s)
		{
			if (_target == null) return null;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			Type memberType = null;
			Prop prop = new Prop { name = s.name, value = s.value, relative = s.relative };
			for (Type t = _target.GetType(); t != null && memberType == null; t = t.BaseType)
			{
				PropertyInfo pi = t.GetProperty(s.name, flags | BindingFlags.DeclaredOnly);
				if (pi != null && pi.CanRead && pi.CanWrite)
				{
					memberType = pi.PropertyType;
					prop.get = () => pi.GetValue(_target);
					prop.set = v => pi.SetValue(_target, v);
					break;
				}
				FieldInfo fi = t.GetField(s.name, flags | BindingFlags.DeclaredOnly);
				if (fi != null)
				{
					memberType = fi.FieldType;
					prop.get = () => fi.GetValue(_target);
					prop.set = v => fi.SetValue(_target, v);
				}
			}
			if (prop.value is PlugQuaternion plug) { prop.value = plug.endValue; prop.relative = plug.isRelative; }
			if (memberType == typeof(float)) prop.kind = Kind.Float;
			else if (memberType == typeof(Vector2)) prop.kind = Kind.Vector2;
			else if (memberType == typeof(Vector3)) prop.kind = Kind.Vector3;
			else if (memberType == typeof(Color)) prop.kind = Kind.Color;
			else if (memberType == typeof(Quaternion)) prop.kind = prop.value is Quaternion ? Kind.Quaternion : Kind.Euler;
			else
			{
				Debug.LogWarning("HOTween: " + _target.GetType().Name + " has no tweenable property or field \"" + s.name + "\"");
				return null;
			}
			return prop;
		}

		static float[] Split(object v, Kind kind)
		{
			switch (v)
			{
				case Vector3 a: return kind == Kind.Float ? new[] { a.x } : new[] { a.x, a.y, a.z };
				case Vector2 b: return kind == Kind.Float ? new[] { b.x } : new[] { b.x, b.y, 0f };
				case Color c: return new[] { c.r, c.g, c.b, c.a };
				case Quaternion q: return kind == Kind.Euler ? Split(q.eulerAngles, kind) : new[] { q.x, q.y, q.z, q.w };
				case IConvertible n: return new[] { Convert.ToSingle(n) };
				default: throw new ArgumentException("HOTween: cannot tween a value of type " + (v == null ? "null" : v.GetType().Name));
			}
		}

		static object Join(float[] a, Kind kind)
		{
			switch (kind)
			{
				case Kind.Float: return a[0];
				case Kind.Vector2: return new Vector2(a[0], a[1]);
				case Kind.Vector3: return new Vector3(a[0], a[1], a[2]);
				case Kind.Color: return new Color(a[0], a[1], a[2], a[3]);
				case Kind.Euler: return Quaternion.Euler(a[0], a[1], a[2]);
				default:
					float n = (float)Math.Sqrt(a[0] * a[0] + a[1] * a[1] + a[2] * a[2] + a[3] * a[3]);
					return n > 0 ? new Quaternion(a[0] / n, a[1] / n, a[2] / n, a[3] / n) : Quaternion.identity;
			}
		}

		bool TargetGone { get { return _target == null || (_target is UnityEngine.Object o && !o); } }

		// Reads the start values (once, when the tween first runs after its delay) and works out the end values.
		void Startup()
		{
			started = true;
			foreach (Prop p in props)
			{
				p.start = Split(p.get(), p.kind);
				float[] v = Split(p.value, p.kind);
				p.end = new float[p.start.Length];
				if (p.kind == Kind.Quaternion && p.relative && !shake)
					p.end = Split((Quaternion)Join(p.start, Kind.Quaternion) * (Quaternion)p.value, Kind.Quaternion);
				else
					for (int i = 0; i < p.end.Length; i++)
					{
						float vi = i < v.Length ? v[i] : 0f;
						p.end[i] = shake ? vi : p.relative ? p.start[i] + vi : vi;
					}
			}
		}

		// Applies the values for the current full elapsed time.
		void Render()
		{
			int loop; float local;
			if (_duration <= 0) { loop = loops < 0 ? 0 : LoopCount - 1; local = 0; }
			else
			{
				loop = (int)Math.Floor(_fullElapsed / _duration);
				local = _fullElapsed - loop * _duration;
				if (loops >= 0 && loop >= LoopCount) { loop = LoopCount - 1; local = _duration; }
			}
			elapsed = local;
			float frac = _duration <= 0 ? 1f : Math.Min(1f, local / _duration);
			if (loopType == LoopType.Yoyo && loop % 2 == 1) frac = 1f - frac;
			foreach (Prop p in props)
			{
				float[] a = new float[p.start.Length];
				if (shake)
				{
					float k = frac >= 1f || shakePeriod <= 0 ? 0f : shakeAmplitude * (1f - frac) * (float)Math.Sin(2 * Math.PI * local / shakePeriod);
					for (int i = 0; i < a.Length; i++) a[i] = p.kind == Kind.Quaternion ? p.start[i] : p.start[i] + p.end[i] * k;
				}
				else
				{
					float e = HOTween.Ease(easeType, frac);
					if (p.kind == Kind.Quaternion)
					{
						float dot = 0;
						for (int i = 0; i < 4; i++) dot += p.start[i] * p.end[i];
						for (int i = 0; i < 4; i++) a[i] = p.start[i] + ((dot < 0 ? -p.end[i] : p.end[i]) - p.start[i]) * e;
					}
					else
					{
						float inc = loopType == LoopType.Incremental ? loop : 0;
						for (int i = 0; i < a.Length; i++) a[i] = p.start[i] + (p.end[i] - p.start[i]) * (e + inc);
					}
				}
				p.set(Join(a, p.kind));
			}
		}

		void Finish(bool mayKill)
		{
			isComplete = true;
			if (onComplete != null)
			{
				try { onComplete(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			if (mayKill && autoKillOnComplete) Kill();
		}

		internal void Tick(float dt)
		{
			if (TargetGone) { Kill(); return; }
			if (isPaused || isComplete) return;
			dt *= timeScale;
			if (!delayDone)
			{
				delayElapsed += dt;
				if (delayElapsed < _delay) return;
				dt = delayElapsed - _delay;
				delayDone = true;
			}
			if (!started) Startup();
			_fullElapsed += dt;
			bool end = loops >= 0 && _fullElapsed >= fullDuration;
			if (end) _fullElapsed = fullDuration;
			Render();
			if (end) Finish(true);
		}

		public void Play() { if (!destroyed) isPaused = false; }
		public void Pause() { if (!destroyed) isPaused = true; }

		/// <summary>Back to the start (delay included) and plays.</summary>
		public void Restart() { Rewind(); if (!destroyed) isPaused = false; }

		/// <summary>Back to the start (delay included) and paused.</summary>
		public void Rewind()
		{
			if (destroyed) return;
			_fullElapsed = 0; delayElapsed = 0; delayDone = _delay <= 0;
			isComplete = false; isPaused = true;
			if (started && !TargetGone) Render();
		}

		/// <summary>Jumps to the end (not for infinite loops), calls OnComplete and kills it if autoKillOnComplete.</summary>
		public void Complete()
		{
			if (destroyed || loops < 0) return;
			if (TargetGone) { Kill(); return; }
			if (!started) { delayDone = true; Startup(); }
			_fullElapsed = fullDuration;
			Render();
			if (!isComplete) Finish(true);
			else if (autoKillOnComplete) Kill();
		}

		public void Kill()
		{
			destroyed = true;
			HOTween.tweens.Remove(this);
		}

		/// <summary>Goes to a time across all loops, keeping the play/pause state; true when that is the end.</summary>
		public bool GoTo(float time) { return GoTo(time, false); }
		public bool GoToAndPlay(float time) { return GoTo(time, true); }

		bool GoTo(float time, bool play)
		{
			if (destroyed) return false;
			if (TargetGone) { Kill(); return false; }
			delayDone = true;
			if (!started) Startup();
			_fullElapsed = Math.Max(0f, Math.Min(time, fullDuration));
			Render();
			if (play) isPaused = false;
			if (loops >= 0 && _fullElapsed >= fullDuration) { if (!isComplete) Finish(false); }
			else isComplete = false;
			return isComplete;
		}

		/// <summary>Starts over on the same target with a new duration and parms: start values are read again, and it plays.</summary>
		public void ResetAndChangeParms(TweenType tweenType, float newDuration, TweenParms newParms)
		{
			// The tweenType argument is ignored here and the tween always restarts as a To tween,
			// whereas HOTween resets it as the type it is given.
			Setup(newDuration, newParms ?? new TweenParms());
			if (destroyed) { destroyed = false; HOTween.tweens.Add(this); }
		}
	}
}

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Plugins
{
	/// <summary>Tweens a Quaternion property through euler angles (so a turn past 180 degrees keeps its way round).</summary>
	public class PlugQuaternion
	{
		internal readonly Vector3 endValue;
		internal readonly bool isRelative;
		public PlugQuaternion(Vector3 endValue, bool isRelative = false) { this.endValue = endValue; this.isRelative = isRelative; }
	}
}
