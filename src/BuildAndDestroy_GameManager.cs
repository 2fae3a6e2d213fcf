using UnityEngine;

using System.IO;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds the whole grid of blocks once at startup and switches between build and play modes; cells
/// are recoloured, never created or destroyed, afterwards.
/// </summary>
public class BuildAndDestroy_GameManager : Common_GameManager<BuildAndDestroy_GameManager> {

	public enum GameState {
		Loading,
		Build,
		Play
	}

	public GameState gameState = GameState.Build;
	public BuildAndDestroy_BoardManager boardController;
	public BuildAndDestroy_BuildManager buildController;
	public BuildAndDestroy_GameData gameData;
	public GameObject[] prefabs;

	[Header( "Filled via gameData" )]
	public int gridWidth = 8;
	public int gridDepth = 8;
	public int gridHeight = 16;
	public Vector3 floorCorner = Vector3.zero;
	[Header( "Filled via controller" )]
	public BuildAndDestroy_CubeMap cubeMap;
	public GameObject cubesContainer;
	public float dropLimit = -100;
	public BuildAndDestroy_Block cubeOpaquePrefab;
	/// <summary>
	/// Color used for the support cells added under floating cubes.
	/// </summary>
	public int glassColorIndex = 15;

	private const string saveFormatTag = "BuildAndDestroySave";
	/// <summary>
	/// Leading slash is needed because it is appended directly to persistentDataPath.
	/// </summary>
	private string saveGameFile = "/BuildAndDestroy1.dat";
	public BuildAndDestroy_SaveData saveData;
	public float loadingTimer;
	public float loadingTime = 1f;

	protected override void Awake() {
		base.Awake();
		///// Turn off all prefabs after reset
		foreach ( GameObject prefab in prefabs ) {
			prefab.SetActive( false );
		}

		///// Get Data
		gridWidth = gameData.gridWidth;
		gridDepth = gameData.gridDepth;
		gridHeight = gameData.gridHeight;
		floorCorner = gameData.floorCorner;

		///// Level Stuff

		// Create 3D array
		cubeMap = new BuildAndDestroy_CubeMap( gridWidth, gridHeight, gridDepth );

		// Create cubes
		for ( int x = 0; x < gridWidth; x++ ) {
			for ( int y = 0; y < gridHeight; y++ ) {
				for ( int z = 0; z < gridDepth; z++ ) {
					Vector3 cubePosition = new Vector3( x, y, z );
					// Every cell starts empty (-1); later code assumes no cell is ever null.
					AddCube( cubePosition, -1 );
				}
			}
		}

		// Instantiate floor
		GameObject floor = Instantiate( gameData.floor );
		floor.transform.parent = cubesContainer.transform;
		floor.transform.localPosition = gameData.floorPosition;
		floor.transform.localScale = gameData.floorScale;

		MonoBehaviourSingleton<CommonCapsule>.Instance.RegisterRewardedAvailableVideoDelegate( OnRVAvailabilityChanged );
		MonoBehaviourSingleton<CommonCapsule>.Instance.RegisterRVRewardReceivedDelegate( OnRVRewardReceived );
		Singleton<LocalizationManager>.Instance.commonLocalizationData = gameData.commonLocalizationData;
		Singleton<LocalizationManager>.Instance.localizationData = gameData.localizationData;
	}

	private void OnRVAvailabilityChanged( bool isReady ) {
		boardController.RewardedVideosAvailable( isReady );
	}

	private void OnRVRewardReceived( string rvName ) {
		boardController.RewardedVideoRewardRewardReceived( rvName );
	}

	protected override void Start() {
		base.Start();
		SetGameState( GameState.Loading );
		MonoBehaviourSingleton<SoundManager>.Instance.SetSoundData( gameData.soundData );
	}

	// Load level
	public void LoadLevel( int index ) {
		Debug.LogFormat( "LoadLevel({0} string {1}", index, gameData.levelData.levelStrings[ index ] );
		ClearCubeMap();
		cubeMap.DecodeCubeMap( gameData.levelData.levelStrings[ index ] );
	}

	public int TotalBlocks() {
		return gridWidth * gridHeight * gridDepth;
	}

	public void ClearCubeMap() {
		cubeMap.ClearCubeMap();
	}

	/// <summary>
	/// Play checks grounding before releasing physics, so unsupported blocks are marked hanging
	/// before kinematics are cleared.
	/// </summary>
	public void SetGameState( GameState newGameState ) {
		gameState = newGameState;
		if ( gameState == GameState.Loading ) {
			loadingTimer = 0f;
			commonLoadingUI.StartFadeOut();
		}
		if ( gameState == GameState.Build ) {
			// Turn on build manager
			buildController.gameObject.SetActive( true );
			// Turn off board manager
			boardController.gameObject.SetActive( false );
			SetKinematics( true );
		}
		else if ( gameState == GameState.Play ) {
			// Turn off build manager
			buildController.gameObject.SetActive( false );
			// Turn on board manager
			boardController.gameObject.SetActive( true );
			// Unparent blocks without support
			boardController.CheckBlocksGrounded();

			// Set blocks as kinematic or not
			SetKinematics( false );
		}
	}

