/*
 * Drives a menu in which a camera and a boat travel between MainMenuItem stops linked by their
 * left, right, top and bottom neighbours. Awake restores the selected item from static fields, so
 * the position survives a scene reload, and it plays the intro only when that index is 0. Update
 * turns pad input into a target with SetNextItem and starts HOTween position tweens. LateUpdate
 * then bends the boat's depth, and the camera's when camMoveBackward is set, along a sine curve
 * until the camera tween completes and EndCameraTransition makes the target current.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Holoville.HOTween;

public class MainMenu : MonoBehaviour
{
	public GameData gameData;

	public Transform camTransform;
	public MainMenuItem openingItem;
	public MainMenuItem initialItem;
	public float initialTransitionDistanceFactor = 0.7f;
	public float initialTransitionDurationItem = 3;
	public float transitionDistanceFactor = 0.5f;
	public float transitionDurationItem = 0.5f;
	public EaseType transitionEase;

	public Transform boat;
	public float boatDepartureDelay = 1;

	public List<MainMenuItem> items;

	public GameObject introScene;

	MainMenuItem CurrentItem { get { return items[currentItemId]; } }

	/// <summary>
	/// These are static so the selection and its anchors carry over when the scene loads again.
	/// Child 0 of an item is its camera anchor and child 1 its boat anchor.
	/// </summary>
	static int currentItemId;
	static Transform currentCamAnchor;
	static Transform currentBoatAnchor;

	MainMenuItem nextItem;
	Transform nextCamAnchor;
	Transform nextBoatAnchor;

	bool isInitial;
	bool isPlayingIntro;
	bool isTransitioning;

	/// <summary>
	/// This is set from the source item's flag for the chosen direction and decides whether the
	/// camera dips along z during the move.
	/// </summary>
	bool camMoveBackward = true;

	/// <summary>
	/// This is the distance between the source and target items and scales how far the camera and
	/// boat dip.
	/// </summary>
	float itemDelta;
	Tweener tweenerCamPos;
	Tweener tweenerCamRot;
	Tweener tweenerBoat;
	float camTransitionElapsed;

	//If it's true, it's not
	//the first scene load of scripts, nthg has to be re-init.
	public static bool Initialized = false;

	public static void Load()
	{
		Hub.ExitingLevel = null;
		SceneManager.LoadScene(0);
	}

	void Awake()
	{
		if (!Initialized)
		{
			GameData.Instance = gameData;
			gameData.InitializePlayerData(false);
			Initialized = true;
		}

		// Index 0 is both the first-load value and the first entry in items, so returning to that
		// item also replays the intro.
		if (currentItemId == 0)
		{
			isInitial = true;
			isPlayingIntro = true;
		}
		else
			StopIntroScene();

		// Passing the current id reruns the animator crossfades and resolves the anchors from the
		// static index.
		SetCurrentItem(currentItemId);

		camTransform.position = currentCamAnchor.position;
		camTransform.rotation = currentCamAnchor.rotation;
		boat.position = currentBoatAnchor.position;
	}

	void Reset()
	{
		// isPlayingIntro stays false here, so the next Start press moves to initialItem instead of
		// replaying the intro.
		SetCurrentItem(openingItem);
		camTransform.position = currentCamAnchor.position;
		camTransform.rotation = Quaternion.identity;
		boat.position = currentBoatAnchor.position;

		isInitial = true;
		SetNextItem(null);

		camMoveBackward = true;
	}

	#region Intro

	void StopIntroScene()
	{
		introScene.SetActive(false);
		isPlayingIntro = false;
	}

	public void StopIntroSceneAndMove()
	{
		StopIntroScene();
		SetNextItem(initialItem);
		StartCamAndBoatTransition();
	}

	#endregion

	#region Item & anchor set

	void SetCurrentItem(int item)
	{
		// The outgoing item fades back to Idle before the index changes, and then the new item
		// fades to Hover.
		if (CurrentItem.animator)
			CurrentItem.animator.CrossFade("Idle", 0.1f, 0, 0f);

		currentItemId = item;
		// Each item needs at least two children, with the camera anchor first and the boat anchor
		// second.
		currentCamAnchor = CurrentItem.transform.GetChild(0);
		currentBoatAnchor = CurrentItem.transform.GetChild(1);

		if (CurrentItem.animator)
			CurrentItem.animator.CrossFade("Hover", 0.1f, 0, 0f);
	}

	void SetCurrentItem(MainMenuItem item)
	{
		// item must be an element of items, since IndexOf returns -1 otherwise.
		SetCurrentItem(items.IndexOf(item));
	}

	void SetNextItem(MainMenuItem item)
	{
		nextItem = item;

		// On null the old next anchors stay set, but StartCamAndBoatTransition returns before it
		// reads them.
		if (nextItem)
		{
			nextCamAnchor = nextItem.transform.GetChild(0);
			nextBoatAnchor = nextItem.transform.GetChild(1);
		}
	}

	#endregion

	void Update()
	{
		Vector2 inputDirsFromPad =
			new Vector2(
				Input.GetAxis("Joypad_Analog_Horizontal"),
				Input.GetAxis("Joypad_Analog_Vertical"));

		if (isPlayingIntro)
		{
			// Only rightward input speeds up the intro: full right, x = 1, gives 1 + 1 * 3 = 4
			// times normal speed, while leftward input leaves the speed as it is.
			if(inputDirsFromPad.x >= 0)
				introScene.GetComponent<Animator>().speed = 1f + inputDirsFromPad.x*3f;

			if (Input.GetButton("Start") || Input.GetButton("A_and_Jump"))
				StopIntroSceneAndMove();
			return;
		}
		else if (isTransitioning)
			return;

		if (Time.timeSinceLevelLoad < 0.5f)
			return;

		if (isInitial)
		{
			if (Input.GetButton("Start"))
			{
				SetNextItem(initialItem);
				StartCamAndBoatTransition();
			}
			return;
		}

		if (Input.GetButtonUp("Reset"))
		{
			Reset();
			return;
		}

		// Horizontal input wins over vertical, and only one direction is handled per frame.
		if (Input.GetButtonUp("A_and_Jump"))
			LoadLevel();
		else if (inputDirsFromPad.x > 0)
		{
			SetNextItem(CurrentItem.rightItem);
			StartCamAndBoatTransition();
			// CurrentItem is still the source here, since it changes only in EndCameraTransition,
			// and the flag is set before LateUpdate reads it.
			camMoveBackward = CurrentItem.moveBackwardR;
		}
		else if (inputDirsFromPad.x < 0)
		{
			SetNextItem(CurrentItem.leftItem);
			StartCamAndBoatTransition();
			camMoveBackward = CurrentItem.moveBackwardL;
		}
		else if (inputDirsFromPad.y > 0)
		{
			SetNextItem(CurrentItem.topItem);
			StartCamAndBoatTransition();
			camMoveBackward = CurrentItem.moveBackwardT;
		}
		else if (inputDirsFromPad.y < 0)
		{
			SetNextItem(CurrentItem.bottomItem);
			StartCamAndBoatTransition();
			camMoveBackward = CurrentItem.moveBackwardB;
		}
	}

	void LateUpdate()
	{
		// LateUpdate runs after the Update-driven tweens, so the z written here replaces the
		// tweened z while x and y keep the tween's values.
		if (!isTransitioning) return;

		UpdateCamAndBoatDistance();
	}

	void LoadLevel()
	{
		if (CurrentItem.sceneName == string.Empty)
			return;

		SceneManager.LoadScene(CurrentItem.sceneName);
	}

	#region Cam & boat move

	void StartCamAndBoatTransition()
	{
		// A null neighbour starts no move, so the edges of the item graph are dead ends.
		if (!nextItem)
			return;

		isTransitioning = true;
		itemDelta = Vector3.Distance(CurrentItem.transform.position, nextItem.transform.position);

		var tweenParams = new TweenParms();
		tweenParams.Prop("position", nextCamAnchor.position, false);
		tweenParams.UpdateType(UpdateType.Update);
		tweenParams.Ease(transitionEase);
		// Only the camera tween ends the transition, and its completion promotes nextItem to
		// current.
		tweenParams.OnComplete(EndCameraTransition);
		tweenerCamPos = HOTween.To(camTransform, isInitial?initialTransitionDurationItem:transitionDurationItem, tweenParams);
		tweenerCamPos.autoKillOnComplete = true;

		tweenParams = new TweenParms();
		tweenParams.Prop("position", nextBoatAnchor.position, false);
		tweenParams.UpdateType(UpdateType.Update);
		tweenParams.Ease(transitionEase);
		// On the first move the boat waits boatDepartureDelay and runs for the remaining time, so
		// with the defaults it leaves at 1 s and arrives with the camera at 3 s.
		if (isInitial)
		{
			tweenParams.Delay(boatDepartureDelay);
			tweenerBoat = HOTween.To(boat, initialTransitionDurationItem - boatDepartureDelay, tweenParams);
		}
		else
		{
			tweenerBoat = HOTween.To(boat, transitionDurationItem, tweenParams);
		}
		tweenerBoat.autoKillOnComplete = true;
	}

	void EndCameraTransition()
	{
		isTransitioning = false;
		// nextItem must be read here before SetNextItem clears it.
		SetCurrentItem(nextItem);
		SetNextItem(null);
		camTransitionElapsed = 0;
		isInitial = false;
	}

	void UpdateCamAndBoatDistance()
	{
		camTransitionElapsed += Time.deltaTime;

		float normalizedTime = isInitial?camTransitionElapsed / initialTransitionDurationItem:camTransitionElapsed / transitionDurationItem;

		if (camMoveBackward)
		{
			// The sine is 0 at both ends and 1 at the midpoint, so the camera starts and ends on
			// the anchors' z. For itemDelta 10 and factor 0.5, it sits 5 units below the linear z
			// at t = 0.5.
			var z = Mathf.Lerp(currentCamAnchor.position.z, nextCamAnchor.position.z, normalizedTime) - itemDelta * (isInitial?initialTransitionDistanceFactor:transitionDistanceFactor) * Mathf.Sin(normalizedTime * Mathf.PI);
			camTransform.position = new Vector3(camTransform.position.x, camTransform.position.y, z);
		}

		if (isInitial)
		{
			// Until the boat departs, only the camera is shaped.
			if (camTransitionElapsed < boatDepartureDelay) return;

			// This rescales time over the boat's window: elapsed 2 with delay 1 and duration 3
			// gives (2 - 1) / (3 - 1) = 0.5.
			normalizedTime = (camTransitionElapsed-boatDepartureDelay) / (initialTransitionDurationItem-boatDepartureDelay);
			var zBoat = Mathf.Lerp(currentBoatAnchor.position.z, nextBoatAnchor.position.z, normalizedTime) - itemDelta * initialTransitionDistanceFactor * Mathf.Sin(normalizedTime * Mathf.PI);
			boat.position = new Vector3(boat.position.x, boat.position.y, zBoat);
		}
		else
		{
			// The boat dips whether or not camMoveBackward is set.
			var z = Mathf.Lerp(currentBoatAnchor.position.z, nextBoatAnchor.position.z, normalizedTime) - itemDelta * transitionDistanceFactor * Mathf.Sin(normalizedTime * Mathf.PI);
			boat.position = new Vector3(boat.position.x, boat.position.y, z);
		}
	}

	#endregion
}
