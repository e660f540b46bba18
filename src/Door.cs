/*
 * Runs one hub door: it shows the level's medal, lets the player enter the level while standing
 * nearly still inside its trigger, and loads that level's scene. Start reads the static Hub fields
 * to choose the medal display. If the player is coming back from this door's level, it moves the
 * player here and plays the close animation. A newly unlocked level gets a delayed flip. Otherwise
 * UpdateMedal runs. The trigger handlers set canPressEnter and show or hide HubScreen, and Update
 * reads that flag every frame. CoroutineLoadLevel writes Hub.ExitingLevel before loading, so the
 * door's next Start can recognise the return.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class Door : GameActor {
	//=======================
	// Inspector
	//=======================
	public LevelMetaData levelData;
	public SpriteRenderer[] leds;
    public SpriteRenderer medal;
	public SpriteRenderer button;
    public GameObject newTxt;
    public TextMesh txt1;
	public TextMesh txt2;

	//=======================
	// Public
	//=======================
    private bool canPressEnter = false;
    private HubDoorState state = HubDoorState.Locked;
	public bool lockForDemo = false;
	public HubDoorState State {
		get {
			return (state);
		}
	}
	//=======================
	// Actor
	//=======================
	public override void ResetActor () {
		// nimp
	}
    void Awake () {
		// A door with no scene name hides its button prompt and disables itself, so Update stops
		// running and the trigger handlers skip HubScreen.
		if (levelData.SceneName == string.Empty) {
			button.enabled = false;
			enabled = false;
		}
    }
	protected override void Start () {
		base.Start ();
		// Start sets the state outright: a door stays Locked only when lockForDemo is set, and
		// every other door counts as Finished.
		state = lockForDemo ? HubDoorState.Locked : HubDoorState.Finished;

		// On a return from this door's level, a medal sprite waiting in Hub.MedalFrom is shown and
		// flipped; with none, the normal medal is shown.
		if (Hub.ExitingLevel == levelData) {
			StartCoroutine(Coroutine_TeleportPlayer());
            GetComponent<Animator>().Play("Close");
			if (Hub.MedalFrom) {
				medal.sprite = Hub.MedalFrom;
				Flip();
			} else
				UpdateMedal();
        }
		else if (Hub.UnlockingLevel == levelData.SceneName)
            StartCoroutine(CoroutineUnlockFlip());
        else
            UpdateMedal();
	}

    IEnumerator Coroutine_TeleportPlayer () {
		// The player is moved only at the end of the frame, and then the camera jumps straight to
		// the new position.
		yield return new WaitForEndOfFrame();
		PlayerController.Instance.transform.position = transform.position;
		PlayerCamera.Instance.InstantFocusTarget();
    }

    public void Flip () {
		medal.GetComponent<Animator>().Play("Flip");
		Essence.AddExplosion(0, medal.bounds.center).startLifetime = 3;
		GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Unlock_Short);
	}

	public void FlipShort () {
		medal.GetComponent<Animator>().Play("FlipShort");
	}

    IEnumerator CoroutineUnlockFlip () {
        yield return new WaitForSeconds(1);
        Flip();
        newTxt.SetActive(true);
    }

    public void UpdateMedal () {
        if (state == HubDoorState.Locked)
            return;

        if (Chronometer.ChronoModeOn) {
            newTxt.SetActive(false);
            // In chrono mode a Finished door shows the level's medal, and any other state shows
            // the locked sprite.
            medal.sprite = state == HubDoorState.Finished ? GD.GetMedalSprite(GD.GetLevelMedal(levelData.SceneName)) : GD.HubData.Locked_Sprite;
        } else {
            newTxt.SetActive(state == HubDoorState.Unlocked);
			// Outside chrono mode, exactly 6 rescued splashers shows the complete sprite; any
			// other count shows the uncomplete sprite.
			medal.sprite = GD.GetLevelRescued(levelData.SceneName) == 6 ? GD.HubData.Complete_Sprite : GD.HubData.Uncomplete_Sprite;
        }
    }

	void Update () {
		if (GameManager.ValidationInputLocked) {
			button.enabled = false;
			return;
		}

		bool enterReady = false;
		if (canPressEnter && state != HubDoorState.Locked && PlayerController.Instance.State != PlayerState.Jumping) {
			// FreezeJump holds while the player is nearly still and the level can be entered; in
			// chrono mode only Finished doors qualify. For example, with x velocity 1.5 at a
			// Finished door, the jump button enters the level instead of jumping.
			PlayerController.Instance.FreezeJump = Mathf.Abs(PlayerController.Instance.Velocity.x) < 2 && (state == HubDoorState.Finished || !Chronometer.ChronoModeOn);
			if (PlayerController.Instance.FreezeJump) {
                if (Input.GetButton("A_and_Jump")) {
                    StartCoroutine(CoroutineLoadLevel());
                    // Returning here skips the button update for this frame. LockValidationInputs
                    // then makes later frames hide the button through the early return at the top.
                    return;
                }
                enterReady = true;
            }
		}

		button.enabled = enterReady;
	}

    IEnumerator CoroutineLoadLevel () {
		LockValidationInputs ();
        HUD.Instance.ScreenFadeOut(1);
		// This is set before the scene load so the hub's doors can tell, on return, which door the
		// player used.
		Hub.ExitingLevel = levelData;
        GetComponent<Animator>().Play("Open");
        PlayerController.Instance.Velocity = Vector3.zero;
        GameManager.LockControl = LockControlType.NoInputsNoCamOffset;

		// Records the level's medal as it stood when the player entered.
		if (Chronometer.ChronoModeOn) {
			// Save medal of entering the levle
			Chronometer.InitialSessionMedal = GD.GetLevelMedal(levelData.SceneName);
		}

        // The scene loads only once the one-second fade-out started above has finished.
        while (HUD.Instance.Fading)
            yield return null;

		SceneManager.LoadScene (levelData.SceneName);
    }

    void OnTriggerEnter (Collider col) {
        canPressEnter = true;
        if (enabled) {
            HubScreen.Instance.SetLevel(levelData.SceneName);
            HubScreen.Instance.Show();
        }
    }

    void OnTriggerExit (Collider col) {
        canPressEnter = false;
        if (enabled)
            HubScreen.Instance.Hide();
    }

}
