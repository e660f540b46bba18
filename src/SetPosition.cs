/*
 * Moves target onto this object's position each frame, after Update.
 */
using UnityEngine;

public class SetPosition : MonoBehaviour {
	public GameObject target;

	void LateUpdate () {
		target.transform.position = transform.position;
	}
}
