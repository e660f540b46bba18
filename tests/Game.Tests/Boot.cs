using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts the game as the host does: scene 0 first, then the scene asked for.</summary>
static class Boot
{
	// The game's static fields as a fresh process has them, put back before each start.
	static Dictionary<FieldInfo, object> freshStatics;

	[ModuleInitializer]
	internal static void RememberStatics()
	{
		freshStatics = typeof(GameData).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
	}

	public static void Scene(string name)
	{
		Engine.Reset();
		foreach (KeyValuePair<FieldInfo, object> f in freshStatics)
			f.Key.SetValue(null, f.Value is IList list && !(list is Array) && list.Count == 0 ? Activator.CreateInstance(list.GetType()) : f.Value);
		Scenes.Register();
		Engine.LoadScene(0);
		Engine.Step();
		if (name != "MainMenu") Engine.LoadScene(name);
	}

	public static string Active { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>Holds a button for some frames, then lets it go.</summary>
	public static void Hold(string button, int frames)
	{
		Input.Press(button);
		Engine.Step(frames);
		Input.Release(button);
	}
}
