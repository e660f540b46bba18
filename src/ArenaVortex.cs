/*
 * Runs a two-way vortex teleport. The first entry pulls the player in, moves the player and the
 * vortex to `destination`, and ejects the player there. The next entry sends the player back to
 * the recorded base position. `NotifyClients` locks controls, disables the collider and starts
 * `CoroutineTeleport`, which shrinks and spins the player, calls `Teleport` once the camera effect
 * reaches its half state, then grows the player back. `playerIn` selects the direction on every
 * step, and only `UnfreezePlayer` flips it. After the outbound trip, `Coroutine_WaitForSplasher`
 * sets `NoReset` once the splasher is rescued or dead, which freezes the vortex against later
 * resets.
 */
using UnityEngine;
using System.Collections;

public class ArenaVortex : Trigger
{
    public Splasher splasher;
    public Transform destination;

    Animator vortexAnimation;
    Vector3 basePosition;

    /// <summary>
    /// False until the first outbound ejection; chooses outbound versus return in
    /// `CoroutineTeleport`, `Teleport` and `UnfreezePlayer`.
    /// </summary>
    bool playerIn;

    public override void ResetActor()
    {
        // Once `Coroutine_WaitForSplasher` sets `NoReset`, resets leave the vortex position,
        // collider and animation untouched.
        if (!NoReset)
        {
            base.ResetActor();
            StopAllCoroutines();
            playerIn = false;
            Collider.enabled = true;
            transform.position = basePosition;
            vortexAnimation.Play("On");
        }
    }

    protected override void Start()
    {
        base.Start();
        basePosition = transform.position;
        destination.parent = transform.parent;
        vortexAnimation = Instantiate(GD.CommonEnemyData.VortexAnimation, transform.position, Quaternion.identity) as Animator;
        vortexAnimation.transform.parent = transform;
        // Points the spawned animator's `ParentExecuteFunction` back at this object.
        vortexAnimation.GetComponent<ParentExecuteFunction>().parentObject = gameObject;
    }

    protected override bool IsColliderValid(Collider col)
    {
        return true;
    }

    protected override void NotifyClients()
    {
        GameManager.LockControl = LockControlType.FreezeAllAndHide;
        // Keeps the trigger from firing again during the teleport; it is turned back on only by
        // `ActivateCollider` or by a reset.
        Collider.enabled = false;
        StartCoroutine(CoroutineTeleport());
    }

    IEnumerator CoroutineTeleport()
    {
        // Captured at the start because `playerIn` can change during the coroutine through
        // `UnfreezePlayer`.
        bool trigger = !playerIn;
        vortexAnimation.Play("In");
        if (trigger)
        {
            GM.AudioManager.MuteLayers(1f);
            GM.AudioManager.IgnoreLayerMuting = true;
        }

        PlayerCamera.Instance.PlayVortexEffect();
        float elapsedTime = 0;
        // The pull-in phase ends when the camera effect reports `Half`, not after a fixed time.
        // The ratio saturates at 1 after 0.5 s, so the player sits at scale 0 on the vortex centre
        // if the effect runs longer.
        while (PlayerCamera.Instance.VortexState != VortexEffectState.Half)
        {
            // 0.5 sec
            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, 0.5f);
            float ratio = elapsedTime / 0.5f;
            // Lerping from the current position with a growing ratio reaches the vortex exactly
            // once the ratio hits 1.
            PlayerController.Instance.transform.position = Vector3.Lerp(PlayerController.Instance.transform.position, transform.position, ratio);
            PlayerController.Instance.transform.localScale = Vector3.one * (1f - ratio);
            PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360 * ratio;
            PlayerController.Instance.DisplayCanon(false);
            yield return null;
        }
        PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
        Teleport();

        vortexAnimation.Play("Out");

        // 0.5 sec
        elapsedTime = 0;
        // An exact comparison is reliable here because `Mathf.Min` clamps `elapsedTime` to exactly
        // 0.5f.
        while (elapsedTime != 0.5f)
        {
            elapsedTime = Mathf.Min(elapsedTime + Time.deltaTime, 0.5f);
            float ratio = elapsedTime / 0.5f;
            PlayerController.Instance.transform.localScale = Vector3.one * ratio;
            PlayerController.Instance.transform.localEulerAngles = Vector3.forward * 360 * ratio;
            yield return null;
        }
        PlayerController.Instance.transform.localEulerAngles = Vector3.zero;
        PlayerController.Instance.DisplayCanon(true);

        if (!trigger)
        {
            GM.AudioManager.IgnoreLayerMuting = false;
            GM.AudioManager.UnmuteLayers(1f);
        }
        else
        {
            // Only on the outbound trip, clients are notified after the camera effect finishes,
            // not when the player reappears.
            while (PlayerCamera.Instance.VortexState != VortexEffectState.Finish)
                yield return null;
            base.NotifyClients();
        }
    }

    void Teleport()
    {
        if (!playerIn)
        {
            PlayerController.Instance.transform.position = destination.position;
            PlayerCamera.Instance.InstantFocusTarget();
            // Moving the vortex to the destination makes the return trip start from there.
            transform.position = destination.position;
            StartCoroutine(Coroutine_WaitForSplasher());
        }
        else
        {
            PlayerController.Instance.transform.position = basePosition;
            PlayerCamera.Instance.InstantFocusTarget();
            transform.position = basePosition;
        }
        Essence.CollectAll();
    }

    protected override void DrawIcon()
    {
        Gizmos.DrawIcon(transform.position, "PlayerZoneIcon.png");
    }

    IEnumerator Coroutine_WaitForSplasher()
    {
        while (!splasher.Rescued && !splasher.Dead)
            yield return null;

        vortexAnimation.Play("Appear");
        // From here on `ResetActor` no longer restores the vortex.
        NoReset = true;
    }

    public void UnfreezePlayer()
    {
        GameManager.LockControl = LockControlType.None;
        if (!playerIn)
        {
            // On the outbound ejection the player is launched along `destination.up`; on the
            // return the player is launched along the vortex's own up, since the vortex is then
            // back at `basePosition`.
            PlayerController.Instance.Velocity = destination.up *
                                                 GD.CommonEnemyData.
                                                     VortexEjectionSpeed;
            playerIn = true;
        }
        else
            PlayerController.Instance.Velocity = transform.up *
                                                 GD.CommonEnemyData.VortexEjectionSpeed;

        // Faces the player along the horizontal launch direction; a zero x velocity gives 1 from
        // `Mathf.Sign`.
        PlayerController.Instance.LastOrientation =
            Mathf.Sign(PlayerController.Instance.Velocity.x);
    }

    public void ActivateCollider()
    {
        Collider.enabled = true;
    }
}
