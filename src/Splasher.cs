/*
 * Rescuable character that calls for help, can die, and, when the player touches it, is rescued
 * and flies off on a rocket. Its base per-frame update runs from LateUpdate, and only until it is
 * rescued; animation selection follows. Touching the player capsule calls Collect, which stops all
 * coroutines, freezes the body, sets NoReset and raises Rescue. Enter_Dead also raises Rescue,
 * with Dead set. TakeOff restores the starting constraints and begins the rocket flight.
 * DetachLetter sends the letter toward the HUD. With givesReward false it is reskinned, reports no
 * collectables and uses special sparkles and a special call sound.
 */
using System;
using System.Collections;
using UnityEngine;

public class Splasher : GameCharacter
{
    public delegate void OnRescue(Splasher v);
    public event OnRescue Rescue;

    /// <summary>
    /// When false, the splasher is reskinned, reports zero collectables, shows special sparkles and
    /// uses the special call sound.
    /// </summary>
    public bool givesReward = true;

    /// <summary>
    /// True while airborne, set from SetOnGround; Coroutine_Help shows the help icon only then.
    /// </summary>
    bool sayHelp;
    bool _rescued;
    bool _dead;
    bool alreadySaved;

    // Components 
    ParticleSystem rocketTrail;
    ParticleSystem.EmissionModule rocketTrail_em;
    GameObject specialSparkles;
    Collider aimingAssist;
    Animator icon;
    Animator backpack;
    Transform backpackParent;
    Transform letterTransform;
    /// <summary>
    /// Set for half a second after a water bullet hits, which forces the WaterSplash animation
    /// while on the ground.
    /// </summary>
    bool waterSplash;
    

    /// <summary>
    /// Position in the victim manager's splasher list. It picks the letter and is passed to the
    /// letter feedback so it can find its HUD icon.
    /// </summary>
    int index;

    protected override int Get_DropCount() {return GD.Splasherdata.DropCount;}
    protected override int Get_CollectableCount() { return givesReward ? GD.Splasherdata.CollectableCount : 0;}
    protected override float Get_BounceImpulse() { return GD.Splasherdata.BounceImpulse; }
    protected override float Get_BulletBounceImpulse() { return GD.Splasherdata.BounceImpulse; }
    protected override ReskinData Get_ReskinData() { return GD.Splasherdata.SpecialReskinData; }
    public bool Rescued
    {
        get { return _rescued; }
        set { _rescued = value; }
    }

    public bool Dead
    {
        get { return _dead; }
        private set { _dead = value; }
    }

    public bool AlreadySaved
    {
        get { return alreadySaved; }
        // Setting true makes the sprite half transparent; setting false leaves the colour as it
        // is.
        set
        {
            alreadySaved = value;
            if(value)
                spriteRenderer.color = new Color(1, 1, 1, 0.5f);
        }
    }
    protected override bool DestroyIfNoReset
    {
        get
        {
            return false;
        }
    }
    /// <summary>
    /// A reset restarts the help calls and returns the visuals to idle. A rescued splasher skips
    /// this because Collect set NoReset.
    /// </summary>
    public override void ResetActor()
    {
        base.ResetActor();
        if (NoReset)
            return;
        Dead = false;
        Rescued = false;
        rocketTrail.Clear();
        rocketTrail_em.enabled = false;

        StartCoroutine(Coroutine_Help());
        spriteRenderer.enabled = true;
        spriteRenderer.sortingLayerName = "Default";
        aimingAssist.enabled = true;
        waterSplash = false;
        backpack.Play("Idle");
        if (!givesReward)
            specialSparkles.SetActive(true);
    }

    protected override void Start()
    {
        base.Start();

        aimingAssist = transform.FindChild("AimingAssist").GetComponent<Collider>();

        CurrentState = State.Idle;
        StartCoroutine(Coroutine_Help());
        StartCoroutine(Coroutine_OutOfScreenUniqueColCheck());

        backpackParent = transform.FindChild("BackpackParent");
        Transform rt = backpackParent.transform.FindChild("RocketTrailAnchor");
        rocketTrail = Instantiate(GD.Splasherdata.RocketTrail, rt.position, Quaternion.identity) as ParticleSystem;
        rocketTrail_em = rocketTrail.emission;
        // The trail is spawned at the anchor's position, the anchor is removed, and the trail is
        // parented to the backpack so it moves with it.
        Destroy(rt.gameObject);
        rocketTrail.transform.parent = backpackParent;

        if (!givesReward)
        {
            specialSparkles = Instantiate(GD.Splasherdata.SpecialSparkles, spriteRenderer.bounds.center, Quaternion.identity) as  GameObject;
            specialSparkles.transform.parent = transform;
        }

        icon = transform.FindChild("Icon").GetComponent<Animator>();
        backpack = backpackParent.GetComponentInChildren<Animator>();
        letterTransform = transform.FindChild("Letter");

        index = GM.VictimManager.splashers.IndexOf(this);
        // index selects one character of this string, so it has to be from 0 to 6.
        letterTransform.GetComponent<TextMesh>().text = string.Empty + ("SPLASH!"[index]);
    }

