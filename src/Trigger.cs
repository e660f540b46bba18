/*
 * Relays one activation to every GameActor on each object in toTrigger and starts the first
 * HOTween tweener found on it. Activation comes from OnTriggerEnter, gated by IsColliderValid, or
 * from OnGenericTriggerEnter and TriggerByAnimationEvent; all of them pass through
 * alreadyTriggered and the optional delay coroutine. ResetActor cancels pending delays,
 * reinitialises clients and rearms the trigger unless NoReset is set, and then either pauses
 * client tweens or jumps them to their end once a checkpoint was passed after activation.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A trigger sends 'trigger' messages to a list of receivers.
/// Usually, the trigger is the action component and the receivers are the visual/audio/gameplay components.
/// </summary>
public class Trigger : GameActor, CheckpointListener
{
    /// <summary>
    /// Seconds before notifying; exactly 0 notifies in the same call.
    /// </summary>
    public float delay;
    public bool triggerOnce;
    /// <summary>
    /// Keeps alreadyTriggered set across ResetActor, unlike triggerOnce alone.
    /// </summary>
    public bool onlyOnce;

    public GameObject[] toTrigger;

    protected bool alreadyTriggered;
    protected Collider colliderComponent;
    /// <summary>
    /// True once a checkpoint was reached after this trigger fired; ResetActor then finishes client
    /// tweens instead of pausing them.
    /// </summary>
    protected bool checkpointPassed;

    public Collider Collider { get { return colliderComponent; } }
    public BoxCollider Box { get { return colliderComponent as BoxCollider; } }

    /// <summary>
    /// Init clients and cache result.
    /// </summary>
    protected virtual void Awake()
    {
        colliderComponent = GetComponent<Collider>();

        InitClients();
    }

    // Stop all running actions.
    public override void ResetActor()
    {
        // Cancels any pending DelayedTriggerCoroutine, so a delayed notification never lands after
        // a reset.
        StopAllCoroutines();

        if (!NoReset)
        {
            InitClients();

            if(!onlyOnce)
                alreadyTriggered = false;
        }

        for(int i = 0; i < toTrigger.Length; i++)
        {
            HOTweenComponent h = toTrigger[i].GetComponent<HOTweenComponent>();
            if(h)
            {
                foreach(var t in h.generatedTweeners)
                {
                    if(NoReset || checkpointPassed)
                    {
                        // A negative loop count means endless looping, which has no end to jump
                        // to, so the tween is moved to the end of one loop and keeps playing.
                        if(t.loops < 0)
                        {
                            t.GoToAndPlay(t.duration);
                        }
                        else
                        {
                            t.GoTo(t.fullDuration);
                        }
                    }
                    else
                    {
                        // Without a checkpoint, tweens stop where they are until triggered again.
                        t.Pause();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Init only to avoid sending messages when setting non reset.
    /// </summary>
    protected virtual void InitClients()
    {
        for (int i = 0; i < toTrigger.Length; i++)
        {
            InitClient(i);
        }
    }

    /// <summary>
    /// Init a client.
    /// </summary>
    protected virtual void InitClient(int clientIndex)
    {
        // Every GameActor component is included, so one target can hold several receivers.
        GameActor[] actors = toTrigger[clientIndex].GetComponents<GameActor>();
        foreach (var actor in actors)
        {
            actor.OnGenericTriggerInit();
        }
    }

	/// <summary>
	/// Pause the clients' tweens so they play back from the beginning when triggered.
	/// </summary>
    protected override void Start()
    {
        base.Start();

        Checkpoint.Register(this);

        foreach(var go in toTrigger)
        {
            // Only the first generated tweener is paused, matching NotifyClient, which plays only
            // that one.
            if(go && go.GetComponent<HOTweenComponent>())
                go.GetComponent<HOTweenComponent>().generatedTweeners[0].Pause();
        }

        FirstInitialisation();
    }

    protected bool initialized = true;
    protected bool firstInitialisation = true;

    protected virtual void FirstInitialisation()
    {
        firstInitialisation = false;
    }

    /// <summary>
    /// Sends the messages, if delay is set sends it delayed.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider col)
    {
        if (IsColliderValid(col))
        {
            if (alreadyTriggered)
                return;

            if (delay == 0)
            {
                NotifyClients();
            }
            else
            {
                StartCoroutine(DelayedTriggerCoroutine());
            }

            // With triggerOnce false this stays false, so every valid entry fires again; with
            // true, further entries are ignored until ResetActor clears it.
            alreadyTriggered = triggerOnce;
        }
    }

    protected virtual bool IsColliderValid(Collider col)
    {
        // The base accepts no collider, so OnTriggerEnter does nothing unless a subclass overrides
        // this.
        return false;
    }

	/// <summary>
	/// Notify all clients.
	/// </summary>
	protected virtual void NotifyClients()
	{
		for(int i = 0; i < toTrigger.Length; i++)
		{
			NotifyClient(i);
		}
	}

	/// <summary>
	/// Notify a client.
	/// </summary>
	protected virtual void NotifyClient(int clientIndex)
    {
        GameActor[] actors = toTrigger[clientIndex].GetComponents<GameActor>();
        foreach (var actor in actors)
        {
            actor.OnGenericTriggerEnter();
        }

        HOTweenComponent h = toTrigger[clientIndex].GetComponent<HOTweenComponent>();
        if(h)
        {
            h.generatedTweeners[0].Play();
        }
    }

    protected virtual void DrawIcon()
    {
    }

    protected override void OnSetNoReset()
    {
        foreach(var go in toTrigger)
        {
            var actors = go.GetComponents<GameActor>();
            foreach(var a in actors)
            {
                // NoReset on this trigger is copied to each client and to the first
                // AutoAntiwaterFX found under it.
                a.NoReset = NoReset;
            }

            AutoAntiwaterFX fx = go.GetComponentInChildren<AutoAntiwaterFX>();
            if(fx != null)
            {
                fx.NoReset = NoReset;
            }
        }
    }

    public void TriggerByAnimationEvent()
    {
        // Follows the same alreadyTriggered and delay rules as any other activation.
        OnGenericTriggerEnter();
    }

    public override void OnGenericTriggerEnter()
    {
        if (alreadyTriggered)
            return;

        if (delay == 0)
        {
            NotifyClients();
        }
        else
        {
            StartCoroutine(DelayedTriggerCoroutine());
        }

        alreadyTriggered = triggerOnce;
    }

    public virtual void OnCheckpoint(Checkpoint checkpoint)
    {
        if (alreadyTriggered)
            checkpointPassed = true; 
    }

    protected virtual IEnumerator DelayedTriggerCoroutine()
    {
        yield return new WaitForSeconds(delay);
        NotifyClients();
    }

    protected IEnumerator Coroutine_Initialize()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        initialized = true;
    }
}
