using UnityEngine;

public class GamepadManager : MonoBehaviour {
	//=================================
	// delegate
	public delegate void OnJoystickSwitch ();

    //=================================
    // events
    public event OnJoystickSwitch SwitchJoystick;

    public static GamepadManager Instance = null;
	public GameData gameData = null;

	public GameData GD {
		get {
			return (gameData) ? gameData : GameActor.GD;
		}
	}

    void Awake() {
        Instance = this;
    }
	public void Update () {
		// Polls every frame and flips KeyboardMode only when it disagrees with whether any
		// joystick is connected, so SwitchJoystick fires once per change, not every frame.
		// An unplugged joystick can leave an empty name in the list; only named ones count.
		int joysticksCount = 0;
		foreach (string joystickName in Input.GetJoystickNames())
			if (joystickName != string.Empty)
				joysticksCount++;
		// With no joysticks the keyboard is forced on; any connected joystick forces it off.
		if (joysticksCount == 0 && !GD.KeyboardMode || joysticksCount > 0 && GD.KeyboardMode) {
			GD.KeyboardMode = !GD.KeyboardMode;
			if (SwitchJoystick != null)
				SwitchJoystick();
		}
    }
}
