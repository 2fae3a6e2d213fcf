using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = BuildAndDestroy_BoardManager.BoardState;

/// <summary>
/// One test for each job of the design's list, run from the start as a player would.
/// </summary>
public class Jobs : Game {
	[Fact]
	public void StartUp() {
		Scene();
		// Progress of an earlier run: level 2, one board played
		gm.saveData.currentLevel = 2;
		gm.saveData.prevLevelIndices.Enqueue( 0 );
		gm.Save();
		gm.saveData = new BuildAndDestroy_SaveData();
		Host.LoadScene();
		Host.Run( 0.4f );
		Assert.True( gm.commonLoadingUI.gameObject.activeSelf && gm.commonLoadingUI.image.color.a < 1 );
		Assert.Equal( 0, ActiveCubes() );
		// The loading screen covers the menu until the first level is on the board
		Assert.True( Until( () => !gm.commonLoadingUI.gameObject.activeSelf ) );
		Assert.Equal( 8 * 16 * 8, gm.cubeMap.pppCubesArray.Cast<BuildAndDestroy_Block>().Count( cube => cube.transform.parent == gm.cubesContainer.transform ) );
		Assert.Single( Host.SceneComponents<BoxCollider>(), box => box.tag == "Floor" && box.transform.parent == gm.cubesContainer.transform );
		Assert.Equal( 2, gm.GetLevel() );
		Assert.Equal( new[] { 0, 1 }, gm.saveData.prevLevelIndices );
		// Level 1: two cubes
		Assert.Equal( 2, ActiveCubes() );
		Assert.Equal( 2, Cube( 4, 0, 3 ).colorIndex );
		Assert.True( board.mainMenuUI.activeSelf && !board.inGameUI.activeSelf );
		Assert.Contains( "[sound] music volume 1.00 loop", Log );
	}

	[Fact]
	public void Play() {
		Start();
		gm.saveData.currentLevel = 4;
		board.currentLevelProgress = 2;
		Run( "press Play" );
		Assert.True( board.inGameUI.activeSelf && !board.mainMenuUI.activeSelf );
		Assert.Equal( new[] { "4", "5", "Balls\n10" }, new[] { board.currentLevelText.text, board.nextLevelText.text, board.ballsText.text } );
		Assert.Equal( new[] { true, true, false, false, false, false }, board.starImages.Select( star => star.activeSelf ) );
		Assert.Equal( new[] { board.starBright, board.starBright, board.starGray }, board.stars.Take( 3 ).Select( star => star.color ) );
	}

	[Fact]
	public void Fire() {
		Start();
		Run( "press Play" );
		// A spot on the floor right of the cannon
		Vector3 spot = new Vector3( 2.5f, 0, -2.5f );
		Shoot( spot );
		BuildAndDestroy_Ball ball = Assert.Single( board.balls, b => b.isActiveAndEnabled );
		// Aimed from the fire point as it was before the cannon turned
		Vector3 velocity = ball.rb.velocity, to = spot - board.inGameCamera.transform.TransformPoint( gm.gameData.cannon.ballFirePositionObject.transform.localPosition );
		Assert.Equal( board.ballPower, velocity.magnitude, 0.2 );
		Assert.Equal( Math.Atan2( to.x, to.z ), Math.Atan2( velocity.x, velocity.z ), 0.01 );
		Assert.Equal( Math.Atan2( to.y, to.z ), Math.Atan2( velocity.y, velocity.z ), 0.02 );
		// The cannon turns to the right, to the shot
		float angle = board.inGameCamera.GetComponentInChildren<BuildAndDestroy_Cannon>().rotatingCannon.transform.localEulerAngles.y;
		Assert.Equal( Math.Atan2( to.x, to.z ) * 180 / Math.PI, angle, 0.5 );
		Assert.True( angle > 10 );
		Assert.Equal( "Balls\n9", board.ballsText.text );
		Assert.Contains( "[sound] cannon volume 1.00", Log );
		board.SetNumBalls( 0 );
		Shoot( spot );
		Assert.Single( board.balls, b => b.isActiveAndEnabled );
		Assert.Single( Log.Split( '\n' ), line => line.StartsWith( "[sound] cannon" ) );
	}

