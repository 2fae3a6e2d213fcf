/*
 * Fades the image's alpha linearly from its value at StartFadeOut down to zero over fadeTime
 * seconds, then hides the object. A fadeTime of zero or less hides it on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class Common_LoadingUI : MonoBehaviour {
	public Image image;
	public float fadeTime = 0.5f;
	private bool fading;
	private float fadeTimer;
	private float startAlpha;

	public void StartFadeOut() {
		fading = true;
		fadeTimer = 0f;
		startAlpha = image.color.a;
	}

	void Update() {
		if ( fading ) {
			fadeTimer += Time.deltaTime;
			float t = fadeTime > 0f ? Mathf.Min( fadeTimer / fadeTime, 1f ) : 1f;
			Color color = image.color;
			color.a = startAlpha * ( 1f - t );
			image.color = color;
			if ( t >= 1f ) {
				fading = false;
				gameObject.SetActive( false );
			}
		}
	}
}
