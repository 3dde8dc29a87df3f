// The simplest camera follow script lets you follow a target.
// Attach this script to your camera, select a target and Play!

using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	
	public Transform target;
	public float distance = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	/// <summary>
	/// Damping times deltaTime is the lerp fraction: at 60 fps, 3 × 0.0167 ≈ 0.05, so each frame
	/// closes about 5% of the gap.
	/// </summary>
	public float rotationDamping = 3.0f;

	[AddComponentMenu("Camera-Control/Smooth Follow")]
	void LateUpdate()
	{
		// Early out if we don't have a target
		if (!target)
			return;
		
		// Only yaw is followed, so the target's pitch and roll never tilt the camera.
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Offsets along the damped yaw, not the target's own, so the camera swings behind
		// gradually.
		transform.position -= currentRotation * Vector3.forward * distance;
		
		// Set the height of the camera
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

		// Aiming after placing keeps the target centred even while position lags.
		transform.LookAt (target);

	}
}
