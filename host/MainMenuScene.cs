using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Build index 0: the 3D menu. The intro plays at the opening item until its EndScene event (or Start); then the
	/// camera and boat travel to the harbour, whose right neighbour is the Hub item. The harbour loads nothing.
	/// </summary>
	static void MainMenu()
	{
		GameObject cam = Camera();
		GameObject root = Make("MainMenu");
		MainMenu menu = root.AddComponent<MainMenu>();
		menu.gameData = Assets.GameData;
		menu.camTransform = cam.transform;
		menu.boat = Make("Boat").transform;
		menu.transitionEase = EaseType.EaseInOutSine;
		// MainMenu's note: 4 s in all, the boat leaving after 1 s (the delay must stay below the duration).
		menu.initialTransitionDurationItem = 4;
		menu.boatDepartureDelay = 1;

		// Item 0 is the opening item: the menu plays the intro while it is current.
		MainMenuItem opening = MenuItem("Opening", new Vector3(0, 0, 0), "");
		MainMenuItem harbour = MenuItem("Harbour", new Vector3(10, 0, 0), "");
		MainMenuItem hub = MenuItem("Hub", new Vector3(20, 0, 0), "Hub");
		harbour.rightItem = hub;
		harbour.moveBackwardR = true;
		hub.leftItem = harbour;
		hub.moveBackwardL = true;
		menu.items = new List<MainMenuItem> { opening, harbour, hub };
		menu.openingItem = opening;
		menu.initialItem = harbour;

		GameObject intro = Make("IntroScene");
		Animated(intro, "Intro", Clip("Intro", 3, "EndScene", 3));
		intro.AddComponent<IntroScene>().menu = menu;
		menu.introScene = intro;

		status = () => "intro " + (intro.activeSelf ? "playing" : "off")
			+ ", hover " + string.Join(" ", menu.items.Where(i => Engine.StateOf(i.animator) == "Hover").Select(i => i.name))
			+ ", camera " + MenuAt(menu.items, 0, cam.transform.position) + ", boat " + MenuAt(menu.items, 1, menu.boat.position);
	}

	// An item with its camera anchor (child 0) and boat anchor (child 1), and an Animator with Idle and Hover states.
	static MainMenuItem MenuItem(string name, Vector3 position, string sceneName)
	{
		GameObject go = Make(name, null, position);
		Make("CamAnchor", go, new Vector3(0, 2, -10));
		Make("BoatAnchor", go, new Vector3(0, 0, -2));
		MainMenuItem item = go.AddComponent<MainMenuItem>();
		item.sceneName = sceneName;
		item.animator = Animated(go, "Idle", Clip("Idle", 1), Clip("Hover", 1));
		return item;
	}

	// "at <item>" when on that item's anchor (child 0 camera, child 1 boat), else "moving"; then the position.
	static string MenuAt(List<MainMenuItem> items, int anchor, Vector3 v)
	{
		MainMenuItem at = items.FirstOrDefault(i => Vector3.Distance(i.transform.GetChild(anchor).position, v) < 0.01f);
		return (at ? "at " + at.name : "moving") + string.Format(CultureInfo.InvariantCulture, " ({0:0.0} {1:0.0} {2:0.0})", v.x, v.y, v.z);
	}
}