	[Fact]
	public void Destroy() {
		// The tower with an arm
		Start( () => gm.gameData.initialLevelIndices = new[] { 2 } );
		Run( "press Play", "wait 1" );
		BuildAndDestroy_Block arm = Cube( 4, 2, 3 ), middle = Cube( 3, 1, 3 );
		Assert.True( arm.hanging && arm.GetComponent<Rigidbody>().isKinematic && !arm.Moved() );
		// The ball drops onto the middle cube: it flies off, the top falls, the arm is let go
		Shoot( Cube( 3, 2, 3 ).transform.position + new Vector3( 0, 0, -0.5f ) );
		Assert.True( Until( () => !arm.GetComponent<Rigidbody>().isKinematic ) );
		Assert.True( Cube( 3, 2, 3 ).Moved() && middle.gameObject.activeSelf );
		Assert.Contains( "[sound] bump", Log );
		Assert.True( Until( () => !middle.gameObject.activeSelf ) );
		Assert.True( board.waterSplashes[ 3, 1, 3 ].isPlaying && !board.waterSplashes[ 3, 0, 3 ].isPlaying );
		// Louder the nearer the camera: half of (50 - distance) / 50
		float distance = Vector3.Distance( board.inGameCamera.transform.position, middle.transform.position );
		Assert.Contains( string.Format( CultureInfo.InvariantCulture, "[sound] splash volume {0:0.00}\n", ( 50 - distance ) / 50 * 0.5f ), Log );
		// The arm lands on the floor
		Assert.True( Until( () => arm.transform.position.y < 0.6f ) );
	}

	[Fact]
	public void BoardCleared() {
		Start();
		Run( "press Play" );
		Shoot( Cube( 3, 0, 3 ).transform.position );
		Assert.True( Until( () => In( State.BoardCleared ) ) );
		Assert.True( board.boardClearedUI.activeSelf );
		Assert.Equal( "+9 balls left!", board.ballsLeftText.text );
		Assert.Equal( 1, board.currentLevelProgress );
		Assert.Contains( "[sound] board cleared volume 1.00", Log );
		Assert.Contains( "CommonCapsule SendEvent(Level_Complete, Board_Cleared, 1.1)", Log );
		Assert.Contains( posts, post => post.StartsWith( "/buildanddestroy/analytics_leveldata.php" ) && post.EndsWith( "&Status=1" ) );
		Assert.True( Until( () => In( State.InGame ) ) );
		Assert.True( board.starImages[ 0 ].activeSelf && !board.starImages[ 1 ].activeSelf );
		// Nine balls left and nine for the second board, which has two cubes
		Assert.Equal( "Balls\n18", board.ballsText.text );
		Assert.Equal( 2, ActiveCubes() );
	}

	[Fact]
	public void LevelComplete() {
		Start( () => gm.gameData.initialLevelIndices = new[] { 0, 0, 0, 0 } );
		board.currentLevelProgress = 5;
		Run( "press Play" );
		Shoot( Cube( 3, 0, 3 ).transform.position );
		Assert.True( Until( () => In( State.LevelComplete ) ) );
		Assert.Equal( 2, gm.GetLevel() );
		using ( BinaryReader save = new BinaryReader( File.OpenRead( folder + "/BuildAndDestroy1.dat" ) ) ) {
			Assert.Equal( "BuildAndDestroySave", save.ReadString() );
			Assert.Equal( 2, save.ReadInt32() );
		}
		Assert.Equal( "Level 2", board.levelCompleteText.text );
		Assert.All( board.levelCompleteUI.fireWorks, firework => Assert.True( firework.isPlaying ) );
		Assert.Contains( "[sound] level cleared volume 1.00", Log );
		Assert.True( Until( () => In( State.InGame ) ) );
		Assert.Equal( 3, Log.Split( '\n' ).Count( line => line.StartsWith( "[sound] fireworks" ) ) );
		// Level 2: an interstitial, no rate-us
		Assert.Contains( "CommonCapsule ShowInterstitial", Log );
		Assert.False( board.rateUsUI.gameObject.activeSelf );
		// Level 3 shows the rate-us popup, and play waits for it
		board.currentLevelProgress = 5;
		Assert.True( Until( () => !board.interstitialCalled ) );
		Shoot( Cube( 3, 0, 3 ).defaultPosition );
		Assert.True( Until( () => In( State.LevelComplete ) ) && Until( () => In( State.InGame ) ) );
		Assert.True( board.rateUsUI.gameObject.activeSelf && gm.PopupEnabled() );
		Assert.Single( Log.Split( '\n' ), line => line == "CommonCapsule ShowInterstitial" );
		int balls = board.numBalls;
		Shoot( Vector3.zero );
		Assert.Equal( balls, board.numBalls );
		Run( "press CloseRateUs" );
		Shoot( Vector3.zero );
		Assert.Equal( balls - 1, board.numBalls );
	}

