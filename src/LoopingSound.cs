/*
 * Adds an AudioSource on request. Each frame it drops the source's priority to 255, the lowest,
 * while the player is beyond maxDistance, and restores the recorded priority once the player is
 * back in range.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class LoopingSound : MonoBehaviour {
    AudioSource audioSource;
    /// <summary>
    /// The value 255 also marks that no priority has been recorded yet.
    /// </summary>
    int initPriority = 255;

    public AudioSource AudioSource {
        get { return audioSource; }
    }

    public void AddSound() {
        audioSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// AddSound must run before the first Update, since audioSource is only assigned there.
    /// </summary>
    void Update() {
        if (!audioSource.enabled) { return; }
        if (Vector3.Distance(PlayerController.Instance.BoxCenter, transform.position) > audioSource.maxDistance) {
            if (initPriority == 255) {
                initPriority = audioSource.priority;
            }
            audioSource.priority = 255;
        } else {
            if (audioSource.priority == 255) {
                if (initPriority == 255) {
                    initPriority = audioSource.priority;
                } else {
                    audioSource.priority = initPriority;
                }
            }
        }
    }
}
