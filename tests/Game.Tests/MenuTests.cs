/*
 * Checks the title and festival menus through the host: the delayed reveal of the title content
 * and the two ways Start leaves it, the progression-dependent title animation, the festival menu's
 * wrapping selection, level launch, quit and save wipe, and a scrolling message built at runtime.
 * Timing is counted in steps from scene load, so the Start paths differ only by whether Start
 * comes before or after the reveal.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Transform.Find also finds inactive children, so this works while Content is hidden.
	/// </summary>
	static GameObject Content { get { return GameObject.Find("Title").transform.Find("Content").gameObject; } }

	[Fact]
	public void TitleStartAfterTheIntroPlaysAfterStartWhoseEventLoadsTheFirstScene()
	{
		Boot.Scene("Title");
		Engine.Step(60);
		Assert.False(Content.activeSelf);
		Engine.Step(70);
		Assert.True(Content.activeSelf);

		// Start after the reveal plays AfterStart and stays on Title; the Hub only loads about 100
		// steps later.
		Boot.Hold("Start", 5);
		Animator anim = GameObject.Find("Title").GetComponent<Animator>();
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("AfterStart"));
		Assert.Equal("Title", Boot.Active);
		Engine.Step(100);
		Assert.Equal("Hub", Boot.Active);
	}

	[Fact]
	public void TitleStartBeforeTheIntroContentLoadsTheFirstSceneAtOnce()
	{
		Boot.Scene("Title");
		Engine.Step(10);
		// Start before the reveal skips the animation and loads Hub at once.
		Boot.Hold("Start", 1);
		Assert.Equal("Hub", Boot.Active);
	}

	[Fact]
	public void TitlePlaysTheHubVariantFromWaterProgressionOn()
	{
		Boot.Scene("Title");
		Engine.Step(1);
		// Set after the first step, before the reveal, so Start picks the Hub variant.
		Assets.GameData.SetGameProgression(GameProgression.Water);
		Engine.Step(130);
		Boot.Hold("Start", 1);
		Assert.True(GameObject.Find("Title").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("AfterStart_Hub"));
	}

	[Fact]
	public void FestivalDownMovesTheSelectionAndStartLoadsItsLevel()
	{
		Boot.Scene("Festival");
		TitleStunfest2015 menu = Object.FindObjectOfType<TitleStunfest2015>();
		Engine.Step(2);
		Boot.Hold("Start", 1);
		// The yellow item is the current selection; if none is yellow FindIndex gives -1 and next
		// below becomes 0.
		int selected = System.Array.FindIndex(menu.menuItems, i => i.GetComponent<TextMesh>().color == Color.yellow);

		Input.SetAxis("Joypad_Analog_Vertical", -1);
		Engine.Step(3);
		Input.SetAxis("Joypad_Analog_Vertical", 0);
		Engine.Step(1);
		// Wraps to the first item: with 4 items and the last selected, next is 0.
		int next = (selected + 1) % menu.menuItems.Length;
		Assert.Equal(Color.yellow, menu.menuItems[next].GetComponent<TextMesh>().color);
		Assert.Equal(menu.txtInitColor, menu.menuItems[selected].GetComponent<TextMesh>().color);
		Assert.Same(menu.screenshots[next], menu.screen.sprite);

		Boot.Hold("A_and_Jump", 2);
		Assert.True(menu.camAnimator.GetCurrentAnimatorStateInfo(0).IsName("Validation"));
		Engine.Step(60);
		// Items map to build indices one above their position: item 0 loads scene 1.
		Assert.Equal(next + 1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
	}

	[Fact]
	public void FestivalUpFromTheFirstItemWrapsToTheLastAndEscapeQuits()
	{
		Boot.Scene("Festival");
		TitleStunfest2015 menu = Object.FindObjectOfType<TitleStunfest2015>();
		Engine.Step(2);
		Boot.Hold("Start", 1);
		// Up held for 5 steps moves the selection once, wrapping from the first item to the last.
		Input.SetKey(KeyCode.UpArrow, true);
		Engine.Step(5);
		Input.SetKey(KeyCode.UpArrow, false);
		Engine.Step(1);
		Assert.Equal(Color.yellow, menu.menuItems[menu.menuItems.Length - 1].GetComponent<TextMesh>().color);
		Assert.Equal(menu.txtInitColor, menu.menuItems[0].GetComponent<TextMesh>().color);

		Input.SetKey(KeyCode.Escape, true);
		Engine.Step(1);
		Assert.True(Engine.HasQuit);
	}

	[Fact]
	public void FestivalCtrlDeleteWipesTheSave()
	{
		Boot.Scene("Festival");
		Engine.Step(1);
		Assets.GameData.SetGameProgression(GameProgression.Bouncink);
		Assets.GameData.SavePlayerData();
		Input.SetKey(KeyCode.LeftControl, true);
		Input.SetKey(KeyCode.Delete, true);
		// Ctrl and Delete together wipe the save but keep the current scene.
		Engine.Step(1);
		Assert.Equal(GameProgression.Initialized, Assets.GameData.GetGameProgression());
		Assert.Equal(1, PlayerPrefs.GetInt("Progression"));
		Assert.Equal("Festival", Boot.Active);
	}

	[Fact]
	public void AMessageStartedByItsTriggerScrollsItsSpriteEveryPassAndIgnoresTheTriggerWhileScrolling()
	{
		Boot.Scene("Mechanisms");
		Engine.Step(60);
		GameObject sign = new GameObject("Sign");
		sign.AddComponent<BoxCollider>().size = new Vector3(10, 1, 1);
		ScrollingMessage message = sign.AddComponent<ScrollingMessage>();
		message.text = "GO|0|NOW";
		message.speed = 4;
		// A single Blank sprite is used for the letters.
		message.spriteList = new System.Collections.Generic.List<Sprite> { Assets.Blank };
		message.OnGenericTriggerInit();
		Engine.Step(1);
		// Init builds the message's two sprite renderers.
		Assert.Equal(2, sign.GetComponentsInChildren<SpriteRenderer>().Length);

		// A second trigger while it scrolls changes nothing: the letters on their way stay a letter (1.3) apart.
		message.OnGenericTriggerEnter();
		Engine.Step(30);
		message.OnGenericTriggerEnter();
		Engine.Step(60);
		// Keeps the letters inside a window a little wider than the 10-wide box, sorted by x.
		float[] xs = sign.GetComponentsInChildren<HOTweenComponent>().Select(l => l.transform.position.x).Where(x => x > -5.6f && x < 5.6f).OrderBy(x => x).ToArray();
		Assert.True(xs.Length > 3);
		// Zip pairs each letter with the one before it, so every gap must be about a letter wide.
		Assert.All(xs.Skip(1).Zip(xs, (b, a) => b - a), gap => Assert.InRange(gap, 1.25f, 1.4f));
		Assert.Empty(Engine.Errors);
	}
}
