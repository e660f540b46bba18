/*
 * The first time it touches a Deadly collider belonging to a Liquid or Chaser, it hides the
 * backpack sprite and plays a small antiwater splash at that collider's top edge; reset shows the
 * sprite again.
 */
using UnityEngine;

public class Backpack : GameActor
{
	SpriteRenderer spriteRenderer;

	public override void ResetActor ()
	{
		spriteRenderer.enabled = true;
	}

	void Awake()
	{
		spriteRenderer = transform.FindChild("BackpackSprite").GetComponent<SpriteRenderer>();
	}

	protected virtual void OnCollisionEnter(Collision c)
	{
		OnCollisionStay(c);
	}

	protected virtual void OnCollisionStay(Collision c)
	{
		if(!spriteRenderer.enabled)
			return;
		
		if(c.collider.tag == "Deadly")
		{
			if(c.collider.GetComponentInParent<Liquid>() || c.collider.GetComponentInParent<Chaser>())
			{
				spriteRenderer.enabled = false;
				GD.FeedbackData.AntiwaterSplash_Small.Play(new Vector3(transform.position.x, c.collider.bounds.max.y, 0), null, true);
			}
		}
	}
}
