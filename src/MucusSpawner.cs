/*
 * Spawns blobs at a random offset within one unit while the player is in the zone, one every
 * spawnRate seconds. A spawner nested under another spawner forwards registrations, additions and
 * kills up the hierarchy. Only the topmost spawner owns the list and subscribes to each blob's
 * events.
 */
using UnityEngine;
using System.Collections.Generic;

public class MucusSpawner : GameActor 
{
	public PlayerDetectZone zone;
	public float spawnRate = 0.25f;
	public int maxCount = 50;
	protected float spawnElapsedTime = 1.0f;

	protected List<Mucus> mucusList;
	protected GameObject mucusPrefab;

	public override void ResetActor ()
	{
		// Setting the timer to spawnRate makes the first spawn happen on the next eligible frame.
		spawnElapsedTime = spawnRate;
		mucusList.Clear();
	}

	protected override void Start ()
	{
		base.Start ();
		spawnElapsedTime = spawnRate;
		mucusPrefab = (tag == "Bouncy") ? GD.MucusData.PrefabBouncyMucus : 
					  (tag == "Sticky") ? GD.MucusData.PrefabStickyMucus : GD.MucusData.PrefabDeadlyMucus;
		mucusList = new List<Mucus>();
	}

	protected virtual void Update()
	{
		// Spawning pauses while the player is outside or the cap is reached, counted on the list
		// that holds the blobs (the topmost spawner's for nested spawners).
		MucusSpawner group = this;
		while (group.transform.parent && group.transform.parent.GetComponent<MucusSpawner>())
			group = group.transform.parent.GetComponent<MucusSpawner>();
		if (zone.PlayerInside && group.mucusList.Count < maxCount)
		{
			spawnElapsedTime += Time.deltaTime;

			if (spawnElapsedTime >= spawnRate)
			{
				RegisterMucus(((GameObject) Instantiate(mucusPrefab, transform.position + new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0), Quaternion.identity)).GetComponent<Mucus>());

				spawnElapsedTime = 0;
			}
		}
	}

	protected void RegisterMucus(Mucus m)
	{
		if (transform.parent && transform.parent.GetComponent<MucusSpawner>())
		{
			transform.parent.GetComponent<MucusSpawner>().RegisterMucus(m);
		} else {
			// Each blob takes the current Prio as its sorting order, then Prio increases, so newer
			// blobs draw on top.
			m.GetComponent<Renderer>().sortingOrder = Mucus.Prio;
			m.AddMucus += OnAddMucus;
			m.KillMucus += OnKillMucus;
			mucusList.Add(m);
			
			++Mucus.Prio;
		}
	}

	void OnKillMucus (Mucus m)
	{
		if (transform.parent && transform.parent.GetComponent<MucusSpawner>())
		{
			transform.parent.GetComponent<MucusSpawner>().OnKillMucus(m);
		} else {
			mucusList.Remove(m);
		}
	}

	void OnAddMucus (Mucus newMucus)
	{
		if (transform.parent && transform.parent.GetComponent<MucusSpawner>())
			transform.parent.GetComponent<MucusSpawner>().OnAddMucus(newMucus);
		else {
			// Blobs grown from shots are tracked and subscribed too, so their own offspring also
			// reach this list.
			mucusList.Add(newMucus);
			newMucus.AddMucus += OnAddMucus;
			newMucus.KillMucus += OnKillMucus;

			if (mucusList.Count > maxCount)
			{
				// Over the cap, the oldest blob disappears; its KillMucus event runs OnKillMucus,
				// which removes it from the list.
				mucusList[0].Disappear();
			}
		}
	}
}
