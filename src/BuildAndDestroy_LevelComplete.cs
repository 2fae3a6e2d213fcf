using UnityEngine;
using UnityEngine.UI;

public class BuildAndDestroy_LevelComplete : MonoBehaviour {
	public ParticleSystem[] fireWorks;
	public float[] fireworksStartTime;

	void Awake() {
		// One countdown per firework, filled with start delays when the effects play.
		fireworksStartTime = new float[ fireWorks.Length ];
	}

	// Update is called once per frame
	void Update() {
		// The array stores the delay in firework starting.  If the time is larger than 0
		//	count down.  If time is 0 or less, perform action
		for ( int i = 0; i < fireWorks.Length; i++ ) {
			// The sound plays once, on the frame a countdown crosses zero; fireworks with no delay
			// never trigger it.
			if ( fireworksStartTime[ i ] > 0 ) {
				fireworksStartTime[ i ] -= Time.deltaTime;
				// Mortar boom
				if ( fireworksStartTime[ i ] <= 0 ) {
					PlayFireworksBoom();
				}
			}
		}
	}

	public void PlayLevelCompleteEffects() {
		// Fireworks
		for ( int i = 0; i < fireWorks.Length; i++ ) {
			// Play
			fireWorks[ i ].Play( true );
			// Store timer
			fireworksStartTime[ i ] = fireWorks[ i ].startDelay;
		}
	}

	// Plays the fireworks sound once a firework's start delay has run out
	public void PlayFireworksBoom() {
		MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX( "fireworks" );
	}
}