	// Adds cube with specific color
	private void AddCube( Vector3 position, int colorIndex ) {
		// instantiate
		BuildAndDestroy_Block cube = Instantiate( cubeOpaquePrefab );
		cubeMap.AddCube( position, cube );

		cube.transform.SetParent( cubesContainer.transform );
		// Set position in cube array
		cube.transform.localPosition = position + floorCorner;
		cube.transform.localRotation = Quaternion.identity;
		cube.transform.localScale = Vector3.one;

		// set default position
		cube.SetDefaultPosition( position );

		// set color
		cube.SetColorIndex( colorIndex );
	}

	// Update is called once per frame
	void Update() {
		///// Loading checks
		if ( gameState == GameState.Loading ) {
			loadingTimer += Time.deltaTime;
			if ( loadingTimer >= loadingTime ) {
				// Save data is read only once the loading fade has run for loadingTime seconds,
				// before the first level is picked.
				Load(); // load save data
				SetGameState( GameState.Play );
				// Generate level
				boardController.LoadNewRandomLevel();
			}
		}
	}

	/// <summary>
	/// Walks each column from the top down; an active colored cube above an inactive cell turns
	/// that cell on as glass. A new glass cell can then prop the cell below it too.
	/// </summary>
	public void AddGlassSupport() {
		// Loop through array
		for ( int z = 0; z < gridDepth; z++ ) {
			for ( int x = 0; x < gridWidth; x++ ) {
				// don't check y == 0, floor has no glass needed
				for ( int y = gridHeight - 1; y > 0; y-- ) {
					BuildAndDestroy_Block cube = cubeMap.pppCubesArray[ x, y, z ];
					// Get cube underneath
					BuildAndDestroy_Block cubeUnderneath = cubeMap.pppCubesArray[ x, y - 1, z ];

					// If cube above is active and current cube/area isn't active
					if ( cube.gameObject.activeSelf && cube.colorIndex > -1 && !cubeUnderneath.gameObject.activeSelf ) {
						// Turn on and set color to glass
						cubeUnderneath.gameObject.SetActive( true );
						cubeUnderneath.SetColorIndex( glassColorIndex );
					}
				}
			}
		}
	}

	/// <summary>
	/// Hanging blocks stay kinematic whatever mode is requested.
	/// </summary>
	public void SetKinematics( bool kinematic ) {
		// Loop through array
		for ( int z = 0; z < gridDepth; z++ ) {
			for ( int x = 0; x < gridWidth; x++ ) {
				for ( int y = 0; y < gridHeight; y++ ) {
					BuildAndDestroy_Block cube = cubeMap.pppCubesArray[ x, y, z ];
					// Do not un-kinematic for hanging blocks
					if ( cube.hanging ) {
						cube.GetComponent<Rigidbody>().isKinematic = true;
					}
					else {
						cube.GetComponent<Rigidbody>().isKinematic = kinematic;
					}
				}
			}
		}
	}

	// Button press
	public void GoToPlay() {
		// Encode string
		// Send encode string to server
		string encodedString = cubeMap.EncodeCubeMap();
		Singleton<BuildAndDestroy_StoreLevelData>.Instance.SendLevelData( encodedString );
		Debug.LogFormat( "encoded string {0}", encodedString );
		// Switch state
		SetGameState( GameState.Play );

	}

	// Button press
	public void GoToBuild() {
		// Positions are reset after build mode re-enables kinematics, so reset cubes do not fall
		// straight away.
		ClearCubeMap();
		SetGameState( GameState.Build );
		// Reset cube back to default yPos
		cubeMap.ResetAllCubePositions();
		// Painting works out cells from world positions, so the floor is turned back straight
		boardController.rotatingFloorContainer.transform.localEulerAngles = Vector3.zero;
	}

	public bool ActiveBlocksInPlay() {
		return cubeMap.ActiveBlocksInPlay();
	}

	//// Saving/Loading methods
	public BuildAndDestroy_SaveData GetSaveData() {
		return saveData;
	}

	public int GetLevel() {
		return saveData.currentLevel;
	}

	public void IncrementLevel() {
		saveData.currentLevel++;
		Save();
	}

	public void Save() {
		// File layout: format tag, current level, count of previous level indices, then each
		// index.
		using ( BinaryWriter writer = new BinaryWriter( File.Create( Application.persistentDataPath + saveGameFile ) ) ) {
			writer.Write( saveFormatTag );
			writer.Write( saveData.currentLevel );
			writer.Write( saveData.prevLevelIndices.Count );
			foreach ( int levelIndex in saveData.prevLevelIndices ) {
				writer.Write( levelIndex );
			}
		}
	}

	public void Load() {
		if ( File.Exists( Application.persistentDataPath + saveGameFile ) ) {
			using ( BinaryReader reader = new BinaryReader( File.Open( Application.persistentDataPath + saveGameFile, FileMode.Open ) ) ) {
				// Files in any other format are ignored
				if ( reader.ReadString() == saveFormatTag ) {
					BuildAndDestroy_SaveData loadedData = new BuildAndDestroy_SaveData();
					loadedData.currentLevel = reader.ReadInt32();
					int levelCount = reader.ReadInt32();
					for ( int i = 0; i < levelCount; i++ ) {
						loadedData.prevLevelIndices.Enqueue( reader.ReadInt32() );
					}
					saveData = loadedData;
				}
			}
		}
		else {

		}
	}
}
