using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The SoundEffect data object contains shareable properties between one AudioSource and another from the same declaration instance.
/// </summary>
public class SoundEffect : ScriptableObject {
	public enum SelectionMode : int {
		Sequential, // Clips are played in an ordered succession
		Randomize, // Clips are randomly selected, which can cause the same clip to be played several times consecutively
		RandNoImmediateRepeat // Clips are still being selected randomly but without immediate repetition of the same clip
	}

	
	/// <summary>
	/// The priority of the sound at runtime.
	/// </summary>
	[Range(0, 256)] public int priority=1;
	
	/// <summary>
	/// The default volume for this sound.
	/// </summary>
	[Range(0f, 1f)] public float volume=1;
	
	/// <summary>
	/// Valid pitch ranges from -3 to 3.
	/// </summary>
	[Range(-3f, 3f)] public float minPitch=1;

	/// <summary>
	/// Valid pitch ranges from -3 to 3.
	/// </summary>
	[Range(-3f, 3f)] public float maxPitch=1;

	/// <summary>
	/// Toggle playing the sound out of the screen like a enemy shoot for exemple.
	/// </summary>
	public bool allowPlayOffScreen=true;

	/// <summary>
	/// Toggle loop.
	/// </summary>
	public bool loop;
	
	/// <summary>
	/// Enable this sound to be played as a 2D interface sound, keeping the source priority.
	/// </summary>
	public bool interfaceSound;

	/// <summary>
	/// How much do 3D spatial effects alter the AudioSource?
	/// Set 1.0 for normal 3D spatiality, or lower for more 2D-ness.
	/// </summary>
	[Range(0, 1)] public float panLevel = 1;
	
	/// <summary>
	/// Within the min distance the volume stays at its loudest.
	/// </summary>
	[Range(0, 1000)] public float minDistance = 10;

	/// <summary>
	/// Beyond the max distance the volume stops attenuating.
	/// </summary>
	[Range(0, 1000)] public float maxDistance = 30;

	/// <summary>
	/// When loops are triggered with delays, desynchonize the loop playback from simultaneous AudioSource instances.
	/// Otherwise in a sequence of 10 splasher spawns the sounds may play at the same time, creating a distorted version of the original sound because of the ear sensibility to phases.
	/// </summary>
	public bool desynchronize;
	
	/// <summary>
	/// How much doppler effect will be applied to this sound.
	/// </summary>
	[Range(0, 5)] public float dopplerLevel;
	
	/// <summary>
	/// Widens the minimum distance for 3D sound. Valid ranges from 0 to 360.
	/// </summary>
	[Range(0,360)] public int spread;
	

	/// <summary>
	/// The clips to select from.
	/// </summary>
	public AudioClip[] clips;
	
	/// <summary>
	/// Defines how should the next sound clip be selected?
	/// </summary>
	public SelectionMode clipSelectionMode;
	
	
	/// <summary>
	/// Cull test on all playing sounds.
	/// It makes sense to prevent the sound pollution on proximity effects that can lead to some very bad sounding mixing.
	/// </summary>
	/// <param name='position'>Position.</param>
	/// <param name='channel'>Channel.</param>
	public bool CullTest(Vector3 position, short channel) {
		// A first sighting is stored as 0, and 0 means never played, so the delay check is
		// skipped.
		if(!Channels[channel].ContainsKey(this)) Channels[channel].Add(this, 0);
		// Culled when played again on this channel within minimumPlayDelay seconds, or when off
		// screen and off-screen play is not allowed.
		return (Channels[channel][this] != 0 && Time.time - Channels[channel][this] < minimumPlayDelay) || (allowPlayOffScreen == false && !GameManager.Instance.IsOnScreen(position));
	}
	
	/// <summary>
	/// There are two channels, so only channel values 0 and 1 are valid. The last play time is kept
	/// per sound and per channel.
	/// </summary>
	public static Dictionary<SoundEffect, float>[] Channels = new Dictionary<SoundEffect, float>[] { new Dictionary<SoundEffect, float>(), new Dictionary<SoundEffect, float>() }; // used for cull test
	
	/// <summary>
	/// The clip indices still available for the random selection without immediate repeat.
	/// </summary>
	List<int> availableIndices;
	
	/// <summary>
	/// The index reference of sequential sounds.
	/// </summary>
	int currentIndex;
	
	/// <summary>
	/// The minimum play delay.
	/// This does not prevent concurrent playback of specific instances of this sound.
	/// However the sound wont play again on the same channel until the delay is over.
	/// </summary>
	public float minimumPlayDelay = 0f;
	
	/// <summary>
	/// Setup the specified source.
	/// </summary>
	/// <param name='source'>Source.</param>
	/// <param name='channel'>Channel.</param>
	/// <param name='cullTest'>Cull test.</param>
	public void Setup(AudioSource source, short channel = 0, bool cullTest = true) {
		// A culled sound does not update its timestamp and does not play.
		if(cullTest && CullTest(source.transform.position, channel)) return;
		
		// The time is stamped before playing, so the next CullTest measures from now.
		Channels[channel][this] = Time.time;
		
		ForceSetup(source);
	}
	
	/// <summary>
	/// Sets values from the sound effect to the AudioSource.
	/// </summary>
	/// <returns>
	/// Returns the AudioSource it was given.
	/// </returns>
	/// <param name='source'>The AudioSouce instance to set.</param>
	public AudioSource ForceSetup(AudioSource source, float pitchRatio = -1f) {
		
		switch(clipSelectionMode) {
	    	// Every index is used once before any repeats. After a refill, the last clip of one
	    	// round can still come first in the next.
	    	case SelectionMode.RandNoImmediateRepeat:
				if(availableIndices==null) availableIndices = new List<int>();
				if(availableIndices.Count==0) {
					// Add all indices
					for(int i=0; i<clips.Length; i++)
						availableIndices.Add(i);
				}
				// Pick an index
				int removeIndex = Random.Range(0, availableIndices.Count);
				// Set source clip
				source.clip = clips[availableIndices[removeIndex]];
				// Remove index
				availableIndices.RemoveAt(removeIndex);
	        break;
	    	case SelectionMode.Randomize:
	        	// An empty clips array throws in every mode.
	        	source.clip = clips[Random.Range(0, clips.Length)];
	    	break;
	    	case SelectionMode.Sequential:
	        	source.clip = clips[currentIndex];
			// Wraps to 0. For example, with 3 clips the order is 0, 1, 2, 0, and so on.
			currentIndex = currentIndex < clips.Length-1? currentIndex+1 : 0;
	    	break;
		}

		source.loop = this.loop;
		
		// Interface sounds keep the source's own priority.
		if(interfaceSound == false) source.priority = this.priority;
		source.volume = this.volume;
		// A pitchRatio of 0 or more lerps the pitch. For example, min 0.8, max 1.2 and ratio 0.5
		// give 1.0. A negative ratio picks a random pitch.
		source.pitch = pitchRatio >= 0? minPitch + (maxPitch-minPitch) * pitchRatio : Random.Range(minPitch, maxPitch);
		source.rolloffMode = AudioRolloffMode.Linear;
		source.dopplerLevel = this.dopplerLevel;
		// A blend of 0 makes the sound fully 2D, ignoring panLevel.
		source.spatialBlend = interfaceSound == true? 0 : this.panLevel;
		source.spread = this.spread;
		source.minDistance = this.minDistance;
		source.maxDistance = this.maxDistance;
		// This starts at a random offset so that simultaneous sources do not play in phase.
		source.time = desynchronize? Random.Range(0, source.clip.length) : 0;
		
		source.Play();
		
		return source;
	}
}
