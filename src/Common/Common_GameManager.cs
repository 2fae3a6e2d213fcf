/*
 * Base for a game's manager singleton; ToggleMute reads the sound manager's mute state, flips it,
 * and applies it to both sound and music, so the two stay in step.
 */
using UnityEngine;

public class Common_GameManager<T> : MonoBehaviourSingleton<T> where T : MonoBehaviour {
	public Common_LoadingUI commonLoadingUI;

	protected virtual void Start() {
	}

	// Button press
	public void ToggleMute() {
		bool mute = !MonoBehaviourSingleton<SoundManager>.Instance.muted;
		MonoBehaviourSingleton<SoundManager>.Instance.Mute( mute );
		MonoBehaviourSingleton<MusicManager>.Instance.Mute( mute );
	}

	public bool PopupEnabled() {
		return Common_RateUs.popupOpen;
	}
}
