using UnityEngine;

/// <summary>
/// The GameGui is used in the game scenes to create and set up the HUD.
/// </summary>
public class GameGUI : GameActor {
	public bool autoHudAppear;

	public float startFadeDuration = .5f;

	public bool showScore = true;
	
	public float levelNameHeight = -15f;
	public Color shadowsColor = Color.black;
	
	public override void ResetActor ()
	{
		
	}
	
	void Awake() {
		// Runs in Awake, so HUD.Instance exists before any Start. This needs a GameManager on the
		// same object.
		HUD.Instance = (GameObject.Instantiate(GetComponent<GameManager>().gameData.HudPrefab) as GameObject).GetComponent<HUD>();
		HUD.Instance.showScore = showScore;
		HUD.Instance.autoHudAppear = autoHudAppear;
		HUD.Instance.levelNameHeight = levelNameHeight;
		// The settings are copied once at creation, so later changes on this component are not
		// seen by the HUD.
		HUD.Instance.SetShadowsColor(shadowsColor);
	}
}
