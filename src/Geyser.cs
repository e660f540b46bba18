/*
 * Runs a geyser jet whose column is a collider built at runtime. Awake detaches the head and its
 * collision plane, then spawns a trunc collider prefab and base-liquid particles, each chosen by
 * the Deadly tag, plus a looping sound. Start takes the trunc's second collider and enables both.
 * Unless alwaysRaycast is set, it fits the trunc once by raycast and then re-parents the head and
 * the sound. Each LateUpdate stretches the trunc from the last ground hit up to the head,
 * raycasting only when alwaysRaycast is set and otherwise resizing only when the head moved.
 * Triggers switch the jet through SetOn, which clears and switches particles, sound and colliders
 * together; switching it on also tweens the head up from the base.
 */
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween;

public class Geyser : GameActor
{
    /// <summary>
    /// When set, the ground under the head is sampled again every LateUpdate and the base follows
    /// it; otherwise it is sampled only once, in Start.
    /// </summary>
    public bool alwaysRaycast;
    /// <summary>
    /// With autoTrigger, a bound trigger starts the geyser off; without it, ResetActor switches an
    /// off geyser back on.
    /// </summary>
    public bool autoTrigger = true;

    private BoxCollider trunc;
    private Transform head;
    private SpriteRenderer baseSprite;
    private ParticleSystem baseLiquidParticles;
    private ParticleSystem.EmissionModule baseLiquidParticles_em;
    private ParticleSystem truncParticles;
    private ParticleSystem.EmissionModule truncParticles_em;
    private ParticleSystem headParticles;
    private ParticleSystem.EmissionModule headParticles_em;
    private AudioSource soundLoop;

    private Transform collisionPlane;
    private Transform truncLimit;
    private BoxCollider doubleCol;

    /// <summary>
    /// Set true in Awake, so Start enables the colliders and pre-warms the trunc particles from it.
    /// </summary>
    private bool isOn;
    private Vector3 lastHeadPosition;
    /// <summary>
    /// Kept between frames because UpdateTrunc measures the trunc height from this point even on
    /// frames where it does not raycast.
    /// </summary>
    private RaycastHit groundHit;

    public override void ResetActor()
    {
        if(NoReset)
        {
            return;
        }

        if(!autoTrigger && !isOn)
        {
            SetOn(true, true);
        }
    }

    private void Awake()
    {
        baseSprite = GetComponent<SpriteRenderer>();
        head = transform.FindChild("Geyser");
        // Detached so the head keeps its world position while the base is moved to the ground;
        // Start re-parents it only when alwaysRaycast is off.
        head.parent = null;
        headParticles = head.GetComponent<ParticleSystem>();
        headParticles_em = headParticles.emission;
        // Baseline that UpdateTrunc compares against to detect head movement.
        lastHeadPosition = head.localPosition;
        // The prefab follows the Deadly tag, but the rotation always comes from the water trunc
        // prefab.
        trunc = (Instantiate(tag == "Deadly" ? GD.GeyserData.PrefabDeadlyTrunc : GD.GeyserData.PrefabWaterTrunc, transform.position, GD.GeyserData.PrefabWaterTrunc.transform.localRotation) as 
            GameObject).GetComponent<BoxCollider>();
        truncParticles = trunc.GetComponent<ParticleSystem>();
        truncParticles_em = truncParticles.emission;
        // The player is parented to the geyser on entry only when the trunc prefab carries a
        // PlayerDetectZone.
        if (trunc.GetComponent<PlayerDetectZone>())
        {
            trunc.GetComponent<PlayerDetectZone>().PlayerGoes += OnPlayerTruncGoes;
        }
        trunc.transform.parent = transform;
        collisionPlane = head.FindChild("CollisionPlane");
        // Left unparented for good; UpdateTrunc places it at the ground hit point.
        collisionPlane.parent = null;
        truncLimit = trunc.transform.FindChild("Limit");
        // Base liquid spawns one unit above the base and takes its rotation from the antiwater
        // prefab whatever the tag.
        baseLiquidParticles = ((GameObject)Instantiate(tag == "Deadly" ? GD.GeyserData.PrefabAntiwaterBaseLiquid : GD.GeyserData.PrefabWaterBaseLiquid, transform.position + Vector3.up, GD.GeyserData.PrefabAntiwaterBaseLiquid.transform.rotation)).GetComponent<ParticleSystem>();
        baseLiquidParticles.transform.parent = transform;
        baseLiquidParticles_em = baseLiquidParticles.emission;
        CreateSoundLoop();
        isOn = true;
    }


