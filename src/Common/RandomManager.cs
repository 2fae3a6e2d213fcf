public class RandomManager {
	// Seeded with 0 until Init gives a seed
	private System.Random random = new System.Random( 0 );

	public void Init( int seed ) {
		random = new System.Random( seed );
	}

	// In [0, 1)
	public float Random() {
		return random.NextSingle();
	}
}
