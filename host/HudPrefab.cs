using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The HUD prefab (GameGUI instantiates it) and the splasher icon prefab its HUD clones seven times: every reference
/// HUD reads, the HUD camera, the sliding elements' tweens and the animator states the HUD code plays.
/// </summary>
public static partial class Assets
{
	static partial void HudPrefab(GameData gd)
	{
		// HUD layout: the child camera sees 71 x 40 units around the HUD root.
		GameObject root = Scenes.Make("HUD");
		HUD hud = root.AddComponent<HUD>();
		Camera cam = Scenes.Make("HudCamera", root, new Vector3(0, 0, -10)).AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 20;
		cam.farClipPlane = 100;

		hud.shadows = HudCover("Shadows", root, Color.black, 90);
		hud.blackScreen = HudCover("BlackScreen", root, Color.black, 100);

		// Score: slides down from above the screen (hidden at cursor 0, shown at 1); child 0 is the coin Pause resets.
		GameObject coins = Scenes.Make("DropCoins", root, new Vector3(28, 24, 0));
		hud.dropCoins = HudSlider(coins, new Vector3(0, -6, 0));
		Scenes.Animated(coins, "Idle", Scenes.Clip("Idle", 1), Scenes.Clip("Collect", 0.5f));
		HudSprite(Scenes.Make("Coin", coins), 0);
		hud.score = Scenes.Text(Scenes.Make("Score", coins, new Vector3(3, 0, 0)), "0");

		// Splasher icons: HUD.InitializeSplasherIcons parents the clones here and reads this tween's end offset.
		hud.splasherIconsParent = HudSlider(Scenes.Make("SplasherIcons", root, new Vector3(0, 25, 0)), new Vector3(0, -6, 0));
		hud.splasherIcon = HudSplasherIcon();
		hud.splasherIconSprites = new Sprite[HUD.SplasherCount];
		for (int i = 0; i < HUD.SplasherCount; i++) hud.splasherIconSprites[i] = Blank;

		// Level name and messages: HUD.Start moves it to levelNameHeight; the text is its child.
		GameObject levelName = Scenes.Make("LevelName", root);
		hud.levelName = Scenes.Animated(levelName, "Hidden", Scenes.Clip("Hidden", 1), Scenes.Clip("ShowUp", 3),
			Scenes.Clip("ShowUpFast", 1), Scenes.Clip("ShowUp_ChronoEnd", 1));
		Scenes.Text(Scenes.Make("Text", levelName), "");

		// Time trial texts: the best times sit under the timer, which HUD shows only in chrono mode.
		hud.chronoText = Scenes.Text(Scenes.Make("Chrono", root, new Vector3(0, 17, 0)), "");
		hud.bestTimeGold = Scenes.Text(Scenes.Make("BestTimeGold", hud.chronoText.gameObject, new Vector3(0, -3, 0)), "--:--:--");
		hud.bestTimeSilver = Scenes.Text(Scenes.Make("BestTimeSilver", hud.chronoText.gameObject, new Vector3(0, -6, 0)), "--:--:--");
		hud.bestTimeBronze = Scenes.Text(Scenes.Make("BestTimeBronze", hud.chronoText.gameObject, new Vector3(0, -9, 0)), "--:--:--");
		hud.modeTip = Scenes.Make("ModeTip", root, new Vector3(0, -17, 0));

		// Pause screen: HUD.Start hides it, HUD.Pause shows it.
		hud.pauseMenu = Scenes.Make("PauseMenu", root);
		Scenes.Text(Scenes.Make("Title", hud.pauseMenu, new Vector3(0, 6, 0)), "Pause");
		hud.pauseMenu_Restart = Scenes.Text(Scenes.Make("Restart", hud.pauseMenu, new Vector3(0, 0, 0)), "Restart").gameObject;
		hud.pauseMenu_Back = Scenes.Text(Scenes.Make("Back", hud.pauseMenu, new Vector3(0, -3, 0)), "Back").gameObject;
		hud.pauseMenu_ExitGame = Scenes.Text(Scenes.Make("ExitGame", hud.pauseMenu, new Vector3(0, -6, 0)), "Exit game").gameObject;

		gd.HudPrefab = root;
	}

	/// <summary>One icon: hidden until Appear; its tween, a bob that Appear plays and ResetHudElements scrubs.</summary>
	static SplasherIcon HudSplasherIcon()
	{
		GameObject go = Scenes.Make("SplasherIcon");
		SplasherIcon icon = go.AddComponent<SplasherIcon>();
		Scenes.Animated(go, "NotSavedIdle", Scenes.Clip("Init", 0.5f), Scenes.Clip("NotSavedIdle", 1), Scenes.Clip("Validation", 0.5f),
			Scenes.Clip("SavedIdle", 1), Scenes.Clip("InitAlready", 0.5f), Scenes.Clip("AlreadyIdle", 1), Scenes.Clip("Death", 0.5f),
			Scenes.Clip("DeadIdle", 1));
		HudTween(go, new Vector3(0, 0.5f, 0), 0.5f, -1, LoopType.Yoyo);
		HudSprite(Scenes.Make("Sprite", go), 1);
		return icon;
	}

	/// <summary>A HUD element that AnimatedHUDElement slides by offset as its cursor goes 0..1 (one second).</summary>
	static AnimatedHUDElement HudSlider(GameObject go, Vector3 offset)
	{
		AnimatedHUDElement element = go.AddComponent<AnimatedHUDElement>();
		HudTween(go, offset, 1, 1, LoopType.Restart);
		return element;
	}

	// A paused component tween of localPosition by offset, left alive for the code's Play and GoTo.
	static void HudTween(GameObject go, Vector3 offset, float duration, int loops, LoopType loopType)
	{
		Scenes.Tween(go, "localPosition", offset, duration, loops, loopType, false, EaseType.EaseInOutSine, UpdateType.TimeScaleIndependentUpdate);
	}

	static SpriteRenderer HudSprite(GameObject go, int order)
	{
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = Blank;
		renderer.sortingLayerName = GameManager.SORTINGLAYER_HUD;
		renderer.sortingOrder = order;
		return renderer;
	}

	// A sprite covering the HUD camera's view.
	static SpriteRenderer HudCover(string name, GameObject root, Color color, int order)
	{
		GameObject go = Scenes.Make(name, root, new Vector3(0, 0, 1));
		go.transform.localScale = new Vector3(40, 25, 1);
		SpriteRenderer renderer = HudSprite(go, order);
		renderer.color = color;
		return renderer;
	}
}
