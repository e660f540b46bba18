/*
 * Runs the panel that describes the level behind the door the player is standing at. A Door's
 * trigger enter calls SetLevel and then Show, and its trigger exit calls Hide. Doors reach the
 * panel through Instance, which is assigned in Start. SetLevel gets the level's state, splasher
 * score, best time and medal from GD.
 */
using UnityEngine;

public class HubScreen : GameActor {
	//===============================
	// Inspector
	public TextMesh levelName;
    public TextMesh bestTime;
    public GameObject basics;
	public Animator[] splasherIcons;
	public SpriteRenderer[] medals;

	//===============================
	// Statics
	//===============================
	public static HubScreen Instance;

	//===============================
	// Publics
	//===============================
	public override void ResetActor () {
		// nimp
	}

	//===============================
	// Privates
	//===============================
	private Animator anim;

	//===============================
	// MonoBehaviour
	//===============================
	protected override void Start () {
		base.Start ();
		Instance = this;
		anim = GetComponent<Animator> ();
		anim.Play ("Hidden");
	}

	//===============================
	// Public functions
	//===============================

	public void Hide () {
		anim.Play ("Hide");
	}

	public void Show () {
		anim.Play ("Show");
	}

	public void Refresh () {

	}

    public void SetLevel(string sceneName) {
		HubDoorState state = GD.GetLevelState (sceneName);

        // Locked levels, and in chrono mode any level not yet Finished, hide the level name and
        // all splasher icons.
        if (state == HubDoorState.Locked || (state != HubDoorState.Finished && Chronometer.ChronoModeOn)) {
            levelName.gameObject.SetActive(false);
            for (int i = 0; i < splasherIcons.Length; i++) {
                splasherIcons[i].gameObject.SetActive(false);
            }
        } else {
			levelName.gameObject.SetActive(true);
            bool[] score;
			GD.GetLevelScore(sceneName, out score);
            // One icon is shown per score entry, so score must not be longer than splasherIcons;
            // icons beyond the score's length keep whatever state they had before.
            for (int i = 0; i < score.Length; i++) {
                splasherIcons[i].gameObject.SetActive(true);
                splasherIcons[i].Play(score[i] ? "SavedIdle" : "NotSavedIdle");
            }
        }

		if (Chronometer.ChronoModeOn && state == HubDoorState.Finished) {
			// The chrono layout keeps basics at the origin next to the time and medals; otherwise
			// basics moves 3 units down.
			basics.transform.localPosition = Vector3.zero;
			bestTime.gameObject.SetActive (true);
			bestTime.text = GD.GetLevelBestTime (sceneName);
			medals [0].gameObject.SetActive (true);
			medals [1].gameObject.SetActive (true);
			medals [2].gameObject.SetActive (true);
			medals [3].gameObject.SetActive (true);

			// Each slot shows its medal once the earned medal reaches that tier, otherwise a green
			// silhouette. For example, Silver fills slots 0 and 1, and slot 2 stays a green
			// silhouette. This relies on Medal ordering Bronze below Silver below Gold.
			medals [0].sprite = GD.GetLevelMedal (sceneName) >= Medal.Bronze ? GD.HubData.BronzeMedal_Sprite : GD.HubData.MedalSilhouette_Sprite;
			medals [0].color = medals [0].sprite == GD.HubData.MedalSilhouette_Sprite ? Color.green : Color.white;
			medals [1].sprite = GD.GetLevelMedal (sceneName) >= Medal.Silver ? GD.HubData.SilverMedal_Sprite : GD.HubData.MedalSilhouette_Sprite;
			medals [1].color = medals [1].sprite == GD.HubData.MedalSilhouette_Sprite ? Color.green : Color.white;
			medals [2].sprite = GD.GetLevelMedal (sceneName) >= Medal.Gold ? GD.HubData.GoldMedal_Sprite : GD.HubData.MedalSilhouette_Sprite;
			medals [2].color = medals [2].sprite == GD.HubData.MedalSilhouette_Sprite ? Color.green : Color.white;
		} else {
			basics.transform.localPosition = Vector3.down * 3;
			bestTime.gameObject.SetActive (false);
			medals [0].gameObject.SetActive (false);
			medals [1].gameObject.SetActive (false);
			medals [2].gameObject.SetActive (false);
			medals [3].gameObject.SetActive (false);
		}
    }
}
