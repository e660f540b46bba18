/*
 * Runs a character that reacts when OnGenericTriggerEnter is called, for example by HubBell: it
 * opens its speech bubble and plays Detect, then after six seconds goes back to Idle and closes
 * the bubble.
 */
using UnityEngine;
using System.Collections;

public class HubSecretaire : GameActor {
	//=======================
	// Inspector
	//=======================
    public Animator buble;
    private Animator animator;

	//=======================
	// Public
	//=======================
	public override void ResetActor () {
		// nimp
	}

	//=======================
	// Monobehaviour
	//=======================
	protected override void Start () {
		base.Start();
        animator = GetComponent<Animator>();
    }

	//=======================
	// GenericTriggerableActor
	//=======================
	public override void OnGenericTriggerEnter () {
        // Restarting the coroutine resets the six-second timer on each new trigger.
        StopCoroutine("CoroutineDisplayBuble");
        StartCoroutine("CoroutineDisplayBuble");
    }

    IEnumerator CoroutineDisplayBuble() {
        buble.Play("Open");
        animator.Play("Detect");
        yield return new WaitForSeconds(6);
        animator.Play("Idle");
        buble.Play("Close");
    }
}
