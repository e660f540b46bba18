/*
 * Scrubs this object's first HOTween tweener to a cursor clamped to 0..1, with sign setting the
 * direction; ShowAndHide shows it, then reverses after two seconds.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;

public class AnimatedHUDElement : GameActor {
	float sign = -1;
	float cursor = 1;

	public override void ResetActor ()
	{
		StopAllCoroutines();
		cursor = 0;
		sign = -1;
	}
	
	protected override void Start() {
		base.Start();
	}
	
	public void ShowAndHide() {
		StopCoroutine("CoroutineSign");
		StartCoroutine("CoroutineSign");
	}
	
	public void Show(bool yes) {
		StopCoroutine("CoroutineSign");
		sign = yes? 1 : -1;
	}
	
	void Update() {
		// Unscaled time keeps this moving even when timeScale is zero, so a full sweep takes one
		// real second.
		cursor = Mathf.Clamp(cursor+(sign*Time.unscaledDeltaTime), 0, 1);
		GetComponent<HOTweenComponent>().generatedTweeners[0].GoTo(cursor);
	}
	
	IEnumerator CoroutineSign() {
		sign = 1;
		yield return new WaitForSeconds(2f);
		sign = -1;
	}
	
}
