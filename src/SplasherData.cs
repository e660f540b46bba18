using UnityEngine;

/// <summary>
/// Splasher data.
/// </summary>
public class SplasherData : ScriptableObject
{
	/// <summary>
	/// The prefab splasher.
	/// </summary>
	public Splasher PrefabSplasher;
	
	/// <summary>
	/// The plain icon.
	/// </summary>
	public Texture2D PlainIcon;
	
	/// <summary>
	/// The empty icon.
	/// </summary>
	public Texture2D EmptyIcon;

	/// <summary>
	/// The already icon.
	/// </summary>
	public Texture2D AlreadyIcon;

	/// <summary>
	/// The dead icon.
	/// </summary>
	public Texture2D DeadIcon;

	/// <summary>
	/// The sound of the special call.
	/// </summary>
	public SoundEffect SoundEffect_CallSpecial;

	/// <summary>
	/// The sound of the call.
	/// </summary>
	public SoundEffect SoundEffect_Call;

	/// <summary>
	/// The sound of the first call.
	/// </summary>
	public SoundEffect SoundEffect_Starter;

	/// <summary>
	/// The sound of the collect.
	/// </summary>
	public SoundEffect SoundEffect_Collect;

	/// <summary>
	/// The sound of the rocket.
	/// </summary>
	public SoundEffect SoundEffect_Rocket;
	
	/// <summary>
	/// The sound effect die.
	/// </summary>
	public SoundEffect SoundEffect_Die;

	// Visual Effects
	/// <summary>
	/// The rocket trail particle system.
	/// </summary>
	public ParticleSystem RocketTrail;

	/// <summary>
	/// Splasher's rocket explosion FX.
	/// </summary>
	public Feedback RocketTrail_Explosion;
	
	/// <summary>
	/// The reskin used when the splasher is special.
	/// </summary>
	public ReskinData SpecialReskinData;
	/// <summary>
	/// The sparkles shown when the splasher is special.
	/// </summary>
	public GameObject SpecialSparkles;

	/// <summary>
	/// The letter feedback of the splasher.
	/// </summary>
	public SplasherLetterFeedback LetterFeedback;

	/// <summary>
	/// Upward impulse given on a bounce, applied as-is by whatever reads it.
	/// </summary>
	public float BounceImpulse = 45f;
	public int DropCount = 10;
	public int CollectableCount = 10;
	/// <summary>
	/// Seconds used as the splasher's help delay; a zero value gives no wait at all.
	/// </summary>
	public float HelpDelay = 6f;
	/// <summary>
	/// The constructor arguments go in the order ShakeCameraParams declares, which is a different
	/// type from ShakeParams.
	/// </summary>
	public ShakeCameraParams ShakeCamParameters = new ShakeCameraParams(1f, 5f, 0.25f, 0.02f);
	
}
