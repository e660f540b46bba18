/*
 * Tracks the level's splashers, mirrors their state on the HUD, and writes the rescue results to
 * GD. Start subscribes to each splasher's Rescue event and marks the ones saved in earlier play.
 * SaveScore merges those with this run's rescues.
 */
using UnityEngine;
using System.Collections.Generic;

public class VictimeManager : GameActor {
	public List<Splasher> splashers;

	public override void ResetActor () {
		for (int i = 0; i < splashers.Count; i++) {
			// The HUD state is chosen in priority order: Dead, then Rescued, then AlreadySaved,
			// then NotSaved.
			HUD.Instance.SetSplasherState (i, splashers [i].Dead ? SplasherState.Dead : splashers [i].Rescued ? SplasherState.Saved : splashers[i].AlreadySaved ? SplasherState.AlreadySaved : SplasherState.NotSaved, false);
		}
	}

	protected override void Start () {
		base.Start ();

		foreach (Splasher s in splashers) {
			if (s)
				s.Rescue += OnSplasherRescued;
		}

		if (splashers.Count == 0)
			return;

		bool[] score;
		GD.GetCurrentLevelScore (out score);

		// already saved in game session
		for (int i = 0; i < score.Length; i++) {
			// Saved scores are matched to splashers by position, so the score must not be longer
			// than the list.
			splashers [i].AlreadySaved = score [i];
			if (splashers [i].AlreadySaved)
				HUD.Instance.SetSplasherState (i, SplasherState.AlreadySaved, true);
		}
	}

	private void OnSplasherRescued (Splasher v) {
		HUD.Instance.SetSplasherState (splashers.IndexOf(v), v.Dead ? SplasherState.Dead : SplasherState.Saved, true);
	}

	public void SaveScore () {
		bool[] score = new bool[splashers.Count];
		int count = 0;
		for (int i = 0; i < splashers.Count; i++) {
			score [i] = splashers [i].Rescued || splashers [i].AlreadySaved;
			if (score [i])
				count++;
		}

		// Outside chrono mode, when this save reaches all 6 rescues and the stored count was not
		// already 6, the hub door receives the uncomplete sprite and flips it on return.
		if (!Chronometer.ChronoModeOn)
			Hub.MedalFrom = count == 6 && GD.GetCurrentLevelRescued() != 6 ? GD.HubData.Uncomplete_Sprite : null;

		GD.SetCurrentLevelRescued(count);
		GD.SetCurrentLevelScore (score);
	}
}
