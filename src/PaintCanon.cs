/*
 * A cannon that fires paint bullets along its right axis every fireDelay seconds, but only while
 * triggered and while the player is in activeZone, or within activeDistance when no zone is set.
 * Start detaches children and anchors and aims the cannon. When both anchors and a
 * HOTweenComponent exist, it rebuilds the component's first tweener into a sweep rotation between
 * the anchors. ShootCoroutine waits for activity, delays, then calls Fire, which restarts it
 * unless the cannon is below the chaser's surface. PlayPauseTweenCoroutine plays or pauses the
 * sweep as the player comes and goes.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintCanon : GameActor
{
    /// <summary>
    /// Fraction of fireDelay taken off the first shot's wait only: fireDelay 0.2 with fireOffset
    /// 0.25 waits 0.15 seconds.
    /// </summary>
    [Range(0, 1)]
    public float fireOffset;
    public float fireDelay = 0.2f;
    public float activeDistance = 100;
    public PaintType paintType;
    public Collider bulletExcluded;

    public AngleAnchor angleStart;
    public GameObject angleEnd;
    public PlayerDetectZone activeZone;

    /// <summary>
    /// True by default. OnGenericTriggerInit clears it, and ResetActor clears it again only for
    /// cannons bound to a trigger.
    /// </summary>
    private bool triggered = true;
    private bool boundToTrigger;
    private Tweener tweener;

    public override void ResetActor()
    {
        // Stops both loops and restarts them, as at the end of Start.
        StopAllCoroutines();

        if (!NoReset && boundToTrigger)
        {
            triggered = false;
        }

        if (tweener != null)
        {
            // The sweep jumps to its cycle offset when one is set, then is paused.
            // PlayPauseTweenCoroutine starts again with moving false, so it resumes the sweep once
            // active.
            if (angleStart && angleStart.cycleOffset != 0)
            {
                tweener.GoToAndPlay(angleStart.cycleOffset * tweener.duration);
            }
            tweener.Pause();
        }

        StartCoroutine(ShootCoroutine(fireOffset != 0));
        StartCoroutine(PlayPauseTweenCoroutine());
    }

    protected override void Start()
    {
        base.Start();

        HOTweenComponent hotween = GetComponent<HOTweenComponent>();

        //unparent children
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            // Iterates backwards because unparenting removes the child from this list.
            transform.GetChild(i).parent = null;
        }

        if (angleStart)
        {
            // Detached so the anchors stay fixed while the cannon rotates.
            angleStart.transform.parent = null;

            if (angleEnd)
            {
                angleEnd.transform.parent = null;
            }

            //set initial
            transform.right = (angleStart.reverse && angleEnd ? (angleEnd.transform.position - transform.position) : (angleStart.transform.position - transform.position)).normalized;

            //set up tween
            if (hotween && angleEnd)
            {
                TweenParms parms = new TweenParms();

                //get angle between transform.right and anchor
                float angle = Vector3.Angle(transform.right, angleStart.reverse ? (angleStart.transform.position - transform.position).normalized : (angleEnd.transform.position - transform.position).normalized);

                //get angle between transform.right and anchor
                Vector3 direction = angleStart.transform.position - transform.position;
                Vector3 anchor = angleEnd.transform.position - transform.position;

                if (angleStart.reverse)
                {
                    direction = angleEnd.transform.position - transform.position;
                    anchor = angleStart.transform.position - transform.position;
                }
                else
                {
                    direction = angleStart.transform.position - transform.position;
                    anchor = angleEnd.transform.position - transform.position;
                }

                //get vector between vectors
                float length0 = Mathf.Sqrt(direction.x * direction.x + direction.y * direction.y);
                float length1 = Mathf.Sqrt(anchor.x * anchor.x + anchor.y * anchor.y);
                float cos = (direction.x * anchor.x + direction.y * anchor.y) / (length0 * length1);
                float sin = direction.x * anchor.y - direction.y * anchor.x;
                angle = Mathf.Rad2Deg * (Mathf.Sign(sin) * Mathf.Acos(cos));

                //check reverse
                if (angleStart.bigAngle)
                {
                    // bigAngle takes the long way round: +90 becomes -270.
                    angle -= Mathf.Sign(sin) * 360;
                }

                //set tween parameters
                parms.Prop("localRotation", new PlugQuaternion(Vector3.forward * angle, true));
                // All other tween settings are copied from the component's first tween data.
                parms.Delay(hotween.tweenDatas[0].delay);
                parms.TimeScale(hotween.tweenDatas[0].timeScale);
                parms.Loops(hotween.tweenDatas[0].loops, hotween.tweenDatas[0].loopType);
                parms.UpdateType(hotween.tweenDatas[0].updateType);
                parms.Ease(hotween.tweenDatas[0].easeType);

                tweener = hotween.generatedTweeners[0];
                // Reuses the component's generated tweener rather than creating one.
                tweener.ResetAndChangeParms(TweenType.To, hotween.tweenDatas[0].duration, parms);
                if (angleStart.cycleOffset != 0)
                {
                    tweener.GoToAndPlay(angleStart.cycleOffset * tweener.duration);
                }

                // Stays paused until the cannon is both triggered and in range.
                if (!triggered || !IsPlayerInActiveZone())
                {
                    tweener.Pause();
                }
            }
        }
        else
        {
            //save tweeners
            if (hotween)
            {
                // Without angleStart, the component's tween is kept unchanged and only paused or
                // played.
                tweener = hotween.generatedTweeners[0];
            }

            if (angleEnd)
            {
                transform.right = (angleEnd.transform.position - transform.position).normalized;
            }
        }

        StartCoroutine(ShootCoroutine(fireOffset != 0));
        StartCoroutine(PlayPauseTweenCoroutine());
    }

    public override void OnGenericTriggerInit()
    {
        boundToTrigger = true;
        triggered = false;
    }

    public override void OnGenericTriggerEnter()
    {
        triggered = true;
    }

    private void Fire()
    {
        // The configured muzzle offset is rotated into the cannon's orientation.
        Vector3 muzzleOffset = transform.rotation * GD.CanonData.ProjectileOffset;

        PaintBullet bullet = Instantiate(
            paintType == PaintType.AntiWater ? GD.PrefabPaintBullet_Antiwater : GD.PrefabPaintBullet,
            transform.position + muzzleOffset, Quaternion.identity) as PaintBullet;

        bullet.initScale = GD.CanonData.BulletStartScale;

        bullet.GetComponent<Renderer>().sortingLayerName = "BackgroundNoFog";

        bullet.PaintType = paintType;
        bullet.Sender = gameObject;
        if (bulletExcluded)
        {
            // The bullet never collides with bulletExcluded.
            Physics.IgnoreCollision(bullet.Collider, bulletExcluded);
        }

        bullet.Launch(transform.right, paintType == PaintType.AntiWater ?
            GD.CanonData.ProjectileVelocity_Antiwater : GD.CanonData.ProjectileVelocity);

        if (Chaser.Instance)
        {
            // Below the chaser's surface the firing loop ends and is restarted only by ResetActor.
            if (transform.position.y < Chaser.Instance.SurfaceY)
            {
                return;
            }
        }

        // Each shot schedules the next with the full fireDelay.
        StartCoroutine(ShootCoroutine(false));
    }

    public bool IsPlayerInActiveZone()
    {
        // activeZone takes precedence; the distance test applies only when no zone is set.
        return (activeZone && activeZone.PlayerInside || (!activeZone && Vector3.Distance(transform.position, PlayerController.Instance.transform.position) < activeDistance));
    }

    private IEnumerator ShootCoroutine(bool applyOffset)
    {
        yield return new WaitForEndOfFrame();

        // Polls each frame, so the delay below counts from the moment the cannon becomes active.
        while (!triggered || !IsPlayerInActiveZone())
        {
            yield return null;
        }

        if (applyOffset)
        {
            yield return new WaitForSeconds(fireDelay - (fireOffset * fireDelay));
        }
        else
        {
            yield return new WaitForSeconds(fireDelay);
        }

        Fire();
    }

    private IEnumerator PlayPauseTweenCoroutine()
    {
        // With no tweener the coroutine ends at once.
        if (tweener != null)
        {
            bool moving = false;

            while (true)
            {
                // While not triggered the sweep is left as it is.
                if (triggered)
                {
                    if (!moving && IsPlayerInActiveZone())
                    {
                        tweener.Play();
                        moving = true;
                    }
                    else if (moving && !IsPlayerInActiveZone())
                    {
                        tweener.Pause();
                        moving = false;
                    }
                }

                yield return null;
            }
        }
    }
}
