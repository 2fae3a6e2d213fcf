using UnityEngine;

public class CommonSoundData : ScriptableObject {
	public AudioClip[] music;
	// Effects are looked up by clip name
	public AudioClip[] sfx;
}
