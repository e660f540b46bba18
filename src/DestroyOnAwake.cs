/*
 * Destroys its whole GameObject as soon as it awakes.
 */
using UnityEngine;

public class DestroyOnAwake : MonoBehaviour {
    void Awake() {
        Destroy(gameObject);
    }
}
