/*
 * A projectile that stays still without gravity until fired, disables itself below the game
 * manager's drop limit, and saves its velocity after each frame.
 */
using UnityEngine;

public class BuildAndDestroy_Ball : MonoBehaviour {
	// variables
	public Rigidbody rb;
	public Vector3 prevVelocity = Vector3.zero;

	private void Awake() {
		rb = GetComponent<Rigidbody>();
		Reset ();
	}
	
	// Use this for initialization
	void Start () {
	}

	public void Reset() {
		rb.useGravity = false;
		rb.velocity = Vector3.zero;
	}
	
	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf) {
			if (transform.localPosition.y < MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.dropLimit) {
				gameObject.SetActive (false);
			}
		}
	}

	void LateUpdate() {
		// Saved after physics so a block hit can restore the speed the ball had before the
		// collision changed it.
		prevVelocity = rb.velocity;
	}

	public void Fire(Vector3 firePosition, Vector3 velocityVector) {
		gameObject.SetActive(true);
		rb.velocity = velocityVector;
		rb.useGravity = true;
		// Position is set after velocity and gravity; the object is activated first.
		transform.position = firePosition;
	}

	public void RotateBall(Vector3 center, Vector3 axis, float angle) {
		transform.RotateAround (center, axis, angle);
	}
}