    protected override bool IsReskined()
    {
        return !givesReward;
    }
    /// <summary>
    /// Left empty on purpose: the base update runs from LateUpdate instead, and only until rescued.
    /// </summary>
    protected override void Update()
    {
    }

    protected override void LateUpdate()
    {
        if (!Rescued)
        {
            base.Update();
            icon.transform.rotation = Quaternion.identity;
            // The letter is mirrored whenever the body has any rotation.
            letterTransform.localScale = transform.rotation == Quaternion.identity ? Vector3.one : new Vector3(-1, 1, 1);
        }
        base.LateUpdate();
        UpdateAnimation();
    }

    void UpdateAnimation()
    {
        if (Rescued)
            return;

        if (CurrentState == State.Aiming || CurrentState == State.Idle)
        {
            if (OnGround)
            {
                // On the ground, a bounceControl other than 1 or a recent water hit shows the
                // splash animation.
                if (bounceControl != 1 || waterSplash)
                    PlayAnim("WaterSplash");
                else
                    PlayAnim("Idle_Stand");
            }
            else
            {
                if (rigBody.velocity.y > 0)
                    PlayAnim("Jump");
                else
                    PlayAnim("Fall");
            }
        }
    }

    IEnumerator Coroutine_WaterSplash()
    {
        waterSplash = true;
        yield return new WaitForSeconds(0.5f);
        waterSplash = false;
    }
    protected override void UpdateRotation()
    {
        if (!Rescued)
            WatchPlayer();
    }

    public override void ReceivePaintBullet(PaintBullet bullet)
    {
        base.ReceivePaintBullet(bullet);
        if (bullet.PaintType == PaintType.Water)
        {
            // Restarting by name resets the half-second splash window on every water hit.
            StopCoroutine("Coroutine_WaterSplash");
            StartCoroutine("Coroutine_WaterSplash");
        }
    }

    protected override void SetOnGround(bool val)
    {
        base.SetOnGround(val);
        sayHelp = !val;
    }

    protected override void Exit_Aiming(State newState)
    {
    }

    protected override void Exit_Idle(State newState)
    {
    }

    protected override void Enter_Dead()
    {
        Dead = true;
        aimingAssist.enabled = false;
        spriteRenderer.enabled = false;
        PlayAnim("Die");
        icon.Play("Death");

        // A liquid death plays a splash at the liquid's top edge, moves the death effect there and
        // clears killedByLiquid. Any other death sprays blood-coloured paint and an explosion.
        if (!killedByLiquid)
        {
            GM.CreatePaintExplosion(DropCount, 20, 50, PaintType.BloodPlayer, gameObject,
                colliderComponent.bounds.center, true, true, 0);
            ParticleSystem explosion = GD.FeedbackData.BulbExplode.Play(transform.position, transform, true);
            if (explosion)
            {
                explosion.startColor = GD.GetPaintColor(PaintType.BloodPlayer);
            }
        }
        else
        {
            GD.FeedbackData.AntiwaterSplash_Big.Play(new Vector3(transform.position.x, killedByLiquid.bounds.max.y, 0), null, true);
            deathPotato.transform.position = transform.position;
            killedByLiquid = null;
        }
        PlayDieSound();


        // Rescue also fires on death; at this point Dead is true and Rescued is still false.
        Rescue(this);
        rigBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        base.Enter_Dead();
    }

