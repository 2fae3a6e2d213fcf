using UnityEngine;

public class SoundManager : MonoBehaviourSingleton<SoundManager> {
	private CommonSoundData soundData;
	private AudioSource audioSource;

	public bool muted {
		get { return Source().mute; }
	}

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

	public void SetSoundData( CommonSoundData newSoundData ) {
		soundData = newSoundData;
	}

	public void PlaySFX( string name ) {
		PlaySFX( name, 1f );
	}

	public void PlaySFX( string name, float volume ) {
		if ( soundData != null && soundData.sfx != null ) {
			foreach ( AudioClip clip in soundData.sfx ) {
				if ( clip != null && clip.name == name ) {
					Source().PlayOneShot( clip, volume );
					return;
				}
			}
		}
		Debug.LogFormat( "SoundManager: no sound \"{0}\"", name );
	}

	public void Mute( bool mute ) {
		Source().mute = mute;
	}
}
