// The simplest camera follow script lets you follow a target.
// Attach this script to your camera, select a target and Play!

using UnityEngine;

public class SmoothFollow2D : MonoBehaviour
{
	private bool isDeltaSet;
	
	public Transform target;

	public float distance = 5.0f;
	public float height = 2.5f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;

	public bool isSecondCamera;
	public Vector3 delta;

	private GameObject joueur;
	private MoveOnPath3 mop;

	private Vector3 velocity = Vector3.zero;

	[AddComponentMenu("Camera-Control/Smooth Follow")]
	void Start() {
		// Inspector values for distance and height are overwritten here at every start.
		distance = 5.0f;
		height = 3.5f;
		if (!isSecondCamera) {
			// Main camera starts 25 units above the level's first waypoint target; needs an object
			// named Parametres with Niveau.
			transform.position = GameObject.Find ("Parametres").GetComponent<Niveau> ().waypoints [0].targets [0].position + new Vector3(0f, 25f, 0f);
		}
	}

	void LateUpdate()
	{
		// Early out if we don't have a target
		if (!target)
			return;

		if (isSecondCamera) {
			// Side view: 7 units to the target's right and 5 up.
			Vector3 destination = target.position + target.right * 7 + target.up * 5;
			// With a smooth time of zero the camera lands on the destination every frame.
			transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, 0f);

			Vector3 dest = target.position + target.forward * 3 + target.up * 2;
			// Looks 3 ahead and 2 up of the target rather than at its pivot.
			transform.LookAt (dest);
		} else {
			float wantedRotationAngle = target.eulerAngles.y;
			float wantedHeight = target.position.y + height;

			float currentRotationAngle = transform.eulerAngles.y;
			float currentHeight = transform.position.y;

			// Damp the rotation around the y-axis
			currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

			// Damp the height
			currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);

			// Convert the angle into a rotation
			Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);

			// The target may be given (or replaced at a respawn) before FixedUpdate finds the player.
			if (mop == null) {
				mop = target.GetComponent<MoveOnPath3> ();
			}

			// Set the position of the camera on the x-z plane to:
			// distance meters behind the target
			if (mop.velocityMagnitude > 0 || !mop._niveau.depart_donne) {
				// Only moves while the vehicle moves or before the start is given, so after the
				// start a stopped vehicle leaves the camera still.
				transform.position = target.position;
				transform.position -= currentRotation * Vector3.forward * distance;

				// Set the height of the camera
				transform.position = new Vector3 (transform.position.x, currentHeight, transform.position.z);
				transform.LookAt (target.position + new Vector3 (0, 1.75f, 0));
			}
		}
	}

	void FixedUpdate () {
		// Retries each step until a Player-tagged object exists; target and mop are assigned
		// together.
		if (!isDeltaSet && joueur == null) {
			if (GameObject.FindGameObjectWithTag ("Player") != null) {
				joueur = GameObject.FindGameObjectWithTag ("Player");
				mop = joueur.GetComponent<MoveOnPath3> ();
				target = joueur.transform;
				isDeltaSet = true;
				if (isSecondCamera) {
					delta = new Vector3 (transform.position.x - joueur.transform.position.x, transform.position.y - joueur.transform.position.y, transform.position.z - joueur.transform.position.z);
				}
			}
		}
	}
}
