using UnityEngine;
using Xunit;

public class MainMenuTests
{
	static MainMenu Menu { get { return Object.FindObjectOfType<MainMenu>(); } }
	static string Hovered { get { return Menu.items.Find(i => Engine.StateOf(i.animator) == "Hover").name; } }

	// The camera (anchor 0) and the boat (anchor 1) stand on the named item's anchors.
	static void AssertAt(string item)
	{
		MainMenu menu = Menu;
		Transform anchors = menu.items.Find(i => i.name == item).transform;
		Assert.True(Vector3.Distance(anchors.GetChild(0).position, menu.camTransform.position) < 1e-3f, "camera at " + item);
		Assert.True(Vector3.Distance(anchors.GetChild(1).position, menu.boat.position) < 1e-3f, "boat at " + item);
		Assert.Equal(item, Hovered);
	}

	[Fact]
	public void MainMenuIntroEndsThenTheStickMovesCameraAndBoatAndAPicksTheItemsScene()
	{
		// A known start whatever an earlier run left in the menu's statics: Reset goes back to the opening item
		// (ignored while the intro plays), and reloading scene 0 from there plays the intro.
		Boot.Scene("MainMenu");
		Assert.Same(Assets.GameData, GameData.Instance);
		Engine.Step(31);
		Boot.Hold("Reset", 1);
		Engine.Step(1);
		MainMenu.Load();
		Engine.Step(1);
		Assert.True(Menu.introScene.activeSelf);
		AssertAt("Opening");

		// The intro's EndScene event (at 3 s) starts the first move, without input: 4 s to the initial item.
		Engine.Step(185);
		Assert.False(Menu.introScene.activeSelf);
		Assert.NotEqual(Menu.openingItem.transform.GetChild(0).position, Menu.camTransform.position);
		Engine.Step(240);
		AssertAt("Harbour");

		// A on an item with an empty sceneName loads nothing.
		Boot.Hold("A_and_Jump", 1);
		Engine.Step(5);
		Assert.Equal("MainMenu", Boot.Active);

		// The stick moves camera and boat to the right neighbour in 0.5 s.
		Input.SetAxis("Joypad_Analog_Horizontal", 1);
		Engine.Step(1);
		Input.SetAxis("Joypad_Analog_Horizontal", 0);
		Engine.Step(15);
		Assert.Equal("Harbour", Hovered);
		Engine.Step(20);
		AssertAt("Hub");

		// A loads the item's scene; MainMenu.Load comes back to scene 0 at that item, without the intro.
		Boot.Hold("A_and_Jump", 1);
		Engine.Step(1);
		Assert.Equal("Hub", Boot.Active);
		MainMenu.Load();
		Engine.Step(1);
		Assert.Equal("MainMenu", Boot.Active);
		Assert.False(Menu.introScene.activeSelf);
		AssertAt("Hub");

		// Reset returns to the opening item.
		Engine.Step(30);
		Boot.Hold("Reset", 1);
		Engine.Step(1);
		AssertAt("Opening");

		// Reloading from the opening item plays the intro again; Start skips it and starts the first move.
		MainMenu.Load();
		Engine.Step(10);
		Assert.True(Menu.introScene.activeSelf);
		// This time with the menu's own timings (the host's scene sets others): the boat sails during the move.
		MainMenu defaults = null;
		Engine.BuildAssets(() => defaults = new GameObject("Defaults").AddComponent<MainMenu>());
		Menu.initialTransitionDurationItem = defaults.initialTransitionDurationItem;
		Menu.boatDepartureDelay = defaults.boatDepartureDelay;
		Boot.Hold("Start", 1);
		Assert.False(Menu.introScene.activeSelf);
		Engine.Step(90);
		Assert.NotEqual(Menu.openingItem.transform.GetChild(1).position, Menu.boat.position);
		Engine.Step(150);
		AssertAt("Harbour");
		Assert.Empty(Engine.Errors);
	}
}
