using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: boots scene 0 as the engine's player does, then (a launch option) the scene given, feeds the input
/// file's lines and prints a status line every simulated second and whenever more than numbers change in it, and
/// the engine's log lines.
/// Input file lines: FRAMES [Button ...] [Axis=value ...] [Key ...] (a KeyCode name is a key, any other word a button);
/// Pads=NAME[,NAME] plugs those pads from that line on, Pads= none.
/// </summary>
static class Program
{
	static int Main(string[] args)
	{
		Engine.Reset();
		PlayerPrefs.FilePath = Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.GetFullPath("player.prefs");
		Engine.LogOutput = line => Console.WriteLine("    log: " + line);
		Scenes.Register();
		// The time trial's launcher: --chrono starts the game in that mode.
		if (args.Contains("--chrono")) { Chronometer.ChronoModeOn = true; args = args.Where(a => a != "--chrono").ToArray(); }
		// --screen=WIDTHxHEIGHT: the screen's size (1920x1080 without it), set before scene 0.
		string screen = args.FirstOrDefault(a => a.StartsWith("--screen="));
		if (screen != null) { string[] size = screen.Substring(9).Split('x'); Screen.SetSize(int.Parse(size[0]), int.Parse(size[1])); args = args.Where(a => a != screen).ToArray(); }

		List<string> lines = args.Length > 1 ? File.ReadAllLines(args[1]).ToList() : new List<string> { "600" };
		Engine.LoadScene(0);
		Report("loaded");
		Engine.Step();
		if (args.Length > 0)
		{
			int scene = int.TryParse(args[0], out int index) ? index : Engine.SceneIndex(args[0]);
			if (scene < 0 || scene >= Engine.SceneCount) { Console.WriteLine("no scene " + args[0]); return 1; }
			Engine.LoadScene(scene);
			Report("loaded");
		}

		foreach (string line in lines.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
		{
			string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			Hold(held, false);
			held = words.Skip(1).ToArray();
			Hold(held, true);
			Console.WriteLine("input: " + line);
			for (int i = int.Parse(words[0]); i > 0 && !Engine.HasQuit; i--)
			{
				int scene = SceneManager.GetActiveScene().buildIndex;
				Engine.Step();
				if (SceneManager.GetActiveScene().buildIndex != scene) Report("loaded");
				else if (Time.frameCount % 60 == 0 || Shape(Scenes.Status()) != shown) Report("");
			}
		}
		Engine.Quit();
		Console.WriteLine("end: " + Engine.Errors.Count + " exceptions logged");
		return 0;
	}

	static string shown;
	static string[] held = new string[0];

	// Holds (or lets go of) a line's buttons, axes and keys; letting go leaves the Up of the next frame.
	static void Hold(string[] words, bool down)
	{
		foreach (string word in words)
		{
			if (word.StartsWith("Pads=")) { if (down) Input.JoystickNames = word.Substring(5).Split(',', StringSplitOptions.RemoveEmptyEntries); }
			else if (word.Contains('='))
				Input.SetAxis(word.Split('=')[0], down ? float.Parse(word.Split('=')[1], CultureInfo.InvariantCulture) : 0);
			else if (Enum.TryParse(word, out KeyCode key)) Input.SetKey(key, down);
			else if (down) Input.Press(word);
			else Input.Release(word);
		}
	}

	// A status with its numbers left out: a line is printed when this changes, not each time something moves.
	static string Shape(string status) { return new string(status.Where(c => !char.IsDigit(c) && c != '-' && c != '.').ToArray()); }

	static void Report(string what)
	{
		string status = Scenes.Status();
		shown = Shape(status);
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,5:0.00}s frame {1}] {2}{3}: {4}",
			Time.unscaledTime, Time.frameCount, SceneManager.GetActiveScene().name, what == "" ? "" : " " + what, status));
	}
}
