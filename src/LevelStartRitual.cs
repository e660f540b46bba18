/*
 * Runs the level opening: the player runs in from this object's position with inputs locked.
 * Control is handed back at the first checkpoint, where the first music layer restarts and the HUD
 * appears.
 */
using UnityEngine;

public class LevelStartRitual : MonoBehaviour {
    private bool finished = false;
    private bool autoMusicStart;

    void Awake() {
        // On a hub scene entered from a level, the ritual turns itself off and changes nothing.
        if (Hub.ExitingLevel != null && Hub.IsLoaded) {
			gameObject.SetActive(false);
			return;
		}
        HUD.Instance.autoHudAppear = false;
        autoMusicStart = GameManager.Instance.AudioManager.autoMusicStart;
        // The audio manager's auto-start flag is saved and then cleared, so music waits for the
        // ritual; the saved value decides in Update whether the first layer restarts.
        GameManager.Instance.AudioManager.autoMusicStart = false;
    }
    void Start() {
        transform.FindChild("Trigger").GetComponent<Trigger>().NoReset = true;
        GameManager.LockControl = LockControlType.NoInputsNoCamOffset;
        PlayerController.Instance.transform.position = transform.position;
        // The player runs in at 3 below the run speed.
        PlayerController.Instance.Velocity = Vector3.right * (PlayerController.Instance.CD.RunSpeed - 3);
    }
    void Update() {
        if (finished)
            return;
        // The ritual ends once the player passes checkpoint 0's x position; the player is snapped
        // onto that checkpoint.
        if (PlayerController.Instance.transform.position.x > GameManager.Instance.checkPoints[0].PlayerPosition.x) {
			PlayerController.Instance.transform.position = GameManager.Instance.checkPoints[0].PlayerPosition;
            GameManager.LockControl = LockControlType.None;
            if (autoMusicStart) {
                GameManager.Instance.AudioManager.RestartLayer(MusicLayerID.MUSIC0);
                GameManager.Instance.AudioManager.SaveLayers(false);
            }
            HUD.Instance.Appear();
            finished = true;
        }
    }
}
