/*
 * A wall-mounted beam. Start spawns a separate line renderer and contact particles, then applies
 * initialState through the State setter, which switches animations, colliders and particles. While
 * on, each LateUpdate draws the beam from the sprite's edge to the nearest hit, or out to
 * GD.RaycastMaxDist. It stretches the box collider to the same length and syncs the
 * DoubleCollider. A shared static cursor staggers raycasts across lasers, so each one casts once
 * every RaycastFrameFrequency + 1 frames unless updateEachFrame or forceUpdate is set. A trigger
 * switches an off laser on and breaks one that is on.
 */
using UnityEngine;

public class Laser : GameActor
{
    public enum LaserState
    {
        On,
        Off
    }
    public LaserState initialState;

    private LaserState _state;

    protected LineRenderer line;
    protected Animator lineAnim;
    protected Animator anim;
    protected ParticleSystem contactParticles;
    protected ParticleSystem.EmissionModule contactParticles_em;
    protected BoxCollider box;
    protected DoubleCollider doubledCol;
    protected SpriteRenderer spriteRenderer;
    /// <summary>
    /// Shared by all lasers. Each Awake takes the current value as its phase and advances it,
    /// wrapping to 0 past RaycastFrameFrequency: with frequency 2, successive lasers get 0, 1, 2,
    /// 0.
    /// </summary>
    protected static float GlobalUpdateRayCursor;

    /// <summary>
    /// Kept between frames, so frames that skip the raycast reuse the last result.
    /// </summary>
    private RaycastHit hit;
    protected float updateRayCursor;
    public bool updateEachFrame;
    /// <summary>
    /// True at start and after a reset, so the beam raycasts on its first LateUpdate while on;
    /// cleared after that frame.
    /// </summary>
    private bool forceUpdate = true;

    public float RayRadius
    {
        get
        {
            return GD.LaserData.RayRadius;
        }
    }
    public GameObject LaserLine
    {
        get
        {
            return Get_LaserLine();
        }
    }
    /// <summary>
    /// Overridden by LaserTrap to use its own prefabs.
    /// </summary>
    protected virtual GameObject Get_LaserLine()
    {
        return GD.LaserData.LaserLine;
    }
    public GameObject ContactParticles
    {
        get
        {
            return Get_ContactParticles();
        }
    }
    protected virtual GameObject Get_ContactParticles()
    {
        return GD.LaserData.ContactParticles;
    }

    public LaserState State
    {
        get
        {
            return _state;
        }

        set
        {
            // Animator culling is lifted while the new state is applied, then set back to full
            // culling.
            lineAnim.cullingMode = AnimatorCullingMode.AlwaysAnimate;

            switch (value)
            {
                case LaserState.On:
                    SetOn();
                    break;
                case LaserState.Off:
                    // Stopping coroutines here also ends any LaserTrap alert or back-to-sleep
                    // timer.
                    StopAllCoroutines();
                    lineAnim.Play("Off");
                    anim.Play("Off");
                    box.enabled = false;
                    doubledCol.col.enabled = false;
                    contactParticles_em.enabled = false;
                    break;
            }

            lineAnim.cullingMode = AnimatorCullingMode.CullCompletely;

            // _state is assigned last, so SetOn and the Off branch still read the previous State.
            _state = value;
        }
    }

    protected virtual void SetOn()
    {
        lineAnim.Play("On");
        anim.Play("On");
        contactParticles_em.enabled = true;
        box.enabled = true;
        doubledCol.col.enabled = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The line was instantiated without a parent, so it must be destroyed separately.
        if(line)
        {
            Destroy(line.gameObject);
        }
    }

    public override void ResetActor()
    {
        // Coroutines stop even for NoReset actors; the remaining state is restored only when
        // resets are allowed.
        StopAllCoroutines();
        if(!NoReset)
        {
            contactParticles.Clear();
            spriteRenderer.enabled = true;
            State = initialState;
            forceUpdate = true;
        }
    }

