/*
 * Checks its own localScale each frame. On any change it moves the Particules_Limit child to the
 * sprite's top edge and cancels the parent scale on that child. It also sets the bubble emission
 * rate from the width and the bubble lifetime from the height, using the static reference values.
 */
using UnityEngine;

/// <summary>
/// Script making the liquids adapt to their sprite scale changes
/// changes their scale to reference changes
/// </summary>
public class DynamicLiquidScale : GameActor {

	private Transform ferrShape;
	private Vector3 scale;
	private SpriteRenderer sr;
	private ParticleSystem bubbles;
	private ParticleSystem.EmissionModule bubbles_em;

	public static float ReferenceRateBubbles = 2f;
	public static float ReferenceRateLimit = 3f;
	public static float ReferenceLifeTime = 0.8f;

	public override void ResetActor ()
	{
		bubbles.Clear();
	}

	protected override void Start()
	{
		base.Start();

		scale = transform.localScale;

		ferrShape = transform.FindChild("Particules_Limit");
		sr = GetComponent<SpriteRenderer>();
		bubbles = transform.FindChild("LiquidBubbles").GetComponent<ParticleSystem>();
		bubbles_em = bubbles.emission;
	}

	void Update()
	{
		if(scale != transform.localScale)
		{
			scale = transform.localScale;

			ferrShape.position = transform.position + Vector3.up*(sr.bounds.extents.y);
			// The inverse scale keeps the child at its own size; a parent scale of 2,4 gives
			// 0.5,0.25.
			ferrShape.localScale = new Vector3(1f / transform.localScale.x, 1f / transform.localScale.y, 1);

			bubbles_em.rate = new ParticleSystem.MinMaxCurve(scale.x * ReferenceRateBubbles);
			bubbles.startLifetime = scale.y * ReferenceLifeTime;
		}
	}


}
