/*
 * Passes the intro's end to the menu, and does nothing when no menu is assigned.
 */
using UnityEngine;

public class IntroScene : MonoBehaviour {
	public MainMenu menu;

	public void EndScene () {
		if (!menu)
			return;
		menu.StopIntroSceneAndMove ();
	}

}
