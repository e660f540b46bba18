/*
 * A laser that sleeps. In the On state with sleeping set, it shows the sleep look and its damage
 * colliders stay off. Each time the shared ray cursor reaches RaycastFrameFrequency, it
 * sphere-casts along the beam for the player, an enemy or a splasher. A detection runs
 * Coroutine_Trap, which tints the line and raises the trap sound's pitch over GD.TrapDelay. Then
 * Coroutine_BackToSleep wakes the beam for BackToSleepDelay seconds before it sleeps again. If
 * something else is hit first during the alert, the alert is cancelled.
 */
using System.Collections;
using UnityEngine;

public class LaserTrap : Laser
{
    private bool trapOn;
    /// <summary>
    /// True except during the waking window set by Coroutine_BackToSleep.
    /// </summary>
    private bool sleeping = true;

    protected override GameObject Get_LaserLine()
    {
        return GD.LaserData.LaserLine_Trap;
    }
    protected override GameObject Get_ContactParticles()
    {
        return GD.LaserData.ContactParticles_Trap;
    }

    /// <summary>
    /// While sleeping, the On state shows the Sleep line animation with its colliders off; the
    /// paired collider always follows box.enabled.
    /// </summary>
    protected override void SetOn()
    {
        if(sleeping)
        {
            lineAnim.Play("Sleep");
            anim.Play("Off");
            contactParticles_em.enabled = false;
        }
        else
        {
            lineAnim.Play("On");
            anim.Play("On");
            contactParticles_em.enabled = true;
        }

        box.enabled = !sleeping;

        doubledCol.col.enabled = box.enabled;
    }

    public override void ResetActor()
    {
        // Set before the base reset so that State = initialState applies the sleep look.
        sleeping = true;
        base.ResetActor();
        trapOn = false;
        StopTrapFXLoop();
        ResetLineColor();
    }

    protected override void Destroy()
    {
        // Breaking stops a running alert, so its sound loop and flag are released here.
        StopTrapFXLoop();
        trapOn = false;
        base.Destroy();
    }

    protected override void Start()
    {
        base.Start();
        ResetLineColor();
    }

    protected override void CheckColliders()
    {
        if (sleeping)
        {
            // The cursor has already been advanced by UpdateRay, so when RaycastFrameFrequency is
            // above zero this check falls on a different frame from the beam's own raycast.
            if (updateRayCursor != GD.LaserData.RaycastFrameFrequency)
            {
                return;
            }

            RaycastHit h;
            if (Physics.SphereCast(transform.position, GD.LaserData.RayRadius, transform.right, out h, GD.RaycastMaxDist, GameManager.LM_PLAINCOL_CHARACTERS_PLAYER))
            {
                // During an alert, a hit on anything other than the player, an enemy or a splasher
                // (something blocking the beam) cancels the alert.
                if (trapOn && h.collider != PlayerController.Instance.Capsule && h.collider.tag != "Enemy" && h.collider.tag != "Splasher")
                {
                    StopCoroutine("Coroutine_Trap");
                    StopTrapFXLoop();
                    ResetLineColor();
                    anim.Play("Off");
                    trapOn = false;
                }
                else if (!trapOn)
                {
                    if (h.collider == PlayerController.Instance.Capsule || h.collider.tag == "Enemy" || h.collider.tag == "Splasher")
                    {
                        if(h.collider == PlayerController.Instance.Capsule)
                        {
                            // Only the trap set off by the player becomes Current.
                            Current = this;
                        }
                        // Started by name so that StopCoroutine("Coroutine_Trap") can stop it.
                        StartCoroutine("Coroutine_Trap");
                    }
                }
            }
        }
        else
        {
            base.CheckColliders();
        }
    }

    /// <summary>
    /// The trap set off by the player; StopTrapFXLoop stops the shared FX layer loop only when it
    /// is this trap or when no trap is Current.
    /// </summary>
    private static LaserTrap Current;

    private void StopTrapFXLoop()
    {
        if (!Current || Current == this)
        {
            GM.AudioManager.FXLayer(0).loop = false;
            if (Current == this)
            {
                Current = null;
            }
        }
    }

    private IEnumerator Coroutine_Trap()
    {
        trapOn = true;
        anim.Play("Trap");
        // The line takes the alerted colour for the whole countdown.
        line.SetColors(GD.LaserData.SleepColorAlerted, GD.LaserData.SleepColorAlerted);

        //play sound effect of trap laser
        GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_Trap, 0);

        float elapsedTime = 0f;
        float soundPitch;
        //synchronize sound pitch to the same amount of time as trap
        while (elapsedTime < GD.TrapDelay)
        {
            elapsedTime += Time.deltaTime;

            //set sound pitch on fx trap layer according to elapsed time
            soundPitch = Mathf.Lerp(GD.SoundData.SoundEffect_Trap.minPitch, GD.SoundData.SoundEffect_Trap.maxPitch, 
                elapsedTime / GD.TrapDelay);
            GM.AudioManager.SetFxLayerPitch(0, soundPitch);
            yield return null;
        }

        ResetLineColor();
        trapOn = false;
        // Once the countdown ends, the beam wakes.
        StartCoroutine("Coroutine_BackToSleep");
        StopTrapFXLoop();
    }

    private void ResetLineColor()
    {
        line.SetColors(GD.LaserData.SleepColor, GD.LaserData.SleepColor);
    }

    private IEnumerator Coroutine_BackToSleep()
    {
        // The waking beam is cyan, and State = On runs SetOn with sleeping false, which enables
        // the damage colliders.
        line.SetColors(Color.cyan, Color.cyan);
        sleeping = false;
        State = LaserState.On;
        yield return new WaitForSeconds(GD.LaserData.BackToSleepDelay);
        sleeping = true;
        // Setting State again with sleeping true turns the colliders back off.
        State = LaserState.On;
        ResetLineColor();
    }
}
