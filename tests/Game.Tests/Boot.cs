using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts the game as the host does: scene 0 first, then the scene asked for.</summary>
static class Boot
{
	public static void Scene(string name)
	{
		Engine.Reset();
		MainMenu.Initialized = TitleStunfest2015.Initialized = false;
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
