/*
 * Runs a level select in which the first load shows only a press-start prompt, while later loads,
 * with the static Initialized set, open the menu directly. Up and down move a wrapping highlight
 * over menuItems and swap the screenshot, and confirming plays a camera animation and loads build
 * index levelIndex + 1 one second later. Escape or Reset quits at any time. Left Control with
 * Delete resets and saves player data. levelIndex is static, so the last choice stays highlighted
 * on return.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class TitleStunfest2015 : MonoBehaviour
{
	public GameData gameData;
	public static bool Initialized = false;

	public GameObject[] menuItems;
	public Sprite[] screenshots;
	public SpriteRenderer screen;
	public Animator camAnimator;
	public Color txtInitColor;
	
	static int levelIndex = 0;
	
	bool startPressed = false;

	bool launched = false;

	/// <summary>
	/// Both flags require a release between presses: validation after the Start press that opened
	/// the menu, and direction after each step.
	/// </summary>
	bool canPressValidation = true;
	bool canPressDirection = true;

	void Awake()
	{
		GameData.Instance = gameData;

		AudioListener.volume = 1;
		Hub.Current = 0;
		Exit.GotoNext = true;
		GameManager.wipLevel = true;

		if (!Initialized)
		{
			gameData.InitializePlayerData(false);
			Initialized = true;

			// at first launch
			foreach (GameObject go in menuItems) go.SetActive(false);
		}
		else
			ActivateMenu();
		camAnimator.Play("Open");
	}
	
	void Update()
	{
		if (Input.GetKey(KeyCode.Escape) || Input.GetButton("Reset"))
		{
			Application.Quit();
			return;
		}

		if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Delete))
		{
			Chronometer.ChronoModeOn = false;
			gameData.InitializePlayerData(true);
			gameData.SavePlayerData();
			return;
		}

		if (launched) return;
		
		// scan
		if (!startPressed)
		{
			if (Input.GetButton("Start"))
			{
				// Clearing this keeps the held Start press that opened the menu from also
				// launching a level.
				canPressValidation = false;
				ActivateMenu();
			}
		}
		else
		{
			//Detect inputs unreleased to force player to re-press
			if (!Input.GetButton("Start") && !Input.GetButton("A_and_Jump"))
				canPressValidation = true;
			else if (canPressValidation  && levelIndex < menuItems.Length)
			{
				// launched is set before the coroutine's first yield, which runs inside
				// StartCoroutine, so the next frame's check blocks a second launch.
				if(Input.GetButton("Start") || Input.GetButton("A_and_Jump"))
					StartCoroutine(CoroutineLaunch());
			}

			// After a down step clears the flag, the up block below is skipped in the same frame.
			if (canPressDirection)
			{
				if (Input.GetKey(KeyCode.DownArrow) ||
					Input.GetAxis("Joypad_Analog_Vertical") < 0 ||
					Input.GetAxis("Joypad_DPad_Vertical") < 0)
				{
					RollbackCurrentMenuItemVisual();
					
					++levelIndex;
					// This wraps forward, so with 4 items index 3 steps to 0. screenshots needs an
					// entry for every index.
					if (levelIndex == menuItems.Length) levelIndex = 0;

					RefreshCurrentMenuItemVisual();
					screen.sprite = screenshots[levelIndex];
					canPressDirection = false;
				}
			}

			if (canPressDirection)
			{
				if (Input.GetKey(KeyCode.UpArrow) ||
					Input.GetAxis("Joypad_Analog_Vertical") > 0 ||
					Input.GetAxis("Joypad_DPad_Vertical") > 0)
				{
					RollbackCurrentMenuItemVisual();
					
					--levelIndex;
					// This wraps back, so index 0 becomes menuItems.Length - 1.
					if (levelIndex < 0) levelIndex = menuItems.Length-1;
					RefreshCurrentMenuItemVisual();
					screen.sprite = screenshots[levelIndex];
					canPressDirection = false;
				}
			}

			// Direction input re-arms only when every direction source is released.
			if (!canPressDirection &&
				!Input.GetKey(KeyCode.DownArrow) &&
				!Input.GetKey(KeyCode.UpArrow) &&
				Input.GetAxis("Joypad_Analog_Vertical") == 0 &&
				Input.GetAxis("Joypad_DPad_Vertical") == 0)
				canPressDirection = true;
		}
	}
	
	void ActivateMenu()
	{
		startPressed = true;
		
		// Expects a child named PressStart.
		transform.FindChild("PressStart").gameObject.SetActive(false);
		foreach (GameObject go in menuItems) go.SetActive(true);
		
		RefreshCurrentMenuItemVisual();
	}
	
	void RollbackCurrentMenuItemVisual()
	{
		menuItems[levelIndex].layer = LayerMask.NameToLayer("Default");
		menuItems[levelIndex].GetComponent<TextMesh>().color = txtInitColor;
	}
	
	void RefreshCurrentMenuItemVisual()
	{		
		menuItems[levelIndex].layer = LayerMask.NameToLayer("LEVEL_ART");
		menuItems[levelIndex].GetComponent<TextMesh>().color = Color.yellow;
	}
	
	IEnumerator CoroutineLaunch()
	{
		launched = true;
		camAnimator.Play("Validation");
		yield return new WaitForSeconds(1);
		// Item i maps to build index i + 1.
		SceneManager.LoadScene(levelIndex + 1);
	}
}
