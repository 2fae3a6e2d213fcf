/*
 * Runs one play session of a block-toppling board: it handles menu/game/result state switching,
 * firing pooled cannon balls, counting balls and board progress, choosing and loading the next
 * board, and spinning the floor. Update drives a state machine. While in InGame it watches whether
 * blocks remain and whether balls have run out, and moves to BoardCleared, LevelComplete or
 * GameOver. Those states time out back into InGame through ClaimBalls and LoadNewRandomLevel.
 * LoadNewRandomLevel picks a board index from the persisted history in the game manager's save
 * data, loads it, and picks a floor rotation. CheckBlocksGrounded runs every LateUpdate and after
 * each load, and flags each block's visited and hanging state on the shared cube map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildAndDestroy_BoardManager : MonoBehaviour
{
	/// <summary>
	/// Screens the board can be in; SetBoardState shows exactly one UI panel per value, and
	/// MainMenu and Options show no gameplay.
	/// </summary>
	public enum BoardState
	{
		MainMenu = 0,
		InGame = 1,
		LevelComplete = 2,
		BoardCleared = 3,
		GameOver = 4,
		Options = 5,
	}

	// Balls In Game
	[Header("Balls In Game")]
	public Vector3 ballVelocityVector = new Vector3(0,1,10);
	/// <summary>
	/// Speed of a fired ball: the aim direction is normalized in Update and then scaled by this
	/// value.
	/// </summary>
	public float ballPower = 20;
	/// <summary>
	/// Balls added when a new board loads, indexed by currentLevelProgress. Progress runs from 0 to
	/// levelChangeOnProgress-1, so the array needs at least that many entries; with the defaults,
	/// the third board of a level (progress 2) adds 8.
	/// </summary>
	public int[] numBallsPerLevel = new int[]{ 10, 9, 8, 7, 6, 5, 4 };
	/// <summary>
	/// Boards to clear before the level number goes up; it also sets the progress at which the
	/// LevelComplete screen is used instead of BoardCleared.
	/// </summary>
	public int levelChangeOnProgress = 6;
	/// <summary>
	/// Fixed seed given to levelRandomGenerator in Start, so board and rotation choices follow the
	/// same sequence on every run.
	/// </summary>
	public int levelRandomGeneratorSeed = 60;
	public float maxVolumeVelocity = 100f;
	public float maxVolumeSplashDistance = 50f;

	// Game Over
	[Header("Game Over")]
	public float gameOverTimer = 1;		// time till game over shows
	/// <summary>
	/// Seconds after balls run out before the countdown text becomes visible; gameOverTimer is when
	/// GameOver actually fires.
	/// </summary>
	public float showGameOverTime = 1;

	// Level Complete
	public float levelCompleteTimer = 1;
	/// <summary>
	/// Seconds the BoardCleared screen stays up before the next board loads.
	/// </summary>
	public float boardClearedTimer = 1;

	// Rating
	public int showRateUsAtLevelNumber = 3;

	// Interstitials
	[Header("Interstitials")]
	public float interstitialDelayTime = 1;

	// Other
	[Header("Other")]
	public bool playLevelsLinearly = true;

	/// <summary>
	/// Changed only through SetBoardState, so the panels and counters stay in step with it.
	/// </summary>
	public BoardState boardState;
	public RandomManager levelRandomGenerator = new RandomManager();
	/// <summary>
	/// Size of the ball pool built in Awake; no more than this many balls can be live at once.
	/// </summary>
	public int maxBalls = 100;

	// Ball Generation
	[Header("Ball Generation")]
	public BuildAndDestroy_Ball[] balls;
	public GameObject ballsContainer;
	public Vector3 ballDefaultPosition;
	/// <summary>
	/// Index of the loaded board in levelData.levelStrings. Starting at -1 makes linear play begin
	/// at index 0 once the initial list is used up.
	/// </summary>
	public int currentLevelIndex = -1;
	/// <summary>
	/// History length limit. The queue is trimmed before the new index is added, so it can hold one
	/// entry more than this.
	/// </summary>
	public int numPrevLevelIndices = 30;
	public int numBalls;

	// In Game Gameplay
	[Header("In Game Gameplay")]
	public int currentLevelProgress;
	public Text currentLevelText;
	public Text nextLevelText;
	public Text[] stars;
	public GameObject[] starImages;
	public Color starGray;
	public Color starBright;
	BuildAndDestroy_Cannon cannon;
	public int numShotsFired;

	public float gameOverCounter;
	public Text gameOverCounterText;

	// Game Objects
	[Header("Game Objects")]
	public Camera inGameCamera;
	public GameObject rotatingFloorContainer;
	public GameObject fireworksContainer;
	public Queue<Vector3> blocksToCheck;
	/// <summary>
	/// Per-rotation data: x is the starting floor yaw, y the spin in degrees per second, and z the
	/// lowest level number at which the rotation may be chosen.
	/// </summary>
	public Vector3[] floorRotation;
	public int floorRotationIndex;
	public ParticleSystem waterSplashPrefab;
	/// <summary>
	/// One splash per grid cell, indexed [x,y,z] like the cube map.
	/// </summary>
	public ParticleSystem[,,] waterSplashes;

	// UI - Main Menu
	[Header("UI - Main Menur")]
	public GameObject mainMenuUI;

	// UI - In Play
	[Header("UI - In Play")]
	public GameObject inGameUI;
	public Text ballsText;

	// UI - Game Over
	[Header("UI - Game Over")]
	public BuildAndDestroy_GameOverMenu gameOverUI;

	// UI - Options
	[Header("UI - Options")]
	public Common_OptionsMenu optionsUI;

	// UI - Level Complete
	[Header("UI - Level Complete")]
	public BuildAndDestroy_LevelComplete levelCompleteUI;
	public Text levelCompleteText;
	public float levelCompleteCounter;

	// UI - Board Cleared
	[Header("UI - Board Cleared")]
	public GameObject boardClearedUI;
	public Text ballsLeftText;
	public float boardClearedCounter;

	// UI - Options
	[Header("UI - Options")]
	public Common_RateUs rateUsUI;

	/// <summary>
	/// Set when an interstitial was reported shown; while set, Update ignores taps until
	/// interstitialDelayTime real seconds have passed since interstitialCalledTime.
	/// </summary>
	public bool interstitialCalled;
	public float interstitialCalledTime;
	public Queue<int> prevLevelIndices;

	/// <summary>
	/// Builds the cannon under the camera and fills the ball pool. The cube map must already exist,
	/// because the splash pool and the queue capacity read the grid.
	/// </summary>
	void Awake()
	{
		cannon = Instantiate(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.cannon);
		cannon.transform.parent = inGameCamera.transform;
		cannon.transform.localPosition = Vector3.zero;
		cannon.transform.localScale = Vector3.one;
		cannon.transform.localEulerAngles = Vector3.zero;

		balls = new BuildAndDestroy_Ball[maxBalls];
		for(int i =0;i < maxBalls;i++)
		{
			BuildAndDestroy_Ball ball = Instantiate(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.ballPrefab);
			// Each ball is briefly activated to be placed and reset, then left inactive, which is
			// how FireBall and PlaceBall recognise a free slot.
			ball.gameObject.SetActive(true);
			ball.transform.SetParent(ballsContainer.transform);
			ball.transform.position = cannon.ballFirePositionObject.transform.position;
			ball.Reset();
			ball.gameObject.SetActive(false);

			balls[i]=ball;
		}

		// The queue is reused by every CheckBlocksGrounded call and is presized to the block
		// count.
		blocksToCheck = new Queue<Vector3>(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.TotalBlocks());

		CreateWaterSplashPool();

		rateUsUI.CloseRateUs();
	}

	// Use this for initialization
	void Start () 
	{
		// Lets the shared options menu return here and toggle mute without holding a reference to
		// this class.
		Common_OptionsMenu.backToMainMenuDelegate = GoToMainMenu;
		Common_OptionsMenu.toggleMuteDelegate = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.ToggleMute;

		currentLevelProgress = 0;
		UpdateInGameUI();

		levelRandomGenerator.Init(levelRandomGeneratorSeed);

		// Starts with zero balls and at the main menu; balls are only added once
		// LoadNewRandomLevel runs.
		SetNumBalls(0);

		GoToMainMenu();

		MonoBehaviourSingleton<MusicManager>.Instance.audioClips = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.soundData.music;
		MonoBehaviourSingleton<MusicManager>.Instance.PlayMusic(0, 0);

		MonoBehaviourSingleton<CommonCapsule>.Instance.ShowBanner();
	}

	public void RewardedVideosAvailable(bool isAvailable)
	{
		gameOverUI.ShowRewardButton(isAvailable);
	}

	/// <summary>
	/// Sets, rather than adds, the ball count to the amount paired with every MoreBallsEvent entry
	/// equal to rvName, then resumes InGame even if nothing matched.
	/// </summary>
	public void RewardedVideoRewardRewardReceived(string rvName)
	{
		Debug.LogFormat("BuildAndDestroy_BoardManager RewardedVideoRewardRewardReceived({0}", rvName);
		for(int i=0; i< BuildAndDestroy_EventConstants.MoreBallsEvent.Length;i++)
		{
			if(rvName.Equals(BuildAndDestroy_EventConstants.MoreBallsEvent[i]))
			{
				Debug.LogFormat("BuildAndDestroy_BoardManager SetNumBalls(({0})", BuildAndDestroy_EventConstants.MoreBallsAmount[i]);
				SetNumBalls(BuildAndDestroy_EventConstants.MoreBallsAmount[i]);
				MonoBehaviourSingleton<CommonCapsule>.Instance.SendEvent(BuildAndDestroy_EventConstants.EventMoreBallsReceived[i]);
				Singleton<BuildAndDestroy_Anayltics>.Instance.SendMoreBallsData(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel(), currentLevelIndex);
			}
		}
		Debug.LogFormat("SetBoardState back to InGame");
		SetBoardState(BoardState.InGame);
	}

	/// <summary>
	/// Creates one stopped splash per cell at its cube's position, parented to the rotating floor
	/// so the splashes turn with it.
	/// </summary>
	public void CreateWaterSplashPool()
	{
		int w = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gridWidth;
		int h = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gridHeight;
		int d = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gridDepth;
		waterSplashes = new ParticleSystem[w,h,d];
		for(int x=0;x<w;x++)
		{
			for(int z=0;z<d;z++)
			{
				for(int y=0;y<h;y++)
				{
					waterSplashes[x,y,z] = Instantiate(waterSplashPrefab);
					waterSplashes[x,y,z].transform.SetParent(rotatingFloorContainer.transform);
					waterSplashes[x,y,z].transform.position = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.cubeMap.pppCubesArray[x,y,z].transform.position;
					waterSplashes[x,y,z].Stop(true);
				}
			}
		}
	}

	/// <summary>
	/// Copies the cube's current world position before playing, because the cube may have moved
	/// since the pool was built.
	/// </summary>
	public void SplashWater(int x, int y, int z)
	{
		waterSplashes[x,y,z].transform.position = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.cubeMap.pppCubesArray[x,y,z].transform.position;
		waterSplashes[x,y,z].Play(true);
	}

	/// <summary>
	/// Stars with index below currentLevelProgress are lit; with progress 2, stars 0 and 1 are
	/// bright and the rest gray.
	/// </summary>
	public void UpdateInGameUI()
	{
		currentLevelText.text = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel().ToString();
		nextLevelText.text = (MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel()+1).ToString();
		for(int i=0;i<stars.Length;i++)
		{
			stars[i].color = i < currentLevelProgress ? starBright : starGray;
		}
		for(int i=0;i<starImages.Length;i++)
		{
			starImages[i].SetActive(i<currentLevelProgress);
		}
	}

	/// <summary>
	/// Hides every panel and fireworks first, then enables only what the new state needs, so no
	/// stale panel survives a transition.
	/// </summary>
	public void SetBoardState(BoardState newBoardState)
	{
		Debug.LogFormat("SetBoardState({0})", newBoardState);

		// Music muted on entering GameOver goes back to the player's mute setting on leaving it,
		// whatever the next state is.
		if(boardState == BoardState.GameOver)
			MonoBehaviourSingleton<MusicManager>.Instance.Mute(MonoBehaviourSingleton<SoundManager>.Instance.muted);

		boardState = newBoardState;
		mainMenuUI.SetActive(false);
		inGameUI.SetActive(false);
		levelCompleteUI.gameObject.SetActive(false);
		gameOverUI.gameObject.SetActive(false);
		boardClearedUI.SetActive(false);
		fireworksContainer.SetActive(false);
		optionsUI.gameObject.SetActive(false);
		if(boardState == BoardState.MainMenu)
		{
			mainMenuUI.SetActive(true);
		}
		else if(boardState == BoardState.InGame)
		{
			inGameUI.SetActive(true);
			gameOverCounterText.gameObject.SetActive(false);
			levelCompleteCounter=0;
			gameOverCounter=0;

			UpdateInGameUI();
		}
		else if(boardState == BoardState.LevelComplete)
		{
			// Progress is incremented before the text is set, so the label reflects any level
			// increase made inside IncrementLevelProgress.
			IncrementLevelProgress();
			fireworksContainer.SetActive(true);
			levelCompleteUI.gameObject.SetActive(true);
			levelCompleteText.text = string.Format("Level {0}", MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel());
			levelCompleteCounter = 0;
			levelCompleteUI.PlayLevelCompleteEffects();
		}
		else if(boardState == BoardState.BoardCleared)
		{
			IncrementLevelProgress();
			boardClearedUI.SetActive(true);
			// Only reached when the increment stays below levelChangeOnProgress, so numBalls here
			// has not been reset.
			ballsLeftText.text = string.Format("+{0} balls left!", numBalls);
			boardClearedCounter = 0;
		}
		else if(boardState == BoardState.GameOver)
		{
			MonoBehaviourSingleton<CommonCapsule>.Instance.CheckInternetConnection();
			gameOverUI.gameObject.SetActive(true);
			MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX("game over");

			MonoBehaviourSingleton<MusicManager>.Instance.Mute(true);
		}
		else if(boardState == BoardState.Options)
		{
			optionsUI.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Counts a finished board. When progress reaches levelChangeOnProgress (6 by default, so going
	/// from 5 to 6), the level number rises, progress returns to 0 and all balls are lost. The
	/// event is sent after the reset, so GetLevelString then reads "newLevel.0".
	/// </summary>
	public void IncrementLevelProgress()
	{
		Singleton<BuildAndDestroy_Anayltics>.Instance.SendLevelData(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel(), currentLevelIndex, numShotsFired, 1);
		currentLevelProgress++;
		string levelType = BuildAndDestroy_EventConstants.boardCleared;
		if(currentLevelProgress >= levelChangeOnProgress)
		{
			MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.IncrementLevel();
			currentLevelProgress = 0;
			SetNumBalls(0); // when completing a level, you lose all your balls
			levelType = BuildAndDestroy_EventConstants.levelCleared;
			MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX("level cleared");
		}
		else
		{
			MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX("board cleared");
		}
		MonoBehaviourSingleton<CommonCapsule>.Instance.SendEvent(BuildAndDestroy_EventConstants.levelComplete, levelType, GetLevelString());
		numShotsFired = 0;
	}

	/// <summary>
	/// Formats level and board progress, e.g. level 3 after two boards gives "3.2".
	/// </summary>
	public string GetLevelString()
	{
		return string.Format("{0}.{1}", MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel(), currentLevelProgress);
	}

	/// <summary>
	/// Uses the first inactive pooled ball. The cannon is turned to the yaw of the velocity's
	/// horizontal part measured from +Z. If every ball is active, nothing fires and the count is
	/// unchanged.
	/// </summary>
	public void FireBall(Vector3 velocityVector)
	{
		if(numBalls>0)
		{
			for(int i =0;i < maxBalls;i++)
			{
				if(!balls[i].isActiveAndEnabled)
				{
					Vector3 pos = new Vector3(velocityVector.x, 0, velocityVector.z).normalized;
					float angle = Singleton<CommonFunctions>.Instance.CalculateVectorAngle(pos, new Vector3(0, 0, 1));
					cannon.rotatingCannon.transform.localEulerAngles = new Vector3(0, angle, 0);
					balls[i].Fire(cannon.ballFirePositionObject.transform.position, velocityVector);

					SetNumBalls(numBalls - 1);
					numShotsFired++;
					MonoBehaviourSingleton<SoundManager>.Instance.PlaySFX("cannon");
					break;
				}
			}
		}
	}

	/// <summary>
	/// No clamping: any value, including negative, is stored and shown as is.
	/// </summary>
	public void SetNumBalls(int newNumBalls)
	{
		numBalls = newNumBalls;
		ballsText.text = string.Format("Balls\n{0}", numBalls);
		Debug.LogFormat("SetNumBalls({0}) numBalls now at {1}", newNumBalls, numBalls);
	}

	/// <summary>
	/// Activates a free pooled ball at a given spot without touching numBalls; nothing happens if
	/// the pool is exhausted.
	/// </summary>
	public void PlaceBall(Vector3 ballPosition)
	{
		for(int i =0;i < maxBalls;i++)
		{
			if(!balls[i].isActiveAndEnabled)
			{
				balls[i].gameObject.SetActive(true);
				balls[i].transform.position = ballPosition;
				balls[i].Reset();

				break;
			}
		}
	}

	public void ShowRewardedVideoForMoreBalls()
	{
		MonoBehaviourSingleton<CommonCapsule>.Instance.ShowRV(BuildAndDestroy_EventConstants.MoreBallsEvent[0]);
	}

	// Update is called once per frame
	void Update () 
	{
		// All gameplay and timed transitions pause while a popup is open.
		if(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.PopupEnabled() == false)
		{
			if(boardState == BoardState.InGame)
			{
				if(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.ActiveBlocksInPlay())
				{
					if(numBalls<=0)
					{
						// The countdown runs while blocks remain and no balls are left, even with
						// balls still in flight. It is zeroed only when InGame is entered again.
						gameOverCounter+=Time.deltaTime;
						if(!gameOverCounterText.isActiveAndEnabled && gameOverCounter > showGameOverTime)
						{
							gameOverCounterText.gameObject.SetActive(true);
						}
						gameOverCounterText.text = string.Format("{0}",(gameOverTimer-gameOverCounter).ToString("n2"));
						if(gameOverCounter>gameOverTimer)
						{
							SetBoardState(BoardState.GameOver);
						}
					}
					else 
					{
						if(interstitialCalled)
						{
							// Real time is used so that a pause of Time.timeScale during the ad
							// does not stall the delay.
							float elapsedTime = Time.realtimeSinceStartup-interstitialCalledTime;

							bool show = elapsedTime > interstitialDelayTime;
							interstitialCalled = !show;
						}
						else
						{
							if(Input.GetMouseButtonDown(0))
							{
								RaycastHit hit;
								Ray ray = inGameCamera.ScreenPointToRay(Input.mousePosition);
								if(Physics.Raycast(ray, out hit, 100))
								{
									// Direction from the muzzle to the tapped point at fixed
									// speed: a hit 10 units away with ballPower 20 still yields
									// magnitude 20.
									Vector3 velocityVector = hit.point - cannon.ballFirePositionObject.transform.position;
									velocityVector.Normalize();
									velocityVector*=ballPower;
									Debug.LogFormat("hit.point {0} cannon.ballFirePositionObject.transform.position {1} velocityVector {2}", hit.point, cannon.ballFirePositionObject.transform.position, velocityVector);

									FireBall(velocityVector);
								}
							}
						}
					}

					// The floor spins only while blocks remain, at
					// floorRotation[floorRotationIndex].y degrees per second.
					Vector3 rotationVector = rotatingFloorContainer.transform.localEulerAngles;
					rotationVector.y += floorRotation[floorRotationIndex].y * Time.deltaTime;
					rotatingFloorContainer.transform.localEulerAngles = rotationVector;

				}
				else
				{
					// The increment in SetBoardState will reach levelChangeOnProgress exactly when
					// progress is levelChangeOnProgress-1 (5 by default), so that board ends the
					// level.
					if(currentLevelProgress >= levelChangeOnProgress-1) // show still in progress level
					{
						SetBoardState(BoardState.LevelComplete);
					}
					else
					{
						SetBoardState(BoardState.BoardCleared);
					}

				}
			}
			else if(boardState != BoardState.GameOver)
			{
				if(boardState == BoardState.BoardCleared)
				{
					boardClearedCounter+=Time.deltaTime;
					if(boardClearedCounter>boardClearedTimer)
					{
						SetBoardState(BoardState.InGame);
						// ClaimBalls(1) keeps numBalls as it is, re-enters InGame and loads the
						// next board, adding that board's ball bonus.
						ClaimBalls(1);
					}
				}
				else if(boardState == BoardState.LevelComplete)
				{
					levelCompleteCounter+=Time.deltaTime;
					if(levelCompleteCounter>levelCompleteTimer)
					{
						SetBoardState(BoardState.InGame);
						ClaimBalls(1);
						// The rate prompt replaces the interstitial on exactly one level number;
						// interstitialCalled is whatever ShowInterstitial returned.
						if(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel() == showRateUsAtLevelNumber)
						{
							rateUsUI.ShowRateUs();
						}
						else
						{
							interstitialCalledTime = Time.realtimeSinceStartup;
							interstitialCalled = MonoBehaviourSingleton<CommonCapsule>.Instance.ShowInterstitial();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs after Update each frame, so block flags reflect this frame's hits.
	/// </summary>
	void LateUpdate()
	{
		CheckBlocksGrounded();
	}

	/// <summary>
	/// Flood-fills from active, unmoved blocks on layer y=0 through face neighbours to mark
	/// visited, then marks a visited block hanging when the cell below it is not an active,
	/// visited, non-hanging block. Blocks that are not reached keep visited and hanging false.
	/// </summary>
	public void CheckBlocksGrounded()
	{
		int width = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gridWidth;
		int height = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gridHeight;
		int depth = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gridDepth;
		BuildAndDestroy_CubeMap cubeMap = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.cubeMap;

		for(int x=0;x<width;x++)
		{
			for(int z=0;z<depth;z++)
			{
				for(int y=0;y<height;y++)
				{
					cubeMap.pppCubesArray[x,y,z].visited = false;
					cubeMap.pppCubesArray[x,y,z].hanging = false;
				}
			}
		}

		for(int x=0;x<width;x++)
		{
			for(int z=0;z<depth;z++)
			{
				BuildAndDestroy_Block block = cubeMap.pppCubesArray[x,0,z];
				if(block.isActiveAndEnabled && !block.Moved())
				{
					// Seeds only the bottom layer; anything not connected to these through active
					// blocks is never visited.
					blocksToCheck.Enqueue(new Vector3(x,0,z));
				}
			}
		}

		while(blocksToCheck.Count>0)
		{
			Vector3 pos = blocksToCheck.Dequeue();
			int x = (int)pos.x;
			int y = (int)pos.y;
			int z = (int)pos.z;

			// Neighbours are queued without bounds checks, so out-of-grid positions are discarded
			// here.
			if(x>=0 && x<width && y>=0 && y<height && z>=0 && z< depth)
			{
				BuildAndDestroy_Block block = cubeMap.pppCubesArray[x,y,z];
				if(block.isActiveAndEnabled && !block.visited)
				{
					block.visited = true;

					blocksToCheck.Enqueue(new Vector3(x+1,y,z));
					blocksToCheck.Enqueue(new Vector3(x-1,y,z));
					blocksToCheck.Enqueue(new Vector3(x,y+1,z));
					blocksToCheck.Enqueue(new Vector3(x,y-1,z));
					blocksToCheck.Enqueue(new Vector3(x,y,z+1));
					blocksToCheck.Enqueue(new Vector3(x,y,z-1));
				}
			}
		}

		for(int x=0;x<width;x++)
		{
			for(int z=0;z<depth;z++)
			{
				// y=0 is never marked hanging. Going upward means the cell below is already final,
				// so one hanging block makes everything stacked above it hanging. For example, a
				// block resting on an empty cell is hanging even if it is attached sideways to a
				// grounded column.
				for(int y=1;y<height;y++)
				{
					BuildAndDestroy_Block block = cubeMap.pppCubesArray[x,y,z];
					if(block.isActiveAndEnabled && block.visited)
					{
						BuildAndDestroy_Block belowBlock = cubeMap.pppCubesArray[x,y-1,z];
						if(!(belowBlock.isActiveAndEnabled && belowBlock.visited && !belowBlock.hanging))
						{
							block.hanging = true;
						}
					}
				}
			}
		}

	}

	public void GoToInGame()
	{
		SetBoardState(BoardState.InGame);
	}

	public void GoToMainMenu()
	{
		SetBoardState(BoardState.MainMenu);
	}

	public void GoToOptionsMenu()
	{
		SetBoardState(BoardState.Options);
	}

	/// <summary>
	/// Reports the level with a 0 outcome, clears progress and balls, and preloads the next board
	/// behind the main menu.
	/// </summary>
	public void QuitGame()
	{
		Singleton<BuildAndDestroy_Anayltics>.Instance.SendLevelData(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel(), currentLevelIndex, numShotsFired, 0);
		currentLevelProgress = 0;
		numShotsFired = 0;
		SetNumBalls(0);
		GoToMainMenu();
		LoadNewRandomLevel();
	}

	/// <summary>
	/// Sets rather than adds the ball count before resuming play.
	/// </summary>
	public void ContinueGame(int numBalls)
	{
		SetNumBalls(numBalls);
		GoToInGame();
	}

	/// <summary>
	/// The multiplier applies to the leftover balls before the new board's bonus is added: 3 left,
	/// multiplier 2 and progress 1 give 6 + 9 = 15.
	/// </summary>
	public void ClaimBalls(int multiplier)
	{
		numBalls*=multiplier;
		SetBoardState(BoardState.InGame);
		LoadNewRandomLevel();
	}

	/// <summary>
	/// Adds the bonus for the current progress, then picks the board. The first picks come in order
	/// from initialLevelIndices, indexed by how many entries the saved history holds. After that
	/// the pick is either the next index, wrapping around, or a random one that differs from the
	/// current board and is not in the history.
	/// </summary>
	public void LoadNewRandomLevel()
	{
		SetNumBalls(numBalls + numBallsPerLevel[currentLevelProgress]);

		if(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.saveData.prevLevelIndices.Count<MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.initialLevelIndices.Length)
		{
			currentLevelIndex = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.initialLevelIndices[MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.saveData.prevLevelIndices.Count];
		}
		else
		{
			int tempCurrentLevelIndex = currentLevelIndex;
			if(playLevelsLinearly)
			{
				tempCurrentLevelIndex = (tempCurrentLevelIndex + 1) % MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.levelData.levelStrings.Length;
			}
			else
			{
				while(tempCurrentLevelIndex == currentLevelIndex || MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.saveData.prevLevelIndices.Contains(tempCurrentLevelIndex) == true)
				{
					tempCurrentLevelIndex = (int)Mathf.Floor(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.levelData.levelStrings.Length * levelRandomGenerator.Random());
				}
			}
			currentLevelIndex = tempCurrentLevelIndex;
		}

		Debug.LogFormat("currentLevelIndex {0}", currentLevelIndex);
		// The history is trimmed, appended and saved before the load, so the choice persists
		// across sessions.
		while(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.saveData.prevLevelIndices.Count > numPrevLevelIndices)
		{
			MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.saveData.prevLevelIndices.Dequeue();
		}

		MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.saveData.prevLevelIndices.Enqueue(currentLevelIndex);
		MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.Save();

		MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.LoadLevel(currentLevelIndex);

		// Refreshes grounding flags right after the new blocks load, before the next LateUpdate.
		CheckBlocksGrounded();

		// calculate possible rotations
		int possibleRotationCounter = 0;
		// Counts rotations allowed at this level (z ≤ level). With z values 0, 0 and 5 at level 3,
		// two are eligible and a random 0 or 1 is drawn.
		for(int i = 0 ; i < floorRotation.Length; i ++)
		{
			if(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel() >= (int)floorRotation[i].z)
			{
				possibleRotationCounter++;
			}
		}
		floorRotationIndex = (int)Mathf.Floor(levelRandomGenerator.Random() * possibleRotationCounter);

		possibleRotationCounter = 0;
		// Maps the drawn ordinal to its real array index by walking only the eligible entries;
		// drawing 1 in the example above selects index 1.
		for(int i = 0 ; i < floorRotation.Length; i ++)
		{
			if(MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.GetLevel() >= (int)floorRotation[i].z)
			{
				if(possibleRotationCounter == floorRotationIndex)
				{
					floorRotationIndex = i;
					break;
				}
				possibleRotationCounter++;
			}
		}

		// Resets the floor to the chosen rotation's starting yaw, so spinning from the previous
		// board does not carry over.
		rotatingFloorContainer.transform.localEulerAngles = new Vector3(0, floorRotation[floorRotationIndex].x, 0);

		
	}

}