    protected override void Enter_Glued()
    {
        base.Enter_Glued();
        PlayAnim("Glued");
        GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform, true);
    }

    protected override void Exit_Glued(State newState)
    {
        base.Exit_Glued(newState);
        spriteRenderer.color = Color.white;
        GD.CommonEnemyData.PaintFreeParticles.Play(spriteRenderer.bounds.center, transform, true);
    }

    protected override IEnumerator Coroutine_Idle()
    {
        yield return null;
    }

    protected override void OnCollisionEnter(Collision c)
    {
        if (c.collider == PlayerController.Instance.Capsule)
        {
            Collect();
            return;
        }
        base.OnCollisionEnter(c);
    }

    protected override void OnCollisionStay(Collision c)
    {
        if (c.gameObject.tag == "Enemy")
        {
            Die();
            return;
        }
        base.OnCollisionStay(c);
    }

    /// <summary>
    /// Only marks a dead splasher so that later resets skip it; the base checkpoint handling is not
    /// called.
    /// </summary>
    public override void OnCheckpoint(Checkpoint p)
    {
        if (Dead)
            NoReset = true;
    }

    protected override void SetOnGeyser(bool on)
    {
        base.SetOnGeyser(on);
        if(on)
            PlayAnim("Jump");
    }

    protected override void SetOnGeyserSpeed()
    {
        // The geyser lift is a fixed upward speed of 15; horizontal velocity is kept.
        rigBody.velocity = new Vector3(rigBody.velocity.x, 15, 0);
    }

    public void Collect()
    {
        // Stopping all coroutines ends the help calls and the splash timer before the rescue
        // sequence starts.
        StopAllCoroutines();
        backpack.Play("Start");
        wind_particles_em.enabled = false;
        PlayAnim("Collect");
        PlayCollectSound();
        colliderComponent.enabled = false;
        aimingAssist.enabled = false;
        // Position and rotation stay frozen until TakeOff restores the starting constraints.
        rigBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        Rescued = true;
        NoReset = true;
        Rescue(this);
    }

    IEnumerator Coroutine_Help()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 2f));

        // Starts after a random delay of 0 to 2 seconds, then repeats every HelpDelay until the
        // splasher is dead or rescued. The call sound plays each time; the icon shows only while
        // airborne.
        while (CurrentState != State.Dead && !Rescued)
        {
            if (sayHelp)
                icon.Play("Help");
            if (givesReward)
                GD.Splasherdata.SoundEffect_Call.Setup(audioSource, 0, true);
            else
                GD.Splasherdata.SoundEffect_CallSpecial.Setup(audioSource, 0, true);
            yield return new WaitForSeconds(GD.Splasherdata.HelpDelay);
        }
    }

    IEnumerator Coroutine_Rescued()
    {
        GD.Splasherdata.RocketTrail_Explosion.Play(rocketTrail.transform.position, transform, true);
        PlayerCamera.Instance.Shake(GD.Splasherdata.ShakeCamParameters);
        rocketTrail_em.enabled = true;
        spriteRenderer.sortingLayerName = "Foreground";

        GD.Splasherdata.SoundEffect_Rocket.Setup(audioSource, 0, true);
        float elapsedTime = 0;
        // The flight ends after one unbroken second off screen; any visible frame resets the
        // timer.
        while(elapsedTime < 1)
        {
            if (!isOnScreen)
                elapsedTime += Time.deltaTime;
            else
                elapsedTime = 0;

            // Velocity eases toward 300 units per second, tilted 30 degrees from vertical toward
            // the facing side. With right.x of 1 the target is about (150, 260).
            rigBody.velocity = Vector3.Lerp(rigBody.velocity, Quaternion.AngleAxis(30 * transform.right.x, Vector3.back) * Vector3.up * 300, Time.deltaTime);
            yield return null;
        }
        // Once off screen, the splasher is hidden and frozen in place rather than destroyed.
        spriteRenderer.enabled = false;
        rigBody.Sleep();
        rigBody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
        anim.enabled = false;
        rocketTrail_em.enabled = false;
        backpackParent.gameObject.SetActive(false);
        letterTransform.gameObject.SetActive(false);
        if(!givesReward)
            specialSparkles.SetActive(false);
    }

    void DetachLetter()
    {
        SplasherLetterFeedback slf = Instantiate(GD.Splasherdata.LetterFeedback, letterTransform.position, Quaternion.identity) as SplasherLetterFeedback;
        slf.splasherIndex = index;

        // Rewarding splashers burst real essences; the others only show gold-coloured particles.
        if(givesReward)
            Essence.AddExplosion(CollectableCount, letterTransform.position, 360);
        else
            Essence.CreateExplosionParticles(CollectableCount * 2, letterTransform.position, GD.GetPaintColor(PaintType.Goldink));

    }

    void TakeOff()
    {
        rigBody.constraints = initConstraints;
        StartCoroutine(Coroutine_Rescued());
    }

    void PlayDieSound()
    {
        GM.AudioManager.PlayFX(GD.Splasherdata.SoundEffect_Die);
    }

    void PlayCollectSound()
    {
        GM.AudioManager.PlayFX(GD.Splasherdata.SoundEffect_Collect);
        GD.Splasherdata.SoundEffect_Starter.Setup(audioSource, 0, true);
    }
}
