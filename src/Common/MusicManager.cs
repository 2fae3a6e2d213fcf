/*
 * Plays one looping music clip on an AudioSource that Awake adds, so PlayMusic and Mute need Awake
 * to have run first. Update raises the volume linearly: with fadeInTime 2, it is 0.25 after half a
 * second.
 */
using UnityEngine;

public class MusicManager : MonoBehaviourSingleton<MusicManager> {
	public AudioClip[] audioClips;
	private AudioSource audioSource;
	private float fadeInTime;
	private float fadeTimer;

	protected override void Awake() {
		base.Awake();
		audioSource = gameObject.AddComponent<AudioSource>();
	}

	// Loops the clip, its volume rising from 0 to 1 over fadeInTime seconds
	public void PlayMusic( int index, float newFadeInTime ) {
		fadeInTime = newFadeInTime;
		fadeTimer = 0f;
		audioSource.clip = audioClips[ index ];
		audioSource.loop = true;
		audioSource.volume = fadeInTime > 0f ? 0f : 1f;
		audioSource.Play();
	}

	public void Mute( bool mute ) {
		audioSource.mute = mute;
	}

	void Update() {
		// A fade time of zero skips this step, which avoids dividing by zero; PlayMusic has
		// already set the volume to 1.
		if ( fadeTimer < fadeInTime ) {
			fadeTimer += Time.deltaTime;
			audioSource.volume = Mathf.Min( fadeTimer / fadeInTime, 1f );
		}
	}
}
