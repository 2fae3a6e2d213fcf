using UnityEngine;

/// <summary>
/// Holds scene references for the cannon; it has no behaviour of its own.
/// </summary>
public class BuildAndDestroy_Cannon : MonoBehaviour {
	public GameObject ballFirePositionObject;
	public GameObject rotatingCannon;

	// Use this for initialization
	void Start() {

	}

	// Update is called once per frame
	void Update() {

	}
}
