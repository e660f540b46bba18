/*
 * Scrolls the mesh material's texture offset at a speed that eases toward a target. When bound to
 * a trigger it starts stopped, and each trigger enter toggles between stopped and scrollSpeed.
 */
using UnityEngine;

/// <summary>
/// Script responsible for scrolling the background in a loop
/// </summary>
public class ScrollingBackground : GameActor
{
	public Vector2 scrollSpeed = Vector2.zero;
	public float accelDuration = 2f;

	Material material;
	Vector2 currentScrollSpeed;
	Vector2 targetSpeed;

	bool boundToTrigger = false;
	float elapsedTime;

	protected override void Start()
	{
		base.Start();

		targetSpeed = boundToTrigger ? Vector2.zero : scrollSpeed;
		currentScrollSpeed = targetSpeed;

		material = GetComponent<MeshRenderer>().material;
	}

	void Update()
	{
		if(currentScrollSpeed != targetSpeed)
		{
			elapsedTime += Time.deltaTime;
			// The lerp factor grows with elapsedTime and reaches 1 after accelDuration, so the
			// speed lands exactly on target. With accelDuration 2, the factor after 1 second is
			// 0.5.
			currentScrollSpeed = Vector2.Lerp(currentScrollSpeed, targetSpeed, elapsedTime / accelDuration);
		}

		material.mainTextureOffset += currentScrollSpeed * Time.deltaTime;
	}

	public override void OnGenericTriggerInit ()
	{
		boundToTrigger = true;
	}

	public override void OnGenericTriggerEnter ()
	{
		targetSpeed = currentScrollSpeed != Vector2.zero ? Vector2.zero : scrollSpeed;
		elapsedTime = 0f;
	}

	public override void ResetActor ()
	{
		if(NoReset)
			return;

		targetSpeed = boundToTrigger ? Vector2.zero : scrollSpeed;
		currentScrollSpeed = targetSpeed;
	}

}