	[Fact]
	public void GameOver() {
		Start();
		Run( "press Play" );
		board.gameOverUI.rewardButton.gameObject.SetActive( false );
		board.SetNumBalls( 0 );
		Run( "wait 0.5" );
		// The countdown is on screen and counts down to the game-over screen
		Assert.True( board.gameOverCounterText.isActiveAndEnabled );
		Assert.Equal( 2.5f.ToString( "n2" ), board.gameOverCounterText.text );
		Run( "wait 0.2" );
		Assert.Equal( 2.3f.ToString( "n2" ), board.gameOverCounterText.text );
		Run( "wait 2.4" );
		Assert.True( board.gameOverUI.gameObject.activeSelf && !board.inGameUI.activeSelf );
		Assert.Contains( "[sound] game over volume 1.00", Log );
		Assert.True( MonoBehaviourSingleton<MusicManager>.Instance.GetComponent<AudioSource>().mute );
		Assert.True( board.gameOverUI.rewardButton.gameObject.activeSelf );
	}

	[Fact]
	public void MoreBalls() {
		Start();
		Run( "press Play" );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press MoreBalls" );
		Assert.True( In( State.InGame ) && board.inGameUI.activeSelf );
		Assert.Equal( "Balls\n3", board.ballsText.text );
		Assert.False( MonoBehaviourSingleton<MusicManager>.Instance.GetComponent<AudioSource>().mute );
		Assert.Contains( "CommonCapsule SendEvent(Three_Balls_Added)", Log );
		Assert.Contains( posts, post => post.StartsWith( "/buildanddestroy/analytics_moreballs.php" ) );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press Continue" );
		Assert.True( In( State.InGame ) );
		Assert.Equal( 3, board.numBalls );
		// Two balls left on a cleared board, doubled, and nine for the next board
		Shoot( Cube( 3, 0, 3 ).transform.position );
		Assert.True( Until( () => In( State.BoardCleared ) ) );
		Run( "press ClaimDouble" );
		Assert.True( In( State.InGame ) );
		Assert.Equal( 13, board.numBalls );
	}

	[Fact]
	public void Quit() {
		Start();
		board.currentLevelProgress = 3;
		Run( "press Play" );
		Shoot( new Vector3( 3, 0, -3 ) );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press Quit" );
		Assert.Contains( posts, post => post.StartsWith( "/buildanddestroy/analytics_leveldata.php" ) && post.EndsWith( "&NumShots=1&Status=0" ) );
		Assert.Equal( 0, board.currentLevelProgress );
		Assert.True( board.mainMenuUI.activeSelf && !board.gameOverUI.gameObject.activeSelf );
		Assert.Equal( 1, board.currentLevelIndex );
		Assert.Equal( 2, ActiveCubes() );
		Assert.Equal( 10, board.numBalls );
		// The next board counts its own shots
		Run( "press Play" );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press Quit" );
		Assert.EndsWith( "&NumShots=0&Status=0", posts[ posts.Count - 1 ] );
	}

	[Fact]
	public void Options() {
		Start();
		Run( "press Options" );
		Assert.True( board.optionsUI.gameObject.activeSelf && !board.mainMenuUI.activeSelf );
		AudioSource music = MonoBehaviourSingleton<MusicManager>.Instance.GetComponent<AudioSource>();
		Run( "press Mute" );
		Assert.True( MonoBehaviourSingleton<SoundManager>.Instance.muted && music.mute );
		Run( "press Mute" );
		Assert.False( MonoBehaviourSingleton<SoundManager>.Instance.muted || music.mute );
		Run( "press Back" );
		Assert.True( board.mainMenuUI.activeSelf && !board.optionsUI.gameObject.activeSelf );
		// Muted by the player, the music stays muted after a game over
		Run( "press Options", "press Mute", "press Back", "press Play" );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press Continue" );
		Assert.True( In( State.InGame ) && music.mute );
	}

