using UnityEngine;

/// <summary>
/// Holds a target board state and timer values. This script runs no behaviour.
/// </summary>
public class BuildAndDestroy_BoardCleared : MonoBehaviour {
	public BuildAndDestroy_BoardManager.BoardState nextBoardState;
	public float currentTimer;
	public float nextStateTimer = 1f;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}

}
