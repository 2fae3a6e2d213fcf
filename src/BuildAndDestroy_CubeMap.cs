using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the grid of blocks indexed [x, y, z] plus the text encoding of a layout. Every cell must
/// hold a block before the clear, reset, encode and decode methods run.
/// </summary>
public class BuildAndDestroy_CubeMap {
	public BuildAndDestroy_Block[,,] pppCubesArray; 
	private int gridWidth;
	private int gridHeight;
	private int gridDepth;
	// Queue for checking if we need to turn off a cube that is surrounded
	public Queue<GameObject> hiddenCheckQueue;
	public Queue<Vector3> nearbyQueue = new Queue<Vector3>( 6 );
	// Initialize cubemap
	public BuildAndDestroy_CubeMap( int gridWidthRef, int gridHeightRef, int gridDepthRef ) {
		gridWidth = gridWidthRef;
		gridHeight = gridHeightRef;
		gridDepth = gridDepthRef;
		// Create arrays for cube position
		pppCubesArray = new BuildAndDestroy_Block[ gridWidth, gridHeight, gridDepth ]; // Create cubes
		// Initialize to null
		for ( int x = 0; x < gridWidth; x++ ) {
			for ( int y = 0; y < gridHeight; y++ ) {
				for ( int z = 0; z < gridDepth; z++ ) {
					pppCubesArray[ x, y, z ] = null;
				}
			}
		}
		// Create hidden check queue
		hiddenCheckQueue = new Queue<GameObject>( gridWidth * gridHeight * gridDepth );
	}

	// Adding a cube to the array
	public void AddCube( Vector3 cubePosition, BuildAndDestroy_Block cube ) {
		pppCubesArray[ (int)cubePosition.x, (int)cubePosition.y, (int)cubePosition.z ] = cube;
	}

	public void SetCube( int x, int y, int z, int colorIndex ) {
		BuildAndDestroy_Block cube = pppCubesArray[ x, y, z ];
		cube.SetColorIndex( colorIndex );
	}

	// Get block at position
	public BuildAndDestroy_Block GetCube( int x, int y, int z ) {
		return pppCubesArray[ x, y, z ];
	}

	public void ClearCubeMap() {
		// Erase gameobjects/reset so we can build on a clean board
		for ( int x = 0; x < gridWidth; x++ ) {
			for ( int y = 0; y < gridHeight; y++ ) {
				for ( int z = 0; z < gridDepth; z++ ) {
					pppCubesArray[ x, y, z ].Reset();
				}
			}
		}
	}

	public void ResetAllCubePositions() {
		for ( int x = 0; x < gridWidth; x++ ) {
			for ( int y = 0; y < gridHeight; y++ ) {
				for ( int z = 0; z < gridDepth; z++ ) {
					pppCubesArray[ x, y, z ].ResetPosition();
				}
			}
		}
	}

