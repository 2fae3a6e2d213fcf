// Stand-in for the Unity engine: sound. Clips are named blanks; the sound device writes one line for
// each sound started.
using System;
using System.Globalization;

namespace UnityEngine {
	public class AudioClip : Object {
		public AudioClip( string name ) {
			this.name = name;
		}
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;
		public bool mute;
		public bool loop;

		public void Play() {
			Output( clip, volume );
		}

		public void PlayOneShot( AudioClip oneShot, float volumeScale = 1 ) {
			Output( oneShot, volume * volumeScale );
		}

		void Output( AudioClip played, float level ) {
			if ( played != null ) {
				Console.WriteLine( string.Format( CultureInfo.InvariantCulture, "[sound] {0} volume {1:0.00}{2}{3}", played.name, level, loop && played == clip ? " loop" : "", mute ? " (muted)" : "" ) );
			}
		}
	}
}
