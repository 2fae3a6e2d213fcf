using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Editor for the cube grid: a tap paints or erases one cell, a drag turns the camera around the
/// floor.
/// </summary>
public class BuildAndDestroy_BuildManager : MonoBehaviour {
	public enum BuildState {
		Draw,
		Erase,
		PickColor
	};

	public int defaultColorIndex = 2;
	public int whiteColorIndex = 3;
	public BuildState buildState;
	public Camera buildCamera;
	public GameObject floor;
	private int prevColorIndex;
	public int currentColorIndex;
	public int eraseColorIndex;
	public UnityEngine.UI.Text eraseText;
	public UnityEngine.UI.Button colorButton;
	public GameObject palettePopup;

	public Vector3 prevMousePosition = Vector3.zero;
	public Vector3 mouseDownPosition = Vector3.zero;

	// Use this for initialization
	void Start() {
		SetColorIndex( defaultColorIndex );
		palettePopup.SetActive( false );
		// The last palette entry stands for empty space, matching how the cube map encodes erased
		// cells.
		eraseColorIndex = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors.Length - 1;
	}

	// Test method for testing box a solid color
	public void SetTestBox() {
		BuildAndDestroy_GameManager gameManager = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance;
		for ( int x = 0; x < gameManager.gridWidth; x++ ) {
			for ( int z = 0; z < gameManager.gridDepth; z++ ) {
				for ( int y = 0; y < gameManager.gridHeight; y++ ) {
					BuildAndDestroy_Block cube = gameManager.cubeMap.GetCube( x, y, z );
					cube.SetColorIndex( currentColorIndex );
				}
			}
		}
	}

	/// <summary>
	/// An index of -1 means erase; the button then shows the white color and the erase label.
	/// </summary>
	public void SetColorIndex( int newColorIndex ) {
		currentColorIndex = newColorIndex;
		if ( currentColorIndex > -1 ) {
			colorButton.GetComponent<Image>().color = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors[ currentColorIndex ];
		}
		else {
			colorButton.GetComponent<Image>().color = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors[ whiteColorIndex ];
		}
		eraseText.gameObject.SetActive( newColorIndex == -1 );
		Debug.LogFormat( "SetColorIndex({0})", newColorIndex );
		palettePopup.SetActive( false );
	}

	public void SetBuildState( BuildState newBuildState ) {
		buildState = newBuildState;
		if ( buildState == BuildState.Draw) {

		}
		else if ( buildState == BuildState.PickColor ) {

		}
	}

	// Button press
	public void GoToDraw() {
		SetBuildState( BuildState.Draw );
	}

	// Button press
	public void GoToErase() {
		SetBuildState( BuildState.Erase );
	}

	// Button press
	public void GoToPickColor() {
		SetBuildState( BuildState.PickColor );
		palettePopup.SetActive( true );
	}

	// Update is called once per frame
	void Update() {
		BuildAndDestroy_GameManager gameManager = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance;
		// Only build when in "Draw" or "Erase" state
		if ( buildState == BuildState.Draw
			|| buildState == BuildState.Erase) {
			// Mouse went down
			if ( Input.GetMouseButtonDown( 0 ) ) {
				// Store mouse positions for rotating floor and
				//	for seeing if mouse wasn't moved when put up
				prevMousePosition = mouseDownPosition = Input.mousePosition;
			}
			// Mouse went up while not dragging the screen
			if ( Input.GetMouseButtonUp( 0 ) && Vector3.Distance( mouseDownPosition, Input.mousePosition ) < 0.01f ) {
				// If we built a cube
				RaycastHit hit;
				// Create ray from mouse position (screen) to world position
				Ray ray = buildCamera.ScreenPointToRay( Input.mousePosition );

				if ( Physics.Raycast( ray, out hit, 100 ) ) {
					// Get position 
					Vector3 oldCubePosition = GetCubePosition( hit.transform.position );

					// Normal is pointing away from the position that was hit
					Vector3 normal = hit.normal;

					// Painting cubes
					if ( currentColorIndex > -1 && buildState == BuildState.Draw ) {
						// Painting goes into the neighbouring cell on the side that was hit, e.g.
						// hitting the top face of the cube at (2,0,3) fills (2,1,3).
						Vector3 newCubePosition = oldCubePosition + normal;

						// Checking if we hit the floor
						if ( hit.collider.gameObject.tag == "Floor" ) {

							// The floor is not a grid cell, so the hit point itself gives x and z
							// and the row is forced to the bottom one.
							newCubePosition = GetCubePosition( hit.point );
							// There should be no floor cubes building so lets just make sure we get position 0
							newCubePosition.y = 0;
						}

						// Location of cube
						int x = (int)Mathf.Floor( newCubePosition.x );
						int y = (int)Mathf.Floor( newCubePosition.y );
						int z = (int)Mathf.Floor( newCubePosition.z );

						Debug.LogFormat( "hit.point {0} hit.transform.position {1} hit.normal {7} oldCubePosition {2} newCubePosition {3} x {4} y {5} z {6}",
							hit.point, hit.transform.position, oldCubePosition, newCubePosition, x, y, z, hit.normal );

						// Taps that land outside the grid, such as on the top or side faces at the
						// edge, are dropped.
						if ( x >= 0 && x < gameManager.gridWidth
						&& z >= 0 && z < gameManager.gridDepth
						&& y >= 0 && y < gameManager.gridHeight ) {
							BuildAndDestroy_Block cube = gameManager.cubeMap.GetCube( x, y, z );
							cube.SetColorIndex( currentColorIndex );
							// Kinematic keeps a newly painted cube from falling while still in
							// build mode.
							cube.GetComponent<Rigidbody>().isKinematic = true; // Cannot set sleep state
						}
					}
					else { // Erasing cubes
						// Erasing clears the cell that was hit, not its neighbour.
						int x = (int)Mathf.Floor( oldCubePosition.x );
						int y = (int)Mathf.Floor( oldCubePosition.y );
						int z = (int)Mathf.Floor( oldCubePosition.z );

						if ( x >= 0 && x < gameManager.gridWidth
						  && z >= 0 && z < gameManager.gridDepth
						  && y >= 0 && y < gameManager.gridHeight ) {
							BuildAndDestroy_Block cube = gameManager.cubeMap.GetCube( x, y, z );
							cube.SetColorIndex( -1 );
						}
					}
				}
			}

			// Check for rotating floor
			if ( Input.GetMouseButton( 0 ) ) {
				// Only horizontal movement turns the camera, one degree per pixel of drag around
				// the vertical axis.
				Vector3 mousePositionDiff = Input.mousePosition - prevMousePosition;

				buildCamera.transform.RotateAround( floor.transform.position, Vector3.up, mousePositionDiff.x );

				prevMousePosition = Input.mousePosition;
			}
		}
	}

	// Calculate posiiton for cube
	private Vector3 GetCubePosition( Vector3 hitPosition ) {
		Vector3 cubePosition = hitPosition;
		cubePosition -= floor.transform.position;
		Vector3 extents = floor.GetComponent<Renderer>().bounds.extents;
		cubePosition += extents;
		cubePosition.y -= 1.5f;

		return cubePosition;
	}

}
