/*
 * Button handlers that call static delegates, shared by every options menu; while a delegate is
 * null, pressing its button does nothing.
 */
using UnityEngine;

public class Common_OptionsMenu : MonoBehaviour {
	public static System.Action backToMainMenuDelegate;
	public static System.Action toggleMuteDelegate;

	// Button press
	public void BackToMainMenu() {
		if ( backToMainMenuDelegate != null ) {
			backToMainMenuDelegate();
		}
	}

	// Button press
	public void ToggleMute() {
		if ( toggleMuteDelegate != null ) {
			toggleMuteDelegate();
		}
	}
}
