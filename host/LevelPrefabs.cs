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
	}

	// A paint shot: sprite, trigger sphere on a kinematic body, and its trail particles as child 0.
	static PaintBullet Bullet(string name)
	{
		GameObject bullet = new GameObject(name);
		bullet.tag = GameManager.TAG_PAINT_BULLET;
		bullet.AddComponent<SpriteRenderer>().sprite = Blank;
		SphereCollider sphere = bullet.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		sphere.radius = 0.5f;
		bullet.AddComponent<Rigidbody>().isKinematic = true;
		Particle("Trail").transform.SetParent(bullet.transform, false);
		return bullet.AddComponent<PaintBullet>();
	}
}
