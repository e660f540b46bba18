/*
 * Marks a player-detect zone that carries camera settings: distance, edge constraints, offset,
 * priority, transition speed and per-axis move locks. A zone with `startActive` off deactivates
 * itself in `Awake`. When `instantOnCheckpoint` is reached, the next reset switches all three
 * instant flags on, and they stay on.
 */
using UnityEngine; // GetComponentInParent

public class CameraZone : PlayerDetectZone
{
    public float distance = 20;
    public bool startActive = true;
    public bool leftConstraint, rightConstraint, topConstraint, bottomConstraint;
    public bool doubleSided;
    public float transitionSpeed = 5;
    public Vector2 offset;
    public int priority;
    public bool instantConstraints;
    public bool instantDistance;
    public bool instantOffset;
    public bool noMoveX;
    public bool noMoveY;
    public Checkpoint instantOnCheckpoint;

    bool turnInstant;

    protected override void Awake()
    {
        base.Awake();

        if (!startActive)
            gameObject.SetActive(false);
    }

    public override void ResetActor()
    {
        base.ResetActor();
        // `turnInstant` is consumed after one use, while the instant flags it sets are never
        // switched back off here.
        if (turnInstant)
        {
            instantConstraints = true;
            instantDistance = true;
            instantOffset = true;
            turnInstant = false;
        }
    }

    protected override void DrawIcon()
    {
        Gizmos.DrawIcon(transform.position, startActive ? "CameraIcon.png" : "CameraIcon_NoActive.png");
    }

    public override void OnCheckpoint(Checkpoint checkpoint)
    {
        base.OnCheckpoint(checkpoint);
        // Only records the request; the flags change on the following `ResetActor`.
        if (checkpoint == instantOnCheckpoint)
            turnInstant = true;
    }
}
