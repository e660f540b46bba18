using UnityEngine;

/// <summary>
/// PlayFX plays the Feedback once.
/// </summary>
public class PlayFX : Receiver
{
	public Feedback fx;
	public bool parentFX = true; //Is the particle system parented to the object
	/// <summary>
	/// When true, the particles stop once the first tweener on a parent HOTweenComponent completes.
	/// </summary>
	public bool fxDurationFromTween = false; //Is the feedback duration bound to the duration of the tween that created it ?

    private ParticleSystem particles;
    private Holoville.HOTween.Tweener tweener;
    
    /// <summary>
    /// Play the feedback (alone or parented to the transform, depending on the field 'parentFX').
    /// </summary>
    protected override void Execute ()
	{
		// Play is called with autoDestroy off, so the lifetime is handled here or by the effect
		// itself.
		ParticleSystem fxParticleSystem = fx.Play(transform.position, parentFX ? transform : null, false);

        if (fxParticleSystem && fxDurationFromTween)
        {
            tweener = GetComponentInParent<HOTweenComponent>().generatedTweeners[0];
            particles = fxParticleSystem;
        }
	}

	// If the particles are durating bound to a tween, do end them when the tween ends. 
    void LateUpdate()
    {
        if (particles && tweener.isComplete)
        {
            particles.Stop();
            // Waits for the remaining particles to fade before the object is destroyed.
            Destroy(particles.gameObject, particles.startLifetime + 0.1f);
            // Cleared so the stop and destroy happen only once.
            particles = null;
        }
    }
}
