/*
 * Defines a destructible box that is not triggered by physical contact, because `IsColliderValid`
 * always rejects colliders. It is triggered only through `BulletTake`, `Hit` or
 * `OnGenericTriggerEnter`. Water bullets remove life and thicken the smoke; anti-water bullets and
 * generic triggers finish it at once. After `delay`, `Coroutine_Finish` disables the colliders,
 * plays the destruction visuals, drops essence and launches one `UnlockFeedback` per target. Each
 * target is notified only when its own feedback object has been destroyed. A key animator exists
 * only when some target is a `MultiTrigger`, and `LateUpdate` keeps it on the box.
 */
using System.Collections;
using UnityEngine; // GetComponent, FindChild, etc.
using UnityEngine.SceneManagement;

public class ElectronicTrigger : Trigger
{
    public int RemainingLife { get; private set; }
    public const float LinkMargin = 0.2f;

    public bool showKeyParticles = true;
    public bool destroyedVisual;
    public bool multiTriggerSound = true;

    private ParticleSystem _smoke;
    private ParticleSystem.EmissionModule smoke_em;
    private ShakeCameraParams _shakeCam;
    private bool _unlockDelay;

    /// <summary>
    /// Multiplies `CollectableCount` in the essence drop; reset to 1 on each reset.
    /// </summary>
    private int _colMult = 1;
    private int _collectableCount = 2;
    private int _life = 1;

    private Collider _aimingRadius;

    private bool _destroyed;
    private bool _finishing;
    private SpriteRenderer spriteRenderer;
    private Animator keyAnimator;
    private UnlockFeedback[] unlockFeedbacks;

    // -------------------------------PROPERTIES-------------------------------
    public ParticleSystem Smoke
    {
        get { return _smoke; }
    }

    public ShakeCameraParams ShakeCam
    {
        get { return _shakeCam; }
        set { _shakeCam = value; }
    }

    public bool UnlockDelay
    {
        get { return _unlockDelay; }
        set { _unlockDelay = value; }
    }

    public int CollectableMultiplier
    {
        get { return _colMult; }
        set { _colMult = value; }
    }

    public int CollectableCount
    {
        get { return _collectableCount; }
        set { _collectableCount = value; }
    }

    public int Life
    {
        get { return _life; }
        set { _life = value; }
    }

    public Collider AimingRadius
    {
        get { return _aimingRadius; }
        private set { _aimingRadius = value; }
    }

    public bool Destroyed
    {
        get { return _destroyed; }
    }

    public override void ResetActor()
    {
        base.ResetActor();
        _finishing = false;
        // Under `NoReset` only `_finishing` is cleared, so a destroyed box stays destroyed.
        if (NoReset) return;

        RemainingLife = Life;
        CollectableMultiplier = 1;
        if (colliderComponent)
        {
            if (AimingRadius)
                AimingRadius.enabled = true;
            colliderComponent.enabled = true;
        }

        if (destroyedVisual)
        {
            GetComponent<Animator>().enabled = true;
            spriteRenderer.sortingLayerName = "Default";
        }
        else if (spriteRenderer)
            spriteRenderer.enabled = true;

        StopSmoke();
        // Removes particles already emitted, since `StopSmoke` only sets the emission rate to
        // zero.
        _smoke.Clear();
        _destroyed = false;

        if (keyAnimator)
        {
            keyAnimator.Play("Idle");
            if (!showKeyParticles)
                ShowKeyParticles(false);
        }
    }

