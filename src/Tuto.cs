/*
 * Plays Open when the player comes within radius of the InfoIcon child and Close beyond radius +
 * 4, so the gap prevents flicker at the edge. It starts revealed, so it closes on the first frame
 * when the player is far away.
 */
using UnityEngine;

public class Tuto : MonoBehaviour {
    Animator anim;
    public float radius = 20;
    bool revealed = true;
    Transform cube;

    public bool Revealed {
        get { return revealed; }
        set { revealed = value; }
    }

    void Start() {
        GamepadManager.Instance.SwitchJoystick += new GamepadManager.OnJoystickSwitch(RefreshAnimations);
        anim = GetComponent<Animator>();
        cube = transform.FindChild("InfoIcon");
    }

    void Update () {
        if (!Revealed && Vector3.Distance(cube.position, PlayerController.Instance.BoxCenter) < radius) {
            anim.Play("Open");
            Revealed = true;
        } else if (Revealed && Vector3.Distance(cube.position, PlayerController.Instance.BoxCenter) > (radius + 4))  {
            anim.Play("Close");
            Revealed = false;
        }
    }

    public void RefreshAnimations() {
    }
}
