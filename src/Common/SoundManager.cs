/*
 * Plays named one-shot effects on an AudioSource that Awake adds, looking clips up by name in the
 * data given to SetSoundData. The muted property reads that source, so Awake must run first.
 */
using UnityEngine;

public class SoundManager : MonoBehaviourSingleton<SoundManager> {
	private CommonSoundData soundData;
	private AudioSource audioSource;

	public bool muted {
		get { return audioSource.mute; }
	}

	protected override void Awake() {
		base.Awake();
		audioSource = gameObject.AddComponent<AudioSource>();
	}

	public void SetSoundData( CommonSoundData newSoundData ) {
		soundData = newSoundData;
	}

	public void PlaySFX( string name ) {
		PlaySFX( name, 1f );
	}

	public void PlaySFX( string name, float volume ) {
		if ( soundData != null && soundData.sfx != null ) {
			foreach ( AudioClip clip in soundData.sfx ) {
				// The first clip with a matching name is played; a missing name, or no sound data
				// yet, only logs.
				if ( clip != null && clip.name == name ) {
					audioSource.PlayOneShot( clip, volume );
					return;
				}
			}
		}
		Debug.LogFormat( "SoundManager: no sound \"{0}\"", name );
	}

	public void Mute( bool mute ) {
		audioSource.mute = mute;
	}
}
