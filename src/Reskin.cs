/*
 * Swaps sprites on groups of renderers without touching their animations. Each set records its
 * renderers' starting sprites in Init, and every LateUpdate applies its role: the replacement
 * sprite, the recorded sprites, or nothing. A pool gives one role to all its sets, and a
 * checkpoint makes the current role the one ResetActor returns to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ReskinSet {
	// What role does this reskin perform
	// - Reskin: Replaces the sprites with the Reskin Sprite
	// - SetInitial: Sets the sprites to the starting sprites
	public enum Role {
		DoNothing, Reskin, SetInitial
	}

	public SpriteRenderer[] toReskin;
	public Sprite reskinWith;

	private Sprite[] initSprites;
	private Role role;
	
	/// <summary>
	/// Must run before any SetInitial pass, which reads these recorded sprites by index.
	/// </summary>
	public void Init () {
		initSprites = new Sprite[toReskin.Length];
		for (int i = 0 ; i < toReskin.Length ; i++) {
			initSprites[i] = toReskin[i].sprite;
		}
	}

	/// <summary>
	/// Called every LateUpdate, so the chosen sprites override whatever animation set earlier in
	/// the frame.
	/// </summary>
	public void Reskin () {
		if (role == Role.DoNothing) {
			return;
		}

		if (role == Role.Reskin) {
			foreach (SpriteRenderer sprite in toReskin) {
				sprite.sprite = reskinWith;
			}
		} else {
			for (int i = 0 ; i < toReskin.Length ; i++) {
				toReskin[i].sprite = initSprites[i];
			}
		}
	}

	public void SetRole (Role r) {
		role = r;
	}
}

[Serializable]
public class ReskinPool {
	public ReskinSet.Role startRole;
	public string name;

	public ReskinSet[] reskinSets;

	private ReskinSet.Role currentRole;

	public void Init () {
		foreach (ReskinSet reskinSet in reskinSets) {
			reskinSet.Init();
		}
		SetRole(startRole);
	}

	public void Reskin () {
		foreach (ReskinSet reskinSet in reskinSets) {
			reskinSet.Reskin();
		}
	}
	
	public void SetRole (ReskinSet.Role r) {
		currentRole = r;
		foreach (ReskinSet reskinSet in reskinSets) {
			reskinSet.SetRole(r);
		}
	}

	public void ResetRole () {
		SetRole(startRole);
	}

	/// <summary>
	/// Called on checkpoints, so later resets return to the role active at that checkpoint rather
	/// than the inspector value.
	/// </summary>
	public void SaveRole () {
		startRole = currentRole;
	}
}

// A simple script that will allow simple sprite swapping without messing with animations
// http://answers.unity3d.com/questions/387250/temporarily-change-a-prefabs-material-and-save-th.html
public class Reskin : GameActor, CheckpointListener {
	public List<ReskinPool> reskinPools;
	
	protected override void Start () {
		base.Start();
		for (int i = 0 ; i < reskinPools.Count ; i++) {
			reskinPools[i].Init();
		}

		Checkpoint.Register(this);
	}

	public override void ResetActor () {
		for (int i = 0 ; i < reskinPools.Count ; i++) {
			reskinPools[i].ResetRole();
		}
	}
	
	public void SetPoolActive (int index, bool active) {
		// True shows the replacement sprite; false shows the recorded originals.
		reskinPools[index].SetRole(active ? ReskinSet.Role.Reskin : ReskinSet.Role.SetInitial);
	}

	public void DeactivatePool (int index, bool active) {
		reskinPools[index].SetRole(ReskinSet.Role.DoNothing);
	}
	
	void LateUpdate () {
		for (int i = 0 ; i < reskinPools.Count ; i++) {
			reskinPools[i].Reskin();
		}
	}

	public void OnCheckpoint (Checkpoint checkpoint) {
		foreach (ReskinPool pool in reskinPools) {
			pool.SaveRole();
		}
	}
}
