/*
 * Collectible essences: some are placed in the level and picked up when the player comes near,
 * others are spawned to spring toward a target rigidbody and be collected automatically. The
 * static factories instantiate the prefab and set flags such as autoCollect and instantTarget
 * right after Instantiate, before Start runs. Start reads those flags to decide whether to add the
 * value to the level score at once and whether to launch the homing coroutine. Each instance is
 * kept in the static Instances list from Start until OnDestroy, which lets CollectAll collect them
 * all together. Collect adds the star and plays the sound, but only once canCollect is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Essence : GameActor
{
    /// <summary>
    /// Added to in Start and removed from in OnDestroy; CollectAll iterates it and then clears it.
    /// </summary>
    public static List<Essence> Instances = new List<Essence>();

    [System.NonSerialized]
    public bool autoCollect;
    [System.NonSerialized]
    public Rigidbody target;
    [System.NonSerialized]
    public bool smallDelay;

    [System.NonSerialized]
    public bool instantTarget;

    /// <summary>
    /// Points added to the level score: at Start for auto-collected essences, and in Collect for
    /// placed ones. Collect itself adds one star whatever the value is.
    /// </summary>
    [System.NonSerialized]
    public int value = 1;

    [System.NonSerialized]
    public GameActor emiter;

    /// <summary>
    /// Gate for Collect. Placed and instant-target essences set it in Start; the others get it from
    /// Coroutine_CanCollect after MinColDelay.
    /// </summary>
    private bool canCollect;
    private ParticleSystem particles;
    private TrailRenderer trail;

    /// <summary>
    /// Only auto-collected essences are destroyed on reset; placed ones stay in the level.
    /// </summary>
    public override void ResetActor()
    {
        if (this.autoCollect)
            Destroy(this.gameObject);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instances.Remove(this);
    }

    protected override void Start()
    {
        base.Start();
        particles = GetComponentInChildren<ParticleSystem>();
        trail = GetComponent<TrailRenderer>();
        trail.startWidth = Random.Range(GD.CollectableData.SizeMin, GD.CollectableData.SizeMax);
        if (autoCollect)
        {
            GM.StarManager.AddToLevelScore(value);
            StartCoroutine(Coroutine_AutoCollect());
            if (instantTarget)
            {
                canCollect = true;
            }
            else
            {
                StartCoroutine(Coroutine_CanCollect());
            }
        }
        else
        {
            canCollect = true;
        }

        Instances.Add(this);
    }

    void Update()
    {
        if (!this.gameObject)
            return;

        if (autoCollect)
        {
            // An essence in flight is destroyed without calling Collect if the player dies or its
            // target object is deactivated.
            if (PlayerController.Instance.State == PlayerState.Dead ||
                (target && !target.gameObject.activeSelf))
            {
                Destroy(this.gameObject);
                return;
            }
        }
        else
        {
            // A placed essence is collected within 2 units of the capsule centre.
            if (Vector3.Distance(PlayerController.Instance.Capsule.bounds.center, transform.position) < 2)
            {
                Collect();
                Disappear();
            }
        }

    }

    public bool Collect()
    {
        if (canCollect)
        {
            if (target)
            {
                // Reparenting the particles to the target keeps them playing after this object is
                // destroyed. They are removed after their duration plus start lifetime.
                particles.transform.parent = target.transform;
                particles.Play();
                Destroy(particles.gameObject, particles.duration + particles.startLifetime);
            }
            
            GM.StarManager.Add(1);
            // A placed essence is gone once collected, so it joins the level score here.
            if (!autoCollect)
                GM.StarManager.AddToLevelScore(value);
            GM.AudioManager.PlayFX(GD.SoundData.StarCollect);

            return true;
        }
        return false;
    }

    void Disappear()
    {
        Destroy(this.gameObject);
    }


    #region COROUTINES

    IEnumerator Coroutine_AutoCollect()
    {
        if(!instantTarget)
            yield return new WaitForSeconds(Random.Range(0.1f, GD.CollectableData.SpringDelay));
        if (!target)
            target = PlayerController.Instance.Body;
        SpringJoint j = gameObject.AddComponent<SpringJoint>();
        j.connectedBody = target;
        j.minDistance = 0;
        j.maxDistance = 0.1f;
        j.autoConfigureConnectedAnchor = false;
        j.anchor = Vector3.zero;
        // The joint pulls toward a point two units above the target's origin, which is the same
        // point the manual movement below aims at.
        j.connectedAnchor = 2*Vector3.up;
        j.spring = GD.CollectableData.Spring;
        j.damper = 1;
        j.enableCollision = true;
        j.breakForce = float.PositiveInfinity;
        j.enablePreprocessing = false;

        Vector3 targetPosition = target.transform.position + j.connectedAnchor;
        // Loops until the essence is within one unit of that point and canCollect is set, so a
        // delayed essence keeps circling until MinColDelay has passed. While paused it still
        // yields each frame but does not move. Example: with ForceFactor 20 at 50 fps it steps 0.4
        // units per frame.
        while (Vector3.Distance(targetPosition, transform.position) > 1 || !canCollect)
        {
            if (!GM.Paused)
            {
                transform.position += GD.CollectableData.ForceFactor * Time.deltaTime * (targetPosition - transform.position).normalized;
                if(!instantTarget)
                    trail.startWidth = Mathf.Max(trail.startWidth - Time.deltaTime * 0.5f, 0.1f);
                targetPosition = target.transform.position + j.connectedAnchor;
            }
            
            yield return null;
        }

        // Only the player body scores through Collect; any other target hands the essence to
        // StarFillTrigger.
        if (target == PlayerController.Instance.Body)
        {
            Collect();
        }
        else
        {
            StarFillTrigger.Instance.GetCollectable(this);
        }
        Disappear();
    }

    IEnumerator Coroutine_CanCollect()
    {
        yield return new WaitForSeconds(GD.CollectableData.MinColDelay);
        canCollect = true;
    }
    #endregion


    public static void AddExplosionNoFX(int count, Vector3 pos, int angle)
    {
        Essence e;
        for (int i = 0; i < count; i++)
        {
            e = Instantiate(GD.CollectableData.PrefabCollectabe, pos, Quaternion.identity) as Essence;
            e.autoCollect = true;
            // The launch direction is up, rotated about z by a random angle within plus or minus
            // half of angle. A value of 360 gives any direction in the plane; 90 gives directions
            // within 45 degrees of up. The impulse is 25 to 50.
            e.GetComponent<Rigidbody>().AddForce(Quaternion.AngleAxis(Random.Range(-angle / 2.0f, angle / 2.0f), Vector3.forward) * Vector3.up * Random.Range(25f, 50f), ForceMode.Impulse);
        }
    }

    public static ParticleSystem AddExplosion(int count, Vector3 pos, int angle = 360)
    {
        AddExplosionNoFX(count, pos, angle);

        return CreateExplosionParticles(count, pos);
    }

    public static ParticleSystem AddExplosion(int count, Vector3 pos, int angle, Color color)
    {
        ParticleSystem f = AddExplosion(count, pos, angle);
        f.startColor = color;

        return f;
    }

    public static ParticleSystem CreateExplosionParticles(int count, Vector3 pos)
    {
        ParticleSystem fx = Instantiate(GD.FeedbackData.RewardActivation, pos, Quaternion.identity).GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule em = fx.emission;
        // The rate scales with count but is capped at the prefab's own maximum: count 5 gives 50
        // unless the prefab allows less.
        em.rate = new ParticleSystem.MinMaxCurve(Mathf.Min(count * 10, em.rate.constantMax));

        Destroy(fx.gameObject, fx.duration + fx.startLifetime + 0.1f);

        return fx;
    }

    public static ParticleSystem CreateExplosionParticles(int count, Vector3 pos, Color color)
    {
        ParticleSystem fx = CreateExplosionParticles(count, pos);

        fx.startColor = color;

        return fx;
    }

    public static Essence Spawn(Vector3 position, bool noDelay)
    {
        Essence e = Instantiate(GD.CollectableData.PrefabCollectabe, position, Quaternion.identity) as Essence;
        e.smallDelay = !noDelay;
        // Delayed spawns get a kick in a random direction. Instant ones get no impulse and,
        // through instantTarget, can be collected from Start and skip the homing delay.
        if (e.smallDelay)
            e.GetComponent<Rigidbody>().AddForce(Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward) * Vector3.up * Random.Range(25f, 50f), ForceMode.Impulse);
        e.autoCollect = true;
        e.instantTarget = noDelay;
        return e;
    }

    public static void CollectAll()
    {
        // aux is the same list, not a copy. The loop doesn't change it because Destroy is
        // deferred, so OnDestroy's Remove runs only after Clear.
        List<Essence> aux = Instances;
        foreach (Essence e in aux)
        {
            e.canCollect = true;
            e.Collect();
            e.Disappear();
        }
        Instances.Clear();
    }

   
}
