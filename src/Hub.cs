/*
 * Holds static state shared between hub and level scenes: the level being left, the scene to
 * unlock, and a medal sprite to show on return. Current holds the hub number, copied from
 * hubNumber in Awake. GoBack clears the unlock and medal values before loading, so the return
 * plays no flip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class Hub : GameActor {
    public static string UnlockingLevel;
    public static LevelMetaData ExitingLevel;
    public static GameProgression ProgressionFrom;
    public static Sprite MedalFrom;

	public Door[] doors;
    public ScrollingMessage secretMsg;
    public string speedinkMsgTxt;
    public string fullFinishMsgTxt;
    public TextMesh progressionTxt;
    public GameObject fakeSplashers;
    public int hubNumber = 1;

	public static int Current = 1;

    public static void Load () {
        // Current is passed as a build index, so hubNumber has to match the hub scene's position
        // in the build settings.
        SceneManager.LoadScene(Current);
    }

	public static bool IsLoaded {
		get {
			return (SceneManager.GetActiveScene().name.Contains("Hub"));
		}
	}

	public static void GoBack () {
        UnlockingLevel = String.Empty;
        MedalFrom = null;
		Load();
	}

	public override void ResetActor () {
		// nimp
	}

    void Awake () {
		Current = hubNumber;
    }
}