	[Fact]
	public void Build() {
		// From a board that starts turned, as level 3 allows
		Start( () => gm.saveData.currentLevel = 3 );
		while ( board.floorRotation[ board.floorRotationIndex ].x == 0 ) {
			board.LoadNewRandomLevel();
		}
		Run( "press Build" );
		Assert.True( gm.buildController.isActiveAndEnabled && !board.gameObject.activeSelf );
		Assert.Equal( 0, ActiveCubes() );
		Camera camera = gm.buildController.buildCamera;
		// The floor, then the top of the cube made there, in the starting colour
		Tap( camera, new Vector3( -2.5f, 0, -2.5f ) );
		Tap( camera, Cube( 1, 0, 1 ).transform.position + new Vector3( 0, 0.5f, 0 ) );
		Assert.Equal( new[] { 2, 2 }, new[] { Cube( 1, 0, 1 ).colorIndex, Cube( 1, 1, 1 ).colorIndex } );
		Assert.Equal( 2, ActiveCubes() );
		// The eraser, last in the palette, clears the lower cube through its front face
		Run( "press Color" );
		Assert.True( gm.buildController.palettePopup.activeSelf );
		Run( "press Palette(Clone) 17" );
		Assert.False( gm.buildController.palettePopup.activeSelf );
		Tap( camera, Cube( 1, 0, 1 ).transform.position + new Vector3( 0, 0, -0.5f ) );
		Assert.False( Cube( 1, 0, 1 ).gameObject.activeSelf );
		Run( "press Glass" );
		Assert.True( Cube( 1, 0, 1 ).gameObject.activeSelf );
		Assert.Equal( 15, Cube( 1, 0, 1 ).colorIndex );
		// A drag turns the camera around the floor, a degree a pixel, and paints nothing
		Run( "drag 600 300 700 300" );
		Assert.Equal( 100, camera.transform.rotation.eulerAngles.y, 0.1 );
		Assert.Equal( 2, ActiveCubes() );
		Run( "press Color", "press Palette(Clone) 6" );
		Assert.Equal( Color.blue, gm.buildController.colorButton.GetComponent<Image>().color );
		// Erase clears the tapped cube whatever the colour
		Run( "press Erase" );
		Tap( camera, Cube( 1, 1, 1 ).transform.position + new Vector3( 0, 0.5f, 0 ) );
		Assert.Equal( 1, ActiveCubes() );
		Run( "press Fill" );
		Assert.All( gm.cubeMap.pppCubesArray.Cast<BuildAndDestroy_Block>(), cube => Assert.True( cube.colorIndex == 6 && cube.gameObject.activeSelf ) );
	}

	[Fact]
	public void PlayBuilt() {
		Start();
		Run( "press Build" );
		Tap( gm.buildController.buildCamera, new Vector3( -2.5f, 0, -2.5f ) );
		Run( "press PlayBuilt" );
		// The board as a level string, sent to the level store; its answer is logged
		string post = Assert.Single( posts );
		Assert.StartsWith( "/buildanddestroy/buildanddestroy_addlevel.php", post );
		Assert.EndsWith( "&LevelData=AREZACABARcK", post );
		Assert.Contains( "\nstored " + post + "\n", Log );
		Assert.True( gm.gameState == BuildAndDestroy_GameManager.GameState.Play && board.isActiveAndEnabled );
		Run( "press Play" );
		Shoot( Cube( 1, 0, 1 ).transform.position );
		Assert.True( Until( () => Cube( 1, 0, 1 ).Moved() ) );
	}

	[Fact]
	public void SaveAndLoad() {
		Start();
		gm.saveData.currentLevel = 3;
		Run( "press Play" );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press Quit" );
		// The next run
		Start();
		Assert.Equal( 3, gm.GetLevel() );
		Assert.Equal( new[] { 0, 1, 2 }, gm.saveData.prevLevelIndices );
		Run( "press Play" );
		Assert.Equal( "3", board.currentLevelText.text );
	}

	[Fact]
	public void AnalyticsAndUploads() {
		Start();
		gm.saveData.currentLevel = 3;
		Run( "press Build" );
		Tap( gm.buildController.buildCamera, new Vector3( -2.5f, 0, -2.5f ) );
		Run( "press PlayBuilt", "press Play" );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press MoreBalls" );
		Shoot( Cube( 1, 0, 1 ).transform.position );
		Shoot( new Vector3( 2.5f, 0, -2.5f ) );
		Assert.True( Until( () => In( State.BoardCleared ) ) );
		Assert.Equal( new[] {
			"/buildanddestroy/buildanddestroy_addlevel.php " + ids + "&LevelData=AREZACABARcK",
			"/buildanddestroy/analytics_moreballs.php " + ids + "&Level=3&LevelIndex=0",
			"/buildanddestroy/analytics_leveldata.php " + ids + "&Level=3&LevelIndex=0&NumShots=2&Status=1" }, posts );
	}

	[Fact]
	public void FloorRotation() {
		Start( () => gm.saveData.currentLevel = 3 );
		// The first board does not turn; the one after quitting does
		Assert.Equal( 0, board.floorRotation[ board.floorRotationIndex ].y );
		Run( "press Play" );
		board.SetNumBalls( 0 );
		Run( "wait 3.1", "press Quit", "press Play" );
		Vector3 rotation = board.floorRotation[ board.floorRotationIndex ];
		Assert.NotEqual( 0, rotation.y );
		Run( "wait 1" );
		Assert.Equal( rotation.x + rotation.y * 61 / 60, board.rotatingFloorContainer.transform.localEulerAngles.y, 0.01 );
	}
}
