/*
 * A paint-reactive blob. A shot whose paint matches the blob's Bouncy or Sticky tag spawns a new
 * blob behind it, and Kill or Disappear remove it. Each change is reported through the two events
 * so the owning spawner can keep its list.
 */
using UnityEngine;

public class Mucus : GameActor {

	public delegate void OnAddMucus(Mucus newMucus);
	public delegate void OnKillMucus(Mucus removedMucus);

	public event OnAddMucus AddMucus;
	public event OnKillMucus KillMucus;

	public static int Prio = 0;

	public override void ResetActor ()
	{
		Destroy(gameObject);
	}

	void OnCollisionEnter(Collision col)
	{

	}

	public void HandlePaintShot(PaintBullet bullet)
	{
		// Deadly or other tags never match, so those blobs never grow.
		bool isValid = (tag == "Bouncy") ? bullet.PaintType == PaintType.BouncyPaint : 
			(tag == "Sticky") ? bullet.PaintType == PaintType.StickyPaint : false;

		if (isValid)
		{
			// The new blob sits two radii back along the bullet's direction and draws above
			// earlier blobs through the shared Prio counter.
			GameObject m = Instantiate((tag == "Bouncy") ? GD.MucusData.PrefabBouncyMucus : 
			                           (tag == "Sticky") ? GD.MucusData.PrefabStickyMucus : GD.MucusData.PrefabDeadlyMucus, 
			                           transform.position - bullet.Direction * GetComponent<SphereCollider>().radius * 2, Quaternion.identity) as GameObject;

			++Prio;
			m.GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = Prio;

			if (AddMucus != null) AddMucus (m.GetComponent<Mucus>());
		}
	}

	public void Kill()
	{
		ParticleSystem particles = ((GameObject) Instantiate (GD.MucusData.ParticlesMucusExplode, transform.position, Quaternion.identity)).GetComponent<ParticleSystem> ();
		Destroy (particles.gameObject, particles.duration + particles.startLifetime + 0.1f);
		Destroy(gameObject);

		// Destroy only takes effect at frame end, so listeners still get a live object.
		if (KillMucus != null) KillMucus (this);

		// Deadly blobs drop a collectable about one time in four.
		if (tag == "Deadly" && Random.Range(0.0f, 1.0f) < 0.25f)
		{
			Instantiate(GD.CollectableData.PrefabCollectabe, transform.position, Quaternion.identity);
		}
	}

	public void Disappear()
	{
		GetComponent<Collider>().enabled = false;
		Destroy(gameObject, GetComponent<ParticleSystem>().duration + GetComponent<ParticleSystem>().startLifetime);

		if (KillMucus != null) KillMucus (this);
	}
}