    protected override void Start()
    {
        base.Start();
        spriteRenderer = GetComponent<SpriteRenderer>();

        // Added once in `Start`, so the extra unlock delay applies to every later
        // `Coroutine_Finish`.
        if (UnlockDelay)
            delay += GD.ElectronicTriggerData.UnlockDelay;

        RemainingLife = Life;

        // Smoke is spawned at the collider's centre when there is one, otherwise at the transform.
        _smoke =
            ((GameObject)
             Instantiate(GD.ElectronicTriggerData.SmokeParticles,
                         colliderComponent
                             ? colliderComponent.bounds.center
                             : transform.position,
                         GD.ElectronicTriggerData.SmokeParticles.transform
                           .rotation)).GetComponent
                <ParticleSystem>();
        _smoke.transform.parent = transform;
        smoke_em = _smoke.emission;
        Transform aimingr = transform.FindChild("AimingRadius");
        if (aimingr)
            AimingRadius = aimingr.GetComponent<Collider>();

        // At most one key is created, for the first `MultiTrigger` target found.
        foreach (GameObject o in toTrigger)
            if (o.GetComponent<MultiTrigger>())
            {
                keyAnimator = Instantiate(GD.ElectronicTriggerData.Prefab_Key);
                if (!showKeyParticles)
                    ShowKeyParticles(false);
                break;
            }
        if (ShakeCam == null)
            ShakeCam = GD.CommonEnemyData.DeathShakeParameters;
    }

    public void ShowKeyParticles(bool show)
    {
        if (!keyAnimator) return;
        keyAnimator.enabled = show;
    }

    public override int GetCollectableCount()
    {
        // A box inside a `StarFillTrigger` reports no collectables.
        if (GetComponentInParent<StarFillTrigger>())
            return 0;

        int count = 0;
        for (int i = 0; i < toTrigger.Length; i++)
            if (toTrigger[i].tag != "NoLink")
                if (
                    !toTrigger[i].GetComponent<Trigger>() ||
                    toTrigger[i].GetComponent<MultiTrigger>())
                    if (
                        !toTrigger[i].GetComponent<Laser>() ||
                        toTrigger[i].GetComponent<Laser>().initialState ==
                        Laser.LaserState.On)
                        count += GD.ElectronicTriggerData.UnlockCollectableCount;

        return count;
    }

    protected override bool IsColliderValid(Collider col)
    {
        return false;
    }

    public void BulletTake(PaintBullet b)
    {
        // Once life is 0, further bullets are ignored; paint types other than water and anti-water
        // do nothing.
        if (RemainingLife == 0) return;

        if (b.PaintType == PaintType.AntiWater)
        {
            RemainingLife = 0;
            Finish();
        }
        else if (b.PaintType == PaintType.Water)
            Hit(1, b.Direction);
    }

    public void Hit(int count, Vector3 hitDirection)
    {
        ParticleSystem se = GD.FeedbackData.RobotHit.Play(colliderComponent.bounds.center, null, true);
        if (se)
            se.transform.rotation *= Quaternion.FromToRotation(Vector3.up, hitDirection);

        RemainingLife -= count;
        // Each point of damage raises the smoke rate by 0.25 from its current value: starting at
        // 0, two single hits give 0.25, then 0.5.
        smoke_em.rate =
            new ParticleSystem.MinMaxCurve(smoke_em.rate.constantMax + 0.25f * count);

        // Overkill is clamped, so life 1 hit for 3 ends at 0, not -2.
        if (RemainingLife <= 0)
        {
            RemainingLife = 0;
            Finish();
        }
    }

    /// <summary>
    /// _destroyed is set only after the delay inside the coroutine, so _finishing keeps a second
    /// call during that delay from starting Coroutine_Finish again.
    /// </summary>
    public virtual void Finish()
    {
        if (_destroyed || _finishing) return;
        _finishing = true;

        // True only when `Finish` is called with life left; `BulletTake`, `Hit` and
        // `OnGenericTriggerEnter` zero life first, so they never play this extra spark.
        bool lastHit = RemainingLife > 0;
        if (lastHit)
        {
            ParticleSystem se = GD.FeedbackData.RobotHit.Play(colliderComponent.bounds.center, null, true);
            if (se)
                se.transform.rotation *=
                    Quaternion.AngleAxis(UnityEngine.Random.Range(-90f, 90f), Vector3.up);
            RemainingLife = 0;
        }
        StartCoroutine(Coroutine_Finish());
    }

