using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = BuildAndDestroy_BoardManager.BoardState;

/// <summary>
/// The rules the jobs rest on.
/// </summary>
public class Rules : Game {
	[Fact]
	public void LevelStrings() {
		Start();
		BuildAndDestroy_CubeMap map = gm.cubeMap;
		// Each shipped level decodes and encodes back to itself
		foreach ( string level in File.ReadAllLines( BuildAndDestroy_Scene.levelsFile ) ) {
			map.DecodeCubeMap( level );
			Assert.Equal( level, map.EncodeCubeMap() );
		}
		// Empty cells are a run of the last colour, 17 (AR), which decodes back to -1
		Assert.Equal( "ARBE", map.EncodeNumCubes( -1, 30 ) );
		Assert.Equal( new Vector2( 30, -1 ), map.DecodeNumCubes( "ARBE", 0 ) );
		// A whole grid of every colour, with empty cells and runs, comes back cell by cell
		foreach ( BuildAndDestroy_Block cube in map.pppCubesArray ) {
			Vector3 cell = cube.cubeMapPosition;
			cube.SetColorIndex( (int)( cell.x / 2 + cell.y * 3 + cell.z * 5 ) % 18 - 1 );
		}
		int[] colors = map.pppCubesArray.Cast<BuildAndDestroy_Block>().Select( cube => cube.colorIndex ).ToArray();
		string code = map.EncodeCubeMap();
		gm.ClearCubeMap();
		map.DecodeCubeMap( code );
		Assert.Equal( colors, map.pppCubesArray.Cast<BuildAndDestroy_Block>().Select( cube => cube.colorIndex ) );
	}

	[Fact]
	public void GroundedAndHanging() {
		Start();
		// A tower with an arm at its top; a column over a gap beside a tower; a cube on its own
		string[] cubes = "000 010 020 120 505 515 415 425 737".Split( ' ' );
		gm.ClearCubeMap();
		foreach ( string cube in cubes ) {
			gm.cubeMap.SetCube( cube[ 0 ] - '0', cube[ 1 ] - '0', cube[ 2 ] - '0', 0 );
		}
		Host.RunFrame();
		foreach ( string cube in cubes ) {
			Assert.Equal( "120 415 425".Contains( cube ), Cube( cube[ 0 ] - '0', cube[ 1 ] - '0', cube[ 2 ] - '0' ).hanging );
		}
		// The one on its own is never reached: it does not hang, so in play it falls
		Assert.False( Cube( 7, 3, 7 ).visited );
		Run( "press Play", "wait 0.5" );
		Assert.True( Cube( 7, 3, 7 ).transform.position.y < 3 );
		Assert.Equal( 2.5f, Cube( 1, 2, 0 ).transform.position.y );
	}

	[Fact]
	public void HiddenCubes() {
		Start();
		// A solid 3 x 3 x 3 block from (2,0,2) to (4,2,4)
		foreach ( BuildAndDestroy_Block cube in gm.cubeMap.pppCubesArray ) {
			Vector3 cell = cube.cubeMapPosition - new Vector3( 3, 1, 3 );
			cube.SetColorIndex( Mathf.Max( Mathf.Abs( cell.x ), Mathf.Max( Mathf.Abs( cell.y ), Mathf.Abs( cell.z ) ) ) <= 1 ? 4 : -1 );
		}
		gm.cubeMap.DecodeCubeMap( gm.cubeMap.EncodeCubeMap() );
		Assert.Equal( 26, ActiveCubes() );
		Assert.False( Cube( 3, 1, 3 ).gameObject.activeSelf );
		Assert.Equal( 4, Cube( 3, 1, 3 ).colorIndex );
	}

