using System;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// The build list and the scene builders: each makes a scene's objects as the scripts expect them (the fields and
/// children they read); Awake runs after the builder returns, as on a Unity scene load.
/// </summary>
public static partial class Scenes
{
	static Func<string> status = () => "";

	/// <summary>What a player would see now, in one line.</summary>
	public static string Status() { return status(); }

	public static void Register()
	{
		Assets.Build();
		Engine.AddScene("MainMenu", MainMenu);
		Engine.AddScene("Hub", Hub);
		Engine.AddScene("Level1", Level1);
		Engine.AddScene("Title", Title);
		Engine.AddScene("Festival", Festival);
		Engine.AddScene("Arena", Arena);
		Engine.AddScene("Mechanisms", Mechanisms);
	}

	static void Title()
	{
		Camera();
		GameObject root = Make("Title");
		Title title = root.AddComponent<Title>();
		title.gameData = Assets.GameData;
		title.titleAnim = root;
		Animated(root, "Intro", Clip("Intro", 3, "ShowContent", 2), Clip("AfterStart", 1.5f, "StartLevel", 1.5f), Clip("AfterStart_Hub", 1.5f, "StartLevel", 1.5f));
		title.start = Make("PressStart", root);
		Animated(title.start, "", Clip("PressMe", 1));
		title.content = Make("Content", root);
		Text(Make("Menu", title.content), "Start");
		title.startToSkipMsg = Make("StartToSkip", root);
		title.foreuse = Make("Foreuse", root);
		status = () => "content " + (title.content.activeSelf ? "shown" : "hidden") + ", title anim " + Engine.StateOf(root.GetComponent<Animator>());
	}

	static void Festival()
	{
		GameObject cam = Camera();
		GameObject root = Make("Festival");
		TitleStunfest2015 menu = root.AddComponent<TitleStunfest2015>();
		menu.gameData = Assets.GameData;
		menu.camAnimator = Animated(cam, "", Clip("Open", 1), Clip("Validation", 1));
		Text(Make("PressStart", root), "Press start");
		string[] levels = { "Hub", "Level1" };
		menu.menuItems = levels.Select(l => Text(Make(l, root), l).gameObject).ToArray();
		menu.screenshots = levels.Select(l => { Sprite s = Sprite.Create(Assets.Blank.texture, new Rect(0, 0, 64, 64), Vector2.one * 0.5f, 32); s.name = "Screenshot " + l; return s; }).ToArray();
		menu.screen = Make("Screen", root).AddComponent<SpriteRenderer>();
		menu.screen.sprite = menu.screenshots[0];
		menu.txtInitColor = Color.white;
		status = () => "items " + string.Join(" ", menu.menuItems.Where(i => i.activeSelf).Select(i => i.GetComponent<TextMesh>().color == Color.yellow ? "[" + i.name + "]" : i.name))
			+ ", screen " + menu.screen.sprite.name + ", camera " + Engine.StateOf(menu.camAnimator);
	}

	// ---- helpers ----

	internal static GameObject Make(string name, GameObject parent = null, Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		if (parent) go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>A trigger box of the given size on the layer, by default a player zone: "PlayerZone" meets the player's
	/// box only, once, and paint shots fly through it.</summary>
	internal static GameObject TriggerBox(string name, GameObject parent, Vector3 position, Vector3 size, string layer = "PlayerZone")
	{
		GameObject go = Make(name, parent, position);
		go.layer = LayerMask.NameToLayer(layer);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = size;
		return go;
	}

	/// <summary>A component tween of the property by the given amount (relative).</summary>
	internal static HOTweenComponent Tween(GameObject go, string property, Vector3 by, float duration, int loops = 1, LoopType loopType = LoopType.Restart, bool autoPlay = true,
		EaseType ease = EaseType.Linear, UpdateType update = UpdateType.Update)
	{
		HOTweenComponent tween = go.AddComponent<HOTweenComponent>();
		tween.tweenDatas.Add(new HOTweenManager.HOTweenData { duration = duration, loops = loops, loopType = loopType, easeType = ease, updateType = update, autoPlay = autoPlay,
			propDatas = new List<HOTweenManager.HOPropData> { new HOTweenManager.HOPropData { propName = property, endValVector3 = by } } });
		return tween;
	}

	internal static GameObject Camera()
	{
		GameObject cam = Make("Main Camera", null, new Vector3(0, 0, -10));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		return cam;
	}

	internal static TextMesh Text(GameObject go, string text)
	{
		TextMesh mesh = go.AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	internal static Animator Animated(GameObject go, string defaultState, params AnimationClip[] clips)
	{
		Animator animator = go.AddComponent<Animator>();
		Engine.Animate(animator, defaultState, clips);
		return animator;
	}

	/// <summary>A clip of the given length whose events call the named functions ("Function" or "Function:text") at the
	/// given times.</summary>
	internal static AnimationClip Clip(string name, float length, params object[] events)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length };
		for (int i = 0; i + 1 < events.Length; i += 2)
		{
			string[] call = ((string)events[i]).Split(':');
			clip.AddEvent(new AnimationEvent { functionName = call[0], stringParameter = call.Length > 1 ? call[1] : "", time = Convert.ToSingle(events[i + 1]) });
		}
		return clip;
	}
}
