/*
 * Builds the game's scene in code and returns the game manager. It starts a fresh host scene, then
 * fills in the manager, the game data assets (levels come from levels.txt), the prefab assets, the
 * board manager with its menus, and the build manager with its palette. Each button is a plain
 * named child whose onClick calls a board, build, options or manager method, so the host can later
 * press it by name. Nothing wakes until the host loads the scene, so every field is set before any
 * Awake runs, whatever order the fields are filled in here.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Makes the objects and fills the fields that the game's Unity scene would hold; the game manager
/// is made first.
/// </summary>
public static class BuildAndDestroy_Scene {
	/// <summary>
	/// Public and static, so it can be pointed elsewhere before Build reads it; each line becomes
	/// one level string, and a missing file makes Build throw FileNotFoundException.
	/// </summary>
	public static string levelsFile = Path.Combine( AppContext.BaseDirectory, "levels.txt" );

	public static BuildAndDestroy_GameManager Build() {
		// This must come first: it destroys every object of an earlier scene and holds off Awake
		// until LoadScene, so the managers never wake with half-filled fields.
		Host.NewScene();
		// Player settings
		Application.identifier = "com.buildanddestroy.game";
		Application.version = "1.0";

		BuildAndDestroy_GameManager gameManager = new GameObject( "GameManager" ).AddComponent<BuildAndDestroy_GameManager>();
		gameManager.prefabs = new GameObject[ 0 ];
		gameManager.saveData = new BuildAndDestroy_SaveData();
		gameManager.dropLimit = -10;
		GameObject rotatingFloor = new GameObject( "RotatingFloor" );
		// The cubes container sits under RotatingFloor, which the board also holds, so anything
		// that moves or turns that object carries the cubes with it.
		gameManager.cubesContainer = Child( rotatingFloor, "Cubes" );

		// Loading screen
		Common_LoadingUI loadingUI = new GameObject( "LoadingScreen" ).AddComponent<Common_LoadingUI>();
		loadingUI.image = loadingUI.gameObject.AddComponent<Image>();
		loadingUI.image.color = Color.black;
		// It fades for as long as loading takes, so the menu shows only once the first level is there
		loadingUI.fadeTime = gameManager.loadingTime;
		gameManager.commonLoadingUI = loadingUI;

		// Cameras: the in-game one looks down on the board's middle
		Camera inGameCamera = new GameObject( "InGameCamera" ).AddComponent<Camera>();
		// Worked check: pitched 33.7 degrees, the view drops about 0.667 per unit forward, so from
		// height 6 it reaches y 0 after 9 units, at z 0.
		inGameCamera.transform.position = new Vector3( 0, 6, -9 );
		inGameCamera.transform.localEulerAngles = new Vector3( 33.7f, 0, 0 );
		Camera buildCamera = new GameObject( "BuildCamera" ).AddComponent<Camera>();
		// The same check for the build camera: tan 42 degrees is about 0.9, so from height 9 and z
		// -10 the view meets y 0 at the origin.
		buildCamera.transform.position = new Vector3( 0, 9, -10 );
		buildCamera.transform.localEulerAngles = new Vector3( 42, 0, 0 );

		BuildAndDestroy_GameData gameData = ScriptableObject.CreateInstance<BuildAndDestroy_GameData>();
		gameManager.gameData = gameData;
		gameData.levelData = ScriptableObject.CreateInstance<BuildAndDestroy_LevelData>();
		gameData.levelData.levelStrings = File.ReadAllLines( levelsFile );
		gameData.initialLevelIndices = new int[] { 0, 1, 2, 3 };
		// The floor's top is at y 0 under the 8 x 8 grid; floorCorner is the middle of cell (0,0,0)
		gameData.floorPosition = new Vector3( 0, -0.5f, 0 );
		gameData.floorScale = new Vector3( 8, 1, 8 );
		// Traced: a unit box at y -0.5 with scale 8,1,8 spans y -1 to 0 and x, z -4 to 4, so the
		// first cell's middle is at -3.5, half a unit up.
		gameData.floorCorner = new Vector3( -3.5f, 0.5f, -3.5f );
		// 15 is glass, the last stands for empty
		gameData.colors = new Color[] {
			Color.red, new Color( 1, 0.5f, 0 ), Color.yellow, Color.white, Color.green, new Color( 0, 0.5f, 0 ), Color.blue, new Color( 0, 1, 1 ),
			new Color( 0.5f, 0, 1 ), new Color( 1, 0, 1 ), new Color( 1, 0.6f, 0.7f ), new Color( 0.6f, 0.3f, 0.1f ), Color.gray, Color.black,
			new Color( 0.5f, 0.5f, 0 ), new Color( 0.8f, 0.9f, 1, 0.4f ), new Color( 0.3f, 0.3f, 0.3f ), Color.white
		};
		gameData.commonLocalizationData = ScriptableObject.CreateInstance<CommonLocalizationData>();
		gameData.localizationData = ScriptableObject.CreateInstance<LocalizationData>();
		gameData.soundData = ScriptableObject.CreateInstance<CommonSoundData>();
		gameData.soundData.music = new AudioClip[] { new AudioClip( "music" ) };
		string[] effects = { "cannon", "bump", "splash", "board cleared", "level cleared", "game over", "fireworks" };
		// Each clip takes its string as its name, and SoundManager.PlaySFX looks clips up by name,
		// so an effect must be asked for by exactly one of these strings, such as "cannon".
		gameData.soundData.sfx = Array.ConvertAll( effects, effect => new AudioClip( effect ) );

		// Prefab assets
		GameObject cube = Host.MakePrefab( "Cube" );
		gameManager.cubeOpaquePrefab = cube.AddComponent<BuildAndDestroy_Block>();
		cube.AddComponent<Rigidbody>();
		cube.AddComponent<BoxCollider>();
		cube.AddComponent<Renderer>();
		GameObject ball = Host.MakePrefab( "Ball" );
		ball.tag = "Player";
		ball.transform.localScale = Vector3.one * 0.5f;
		gameData.ballPrefab = ball.AddComponent<BuildAndDestroy_Ball>();
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>();
		gameData.floor = Host.MakePrefab( "Floor" );
		gameData.floor.tag = "Floor";
		// The floor prefab takes its position and scale from the game data, so the physical floor
		// and the grid math above use the same numbers.
		gameData.floor.transform.position = gameData.floorPosition;
		gameData.floor.transform.localScale = gameData.floorScale;
		gameData.floor.AddComponent<BoxCollider>();
		gameData.floor.AddComponent<Renderer>();
		gameData.cannon = Host.MakePrefab( "Cannon" ).AddComponent<BuildAndDestroy_Cannon>();
		// The fire point is a child of the turning part, so it turns with the cannon; its local
		// offset puts it one unit ahead of the pivot and half a unit below.
		gameData.cannon.rotatingCannon = Child( gameData.cannon.gameObject, "CannonTurn" );
		gameData.cannon.ballFirePositionObject = Child( gameData.cannon.rotatingCannon, "FirePoint" );
		gameData.cannon.ballFirePositionObject.transform.localPosition = new Vector3( 0, -0.5f, 1 );
		ParticleSystem waterSplash = Host.MakePrefab( "WaterSplash" ).AddComponent<ParticleSystem>();
		Button paletteButton = Host.MakePrefab( "Palette" ).AddComponent<Button>();
		paletteButton.gameObject.AddComponent<Image>();
		Child( paletteButton.gameObject, "EraserText" ).AddComponent<Text>().text = "Eraser";

		BuildAndDestroy_BoardManager board = new GameObject( "BoardManager" ).AddComponent<BuildAndDestroy_BoardManager>();
		gameManager.boardController = board;
		board.inGameCamera = inGameCamera;
		board.rotatingFloorContainer = rotatingFloor;
		board.ballsContainer = new GameObject( "Balls" );
		board.waterSplashPrefab = waterSplash;
		// Start angle, turn speed in degrees a second, first level allowed
		board.floorRotation = new Vector3[] { new Vector3( 0, 0, 1 ), new Vector3( 0, 20, 2 ), new Vector3( 45, -30, 3 ) };
		// Out of balls, the countdown shows after a fifth of a second and game over comes at three,
		// time enough for the last ball to knock a cube past the drop limit
		board.showGameOverTime = 0.2f;
		board.gameOverTimer = 3;
		board.starGray = Color.gray;
		board.starBright = Color.yellow;

		board.mainMenuUI = Child( board.gameObject, "MainMenu" );
		// Board buttons call board methods directly; Build goes through the game manager, which
		// holds both the board and the build controller.
		Wire( board.mainMenuUI, "Play", board.GoToInGame );
		Wire( board.mainMenuUI, "Options", board.GoToOptionsMenu );
		Wire( board.mainMenuUI, "Build", gameManager.GoToBuild );

		board.inGameUI = Child( board.gameObject, "InGame" );
		board.currentLevelText = Label( board.inGameUI, "Level" );
		board.nextLevelText = Label( board.inGameUI, "NextLevel" );
		// The count comes from the board's own levelChangeOnProgress, which nothing here sets, so
		// the board's default decides how many star labels and images are made; zero makes none.
		board.stars = new Text[ board.levelChangeOnProgress ];
		board.starImages = new GameObject[ board.levelChangeOnProgress ];
		for ( int i = 0; i < board.stars.Length; i++ ) {
			board.stars[ i ] = Label( board.inGameUI, "Star" );
			board.stars[ i ].text = "*";
			board.starImages[ i ] = Child( board.inGameUI, "StarImage" );
			board.starImages[ i ].AddComponent<Image>();
		}
		board.ballsText = Label( board.inGameUI, "Balls" );
		board.gameOverCounterText = Label( board.inGameUI, "GameOverCounter" );

		board.gameOverUI = Child( board.gameObject, "GameOver" ).AddComponent<BuildAndDestroy_GameOverMenu>();
		board.gameOverUI.rewardButton = Wire( board.gameOverUI.gameObject, "MoreBalls", board.ShowRewardedVideoForMoreBalls );
		Wire( board.gameOverUI.gameObject, "Quit", board.QuitGame );
		// onClick only takes handlers with no arguments, so a lambda supplies the argument; the
		// ClaimDouble button does the same.
		Wire( board.gameOverUI.gameObject, "Continue", () => board.ContinueGame( 3 ) );

		board.fireworksContainer = Child( board.gameObject, "Fireworks" );
		board.levelCompleteUI = Child( board.gameObject, "LevelComplete" ).AddComponent<BuildAndDestroy_LevelComplete>();
		board.levelCompleteUI.fireWorks = new ParticleSystem[ 3 ];
		for ( int i = 0; i < board.levelCompleteUI.fireWorks.Length; i++ ) {
			board.levelCompleteUI.fireWorks[ i ] = Child( board.fireworksContainer, "Firework" ).AddComponent<ParticleSystem>();
			// The fireworks are staggered: delays of 0.2, 0.5 and 0.8 seconds for i of 0, 1 and 2.
			board.levelCompleteUI.fireWorks[ i ].startDelay = 0.2f + 0.3f * i;
		}
		board.levelCompleteText = Label( board.levelCompleteUI.gameObject, "LevelCompleteText" );

		board.boardClearedUI = Child( board.gameObject, "BoardCleared" );
		board.ballsLeftText = Label( board.boardClearedUI, "BallsLeft" );
		Wire( board.boardClearedUI, "ClaimDouble", () => board.ClaimBalls( 2 ) );

		board.optionsUI = Child( board.gameObject, "Options" ).AddComponent<Common_OptionsMenu>();
		// These buttons reach Common_OptionsMenu, which only forwards to its static delegates, so
		// they do nothing until something assigns those.
		Wire( board.optionsUI.gameObject, "Mute", board.optionsUI.ToggleMute );
		Wire( board.optionsUI.gameObject, "Back", board.optionsUI.BackToMainMenu );

		board.rateUsUI = Child( board.gameObject, "RateUs" ).AddComponent<Common_RateUs>();
		Label( board.rateUsUI.gameObject, "RateUsText" ).text = "Enjoying the game? Rate us!";
		Wire( board.rateUsUI.gameObject, "CloseRateUs", board.rateUsUI.CloseRateUs );

		// Build mode starts switched off, as the game starts in play
		BuildAndDestroy_BuildManager build = new GameObject( "BuildManager" ).AddComponent<BuildAndDestroy_BuildManager>();
		// Because it is inactive at LoadScene, its Awake waits until it is first activated, and
		// Press cannot find its buttons, which are its children, before then.
		build.gameObject.SetActive( false );
		gameManager.buildController = build;
		build.buildCamera = buildCamera;
		build.floor = gameData.floor;
		Wire( build.gameObject, "Draw", build.GoToDraw );
		Wire( build.gameObject, "Erase", build.GoToErase );
		// Wire adds only a Button, so the Color button gets its Image separately.
		build.colorButton = Wire( build.gameObject, "Color", build.GoToPickColor );
		build.colorButton.gameObject.AddComponent<Image>();
		Wire( build.gameObject, "Fill", build.SetTestBox );
		Wire( build.gameObject, "Glass", gameManager.AddGlassSupport );
		Wire( build.gameObject, "PlayBuilt", gameManager.GoToPlay );
		build.eraseText = Label( build.gameObject, "EraseText" );
		build.eraseText.text = "Eraser";

		// The popup is a child of the build manager, so it is active only while build mode is.
		BuildAndDestroy_PalettePopup palette = Child( build.gameObject, "PalettePopup" ).AddComponent<BuildAndDestroy_PalettePopup>();
		build.palettePopup = palette.gameObject;
		palette.buildController = build;
		palette.paletteButtonPrefab = paletteButton;
		palette.paletteButtonContainer = Child( palette.gameObject, "PaletteButtons" );
		palette.topLeftButtonPosition = new Vector4( -250, 100, 100, 100 );
		// A 6 by 3 grid gives 18 slots, the same number as the colors in the game data.
		palette.paletteWidth = 6;
		palette.paletteHeight = 3;
		return gameManager;
	}

	/// <summary>
	/// A new object starts at the origin and SetParent keeps world placement, so local values such
	/// as the fire point's offset are set after parenting.
	/// </summary>
	static GameObject Child( GameObject parent, string name ) {
		GameObject child = new GameObject( name );
		child.transform.SetParent( parent.transform );
		return child;
	}

	/// <summary>
	/// A named child that carries only a Text.
	/// </summary>
	static Text Label( GameObject parent, string name ) {
		return Child( parent, name ).AddComponent<Text>();
	}

	// A button of that name under the parent, its onClick calling the handler
	static Button Wire( GameObject parent, string name, UnityAction handler ) {
		Button button = Child( parent, name ).AddComponent<Button>();
		button.onClick.AddListener( handler );
		return button;
	}
}
