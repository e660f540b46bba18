/*
 * Defines a checkpoint without a visual that locks player controls when triggered, and unlocks
 * them if triggered again while any lock is active. It can also teleport the player to the ground
 * spawn point. Resets stop its coroutines and release any control lock. It validates as a
 * checkpoint only when `isCheckpoint` is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LockControlTrigger : Checkpoint
{
    public LockControlType lockType;

    public bool teleportPlayer;
    public bool isCheckpoint;
    public bool instantCameraFocus = true;

    public override void ResetActor()
    {
        base.ResetActor();

        StopAllCoroutines();

        // Any lock is released on reset, whichever trigger set it.
        if (GameManager.LockControl != LockControlType.None)
            GameManager.LockControl = LockControlType.None;
    }

    protected override void Start()
    {
        // Set before `base.Start` so no marker is spawned and `PlayerPosition` has no offset.
        visual = false;
        base.Start();
    }

    protected override void NotifyClients()
    {
        base.NotifyClients();
        LockControl();
    }

    protected virtual void LockControl()
    {
        // Acts as a toggle: it locks only when controls are free, otherwise it unlocks.
        if (GameManager.LockControl == LockControlType.None)
        {
            GameManager.LockControl = lockType;
            PlayerController.Instance.Velocity = Vector3.zero;
            // The animation is frozen only for the freeze types, but it is unfrozen on every
            // unlock.
            if (lockType == LockControlType.FreezeAll || lockType == LockControlType.FreezeAllAndHide)
                PlayerController.Instance.FreezeAnim(true);

            if (teleportPlayer)
            {
                // The player is placed on the ground point and faced along the sign of
                // `transform.right.x`.
                PlayerController.Instance.transform.position = PlayerPosition;
                PlayerController.Instance.SetDirection(transform.right.x);
                if (instantCameraFocus)
                    PlayerCamera.Instance.InstantFocusTarget();
            }
        }
        else
        {
            GameManager.LockControl = LockControlType.None;
            PlayerController.Instance.FreezeAnim(false);
        }
    }

    protected override void Validate()
    {
        if (isCheckpoint)
            base.Validate();
    }
}
