/*
 * Defines a trigger that fires only for the colliders listed in `toCheck`, and once per stay:
 * `objectIn` marks each one inside until it leaves. `OnTriggerStay` forwards to the base enter
 * every physics step, so a collider already inside before initialisation still counts once
 * `initialized` becomes true. `FirstInitialisation` builds `objectIn` parallel to `toCheck`, and
 * later initialisations clear it.
 */
using System.Collections.Generic;
using UnityEngine; // GetComponentInParent

public class GenericTrigger : Trigger
{
    public List<Collider> toCheck;
    /// <summary>
    /// Same length and order as `toCheck` at first initialisation; entries added to `toCheck`
    /// afterwards would index past its end.
    /// </summary>
    protected bool[] objectIn;

    public override void ResetActor()
    {
        base.ResetActor();
        if (!NoReset)
        {
            // Until the inherited initialisation coroutine sets `initialized` again,
            // `IsColliderValid` rejects everything.
            initialized = false;
            StartCoroutine(Coroutine_Initialize());
        }
    }

    protected override bool IsColliderValid(Collider col)
    {
        // Accepts a listed collider only when it is not already marked inside, then marks it, so
        // repeated stay calls fire once.
        if (toCheck.Contains(col) && !objectIn[toCheck.IndexOf(col)] &&
            initialized)
        {
            objectIn[toCheck.IndexOf(col)] = true;
            return true;
        }
        return false;
    }

    protected virtual void OnTriggerStay(Collider col)
    {
        base.OnTriggerEnter(col);
    }

    protected virtual void OnTriggerExit(Collider col)
    {
        if (toCheck.Contains(col) && objectIn[toCheck.IndexOf(col)])
            objectIn[toCheck.IndexOf(col)] = false;
    }

    protected override void InitClients()
    {
        base.InitClients();
        // The first initialisation relies on `FirstInitialisation` filling the array; later ones
        // clear it unless `NoReset` holds.
        if (!firstInitialisation && !NoReset)
            for (int i = 0; i < objectIn.Length; i++)
                objectIn[i] = false;
    }

    protected override void FirstInitialisation()
    {
        objectIn = new bool[toCheck.Count];
        for (int i = 0; i < objectIn.Length; i++)
            objectIn[i] = false;
        base.FirstInitialisation();
    }

    protected override void DrawIcon()
    {
        Gizmos.DrawIcon(transform.position, "TriggerIcon.png");
    }
}