	[Fact]
	public void SaveFile() {
		// A file in the game's layout: tag, level, count, indices
		foreach ( string tag in new[] { "BuildAndDestroySave", "OtherGameSave" } ) {
			using ( BinaryWriter save = new BinaryWriter( File.Create( folder + "/BuildAndDestroy1.dat" ) ) ) {
				save.Write( tag );
				save.Write( 4 );
				save.Write( 2 );
				save.Write( 3 );
				save.Write( 1 );
			}
			Start();
			bool ours = tag == "BuildAndDestroySave";
			Assert.Equal( ours ? 4 : 1, gm.GetLevel() );
			Assert.Equal( ours ? new[] { 3, 1, 2 } : new[] { 0 }, gm.saveData.prevLevelIndices );
		}
		// What the game wrote back reads the same
		Start();
		Assert.Equal( new[] { 0, 1 }, gm.saveData.prevLevelIndices );
	}

	[Fact]
	public void NextLevel() {
		Start();
		board.numPrevLevelIndices = 3;
		List<int> levels = new List<int> { board.currentLevelIndex };
		for ( int i = 0; i < 9; i++ ) {
			board.LoadNewRandomLevel();
			levels.Add( board.currentLevelIndex );
		}
		// The initial list, 0 to 3, in order, then one by one round the four levels
		Assert.Equal( new[] { 0, 1, 2, 3, 0, 1, 2, 3, 0, 1 }, levels );
		Assert.Equal( gm.gameData.levelData.levelStrings[ 1 ], gm.cubeMap.EncodeCubeMap() );
		// The history keeps numPrevLevelIndices + 1
		Assert.Equal( new[] { 2, 3, 0, 1 }, gm.saveData.prevLevelIndices );
	}

	[Fact]
	public void FloorRotationPick() {
		Start();
		HashSet<int> picks = new HashSet<int>();
		// Level 1 allows only the first entry, which does not turn
		for ( int i = 0; i < 40; i++ ) {
			if ( i == 20 ) {
				Assert.Equal( new[] { 0 }, picks );
				gm.saveData.currentLevel = 3;
			}
			board.LoadNewRandomLevel();
			picks.Add( board.floorRotationIndex );
			Assert.Equal( board.floorRotation[ board.floorRotationIndex ].x, board.rotatingFloorContainer.transform.localEulerAngles.y );
		}
		// Level 3 allows all three
		Assert.Equal( new[] { 0, 1, 2 }, picks.OrderBy( pick => pick ) );
	}

	[Fact]
	public void GameOverWhenBallsRunOut() {
		Start();
		Run( "press Play" );
		// The last ball knocks the cube past the drop limit before the countdown ends
		board.SetNumBalls( 1 );
		Shoot( Cube( 3, 0, 3 ).transform.position );
		Assert.True( Until( () => !In( State.InGame ) ) );
		Assert.True( In( State.BoardCleared ) && Until( () => In( State.InGame ) ) );
		board.SetNumBalls( 1 );
		Shoot( new Vector3( 3, 0, -3 ) );
		Run( "wait 2.9" );
		Assert.True( In( State.InGame ) );
		Run( "wait 0.2" );
		Assert.True( In( State.GameOver ) );
		// Three more balls, shot at once: the countdown starts again from nothing
		Run( "press Continue" );
		for ( int i = 0; i < 3; i++ ) {
			Shoot( new Vector3( 3, 0, -3 ) );
		}
		Assert.Equal( 0, board.numBalls );
		Run( "wait 2.9" );
		Assert.True( In( State.InGame ) );
		Run( "wait 0.2" );
		Assert.True( In( State.GameOver ) );
	}

	[Fact]
	public void VectorAngleSign() {
		Start();
		CommonFunctions functions = Singleton<CommonFunctions>.Instance;
		Assert.Equal( 90, functions.CalculateVectorAngle( new Vector3( 1, 0, 0 ), new Vector3( 0, 0, 1 ) ), 0.001 );
		Assert.Equal( -90, functions.CalculateVectorAngle( new Vector3( -1, 0, 0 ), new Vector3( 0, 0, 1 ) ), 0.001 );
		// The cannon turns left for a shot on the left
		Run( "press Play" );
		Shoot( new Vector3( -2.5f, 0, -2.5f ) );
		Assert.True( board.inGameCamera.GetComponentInChildren<BuildAndDestroy_Cannon>().rotatingCannon.transform.localEulerAngles.y < -10 );
	}
}
