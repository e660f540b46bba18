/*
 * An egg enemy that, once the player's box center comes within a detection radius, shakes while a
 * trap sound rises in pitch over GD.TrapDelay, then hatches into an alerted Fly. Update drives it.
 * Once hatched is set, Update does nothing more. When the ElectronicTrigger reports itself
 * destroyed, Update calls Die. Otherwise it starts Coroutine_Hatch the first time the player is
 * close enough. A touch from the player's capsule while the player is not invincible finishes the
 * trigger.
 */
using UnityEngine;
using System.Collections;

public class Egg : GameActor
{
    bool hatched;
    bool mustHatch;
    
    Animator anim;
    AudioSource audioSource;
    Collider colliderComponent;
    ElectronicTrigger electroTrigger;
    SpriteRenderer spriteRender;

    /// <summary>
    /// Does not call base.ResetActor; only a pending hatch is stopped and the hatch flags, animation
    /// and sound are restored.
    /// </summary>
    public override void ResetActor()
    {
        StopCoroutine("Coroutine_Hatch");
        hatched = false;
        mustHatch = false;
        anim.Play("Stand");
        if (audioSource.isPlaying) audioSource.Stop();
    }
    
    protected override void Start()
    {
        base.Start();
        
        anim = GetComponent<Animator> ();
        colliderComponent = GetComponent<Collider> ();
        electroTrigger = GetComponent<ElectronicTrigger> ();
        // The trigger's life comes from the egg data, but its collectable count comes from the fly
        // data, the same value GetCollectableCount returns.
        electroTrigger.Life = GD.EggData.Life;
        electroTrigger.CollectableCount = GD.FlyData.CollectableCount;
        spriteRender = GetComponent<SpriteRenderer>();
        // The AudioSource is added here at runtime, so ResetActor, Die and the hatch coroutine all
        // depend on Start having run.
        audioSource = gameObject.AddComponent<AudioSource>();
    }
    
    void Update()
    {
        if (hatched)
            return;
        
        if (electroTrigger.Destroyed)
        {
            Die();
            return;
        }
        // StartCoroutine runs the coroutine up to its first yield straight away, so mustHatch is
        // set in the same frame and the hatch is started only once; ResetActor clears the flag
        // again.
        if (!mustHatch)
        {
            if (Vector3.Distance(spriteRender.bounds.center, PlayerController.Instance.BoxCenter) < GD.EggData.DetectionRadius)
                StartCoroutine("Coroutine_Hatch");
        }
    }
    public override int GetCollectableCount()
    {
        return GD.FlyData.CollectableCount;
    }
    
    public void Die()
    {
        audioSource.Stop();
        StopCoroutine("Coroutine_Hatch");
        GD.FeedbackData.BulbExplode.Play(spriteRender.bounds.center, transform.parent, true);
        // Setting hatched makes Update return early from now on, so Update calls Die at most once.
        hatched = true;
    }
    void Hatch()
    {
        audioSource.loop = false;
        hatched = true;
        colliderComponent.enabled = false;
        // Both the egg's own collider and the collider on its first child are turned off, so the
        // hatched shell no longer registers contacts.
        transform.GetChild(0).GetComponent<Collider>().enabled = false;
        anim.Play("Hatch");
        GD.FeedbackData.BulbExplode.Play(spriteRender.bounds.center, transform.parent, true);

        Fly f = Instantiate(GD.CommonEnemyData.PrefabFly, transform.FindChild("SpawnPosition").position, Quaternion.identity) as Fly;
        // The fly is a separate object; ResetActor does not remove it.
        f.NoReset = true;
        f.StartAlerted = true;
        
        electroTrigger.StopSmoke();
    }
    
    IEnumerator Coroutine_Hatch()
    {
        mustHatch = true;
        anim.Play("Shake");

        GD.SoundData.SoundEffect_Trap.Setup(audioSource, 0, true);

        float elapsedTime = 0;
        while(elapsedTime < GD.TrapDelay)
        {
            elapsedTime += Time.deltaTime;
            // Pitch rises linearly from minPitch to maxPitch; with a TrapDelay of 2, after 1 s the
            // pitch is halfway. Mathf.Lerp clamps its factor to 0..1, so a last frame that
            // overshoots the delay still gives maxPitch.
            audioSource.pitch = Mathf.Lerp(GD.SoundData.SoundEffect_Trap.minPitch, GD.SoundData.SoundEffect_Trap.maxPitch, elapsedTime / GD.TrapDelay);
            yield return null;
        }
        
        Hatch();
    }
    
    void OnTriggerEnter(Collider c)
    {
        if (c == PlayerController.Instance.Capsule && !PlayerController.Instance.Invincible)
        {
            electroTrigger.Finish();
            return;
        }
    }
}
