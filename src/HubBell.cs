/*
 * Runs a bell: when something enters its trigger, it alerts the linked HubSecretaire, plays the
 * bell sound on an AudioSource it added itself, and plays Ding for six seconds before going back
 * to Idle.
 */
using UnityEngine;
using System.Collections;

public class HubBell : GameActor {
	//=======================
	// Inspector
	//=======================
	public HubSecretaire secretaire;
    private Animator animator;
	private AudioSource audioSource;

	//=======================
	// Public
	//=======================
	public override void ResetActor () {
		// nimp
	}

	//=======================
	// Monobehaviour
	//=======================
    protected override void Start() {
        base.Start();
        audioSource = gameObject.AddComponent<AudioSource>();
        animator = GetComponent<Animator>();
    }

    void OnTriggerEnter(Collider col) {
        secretaire.OnGenericTriggerEnter();
		GD.SoundData.HubBell.Setup(audioSource, 0, true);

        // Stopping the running coroutine first restarts the six-second timer on each entry, so an
        // earlier ding cannot switch back to Idle too soon.
        StopCoroutine("CoroutineDing");
        StartCoroutine("CoroutineDing");
    }

    IEnumerator CoroutineDing() {
        animator.Play("Ding");
        yield return new WaitForSeconds(6);
        animator.Play("Idle");
    }
}
