/*
 * A board block whose color index sets its look, visibility and collision layer, with its start
 * position kept so it can be restored. During play it stops being kinematic when nothing is below
 * it or, for hanging blocks, when the cube map reports movement nearby. A fall below the drop
 * limit hides it, splashes water at its map cell, and plays a splash whose volume falls with
 * distance from the camera.
 */
using UnityEngine;

public class BuildAndDestroy_Block : MonoBehaviour {
	// variables
	public int colorIndex;
	private bool defaultPositionSet;
	public Vector3 defaultPosition = Vector3.zero;
	public Vector3 cubeMapPosition = Vector3.zero;
	public bool grounded;
	public bool visited;
	public bool hanging;

	private Rigidbody rb;
	public int opaqueCollisionLayer = 17;
	public int transparentCollisionLayer = 18;
	
	public void SetColorIndex(int newColorIndex) {
		colorIndex = newColorIndex;
		// Index -1 hides the block; any other index picks a game-data color, and the glass index
		// goes on the transparent layer.
		if (colorIndex > -1) {
			gameObject.SetActive(true);
			GetComponent<Renderer>().material.color = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors[colorIndex];
			gameObject.layer = (colorIndex == MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.glassColorIndex) ? transparentCollisionLayer : opaqueCollisionLayer;
			rb.isKinematic = true;

		} else {
			gameObject.SetActive(false);
		}
	}

	private void Awake() {
		GetRigidbody();
	}

	private void GetRigidbody() {
		if (rb == null) {
			rb = GetComponent<Rigidbody>();
		}
	}
	
	// Use this for initialization
	void Start () {
	}

	public void SetDefaultPosition(Vector3 cubeMapPositionRef) {
		defaultPosition = transform.localPosition;
		cubeMapPosition = cubeMapPositionRef;
		defaultPositionSet = true;
	}

	public void ResetPosition() {
		transform.localPosition = defaultPosition;
		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Ends hidden, because SetColorIndex(-1) deactivates the object after the position is
	/// restored.
	/// </summary>
	public void Reset() {
		gameObject.SetActive(true);
		ResetPosition ();
		rb.isKinematic = true;
		SetColorIndex (-1);
	}

	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf) {
			if (transform.localPosition.y < MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.dropLimit) {
				gameObject.SetActive(false);
				MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.boardController.SplashWater((int)cubeMapPosition.x, (int)cubeMapPosition.y, (int)cubeMapPosition.z);

				// play water splash sound with distance based volume
				float maxDistance = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.boardController.maxVolumeSplashDistance;
				float distToCamera = Mathf.Min(maxDistance, Vector3.Distance(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.boardController.inGameCamera.transform.position, transform.position));
				// Example: maxDistance 20 and distance 5 give (20-5)/20 = 0.75, then halved to
				// 0.375; distances at or beyond the maximum give 0.
				float normalizedDistToCamera = (maxDistance - distToCamera) / maxDistance;
				normalizedDistToCamera = normalizedDistToCamera * 0.5f; // volume is too loud
				Debug.LogFormat("distanceToCamera {0}, volume {1}", distToCamera, normalizedDistToCamera);
				MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX("splash", normalizedDistToCamera);
			}
		}

		// Physics is released only while the game is in Play and the board is InGame, so blocks
		// hold still during setup.
		if (rb != null && MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameState == BuildAndDestroy_GameManager.GameState.Play && MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.boardController.boardState == BuildAndDestroy_BoardManager.BoardState.InGame) {
			if (hanging) {
				if (MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.cubeMap.CheckMovedNearMe((int)cubeMapPosition.x, (int)cubeMapPosition.y, (int)cubeMapPosition.z)) {
					rb.isKinematic = false;
				}
			} else if (rb.isKinematic) {
				rb.isKinematic = false;
			}
			
			if (gameObject.activeSelf) {
				Ray ray = new Ray (transform.position, new Vector3 (0, -1f, 0));
				RaycastHit hit;				
				// Checks at most 100 units straight down; with no hit the block falls under
				// gravity.
				bool HitSomething = Physics.Raycast (ray, out hit, 100f);
				if (!HitSomething) {
					rb.isKinematic = false;
					rb.useGravity = true;
				}
			}
		}
	}

	public bool Moved() {
		float currentDistance = Vector3.Distance (transform.localPosition, defaultPosition);
		// At least 0.5 units from the saved position counts as moved; rotation is ignored.
		if (currentDistance >= 0.5f) {
			return true;
		}
		return false;
	}

	void OnCollisionEnter(Collision collision) {
		// rb kinematic to false
		if (this.GetComponent<Rigidbody>().isKinematic && collision.gameObject.tag == "Player") {
			if (this.GetComponent<Rigidbody>().isKinematic) {
				this.GetComponent<Rigidbody>().isKinematic = false;
				// Uses the ball's velocity from before the hit, scaled to 0.9, so the ball keeps
				// most of its speed through the block.
				Vector3 velocity = collision.gameObject.GetComponent<BuildAndDestroy_Ball>().prevVelocity;
				collision.gameObject.GetComponent<Rigidbody>().velocity = velocity * 0.9f;
				// play a bump sound
				MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX("bump");
			}
		} else if(rb.velocity.magnitude > 3f) {
			// normalize the magnitude
			float normalizedMagnitude = Mathf.Min(rb.velocity.magnitude / MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.boardController.maxVolumeVelocity, 1f);
			// play a bump sound with the normalized magnitude as the volume
			MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX("bump", normalizedMagnitude);
		}
	}
}
