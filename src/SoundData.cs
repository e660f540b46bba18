using UnityEngine;

/// <summary>
/// The sound data is a repository for the project SoundEffect instances.
/// Any have to be referenced to be availbable.
/// </summary>
public class SoundData : ScriptableObject {
	
	/// <summary>
	/// The placeholder clip.
	/// </summary>
	public AudioClip PlaceholderClip;
	
	/// <summary>
	/// The hub bell.
	/// </summary>
	public SoundEffect HubBell;
	
	/// <summary>
	/// The moulin loop.
	/// </summary>
	public SoundEffect BuzzsawLoop;
	
	/// <summary>
	/// The star bounce.
	/// </summary>
	public SoundEffect StarBounce;
	
	/// <summary>
	/// The star collect.
	/// </summary>
	public SoundEffect StarCollect;
	
	/// <summary>
	/// The star fill loop.
	/// </summary>
	public SoundEffect StarFillLoop;
	
	/// <summary>
	/// The SF x_ unlock.
	/// </summary>
	public SoundEffect SoundEffect_Unlock;
	
	/// <summary>
	/// The SF x_ unlock complete.
	/// </summary>
	public SoundEffect SoundEffect_UnlockComplete;
	
	/// <summary>
	/// The SF x_ unlock_ short.
	/// </summary>
	public SoundEffect SoundEffect_Unlock_Short;
	
	/// <summary>
	/// The SF x_ star fill complete.
	/// </summary>
	public SoundEffect SoundEffect_StarFillComplete;
	
	/// <summary>
	/// These sounds carry no summary. They are played through the same SoundEffect path.
	/// </summary>
	public SoundEffect SoundEffect_Trap;
	public SoundEffect SoundEffect_FightStarts;
	public SoundEffect SpawnerDoorOpen;
	public SoundEffect SpawnerDoorClose;
	
	/// <summary>
	/// The SF x_ ready.
	/// </summary>
	public SoundEffect SoundEffect_Ready;
	
	/// <summary>
	/// The SF x_ go.
	/// </summary>
	public SoundEffect SoundEffect_Go;
	
	/// <summary>
	/// The SF x_ end.
	/// </summary>
	public SoundEffect SoundEffect_End;
	
	/// <summary>
	/// The SF x_ switch on.
	/// </summary>
	public SoundEffect SoundEffect_SwitchOn;
	
	/// <summary>
	/// The wind loop.
	/// </summary>
	public AudioClip WindLoop;
}
