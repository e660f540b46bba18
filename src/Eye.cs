/*
 * Each frame moves the dot toward the player's box center, limited to radius times the eye's x
 * scale.
 */
using UnityEngine;

/// <summary>
/// Antagonise visual le plus proche.
/// </summary>
public class Eye : MonoBehaviour 
{
	public Transform dot;
	public float radius = 2f;

	void Update()
	{
		Vector3 diff = PlayerController.Instance.BoxCenter - transform.position;
		diff = diff.normalized * Mathf.Min(diff.magnitude, radius*transform.localScale.x);
		dot.position = transform.position + new Vector3(diff.x, diff.y);

	}
}
