using UnityEngine;

/// <summary>
/// AudioLayer data holds an intro (played one time) and a clip (played in loop).
/// </summary>
[System.Serializable]
public class AudioLayer {
	/// <summary>
	/// The intro clip.
	/// </summary>
	public AudioClip introClip;
	
	/// <summary>
	/// The looped clip.
	/// </summary>
	public AudioClip clip;
	
	/// <summary>
	/// Never pause the layer when the game is paused.
	/// Used for the ambiance layer.
	/// </summary>
	public bool neverPause;
	
	/// <summary>
	/// The volume of the layer.
	/// </summary>
	public float volume = 1.0f;
}

/// <summary>
/// Music set groups the normal, arena and ambiance audio layers.
/// </summary>
public class MusicSet : ScriptableObject {
	/// <summary>
	/// The normal layers where all of them must be played simultaneously.
	/// </summary>
	public AudioLayer[] normal;
	
	/// <summary>
	/// The arena layer.
	/// </summary>
	public AudioLayer arena;
	
	/// <summary>
	/// The ambiance layer.
	/// </summary>
	public AudioLayer ambiance;
}
