/*
 * Plays a named child's AudioSource if that child exists and is active.
 */
using UnityEngine;

public class AnimSoundPlay : MonoBehaviour{
    public void PlayChildSound(string sound) {
        Transform t = transform.FindChild(sound);
        if (t && t.gameObject.activeSelf) {
            t.GetComponent<AudioSource>().Play();
        }
    }
}
