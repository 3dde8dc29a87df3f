// The simplest camera follow script lets you follow a target.
// Attach this script to your camera, select a target and Play!

using UnityEngine;

/// <summary>
/// Camera that holds a set offset and angle from the player; the main camera switches to mirrored
/// values whenever the player's sensDirect flag is false, while a second camera keeps the offset it
/// had when the player was first found.
/// </summary>
public class SmoothFollow2D_old : MonoBehaviour
{
	
	/// <summary>
	/// Stays false until FixedUpdate has set delta for the found player; for the main camera only
	/// player numbers 1 to 6 set it, so any other number keeps the search running every fixed step.
	/// </summary>
	private bool isDeltaSet;
	
	public Transform target;
	public Transform fond;
	public float offsetX;
	public float offsetY;
	public float offsetZ;

	public bool isSecondCamera;
	public float offsetCoteX;
	public float offsetCoteY;
	public float offsetCoteZ;
	public float offsetArriereX;
	public float offsetArriereY;
	public float offsetArriereZ;
	/// <summary>
	/// Offset added to target.position; deltaInv and eulAngleInv are the mirrored values used when
	/// the player's sensDirect is false.
	/// </summary>
	public Vector3 delta;
	public Vector3 deltaInv;
	public Vector3 eulAngle;
	public Vector3 eulAngleInv;

	public bool sensCameraDirect;

	private Vector3 velocity = Vector3.zero;

	void Start () {
		// A stored PositionCamera of 0 makes the camera's own position both offsets, 1 uses the
		// offsetArriere fields and turns the camera by -90 degrees about y, and any other value
		// keeps the inspector values.
		if (PlayerPrefs.GetInt ("PositionCamera", 0) == 0) {
			delta = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
			deltaInv = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
		} else if (PlayerPrefs.GetInt ("PositionCamera", 0) == 1) {
			delta = new Vector3 (offsetArriereX, offsetArriereY, offsetArriereZ);
			deltaInv = new Vector3 (offsetArriereX, offsetArriereY, offsetArriereZ);
			transform.Rotate (new Vector3 (0, -90f, 0));

		}
		isDeltaSet = false;
		sensCameraDirect = true;
	}

	void Update () {
		if (target) {
			if (fond != null) {
				// Keeps the background behind the camera in x and y at a fixed depth of 20.
				fond.position = new Vector3 (transform.position.x, transform.position.y, 20);
			}
		}
	}

	void LateUpdate ()
	{
		// Early out if we don't have a target
		if (!target)
			return;

		// The player is looked up by tag each frame; with no player found, the main camera does
		// not move.
		if (GameObject.FindGameObjectWithTag ("Player") != null && !isSecondCamera) {
			if (GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerExtras> ().sensDirect) {
				// Example for player 1: a target at (10,0,0) gives a destination of
				// (4.14,3,-0.55), while the mirrored branch gives (15.86,3,-0.55).
				Vector3 destination = target.position + delta;

				transform.position = Vector3.SmoothDamp (transform.position, destination, ref velocity, 0f);
				Vector3 eul = eulAngle;

				transform.eulerAngles = Vector3.SmoothDamp (transform.eulerAngles, eul, ref velocity, 0f);
			} else {
				Vector3 destination = target.position + deltaInv;

				transform.position = Vector3.SmoothDamp (transform.position, destination, ref velocity, 0f);
				Vector3 eul = eulAngleInv;

				transform.eulerAngles = Vector3.SmoothDamp (transform.eulerAngles, eul, ref velocity, 0f);
			}
		}

		// The second camera only moves, keeping whatever rotation it already has.
		if (isSecondCamera) {
			Vector3 destination = target.position + delta;

			transform.position = Vector3.SmoothDamp (transform.position, destination, ref velocity, 0f);

		}


	}

	void FixedUpdate () {
		if (!isDeltaSet && GameObject.FindGameObjectWithTag ("Player") != null) {
			GameObject joueur = GameObject.FindGameObjectWithTag ("Player");
			if (!isSecondCamera) {
				Debug.Log ("Delta Camera set...");
				// Each case sets both offsets, both angles and the current rotation; the mirrored
				// values negate the x offset and the yaw, so 75.29 becomes -75.29 for player 1.
				switch (joueur.GetComponent<PlayerExtras> ().number) {
				case 1:
					delta = new Vector3 (-5.86f, 3f, -0.55f);
					deltaInv = new Vector3 (5.86f, 3f, -0.55f);

					eulAngle = new Vector3 (14.06f, 75.29f, -0.041f);
					eulAngleInv = new Vector3 (14.06f, -75.29f, -0.041f);

					transform.eulerAngles = new Vector3 (14.06f, 75.29f, -0.041f);
					isDeltaSet = true;
					break;
				case 2:
					delta = new Vector3 (-5.86f, 3f, 0f);
					deltaInv = new Vector3 (5.86f, 3f, 0f);

					eulAngle = new Vector3 (13.136f, 84f, -1f);
					eulAngleInv = new Vector3 (13.136f, -84f, -1f);

					transform.eulerAngles = new Vector3 (13.136f, 84f, -1f);
					isDeltaSet = true;
					break;
				case 3:

					delta = new Vector3 (-5.86f, 3f, 0f);
					deltaInv = new Vector3 (5.86f, 3f, 0f);

					eulAngle = new Vector3 (13.136f, 96f, 1f);
					eulAngleInv = new Vector3 (13.136f, -96f, 1f);

					transform.eulerAngles = new Vector3 (13.136f, 96f, 1f);
					isDeltaSet = true;
					break;
				case 4:
					delta = new Vector3 (-5.86f, 3f, -0.55f);
					deltaInv = new Vector3 (5.86f, 3f, -0.55f);

					eulAngle = new Vector3 (14.06f, 105f, 0.041f);
					eulAngleInv = new Vector3 (14.06f, -105f, 0.041f);

					transform.eulerAngles = new Vector3 (14.06f, 105f, 0.041f);
					isDeltaSet = true;
					break;
				case 5:
					delta = new Vector3 (-5.86f, 3f, -0.55f);
					deltaInv = new Vector3 (5.86f, 3f, -0.55f);

					eulAngle = new Vector3 (14.06f, 111f, 0.738f);
					eulAngleInv = new Vector3 (14.06f, -111f, 0.738f);

					transform.eulerAngles = new Vector3 (14.06f, 111f, 0.738f);
					isDeltaSet = true;
					break;
				case 6:
					delta = new Vector3 (-5.86f, 3f, -0.55f);
					deltaInv = new Vector3 (5.86f, 3f, -0.55f);

					eulAngle = new Vector3 (14.06f, 69.063f, -0.738f);
					eulAngleInv = new Vector3 (14.06f, -69.063f, -0.738f);

					transform.eulerAngles = new Vector3 (14.06f, 69.063f, -0.738f);
					isDeltaSet = true;
					break;

				}
			} else {
				// Captures the current camera-to-player offset, so the second camera keeps that
				// relative position from then on.
				target = joueur.transform;
				delta = new Vector3 (transform.position.x - joueur.transform.position.x, transform.position.y - joueur.transform.position.y, transform.position.z - joueur.transform.position.z);
				isDeltaSet = true;
			}
		}
	}
}