	/// <summary>
	/// True if any of the six face neighbours inside the grid reports Moved; diagonal cells are not
	/// checked.
	/// </summary>
	public bool CheckMovedNearMe( int x, int y, int z ) {
		// Drop positions left over from an earlier early return
		nearbyQueue.Clear();
		// Add surrounding positions
		nearbyQueue.Enqueue( new Vector3( x + 1, y, z ) );
		nearbyQueue.Enqueue( new Vector3( x - 1, y, z ) );
		nearbyQueue.Enqueue( new Vector3( x, y + 1, z ) );
		nearbyQueue.Enqueue( new Vector3( x, y - 1, z ) );
		nearbyQueue.Enqueue( new Vector3( x, y, z + 1 ) );
		nearbyQueue.Enqueue( new Vector3( x, y, z - 1 ) );

		while ( nearbyQueue.Count > 0 ) {
			Vector3 cubePosition = nearbyQueue.Dequeue();
			x = (int)cubePosition.x;
			y = (int)cubePosition.y;
			z = (int)cubePosition.z;
			if ( x >= 0 && x < gridWidth
				&& y >= 0 && y < gridHeight
				&& z >= 0 && z < gridDepth ) {
				if ( pppCubesArray[ x, y, z ].Moved() ) {
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Run-length encodes cells in x, then y, then z order into four-letter groups: two letters of
	/// color, two of count.
	/// </summary>
	public string EncodeCubeMap() {
		string encodedString = string.Empty;
		// Sets initial color index
		int currentColorIndex = pppCubesArray[ 0, 0, 0 ].colorIndex;
		int colorCounter = 0;

		// Loop through array
		for ( int z = 0; z < gridDepth; z++ ) {
			for ( int y = 0; y < gridHeight; y++ ) {
				for ( int x = 0; x < gridWidth; x++ ) {
					BuildAndDestroy_Block cube = pppCubesArray[ x, y, z ];
					// If same color index then increment counter
					if ( cube.colorIndex == currentColorIndex ) {
						colorCounter++;
					}
					else { // Just encode the previous one and reset counter
						// A run is only written when the color changes, so runs never span two
						// colors and the final run is written after the loop.
						encodedString += EncodeNumCubes( currentColorIndex, colorCounter );
						currentColorIndex = cube.colorIndex;
						colorCounter = 1;
					}
				}

			}
		}

		// Encode last color in list
		encodedString += EncodeNumCubes( currentColorIndex, colorCounter );

		// Return string
		return encodedString;
	}

	// Encodes number of cubes that are a certain coclor
	public string EncodeNumCubes( int colorIndex, int colorCounter ) {
		// Encode empty space as number in gamemanager colors list
		int eraseColorIndex = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors.Length - 1;
		// Is white color index?
		colorIndex = colorIndex > -1 ? colorIndex : eraseColorIndex;

		string encodedString = EncodeNumber( colorIndex ) + EncodeNumber( colorCounter );

		return encodedString;
	}

	/// <summary>
	/// Two base-26 letters from 'A', so values run 0 to 675; e.g. 30 becomes "BE" (1*26 + 4).
	/// </summary>
	public string EncodeNumber( int value ) {
		// Assume max value is 676
		int valueOne = (int)Mathf.Floor( value / 26 );
		int valueTwo = value - 26 * valueOne;

		string encodedString = string.Format( "{0}{1}", (char)( valueOne + 65 ), (char)( valueTwo + 65 ) );
		return encodedString;
	}

	public int DecodeNumber( string encoding, int index ) {
		int returnValue = ( encoding[ index ] - 65 ) * 26 + ( encoding[ index + 1 ] - 65 );

		return returnValue;
	}

	/// <summary>
	/// Returns count in x and color in y; the palette's last index is turned back into -1 for
	/// empty.
	/// </summary>
	public Vector2 DecodeNumCubes( string encoding, int index ) {
		int eraseColorIndex = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors.Length - 1;

		Vector2 returnValue = Vector2.zero;
		// x = cube count value
		returnValue.x = DecodeNumber( encoding, index + 2 );
		// y = color index
		returnValue.y = DecodeNumber( encoding, index );
		returnValue.y = (int)returnValue.y == eraseColorIndex ? -1 : returnValue.y;

		return returnValue;
	}
	// Decodes a string into the cube map
	// Note: all the colors get encoded, empty space is encoded as the eraser color
	public void DecodeCubeMap( string encoding ) {
		// Start at first index
		int decodeCounter = 0;

		// The string is read in groups of four characters, so its length must be a multiple of
		// four and the counts must add up to the grid size.
		for ( int i = 0; i < encoding.Length; i += 4 ) {
			Vector2 numCubesAndColorIndex = DecodeNumCubes( encoding, i );
			int numCubes = (int)numCubesAndColorIndex.x;
			int colorIndex = (int)numCubesAndColorIndex.y;

			for ( int j = 0; j < numCubes; j++ ) {
				// Convert counter into i,j,k array value
				int arrayI = decodeCounter % gridWidth;
				int arrayJ = (int)Mathf.Floor( decodeCounter / gridWidth ) % gridHeight;
				int arrayK = (int)Mathf.Floor( decodeCounter / ( gridWidth * gridHeight ) );

				// set cube to proper color
				pppCubesArray[ arrayI, arrayJ, arrayK ].SetColorIndex( colorIndex );

				// increment counter
				decodeCounter++;
			}
		}

		// Turn off hidden cubes
		TurnOffHiddenCubes();
	}

	public bool ActiveBlocksInPlay() {
		for ( int z = 0; z < gridDepth; z++ ) {
			for ( int y = 0; y < gridHeight; y++ ) {
				for ( int x = 0; x < gridWidth; x++ ) {
					BuildAndDestroy_Block cube = pppCubesArray[ x, y, z ];
					if ( cube.isActiveAndEnabled ) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Candidates are gathered first and switched off afterwards, so switching one off does not
	/// expose its neighbours during the same pass.
	/// </summary>
	public void TurnOffHiddenCubes() {
		// Loop through array
		for ( int z = 0; z < gridDepth; z++ ) {
			for ( int y = 0; y < gridHeight; y++ ) {
				for ( int x = 0; x < gridWidth; x++ ) {
					BuildAndDestroy_Block cube = pppCubesArray[ x, y, z ];
					if ( cube.isActiveAndEnabled ) {
						if ( SurroundedByCubes( x, y, z ) ) {
							// Add to queue so we don't change things we are checking here
							hiddenCheckQueue.Enqueue( cube.gameObject );
						}
					}
				}

			}
		}

		// Turn off all cubes in the queue
		while ( hiddenCheckQueue.Count > 0 ) {
			GameObject cube = hiddenCheckQueue.Dequeue();
			cube.SetActive( false );
		}
	}

	// Check if cube is being surrounded, if surrounded body is hidden
	// (remove cube from scene so we don't have to calculate AABB for invisible cubes)
	public bool SurroundedByCubes( int indexI, int indexJ, int indexK ) {
		// Checks all 26 neighbours plus the cell itself; any cell on the grid edge is never
		// treated as surrounded.
		for ( int i = indexI - 1; i <= indexI + 1; i++ ) {
			for ( int j = indexJ - 1; j <= indexJ + 1; j++ ) {
				for ( int k = indexK - 1; k <= indexK + 1; k++ ) {
					if ( !CubeExists( i, j, k ) ) {
						return false;
					}
				}
			}
		}

		return true;
	}

	public bool CubeExists( int indexI, int indexJ, int indexK ) {

		if ( indexI > -1 && indexI < gridWidth &&
			 indexJ > -1 && indexJ < gridHeight &&
			 indexK > -1 && indexK < gridDepth ) {
			return pppCubesArray[ indexI, indexJ, indexK ].isActiveAndEnabled;
		}
		return false;
	}
}