    private void Awake()
    {

        //create ghost parent if there is none
        if (!transform.parent)
        {
            AutoSnap();
        }

        // Takes a staggered phase so lasers do not all raycast on the same frame.
        updateRayCursor = GlobalUpdateRayCursor;
        GlobalUpdateRayCursor++;
        if (GlobalUpdateRayCursor > GD.LaserData.RaycastFrameFrequency)
        {
            GlobalUpdateRayCursor = 0;
        }
    }

    protected override void Start()
    {
        base.Start();

        spriteRenderer = GetComponent<SpriteRenderer>();
        line = ((GameObject)Instantiate(LaserLine, transform.position, Quaternion.identity)).GetComponent<LineRenderer>();
        lineAnim = line.GetComponent<Animator>();

        contactParticles = Instantiate(ContactParticles).GetComponent<ParticleSystem>();
        contactParticles.transform.forward = -transform.right;
        contactParticles.transform.parent = transform;
        contactParticles_em = contactParticles.emission;

        anim = GetComponent<Animator>();
        box = GetComponent<BoxCollider>();
        doubledCol = GetComponent<DoubleCollider>();

        State = initialState;
    }

    private void LateUpdate()
    {
        if (State == LaserState.On)
        {
            UpdateRay();
            CheckColliders();

            forceUpdate = false;
        }
    }

    private void UpdateRay()
    {
        // The beam starts at the sprite's edge along its right axis.
        line.SetPosition(0, transform.position + transform.right * spriteRenderer.sprite.bounds.extents.x);

        // Example: frequency 3 means the cursor cycles 0 to 3, so the cast happens every fourth
        // frame at cursor 3.
        if(updateEachFrame || forceUpdate || updateRayCursor == GD.LaserData.RaycastFrameFrequency)
        {
            Physics.Raycast(transform.position, transform.right, out hit, GD.RaycastMaxDist, GameManager.LM_COLLISIONS_StaticENEMIES_NO_CROSSABLE_NO_GRID);
        }

        // With no hit the beam and particles sit at the full GD.RaycastMaxDist.
        if (hit.collider)
        {
            Vector3 to = transform.position + transform.right * hit.distance;
            line.SetPosition(1, to);

            //update particles
            contactParticles.transform.position = to;
        }
        else
        {
            Vector3 to = transform.position + transform.right * GD.RaycastMaxDist;
            line.SetPosition(1, to);

            //update particles
            contactParticles.transform.position = to;
        }

        if (box)
        {
            // The damage box runs along the beam; with no hit, the beam's full length.
            float length = hit.collider ? hit.distance : GD.RaycastMaxDist;
            box.size = new Vector3(length, box.size.y, box.size.z);
            box.center = new Vector3(length / 2, box.center.y, box.center.z);

            // Keeps the paired collider matched to the resized box.
            doubledCol.UpdateBoxCollider();
        }

        // Advanced after the cast check; values above RaycastFrameFrequency wrap to 0.
        updateRayCursor ++;
        if (updateRayCursor > GD.LaserData.RaycastFrameFrequency)
        {
            updateRayCursor = 0;
        }
    }

    /// <summary>
    /// Per-frame hook, called while on after UpdateRay; empty here.
    /// </summary>
    protected virtual void CheckColliders()
    {
    }

    public override void OnGenericTriggerEnter()
    {
        // A hidden laser ignores triggers.
        if(!spriteRenderer.enabled)
        {
            return;
        }

        //laser is ignited once
        if (State == LaserState.Off)
        {
            State = LaserState.On;
        }
        else
        {
            // A second trigger while on breaks the laser.
            Destroy();
        }
    }

    protected virtual void Destroy()
    {
        State = LaserState.Off;

        //play break anim
        anim.Play("Broken");
        Essence.AddExplosion(0, transform.position, 0).transform.parent = transform;
    }
}
