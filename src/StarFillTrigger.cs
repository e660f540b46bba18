/*
 * Counts stars shot into it, up to StarFillCount. GetCollectable shows the score text, restarts a
 * sound coroutine that plays a pitched loop and mutes the other layers, and grows the bar by the
 * current ratio. Assigning StarCount clamps the value. When the count reaches the target, it
 * disables the aiming collider, hides the text, fires the child ElectronicTrigger, shakes the
 * camera and plays the completion sound.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Tout en bas du bonus 6
/// </summary>
public class StarFillTrigger : GameActor
{
	public static StarFillTrigger Instance;

	int starCount;
	/// <summary>
	/// Defaults to 0, setting will limit to the required amount and trigger the ElectronicTrigger if necessary
	/// </summary>
	public int StarCount
	{
		get { return starCount; }
		set
		{
			// Because of the clamp, over-counting still passes the equality test; with a target of
			// 10, the value 12 stores 10.
			starCount = Mathf.Min(value, GD.CollectableData.StarFillCount);

			if(starCount == GD.CollectableData.StarFillCount)
			{
				// Deattivation de la collision
				aimingCollider.enabled = false;

				txt.gameObject.SetActive(false);

				// Activation du trigger
				electroTrig.OnGenericTriggerEnter();

				PlayerCamera.Instance.Shake(GD.Splasherdata.ShakeCamParameters);

				GameActor.GM.AudioManager.PlayFX(GameActor.GD.SoundData.SoundEffect_StarFillComplete);

				GameActor.GM.AudioManager.UnmuteLayers(0.5f);
			}
		}
	}

	LifeBar bar;
	TextMesh txt;
	ElectronicTrigger electroTrig;

	// Sound
	bool playingSound = false;

	// Collision
	Collider aimingCollider;

	public override void ResetActor()
	{
		// Start again collision
		aimingCollider.enabled = true;

		// Reset data
		starCount = 0;
		UpdateText();
		bar.UpdateSize(0);
		txt.gameObject.SetActive(false);

		// Destroy coroutines
		StopAllCoroutines();
		playingSound = false;
	}

	protected override void Start()
	{
		base.Start();

		Instance = this;

		bar = transform.FindChild("Bar").GetComponent<LifeBar>();
		txt = transform.FindChild("ScoreTxt").GetComponent<TextMesh>();
		txt.gameObject.SetActive(false);
		bar.UpdateSize(0);
		UpdateText();

		electroTrig = GetComponentInChildren<ElectronicTrigger>();
		electroTrig.CollectableCount = 0;

		aimingCollider = transform.FindChild("AimingRadius").GetComponent<Collider>();

	}

	void UpdateText()
	{
		// Text is refreshed only while it is visible, so calls made during reset or start leave it
		// unchanged.
		if(txt.gameObject.activeSelf)
		{
			txt.text = " "+starCount;
			txt.transform.position = new Vector3(txt.transform.position.x, bar.GetExtremity().y + 1, 0);
		}
	}

	public void GetCollectable(Essence collectable)
	{
		if(starCount == GD.CollectableData.StarFillCount)
			return;

		if(!txt.gameObject.activeSelf)
		{
			txt.gameObject.SetActive(true);
		}

		StopCoroutine("CoroutineSound");
		StartCoroutine("CoroutineSound");

		// The ratio uses the current starCount, which GetCollectable itself never changes; 5 of 10
		// gives a pitch midway between min and max.
		float ratio = (float)starCount / GD.CollectableData.StarFillCount;

		GameActor.GM.AudioManager.SetFxLayerPitch(0, Mathf.Lerp(GD.SoundData.StarFillLoop.minPitch, GD.SoundData.StarFillLoop.maxPitch, ratio));

		UpdateText();
		bar.UpdateSize(ratio);

	}

	protected override void OnSetNoReset()
	{
		base.OnSetNoReset();
		electroTrig.NoReset = true;
	}

	IEnumerator CoroutineSound()
	{
		
		if(!playingSound)
		{
			GameActor.GM.AudioManager.PlayFX(GameActor.GD.SoundData.StarFillLoop, 0);
			playingSound = true;

			GameActor.GM.AudioManager.MuteLayers(0.5f);
		}

		// Each new collectable restarts this wait, so the loop stops and the layers unmute only
		// after StarShootMaxDelay plus 0.1 s with no shots.
		yield return new WaitForSeconds(PlayerController.Instance.CD.StarShootMaxDelay+0.1f) ;

		GameActor.GM.AudioManager.StopFX(0);

		playingSound = false;

		GameActor.GM.AudioManager.UnmuteLayers(0.5f);

	}




}