    protected override void Start()
    {
        // The trunc's DoubleCollider exposes a second collider, whose box is resized in step with
        // the trunc in UpdateTrunc.
        doubleCol = trunc.GetComponent<DoubleCollider>().col.GetComponent<BoxCollider>();

        if (tag == "WaterGeyser")
        {
            // This layer stays for good, since UpdateTrunc swaps layers only for geysers not
            // tagged WaterGeyser.
            doubleCol.gameObject.layer = GameManager.LAYER_GEYSERCAST;
        }

        EnableColliders(isOn);
        if(isOn)
        {
            // Fast-forwards the trunc particles by 4 seconds so the jet looks fully formed on the
            // first frame.
            truncParticles.Simulate(4);
            truncParticles.Play();
        }

        if(!alwaysRaycast)
        {
            // One forced raycast places the base and sizes the trunc before the head is
            // re-parented; after this the height changes only when the head moves.
            UpdateTrunc(true);

            //parent trunc, needs to use trunc, doubleCol, trunc col, double trunc col, soundloop and base sprite
            head.parent = transform;
            soundLoop.transform.parent = transform;
        }
    }

    private void LateUpdate()
    {
        // lastHeadPosition is updated after UpdateTrunc, so each comparison uses the head position
        // from the previous frame.
        UpdateTrunc(alwaysRaycast);

        lastHeadPosition = head.localPosition;
    }

    private void UpdateTrunc(bool raycast)
    {
        if(raycast)
        {
            if(tag != "WaterGeyser")
            {
                doubleCol.gameObject.layer = GameManager.LAYER_IGNORE_RAYCAST;
                trunc.gameObject.layer = GameManager.LAYER_IGNORE_RAYCAST;
            }

            // The ray starts half a unit above the head and searches down for up to
            // GeyserMaxHeight.
            if (Physics.Raycast(head.position + (Vector3.up * 0.5f), Vector3.down, out groundHit, GD.GeyserData.GeyserMaxHeight, GameManager.LM_COLLISIONS_NO_CROSSABLE_NO_GRID_StaticENEMIES))
            {
                //only modifies geyser height if it's not lying on chaser or another geyser

                if ((groundHit.collider.GetComponentInParent<Liquid>() || groundHit.collider.GetComponentInParent<Chaser>()) ||
                    groundHit.collider.gameObject.layer != GameManager.LAYER_STATIC_ENEMIES)
                {
                    // Hits on static-enemy colliders are skipped unless they belong to a Liquid or
                    // Chaser. On a liquid or chaser the base sprite is hidden and the base
                    // particles sit at the surface rather than one unit above it.
                    bool isLiquid = (groundHit.collider.GetComponentInParent<Liquid>() || groundHit.collider.GetComponentInParent<Chaser>());
                    baseSprite.enabled = !isLiquid;
                    // Only y follows the ground; z is forced to 0.
                    transform.position = new Vector3(transform.position.x, groundHit.point.y, 0);
                    collisionPlane.position = groundHit.point;
                    baseLiquidParticles.transform.localPosition = isLiquid ? Vector3.zero : Vector3.up;
                }
            }

            if (tag != "WaterGeyser")
            {
                doubleCol.gameObject.layer = GameManager.LAYER_STATIC_ENEMIES;
                trunc.gameObject.layer = GameManager.LAYER_STATIC_ENEMIES;
            }
        }

        // Resizes when a raycast ran this frame or when the head moved since the last frame.
        if (raycast || lastHeadPosition != head.localPosition)
        {
            //place limit and adapt trunc
            truncLimit.position = head.position;

            float height = 0;
            // Example: ground hit at y=0 with the head 6 units straight above gives a trunc 6 long
            // on its local z, centred 3 along it.
            height = Vector3.Distance(groundHit.point, head.position);

            trunc.size = new Vector3(trunc.size.x, trunc.size.y, height);
            // Centring at half the length makes the box start at the trunc origin and end at the
            // head.
            trunc.center = Vector3.forward * trunc.size.z / 2;

            //update doublecol
            doubleCol.size = trunc.size;
            doubleCol.center = trunc.center;

            //adapt sound loop
            soundLoop.transform.position = new Vector3(trunc.transform.position.x, trunc.transform.position.y + trunc.center.z, 0);
            soundLoop.minDistance = trunc.center.z;
            soundLoop.maxDistance = soundLoop.minDistance + 10;
        }
    }

