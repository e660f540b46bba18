/*
 * Holds a tint colour and a visibility flag with no behaviour.
 */
using UnityEngine;

public class Foreground : MonoBehaviour {
    public Color tint = Color.white;
    public bool visible = true;
}
