using UnityEngine;

public class Common_RateUs : MonoBehaviour {
	// Play pauses while this is set
	public static bool popupOpen;

	public void ShowRateUs() {
		gameObject.SetActive( true );
		popupOpen = true;
	}

	// Button press
	public void CloseRateUs() {
		gameObject.SetActive( false );
		popupOpen = false;
	}
}
