using UnityEngine;

/// <summary>
/// Ad-hoc script used to unsynchronize the animators
/// </summary>
public class AnimDesynchronizer : MonoBehaviour {

	public string animName = "Idle";

	/// <summary>
	/// Starting each animator at a random normalized time between 0 and 1 keeps copies of the same
	/// clip out of phase.
	/// </summary>
	void Start () 
	{
		Animator[] animators = GetComponentsInChildren<Animator>();

		foreach(Animator anim in animators)
		{
			anim.Play(animName, 0, Random.Range(0f, 1f));
		}
	}

}
