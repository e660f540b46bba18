/*
 * Fills the collider's bounds with a grid of blobs on Start and on each reset, with no timed
 * spawning.
 */
using UnityEngine;

public class MucusAreaSpawner : MucusSpawner 
{
	public override void ResetActor ()
	{
		base.ResetActor ();
		SpawnMucus();
	}

	protected override void Start ()
	{
		base.Start ();
		SpawnMucus();
	}

	protected override void Update ()
	{}

	void SpawnMucus()
	{
		float radius = mucusPrefab.GetComponent<SphereCollider>().radius;
		float interval = radius * 2;

		// Cells are one blob diameter wide. Bounds of 5 by 3 with radius 0.5 give a 5 by 3 grid,
		// each blob centered one radius in from the top-left corner.
		int numX = (int) (GetComponent<Collider>().bounds.size.x / interval);
		int numY = (int) (GetComponent<Collider>().bounds.size.y / interval);

		Vector3 pos = new Vector3(GetComponent<Collider>().bounds.min.x, GetComponent<Collider>().bounds.max.y, 0);

		for (int i = 0; i < numX; ++i)
		{
			for (int j = 0; j < numY; ++j)
			{
				RegisterMucus(((GameObject) Instantiate(mucusPrefab, pos + new Vector3(i * interval, -j * interval, 0) + new Vector3(radius, -radius, 0), Quaternion.identity)).GetComponent<Mucus>());
			}
		}
	}
}
