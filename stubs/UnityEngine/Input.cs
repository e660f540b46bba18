// Stand-in for the Unity engine (UnityEngine): input, fed by the host or a test through Input's Engine-side
// setters (Press/Release/SetAxis/SetKey), PlayerPrefs kept in a file, the cursor and the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Members count up from 0 in this order, unlike Unity, where each KeyCode has a fixed number
	/// (Backspace is 8, Escape 27), so casts to int differ.
	/// </summary>
	public enum KeyCode
	{
		None, Backspace, Delete, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, LeftShift, LeftControl,
		C, F, I, M, N, R, V, Keypad0, Keypad1, Keypad2, Keypad8, KeypadPlus, KeypadMinus,
	}

	public static class Input
	{
		static HashSet<string> buttons = new HashSet<string>(), lastButtons = new HashSet<string>(), heldButtons = new HashSet<string>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>(), heldKeys = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>The names GetJoystickNames gives (set by the host or a test); an empty name is an unplugged pad.</summary>
		public static string[] JoystickNames = new string[0];

		// Engine side: what is held from the next frame on.
		public static void Press(string button) { heldButtons.Add(button); }
		public static void Release(string button) { heldButtons.Remove(button); }
		public static void SetKey(KeyCode key, bool down) { if (down) heldKeys.Add(key); else heldKeys.Remove(key); }
		public static void SetAxis(string axis, float value) { axes[axis] = value; }
		public static void Clear() { heldButtons.Clear(); heldKeys.Clear(); axes.Clear(); buttons.Clear(); keys.Clear(); lastButtons.Clear(); lastKeys.Clear(); JoystickNames = new string[0]; }

		internal static void NextFrame()
		{
			lastButtons = buttons; buttons = new HashSet<string>(heldButtons);
			lastKeys = keys; keys = new HashSet<KeyCode>(heldKeys);
		}

		public static bool GetButton(string name) { return buttons.Contains(name); }
		public static bool GetButtonDown(string name) { return buttons.Contains(name) && !lastButtons.Contains(name); }
		public static bool GetButtonUp(string name) { return !buttons.Contains(name) && lastButtons.Contains(name); }
		/// <summary>
		/// An axis never set gives 0, where Unity throws an ArgumentException; GetAxisRaw gives the
		/// same value, with no smoothing in either.
		/// </summary>
		public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
		public static string[] GetJoystickNames() { return JoystickNames.ToArray(); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		/// <summary>The file the prefs are kept in; null keeps them in memory only.</summary>
		public static string FilePath;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (FilePath != null && File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}

		internal static void Reset() { values = null; FilePath = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			// Nothing reaches the file unless Save runs with FilePath set, whereas Unity also
			// saves PlayerPrefs when the application quits.
			if (FilePath == null) return;
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; }
	}

	public static class Screen
	{
		static int w = 1920, h = 1080;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		/// <summary>Engine side: the size width and height give (1920x1080 after Engine.Reset).</summary>
		public static void SetSize(int width, int height) { w = width; h = height; }
	}
}
