/*
 * Defines a lock that opens after as many notifications as it has generic-trigger sources.
 * `activations` counts the sources during the first initialisation. Each notification plays
 * `Activate`, and the last one plays `Unlock`, notifies clients and plays the completion sound.
 * With `startHidden`, the lock starts invisible and the first notification only reveals it.
 * Because `activations` is lowered by one, three sources need two counted notifications after the
 * reveal.
 */
using UnityEngine; // GetComponentInParent

public class MultiTrigger : Checkpoint
{
    public bool isCheckpoint;
    public bool startHidden;
    public bool progressionSounds = true;

    private int activations;
    private int count;

    private Animator animator;
    private bool skipFirstDone;

    public override void ResetActor()
    {
        base.ResetActor();
        if (NoReset) return;
        // Only `count` is reset; `activations` keeps its value from the first initialisation.
        count = 0;
        animator.Play("Idle");
        skipFirstDone = false;
    }

    protected override void Start()
    {
        base.Start();
        animator =
            Instantiate(GD.ElectronicTriggerData.Prefab_Lock, transform.position,
                        Quaternion.identity) as Animator;
        animator.transform.parent = transform;
        if (startHidden)
        {
            animator.gameObject.SetActive(false);
            // Accounts for the reveal-only notification, which is not counted.
            activations--;
        }
    }

    protected override void NotifyClients()
    {
        if (startHidden && !skipFirstDone)
        {
            animator.gameObject.SetActive(true);
            skipFirstDone = true;
            return;
        }

        count++;
        // The comparison is exact, so notifications beyond `activations` only play `Activate`
        // again.
        if (count == activations)
        {
            base.NotifyClients();
            animator.Play("Unlock");
            if (progressionSounds)
                GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_UnlockComplete, 2);
            return;
        }
        animator.Play("Activate");
    }

    public void PlayPitchedSound()
    {
        if (!progressionSounds) return;
        GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Unlock_Short, 1);
        // Pitch rises with progress: with count 1 of 4, it sits 25% of the way from the minimum to
        // the maximum pitch.
        GM.AudioManager.SetFxLayerPitch(1, Mathf.Lerp(GD.SoundData.SoundEffect_Unlock_Short.minPitch, 
            GD.SoundData.SoundEffect_Unlock_Short.maxPitch, count / (float)activations));
    }

    public override void OnGenericTriggerInit()
    {
        // Counts sources only during the first initialisation, so later resets do not inflate
        // `activations`.
        if (firstInitialisation)
            activations++;
    }

    protected override void Validate()
    {
        if (isCheckpoint)
            base.Validate();
    }
}
