using UnityEngine;

/// <summary>
/// SetMusic sets one music layer' volume.
/// </summary>
public class SetMusic : Receiver
{
    public MusicLayerID layer;
    public float fadeDuration;
    public float newVolume = 1f;

	//Set it!
	protected override void Execute()
    {
        GM.AudioManager.VolumeFade(layer, newVolume, fadeDuration);

        if (NoReset)
        {
            // Only NoReset music changes are saved, so they persist after a reset.
            GM.AudioManager.SaveLayers(false);
        }
    }
}
