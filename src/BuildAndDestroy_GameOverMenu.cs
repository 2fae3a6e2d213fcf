using UnityEngine;

/// <summary>
/// Shows or hides the button offering a reward after the game ends.
/// </summary>
public class BuildAndDestroy_GameOverMenu : MonoBehaviour {

	public UnityEngine.UI.Button rewardButton;

	// Use this for initialization
	void Start() {

	}

	public void ShowRewardButton( bool showButton ) {
		rewardButton.gameObject.SetActive( showButton );
	}

	// Update is called once per frame
	void Update() {

	}
}
