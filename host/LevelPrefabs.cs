using UnityEngine;

public static partial class Assets
{
	/// <summary>The level's prefabs: checkpoint visual, paint overlay, paint shots, essences and reward particles.</summary>
	static partial void LevelPrefabs(GameData gd)
	{
		GameObject visual = new GameObject("CheckpointVisual");
		Scenes.Animated(visual, "", Scenes.Clip("CheckpointAppear", 1, "ParentExecute:PlaySound", 0.1f, "ParentExecute:Explode", 0.5f));
		visual.AddComponent<ParentExecuteFunction>();
		Scenes.Make("Ball", visual, Vector3.up * 2);
		gd.CheckpointData.CheckpointVisual = visual;

		gd.PrefabOverlay = new GameObject("Overlay");
		gd.PrefabOverlay.AddComponent<SpriteRenderer>();

		gd.PrefabPaintBullet = Bullet("PaintBullet");
		gd.PrefabPaintBullet_Antiwater = Bullet("PaintBullet_Antiwater");

		gd.FeedbackData.RewardActivation = Particle("RewardActivation");

		GameObject essence = new GameObject("Essence");
		essence.tag = GameManager.TAG_COLLECTABLE;
		essence.AddComponent<Rigidbody>().useGravity = false;
		essence.AddComponent<TrailRenderer>();
		Particle("EssenceParticles").transform.SetParent(essence.transform, false);
		gd.CollectableData.PrefabCollectabe = essence.AddComponent<Essence>();

		gd.GeyserData.PrefabWaterTrunc = Trunc("WaterTrunc", GameManager.TAG_WATERGEYSER);
		gd.GeyserData.PrefabDeadlyTrunc = Trunc("DeadlyTrunc", GameManager.TAG_DEADLY);
		gd.GeyserData.PrefabWaterBaseLiquid = Particle("WaterBaseLiquid");
		gd.GeyserData.PrefabAntiwaterBaseLiquid = Particle("AntiwaterBaseLiquid");
	}

	// A geyser's trunk: a trigger box along its local z (turned to point up) that the geyser stretches to its head,
	// its jet particles, a solid copy (DoubleCollider) and the "Limit" marker.
	static GameObject Trunc(string name, string tag)
	{
		GameObject trunc = Particle(name);
		trunc.tag = tag;
		trunc.layer = LayerMask.NameToLayer("GeyserCast");
		trunc.transform.localRotation = Quaternion.Euler(-90, 0, 0);
		BoxCollider box = trunc.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(2, 2, 1);
		trunc.AddComponent<DoubleCollider>();
		Scenes.Make("Limit", trunc);
		return trunc;
	}

	// A paint shot on its own layer: sprite, trigger sphere on a kinematic body, and its trail particles as child 0.
	static PaintBullet Bullet(string name)
	{
		GameObject bullet = new GameObject(name);
		bullet.tag = GameManager.TAG_PAINT_BULLET;
		bullet.layer = ShotLayer;
		bullet.AddComponent<SpriteRenderer>().sprite = Blank;
		SphereCollider sphere = bullet.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 0.5f;
		bullet.AddComponent<Rigidbody>().isKinematic = true;
		Particle("Trail").transform.SetParent(bullet.transform, false);
		return bullet.AddComponent<PaintBullet>();
	}
}
