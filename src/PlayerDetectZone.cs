/*
 * Defines a zone that detects the player by testing the player's position against its collider
 * bounds every `Update`, not through physics callbacks, which the empty `OnTriggerEnter` override
 * ignores. On entry it passes the player's `Box` to the base trigger's enter handler once, then
 * sets `playerInside`. `PlayerGoes` is raised on every entry and exit. The bounds are
 * axis-aligned, so a rotated collider detects over its enclosing box.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
// GetComponent, FindChild, etc.

public class PlayerDetectZone : Trigger
{
    public delegate void OnPlayerGoes(PlayerDetectZone sender);
    public event OnPlayerGoes PlayerGoes;
    protected bool playerInside;

    public bool PlayerInside
    {
        get { return playerInside; }
    }

    public override void ResetActor()
    {
        base.ResetActor();
        playerInside = false;
    }

    protected override bool IsColliderValid(Collider col)
    {
        return true;
    }
    // warn because IsColliderValid always return true
    protected override void OnTriggerEnter(Collider col) {}

    protected virtual void Update()
    {
        // Without a collider the zone never detects the player.
        if (!colliderComponent) return;

        if (colliderComponent.bounds.Contains(PlayerController.Instance.transform.position))
        {
            if (!PlayerInside)
            {
                // Runs only on the transition from outside to inside, so the base trigger sees one
                // entry per visit.
                base.OnTriggerEnter(PlayerController.Instance.Box);
                SetPlayerIn(true);
            }
        }
        else if (PlayerInside)
            SetPlayerIn(false);
    }

    protected virtual void SetPlayerIn(bool val)
    {
        playerInside = val;
        // Subscribers read `PlayerInside` from the sender to tell entry from exit.
        if (PlayerGoes != null)
            PlayerGoes(this);
    }

    protected override void DrawIcon()
    {
        Gizmos.DrawIcon(transform.position, "PlayerZoneIcon.png");
    }
}
