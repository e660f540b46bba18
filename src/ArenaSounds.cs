using UnityEngine;
using System.Collections;

/// <summary>
/// ArenaSounds plays the arena's music and sounds effect (when the player enters and when he wins).
/// </summary>
public class ArenaSounds : Receiver
{
    /// <summary>
    /// Each call toggles between starting the arena music and ending the fight.
    /// </summary>
    private bool isOn = false;

    /// <summary>
    /// Go back to non-victory state.
    /// </summary>
    public override void ResetActor()
    {
        base.ResetActor();

        // Next trigger restarts the arena music from scratch.
        isOn = false;
    }

    /// <summary>
    /// Play arena music if player enters. Stops it if player wins.
    /// </summary>
    protected override void Execute()
    {
        if (!isOn)
        {
            GM.AudioManager.PlayFX(GD.SoundData.SoundEffect_FightStarts);

            // The other layers fade out over 2 s while the arena music starts 1.5 s later.
            GM.AudioManager.MuteLayers(2f);

            StartCoroutine(CoroutineArenaMusicStart());

            isOn = true;
        }
        else
        {
            GM.AudioManager.StopLayer(MusicLayerID.ARENA);
            GM.AudioManager.UnmuteLayers(2f);

            // Arguments are passed straight to GM.SlowMotion.
            GM.SlowMotion(1f, 0.3f);
        }
    }


    private IEnumerator CoroutineArenaMusicStart()
    {
        // Gives the fight-start sound time before the music begins.
        yield return new WaitForSeconds(1.5f);

        GM.AudioManager.RestartLayer(MusicLayerID.ARENA);
    }
}