    IEnumerator Coroutine_Finish()
    {
        // Nothing visible changes until `delay` seconds have passed.
        yield return new WaitForSeconds(delay);

        if (colliderComponent)
        {
            if (AimingRadius)
                AimingRadius.enabled = false;
            colliderComponent.enabled = false;
        }

        // The camera shakes only if the box is on screen.
        if (ShakeCam != null && GameManager.Instance.IsOnScreen(transform.position))
            PlayerCamera.Instance.Shake(ShakeCam);

        // Only the first `MultiTrigger` target plays the pitched sound. It plays before the target
        // is notified, so it uses that lock's count from before this activation.
        if (multiTriggerSound)
            foreach (GameObject o in toTrigger)
            {
                MultiTrigger m = o.GetComponent<MultiTrigger>();
                if (m)
                {
                    m.PlayPitchedSound();
                    break;
                }
            }
        if (destroyedVisual)
        {
            GetComponent<Animator>().enabled = false;
            spriteRenderer.sprite = GD.ElectronicTriggerData.DestroyedBoxSprite;
            spriteRenderer.sortingLayerName = "Background";
            spriteRenderer.sortingOrder = GD.ElectronicTriggerData.DestroyedSortingOrder;
        }
        else if (spriteRenderer)
            spriteRenderer.enabled = false;

        StopSmoke();

        // The drop is `CollectableCount` × `CollectableMultiplier`, e.g. 2 × 3 = 6 essences.
        Essence.AddExplosion(CollectableCount*CollectableMultiplier, transform.position, 180);

        if (keyAnimator)
            keyAnimator.Play("Activate");

        // Indexed like `toTrigger`, so `Coroutine_WaitForUnlock(i)` notifies the matching target.
        unlockFeedbacks = new UnlockFeedback[toTrigger.Length];

        for (int i = 0; i < toTrigger.Length; i++)
        {
            GameObject obj = toTrigger[i];
            UnlockFeedback f =
                ((GameObject)
                 Instantiate(GD.ElectronicTriggerData.Prefab_UnlockFeedback,
                             keyAnimator
                                 ? keyAnimator.transform.position
                                 : spriteRenderer.bounds.center,
                             Quaternion.identity)).GetComponent
                    <UnlockFeedback>();
            f.target = obj.transform;
            f.GivesReward = obj.tag != "NoLink" &&
                            (obj.GetComponent<Trigger>() == null ||
                             obj.GetComponent<MultiTrigger>() != null) &&
                            ((obj.GetComponent<Laser>() == null) ||
                             obj.GetComponent<Laser>().initialState ==
                             Laser.LaserState.On);
            unlockFeedbacks[i] = f;
            StartCoroutine(Coroutine_WaitForUnlock(i));
        }
        // Set only after every feedback is launched; `_finishing` stays true until the next reset.
        _destroyed = true;

        yield return null;
    }

    IEnumerator Coroutine_WaitForUnlock(int toTriggerIndex)
    {
        // A destroyed Unity object compares false, so the wait ends when that feedback object has
        // been destroyed.
        while (unlockFeedbacks[toTriggerIndex])
            yield return null;
        NotifyClient(toTriggerIndex);
    }

    public void StopSmoke()
    {
        // Since `Hit` adds to the current rate, smoke builds up again from zero after this.
        smoke_em.rate = new ParticleSystem.MinMaxCurve(0);
    }

    protected override void DrawIcon()
    {
        Gizmos.DrawIcon(transform.position, "eclair.png");
    }

    public override void OnGenericTriggerEnter()
    {
        RemainingLife = 0;
        Finish();
    }

    private void LateUpdate()
    {
        if (keyAnimator)
        {
            if (colliderComponent)
                keyAnimator.transform.position = colliderComponent.bounds.center;
            else if (spriteRenderer)
                keyAnimator.transform.position = spriteRenderer.bounds.center;
            else
                keyAnimator.transform.position = transform.position;
        }
    }
}
