/*
 * Fades the listed renderers' material alpha toward fadeMin while the player is inside the
 * trigger, and back toward fadeMax after the player leaves, at fadeSpeed per second. Each enter or
 * exit stops both fade coroutines before starting one, so two fades never run at once; reset snaps
 * alpha to fadeMax.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Script responsible of making the renderers reference faded when approaching
/// </summary>
public class Cover : GameActor {

	/// <summary>
	/// Renderers to fade
	/// </summary>
	public Renderer[] renderers;

	public float fadeSpeed = 1f;

	[Range(0, 1)]
	public float fadeMin = 0.2f, fadeMax = 1f;

	public override void ResetActor ()
	{
		StopAllCoroutines();
		foreach(Renderer rend in renderers)
		{
			rend.material.color = new Color(rend.material.color.r, rend.material.color.g, rend.material.color.b, fadeMax);
		}
	}

	void OnTriggerEnter(Collider col)
	{
		if(renderers.Length == 0)
			return;

		if(col.tag == "Player")
		{
			StopCoroutine("Coroutine_FadeIn");
			StopCoroutine("Coroutine_FadeOut");
			StartCoroutine("Coroutine_FadeOut");
		}
	}

	void OnTriggerExit(Collider col)
	{
		if(renderers.Length == 0)
			return;

		if(col.tag == "Player")
		{
			StopCoroutine("Coroutine_FadeIn");
			StopCoroutine("Coroutine_FadeOut");
			StartCoroutine("Coroutine_FadeIn");
		}
	}

	IEnumerator Coroutine_FadeIn()
	{
		// Only the first renderer's alpha is tested, and Mathf.Min clamps it to exactly fadeMax,
		// which ends the loop. With fadeSpeed 1, half a second starting from alpha 0.2 gives 0.7.
		while(renderers[0].material.color.a != fadeMax)
		{
			foreach(Renderer r in renderers)
			{
				r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, Mathf.Min(r.material.color.a+Time.deltaTime*fadeSpeed, fadeMax));
			}
			yield return null;
		}
	}

	IEnumerator Coroutine_FadeOut()
	{
		while(renderers[0].material.color.a != fadeMin)
		{
			foreach(Renderer r in renderers)
			{
				r.material.color = new Color(r.material.color.r, r.material.color.g, r.material.color.b, Mathf.Max(r.material.color.a-Time.deltaTime*fadeSpeed, fadeMin));
			}
			yield return null;
		}
	}


}
