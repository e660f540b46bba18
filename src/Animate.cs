using UnityEngine;

[System.Serializable]
public class AnimationSet
{
    public GameObject toAnimate;
    /// <summary>
    /// Animator state names: anim plays on trigger and startAnim plays on reset, both on the given
    /// layer.
    /// </summary>
    public string anim;
    public string startAnim;
    public int layer;
}

/// <summary>
/// An animation event switches animators between animation states.
/// </summary>
public class Animate : Receiver 
{
    public AnimationSet[] animSets;

    //Go back to the beginning state.
	public override void ResetActor ()
	{
        base.ResetActor();

        // NoReset actors keep their current animation state through a reset.
        if (NoReset)
            return;

        foreach (var set in animSets)
        {
            // Each toAnimate must have an Animator, otherwise GetComponent returns null and the
            // call throws.
            set.toAnimate.GetComponent<Animator>().Play(set.startAnim, set.layer);
        }
	}

    //Run the selected animations.
	protected override void Execute ()
    {
        foreach (var set in animSets)
        {
            set.toAnimate.GetComponent<Animator>().Play(set.anim, set.layer);
        }
	}
}
