// Stand-in for the Unity engine (UnityEngine): the frame, scenes and time. `Engine` is not Unity's: it is what the
// host and the tests drive (build list, frame stepping, input feed, assets, logged errors). Time, Debug, Application
// and SceneManager keep Unity's names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameTime = 1f / 60f;

		static readonly List<KeyValuePair<string, Action>> buildList = new List<KeyValuePair<string, Action>>();
		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static bool deferAwake, quitRequested;
		static int pendingScene = -1;
		static double fixedBacklog;

		internal static double time, unscaledTime, levelTime;
		internal static float timeScale = 1, deltaTime;
		internal static int frameCount, activeScene = -1;

		/// <summary>Every exception logged through Debug.LogException, as Unity's console shows them.</summary>
		public static readonly List<string> Errors = new List<string>();
		/// <summary>Every line the engine logged (Debug.Log and the rest).</summary>
		public static readonly List<string> LogLines = new List<string>();
		/// <summary>Where log lines go as they are written (the host prints them).</summary>
		public static Action<string> LogOutput;
		/// <summary>True while BuildAssets runs: the GameObjects made then are prefab assets (no messages, not found).</summary>
		public static bool BuildingAssets { get; private set; }
		public static bool HasQuit { get; private set; }
		/// <summary>The project's script execution order: a script with a lower number gets Start and its updates first
		/// (scripts not listed: 0).</summary>
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		/// <summary>Adds a scene to the build list; its builder makes the scene's objects when it loads.</summary>
		public static void AddScene(string name, Action build) { buildList.Add(new KeyValuePair<string, Action>(name, build)); }
		public static int SceneCount { get { return buildList.Count; } }
		internal static string SceneName(int index) { return index >= 0 && index < buildList.Count ? buildList[index].Key : ""; }
		public static int SceneIndex(string name) { return buildList.FindIndex(s => s.Key == name); }

		/// <summary>Gives an Animator its controller: the state it starts in and the clips (with events) of its states.</summary>
		public static void Animate(Animator animator, string defaultState, params AnimationClip[] clips)
		{
			animator.defaultState = defaultState;
			animator.clips.AddRange(clips);
		}
		/// <summary>The state an Animator's base layer is in (the one last played or entered).</summary>
		public static string StateOf(Animator animator) { return animator.StateName; }

		public static void BuildAssets(Action build)
		{
			bool was = BuildingAssets;
			BuildingAssets = true;
			try { build(); } finally { BuildingAssets = was; }
		}

		/// <summary>Forgets every object, scene, input and error: a fresh engine for the next run or test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in gameObjects.ToList()) Kill(go, false);
			gameObjects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear(); buildList.Clear();
			Errors.Clear(); LogLines.Clear(); ExecutionOrder.Clear();
			time = unscaledTime = levelTime = fixedBacklog = 0;
			timeScale = 1; deltaTime = 0; frameCount = 0; activeScene = -1; pendingScene = -1;
			quitRequested = HasQuit = false;
			Input.Clear();
			Screen.SetSize(1920, 1080);
			PlayerPrefs.Reset();
			Physics.Reset();
			Holoville.HOTween.HOTween.Reset();
			AudioListener.volume = 1;
		}

		/// <summary>Loads a build-list scene at once (the player's boot, or a test's start).</summary>
		public static void LoadScene(int index)
		{
			foreach (GameObject go in gameObjects.Where(g => !g.destroyed && g.transform.parent == null && !g.keepOnLoad).ToList()) Kill(go, true);
			activeScene = index;
			levelTime = 0;
			deferAwake = true;
			try { buildList[index].Value(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { deferAwake = false; }
			FlushAwake();
		}
		public static void LoadScene(string name) { LoadScene(SceneIndex(name)); }
		internal static void RequestScene(int index)
		{
			if (index < 0 || index >= buildList.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded"); return; }
			pendingScene = index;
		}

		public static void Step(int frames = 1) { for (int i = 0; i < frames && !HasQuit; i++) Frame(); }

		static void Frame()
		{
			FlushAwake();
			frameCount++;
			Input.NextFrame();
			deltaTime = FrameTime * timeScale;
			time += deltaTime; levelTime += deltaTime; unscaledTime += FrameTime;

			// Objects made during Start get their Start in this frame too; each next one in the script execution order.
			for (MonoBehaviour mb; (mb = Live(false).FirstOrDefault(b => !b.started)) != null; FlushAwake()) { mb.started = true; Send(mb, "Start", null, false); }

			fixedBacklog += deltaTime;
			// Each fixed step here is one FrameTime (1/60 s) long. At time scale 1, exactly one
			// FixedUpdate and physics step runs per frame, and none run while timeScale is 0. At
			// 0.5, the backlog grows by 1/120 s a frame, so a step runs every second frame. Unity
			// sets its fixed step apart through Time.fixedDeltaTime, 0.02 s by default, which this
			// stub's Time does not have.
			while (timeScale > 0 && fixedBacklog >= FrameTime - 1e-7)
			{
				fixedBacklog -= FrameTime;
				float frameDelta = deltaTime;
				deltaTime = FrameTime;
				foreach (MonoBehaviour mb in Live(true)) Send(mb, "FixedUpdate", null, false);
				Physics.Simulate(FrameTime);
				RunCoroutines(c => c.waitFor is WaitForFixedUpdate);
				deltaTime = frameDelta;
			}

			foreach (MonoBehaviour mb in Live(true)) Send(mb, "Update", null, false);
			RunCoroutines(Resumes);
			AudioSource.UpdateAll();
			ParticleSystem.UpdateAll();
			Animator.UpdateAll(deltaTime);
			Holoville.HOTween.HOTween.Update(deltaTime, FrameTime);
			foreach (MonoBehaviour mb in Live(true)) Send(mb, "LateUpdate", null, false);
			RunCoroutines(c => c.waitFor is WaitForEndOfFrame);

			foreach (KeyValuePair<Object, double> d in destroys.Where(d => d.Value <= time + 1e-7).ToList())
			{
				destroys.Remove(d);
				if (d.Key) DestroyNow(d.Key);
			}
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			if (pendingScene >= 0) { int scene = pendingScene; pendingScene = -1; LoadScene(scene); }
			if (quitRequested) Quit();
		}

		/// <summary>Ends the run as Unity does on quit: OnApplicationQuit everywhere, then the prefs are saved.</summary>
		public static void Quit()
		{
			if (HasQuit) return;
			foreach (MonoBehaviour mb in behaviours.Where(b => b && b.awoken).ToList()) Send(mb, "OnApplicationQuit", null, false);
			PlayerPrefs.Save();
			HasQuit = true;
		}
		internal static void RequestQuit() { quitRequested = true; }

		static List<MonoBehaviour> Live(bool started)
		{
			return behaviours.Where(b => b && b.awoken && b.enabled && (b.started || !started) && b.gameObject.activeInHierarchy)
				.OrderBy(b => ExecutionOrder.TryGetValue(b.GetType(), out int order) ? order : 0).ToList();
		}

		internal static IEnumerable<Object> SceneObjects()
		{
			foreach (GameObject go in gameObjects.ToList())
			{
				if (!go || !go.activeInHierarchy || go.IsAsset) continue;
				yield return go;
				foreach (Component c in go.components.ToList()) if (c) yield return c;
			}
		}

		internal static void Register(GameObject go) { gameObjects.Add(go); }

		// ---- lifecycle ----

		internal static void Awaken(MonoBehaviour mb)
		{
			behaviours.Add(mb);
			if (!deferAwake && mb.gameObject.activeInHierarchy) DoAwake(mb);
		}

		static void DoAwake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Send(mb, "Awake", null, false);
			if (mb && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnEnable", null, false);
		}

		static void FlushAwake()
		{
			foreach (MonoBehaviour mb in behaviours.ToList())
				if (mb && !mb.awoken && !mb.gameObject.IsAsset && mb.gameObject.activeInHierarchy) DoAwake(mb);
		}

		internal static void Activate(GameObject go)
		{
			if (deferAwake) return;
			foreach (MonoBehaviour mb in Subtree(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
			{
				if (!mb || !mb.gameObject.activeInHierarchy) continue;
				if (!mb.awoken) DoAwake(mb);
				else if (mb.enabled) Send(mb, "OnEnable", null, false);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (MonoBehaviour mb in Subtree(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
			{
				foreach (Coroutine c in mb.coroutines) c.done = true;
				if (mb.awoken && mb.enabled) Send(mb, "OnDisable", null, false);
			}
		}

		// The objects under go that were active with it (children switched off on their own are left out).
		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf)
					foreach (GameObject g in Subtree(child.gameObject)) yield return g;
		}

		internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add(new KeyValuePair<Object, double>(obj, time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go) { Kill(go, true); return; }
			if (obj is Component c)
			{
				if (c is MonoBehaviour mb) Retire(mb, true);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			if (obj is ScriptableObject) Send(obj, "OnDestroy", null, false);
			obj.destroyed = true;
		}

		static void Kill(GameObject go, bool messages)
		{
			foreach (Transform child in go.transform.Cast<Transform>().ToList()) Kill(child.gameObject, messages);
			foreach (Component c in go.components.ToList())
			{
				if (c is MonoBehaviour mb) Retire(mb, messages);
				c.destroyed = true;
			}
			go.destroyed = true;
			go.transform.Unlink();
		}

		static void Retire(MonoBehaviour mb, bool messages)
		{
			foreach (Coroutine c in mb.coroutines) c.done = true;
			if (!messages || !mb.awoken || mb.destroyed) return;
			if (mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnDisable", null, false);
			Send(mb, "OnDestroy", null, false);
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
			return methods[key] = found;
		}

		/// <summary>Calls a message on an object as Unity does; false when it has no such method.</summary>
		internal static bool Send(Object target, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			object[] args = m.GetParameters().Length == 0 ? null : new[] { withArg ? arg : null };
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			owner.coroutines.Add(c);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			c.steppedFrame = frameCount;
			c.waitFor = null;
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); c.done = true; break; }
				if (c.done) break;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitFor = y;
				if (y is WaitForSeconds w) c.resumeAt = time + w.seconds;
				break;
			}
		}

		static bool Resumes(Coroutine c)
		{
			if (c.waitFor is WaitForFixedUpdate || c.waitFor is WaitForEndOfFrame) return false;
			if (c.waitFor is Coroutine other) return other.done;
			if (c.waitFor is WaitForSeconds) return time >= c.resumeAt - 1e-6 && c.steppedFrame < frameCount;
			return c.steppedFrame < frameCount;
		}

		static void RunCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (Coroutine c in coroutines.Where(c => c.done)) c.owner.coroutines.Remove(c);
			coroutines.RemoveAll(c => c.done || !c.owner);
			foreach (Coroutine c in coroutines.ToList())
				if (!c.done && c.owner && ready(c)) Advance(c);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			if (original is ScriptableObject)
			{
				Object so = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = so;
				CopyFields(original, so, map);
				InitSerialized(so);
				so.name = original.name + "(Clone)";
				Send(so, "Awake", null, false);
				Send(so, "OnEnable", null, false);
				return so;
			}
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			bool wasBuilding = BuildingAssets;
			BuildingAssets = false;
			GameObject copy;
			try { copy = CloneTree(source, map); } finally { BuildingAssets = wasBuilding; }
			foreach (KeyValuePair<Object, Object> pair in map.ToList()) if (pair.Key is Component) { CopyFields(pair.Key, pair.Value, map); InitSerialized(pair.Value); }
			copy.name = source.name + "(Clone)";
			if (parent != null) copy.transform.SetParent(parent, position.HasValue);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (MonoBehaviour mb in map.Values.OfType<MonoBehaviour>()) behaviours.Add(mb);
			if (!deferAwake)
				foreach (MonoBehaviour mb in map.Values.OfType<MonoBehaviour>().ToList())
					if (mb && !mb.awoken && mb.gameObject.activeInHierarchy) DoAwake(mb);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			go.activeFlag = source.activeFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform || !c) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform)
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static readonly object Unserialized = new object();

		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool builtIn = t.Assembly == typeof(Engine).Assembly && t.Namespace == "UnityEngine"
					&& t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!builtIn && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = CopyValue(f.GetValue(from), map);
					if (value != Unserialized) f.SetValue(to, value);
				}
			}
		}

		// As Unity's serializer does for a new script or asset: serialized strings, arrays, lists and
		// [Serializable] classes are never null.
		internal static void InitSerialized(object obj, int depth = 0)
		{
			for (Type t = obj.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(obj) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(obj, "");
					else if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(ft));
					else if (depth < 7 && SerializableClass(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
					{
						object value = Activator.CreateInstance(ft);
						InitSerialized(value, depth + 1);
						f.SetValue(obj, value);
					}
				}
		}

		static bool SerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t)
				&& !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type type = value.GetType();
			if (type.IsValueType || value is string) return value;
			if (value is Delegate) return Unserialized;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) { object v = CopyValue(array.GetValue(i), map); if (v != Unserialized) copy.SetValue(v, i); }
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) { object v = CopyValue(item, map); copy.Add(v == Unserialized ? null : v); }
				return copy;
			}
			if (!SerializableClass(type)) return Unserialized;
			object obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, obj, map);
			return obj;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.deltaTime; } }
		/// <summary>
		/// Always exactly 1/60 s here, because frames are stepped by Engine.Step rather than timed;
		/// in Unity this is the measured real duration of the last frame.
		/// </summary>
		public static float unscaledDeltaTime { get { return Engine.FrameTime; } }
		public static float time { get { return (float)Engine.time; } }
		public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
		/// <summary>
		/// In this stub this is the same stepped clock as unscaledTime, so it stands still within a
		/// frame; Unity's realtimeSinceStartup reads the real clock and moves even during one
		/// frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)Engine.levelTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Write(message?.ToString()); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception)
		{
			Engine.Errors.Add(exception.ToString());
			Write("Exception: " + exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
		}

		static void Write(string line)
		{
			Engine.LogLines.Add(line);
			Engine.LogOutput?.Invoke(line);
		}
	}

	public static class Application
	{
		/// <summary>
		/// Stored but read nowhere in this stub, since frame pacing comes only from Engine.Step;
		/// Unity uses this value to cap the frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; }
		public static void Quit() { Engine.RequestQuit(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex { get; internal set; }
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings { get { return Engine.SceneCount; } }
		public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.activeScene, name = Engine.SceneName(Engine.activeScene) }; }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
		/// <summary>
		/// A name missing from the build list becomes index -1 through SceneIndex, so the logged
		/// error speaks of build index -1; Unity's error names the scene instead.
		/// </summary>
		public static void LoadScene(string sceneName) { Engine.RequestScene(Engine.SceneIndex(sceneName)); }
	}
}
