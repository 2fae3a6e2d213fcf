using UnityEngine;

public class MusicManager : MonoBehaviourSingleton<MusicManager> {
	public AudioClip[] audioClips;
	private AudioSource audioSource;
	private float fadeInTime;
	private float fadeTimer;

	protected override void Awake() {
		base.Awake();
		Source();
	}

	private AudioSource Source() {
		if ( audioSource == null ) {
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		return audioSource;
	}

	// Loops the clip, its volume rising from 0 to 1 over fadeInTime seconds
	public void PlayMusic( int index, float newFadeInTime ) {
		fadeInTime = newFadeInTime;
		fadeTimer = 0f;
		AudioSource source = Source();
		source.clip = audioClips[ index ];
		source.loop = true;
		source.volume = fadeInTime > 0f ? 0f : 1f;
		source.Play();
	}

	public void Mute( bool mute ) {
		Source().mute = mute;
	}

	void Update() {
		if ( audioSource != null && fadeTimer < fadeInTime ) {
			fadeTimer += Time.deltaTime;
			audioSource.volume = Mathf.Min( fadeTimer / fadeInTime, 1f );
		}
	}
}
