using UnityEngine;
using System.Collections;

/// <summary>
/// SetCameraTarget redirects the camera towards the set target and goes back to the player when it's activated again.
/// </summary>
public class SetCameraTarget : Receiver
{
    public Transform target;
    /// <summary>
    /// Seconds before the camera returns to the player on its own; zero or less turns this off.
    /// </summary>
    public float autoTimer;
    public float inDuration = 1;
    public float outDuration = 1;

    private bool isTargetPlayer = true;

	//Do it!
	protected override void Execute()
	{
        if (isTargetPlayer)
        {
            // The next Execute returns the camera to the player.
            PlayerCamera.Instance.SetTarget(target, inDuration);

            if (autoTimer > 0f)
            {
                // A manual return or ResetActor stops the timer.
                StartCoroutine("Coroutine_AutoTimer");
            }

            isTargetPlayer = false;
        }
        else
        {
            StopCoroutine("Coroutine_AutoTimer");
            PlayerCamera.Instance.TargetController(outDuration);

            isTargetPlayer = true;
        }
    }

	/// <summary>
	/// AutoTimer redirects the camera back after a certain amount of time (usually used in boss fights to avoid getting stuck a long time).
	/// </summary>
	private IEnumerator Coroutine_AutoTimer()
    {
        yield return new WaitForSeconds(autoTimer);

        PlayerCamera.Instance.TargetController(outDuration);
        isTargetPlayer = true;
    }
}
