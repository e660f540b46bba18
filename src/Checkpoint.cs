/*
 * Defines a player zone that records a ground-level respawn point, fires `CheckpointReached` when
 * validated, and marks the listed actors `NoReset` so later resets skip them. `Register`
 * subscribes a listener to every checkpoint held by `GameManager`. When the current checkpoint is
 * reset, `forceTrigger` makes the next `Update` re-enter the trigger without the player. Visual
 * checkpoints spawn an animated marker at the respawn point and supply collectables through
 * `GetCollectableCount`.
 */
using UnityEngine; // GetComponentInParent

public class Checkpoint : PlayerDetectZone
{
    public delegate void OnCheckpointReached(Checkpoint checkpoint);

    public event OnCheckpointReached CheckpointReached;

    public GameActor[] noResetActors;
    public bool visual = true;

    private Transform playerPosition;
    protected Animator anim;

    bool alreadyValidated;

    bool forceTrigger;

    public static void Register(CheckpointListener l)
    {
        foreach (Checkpoint c in GameManager.Instance.checkPoints)
            c.CheckpointReached += l.OnCheckpoint;
    }

    public Vector3 PlayerPosition
    {
        get
        {
            // Visual checkpoints place the player 4 units along `transform.right` from the ground
            // point, so the player does not land on the marker.
            return visual ? playerPosition.position + transform.right * 4 : playerPosition.position;
        }
    }

    public Vector3 PlayerPositionNoOffset
    {
        get { return playerPosition.position; }
    }

    public override void ResetActor()
    {
        base.ResetActor();
        // Requires both that this is the active checkpoint and that it has a collider; the trigger
        // itself fires in the next `Update`.
        forceTrigger = GM.CurrentCheckpoint == this && colliderComponent;
    }

    protected override void Start()
    {
        base.Start();
        ComputePlayerPosition();
        if (visual)
        {
            GameObject o = Instantiate(GD.CheckpointData.CheckpointVisual);
            anim = o.GetComponent<Animator>();
            o.transform.position = playerPosition.position;
            o.GetComponent<ParentExecuteFunction>().parentObject = gameObject;
            gameObject.AddComponent<AudioSource>();
        }
    }

    protected override void Update()
    {
        base.Update();
        if (forceTrigger)
        {
            OnGenericTriggerEnter();
            // Cleared after firing, so the forced trigger happens once per reset.
            forceTrigger = false;
        }
    }

    public override int GetCollectableCount()
    {
        return visual ? GD.CheckpointData.CheckpointCollectabeCount : 0;
    }

    protected override void NotifyClients()
    {
        base.NotifyClients();
        Validate();
    }

    protected virtual void Validate()
    {
        // Validation runs once per checkpoint; `ForceValidation` alone still raises the event
        // every time it is called.
        if (alreadyValidated) return;
        ForceValidation();
        foreach (GameActor actor in noResetActors)
        {
            // Every `GameActor` component on each listed object is flagged, not just the one in
            // the array.
            GameActor[] ga = actor.GetComponents<GameActor>();
            foreach (GameActor a in ga)
                a.NoReset = true;
        }

        if (visual)
        anim.Play("CheckpointAppear");
        alreadyValidated = true;
    }

    public void ForceValidation()
    {
        CheckpointReached(this);
    }

    protected void ComputePlayerPosition()
    {
        playerPosition = new GameObject(name + "_PlayerPosition").transform;
        RaycastHit rh;
        // The spawn point moves to the ground only if the downward ray hits the collision layers
        // within 500 units.
        if (Physics.Raycast(transform.position, Vector3.down, out rh, 500, GameManager.LM_COLLISIONS))
            playerPosition.position = rh.point;

        // Parented after positioning, so the point keeps its world position and then follows the
        // checkpoint.
        playerPosition.parent = transform;
    }

    protected override void DrawIcon()
    {
        Gizmos.DrawIcon(transform.position, "CheckpointIcon.png", true);
    }

    public void PlaySound()
    {
        GD.CheckpointData.ActivationSound.ForceSetup(GetComponent<AudioSource>(), -1);
    }

    public virtual void Explode()
    {
        // Drops the same collectable count that `GetCollectableCount` reports for a visual
        // checkpoint, from the marker's Ball child.
        Essence.AddExplosion(GD.CheckpointData.CheckpointCollectabeCount, anim.transform.FindChild("Ball").position, 120);
        PlayerCamera.Instance.Shake(GD.CheckpointData.ShakeCamParameters);
    }

    void PopSparkles()
    {
        ParticleSystem se = GD.FeedbackData.RobotHit.Play(anim.transform.FindChild("Ball").position, transform, true);
        if (se)
            se.transform.rotation *= Quaternion.AngleAxis(Random.Range(-50f, 50f), Vector3.up);
    }
}
