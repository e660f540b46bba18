/*
 * Loops forever, and every burstDelay seconds picks a random paint type and a point inside the
 * collider bounds inset by borderMargin. It plays a colored bulb explosion at that point and
 * spawns a paint explosion there. The loop starts in Start and on reset unless an
 * ElectronicTrigger has bound it, in which case the trigger's enter starts it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Coroutine emitting FX and PaintExplosions
/// </summary>
public class FireworkZone : GameActor {

	bool boundToTrigger = false;

	new Collider collider;
	public float burstDelay = 0.2f;
	public int dropPerBurst = 7;
	public float borderMargin = 4f;

	public override void ResetActor ()
	{
		StopAllCoroutines();
		if(!boundToTrigger)
			StartCoroutine(Coroutine_Emit());
	}

	protected override void Start ()
	{
		base.Start();

		collider = GetComponent<Collider>();

		if(!boundToTrigger)
			StartCoroutine(Coroutine_Emit());
	}

	IEnumerator Coroutine_Emit()
	{
		while(true){

			// Random.Range with ints excludes the maximum, so the values 1 to 3 are cast to
			// PaintType.
			PaintType randomPaint = (PaintType)Random.Range(1,4);
			Vector3 randomPosition = new Vector3(Random.Range(collider.bounds.min.x+borderMargin, collider.bounds.max.x-borderMargin), Random.Range(collider.bounds.min.y+borderMargin, collider.bounds.max.y-borderMargin), 0);

			ParticleSystem p = GD.FeedbackData.BulbExplode.Play(randomPosition, null, true);
			if(p)
				p.startColor = GD.GetPaintColor(randomPaint);

			GameManager.Instance.CreatePaintExplosion(dropPerBurst, 30f, 40f, randomPaint, null, randomPosition, true, true, 0f);

			yield return new WaitForSeconds(burstDelay);
		}
	}

	public override void OnGenericTriggerInit ()
	{
		boundToTrigger = true;
	}


	/// <summary>
	/// Each enter restarts the emitter loop, so only one runs however often the trigger fires.
	/// </summary>
	public override void OnGenericTriggerEnter ()
	{
		StopAllCoroutines();
		StartCoroutine(Coroutine_Emit());
	}



}
