using UnityEngine;

/// <summary>
/// SetCameraFOV sets the camera's FOV.
/// </summary>
public class SetCameraFOV : Receiver
{
    public float fov = 60;

	// Set it!
	protected override void Execute()
    {
        PlayerCamera.Instance.Camera.fieldOfView = fov;
    }
}
