/*
 * Golden variant of Moulin: it uses its own data values and sprite, and while turning it drops
 * auto-collected essences at regular angle intervals. Start divides maxAngle by the collectable
 * count to get the step, and creates free-standing golden particles and a looping sound. Each
 * frame, Update compares the base's totalAngle with the next threshold. Once turning has begun and
 * angleAdd drops to zero, the particles and the loop stop.
 */
using UnityEngine;

public class GoldenMoulin : Moulin
{
    float angleStep;
    float nextStep;

    bool mustExplode;

    ParticleSystem goldenParticles;
    ParticleSystem.EmissionModule goldenParticles_em;
    AudioSource soundLoop;

    public override int ExplodeCollectableCount
    {
        get { return GD.MoulinData.ExplodeCollectableCount_Golden; }
    }

    public override int AngularVelocity
    {
        get { return GD.MoulinData.AngularVelocity_Golden; }
    }

    public override ShakeCameraParams ShakeCamParams
    {
        get { return GD.MoulinData.ShakeCamParams_Golden; }
    }

    public override Sprite BaseSprite
    {
        get { return GD.MoulinData.GoldenMoulinSprite; }
    }


    public override void ResetActor()
    {
        base.ResetActor();
        if (NoReset)
            return;
        goldenParticles_em.enabled = true;
        goldenParticles_em.rate = new ParticleSystem.MinMaxCurve(10);
        goldenParticles.startSpeed = 2;
        soundLoop.enabled = true;
        spriteRenderer.sprite = BaseSprite;

        mustExplode = false;
        nextStep = angleStep;
    }

    protected override void Start()
    {
        base.Start();
        // Example: maxAngle 360 with CollectableCount 12 drops one essence every 30 degrees.
        angleStep = maxAngle / GD.MoulinData.CollectableCount;
        nextStep = angleStep;
        goldenParticles = Instantiate(GD.MoulinData.GoldenMoulinParticles, transform.position, Quaternion.identity) as ParticleSystem;
        goldenParticles_em = goldenParticles.emission;
        LoopingSound ls = gameObject.AddComponent<LoopingSound>();
        ls.AddSound();
        soundLoop = ls.AudioSource;
        GD.MoulinData.Sound_GoldenLoop.ForceSetup(soundLoop, -1);
    }

    public override int GetCollectableCount()
    {
        // The essences dropped while turning plus ExplodeCollectableCount.
        return GD.MoulinData.CollectableCount + ExplodeCollectableCount;
    }

    protected override void Update()
    {
        if (!Collider.enabled)
            return;
        base.Update();

        if (totalAngle != 0)
        {
            if (angleAdd == 0)
            {
                goldenParticles_em.enabled = false;
                soundLoop.enabled = false;

                mustExplode = true;
                return;
            }

            if (mustExplode)
            {
                // Once mustExplode is set, any later frame with nonzero angleAdd pins totalAngle
                // one short of maxAngle and spawns nothing.
                totalAngle = maxAngle - 1;
                return;
            }

            // At most one essence spawns per frame; if several thresholds were passed, the rest
            // follow on later frames while totalAngle stays at or above nextStep.
            if (totalAngle >= nextStep)
            {
                Essence e = Instantiate(GD.CollectableData.PrefabCollectabe, transform.position, Quaternion.identity) as Essence;
                e.GetComponent<Rigidbody>().AddForce(transform.right * 30, ForceMode.Impulse);
                e.autoCollect = true;
                nextStep += angleStep;
            }
        }

    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        // The golden particles are not parented, so they are moved here each frame to follow.
        goldenParticles.transform.position = transform.position;
    }

    protected override void Explode()
    {
        base.Explode();

        goldenParticles_em.enabled = false;
        soundLoop.enabled = false;
    }

    protected override void PlayCreakSound()
    {
        GD.MoulinData.Sound_GoldenCreak.Setup(fxAudioSource, 0, true);
        // Pitch rises with progress: halfway to maxAngle gives the midpoint between the minimum
        // and maximum pitch.
        fxAudioSource.pitch = Mathf.Lerp(GD.MoulinData.Sound_GoldenCreak.minPitch, GD.MoulinData.Sound_GoldenCreak.maxPitch, totalAngle / maxAngle);
    }

    public override void OnCheckpoint(Checkpoint p)
    {
        base.OnCheckpoint(p);

        if (!Collider.enabled)
            NoReset = true;
    }
}