    public override void OnGenericTriggerInit()
    {
        if (autoTrigger)
        {
            // A geyser bound to a trigger with autoTrigger starts off, with its head particles
            // cleared at once.
            SetOn(false, true);
        }
    }

    public override void OnGenericTriggerEnter()
    {
        // Each trigger toggles the geyser.
        if (isOn)
        {
            SetOn(false, false);
        }
        else
        {
            SetOn(true, false);

            //slide head up
            TweenParms tp = new TweenParms();
            // dist is measured before the head snaps to the base; the relative tween then moves it
            // back up by dist, so dist 6 at DeploySpeed 3 takes 2 seconds.
            float dist = head.position.y - transform.position.y;
            tp.Prop("localPosition", new Vector3(0, dist, 0), true);
            tp.Loops(1);
            tp.UpdateType(UpdateType.Update);
            tp.Ease(EaseType.EaseOutSine);
            head.position = transform.position;
            HOTween.To(head, dist / GD.GeyserData.DeploySpeed, tp);
        }
    }

    private void SetOn(bool on, bool clear)
    {
        isOn = on;

        // clear affects only the head particles; trunc and base particles are cleared on every
        // call.
        if(clear)
        {
            headParticles.Clear();
        }
        headParticles_em.enabled = isOn;
        trunc.GetComponent<ParticleSystem>().Clear();
        truncParticles_em.enabled = isOn;
        soundLoop.enabled = isOn;
        EnableColliders(isOn);

        baseLiquidParticles.GetComponent<ParticleSystem>().Clear();
        baseLiquidParticles_em.enabled = isOn;
        
    }

    private void EnableColliders(bool val)
    {
        trunc.GetComponent<Collider>().enabled = val;

        // This local shadows the doubleCol field and is checked for a collider before use.
        DoubleCollider doubleCol = trunc.GetComponent<DoubleCollider>();
        if (doubleCol.col)
        {
            doubleCol.col.enabled = val;
        }
    }

    private void CreateSoundLoop()
    {
        // The sound object starts unparented at the head; Start parents it only when alwaysRaycast
        // is off.
        LoopingSound loop = new GameObject("GeyserSoundLoop").AddComponent<LoopingSound>();
        loop.AddSound();
        soundLoop = loop.AudioSource;
        soundLoop.transform.position = head.position;
        GD.GeyserData.SoundLoop.ForceSetup(soundLoop, -1f);
    }

    private void OnPlayerTruncGoes(PlayerDetectZone sender)
    {
        if (sender.PlayerInside)
        {
            // The player is parented on entry only; nothing here unparents it.
            PlayerController.Instance.transform.parent = transform;
        }
    }
}
