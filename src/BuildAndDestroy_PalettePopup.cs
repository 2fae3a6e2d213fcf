using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Lays out one button per palette color in a grid, row by row, starting at the top left.
/// </summary>
public class BuildAndDestroy_PalettePopup : MonoBehaviour {
	public Button paletteButtonPrefab;
	public GameObject paletteButtonContainer;
	/// <summary>
	/// x and y give the first button position; z and w give the horizontal and vertical spacing.
	/// </summary>
	public Vector4 topLeftButtonPosition;
	public int paletteWidth;
	public int paletteHeight;
	public BuildAndDestroy_BuildManager buildController;

	// Use this for initialization
	void Start() {

		int colorIndex = 0;

		// Create all the buttons
		for ( int j = 0; j < paletteHeight; j++ ) {
			for ( int i = 0; i < paletteWidth; i++ ) {

				// Create button
				Button paletteButton = Instantiate( paletteButtonPrefab );
				paletteButton.transform.SetParent( paletteButtonContainer.transform );

				// Figure out position
				Vector3 position = paletteButton.transform.localPosition;
				position.x = topLeftButtonPosition.x + topLeftButtonPosition.z * i;
				position.y = topLeftButtonPosition.y - topLeftButtonPosition.w * j;

				paletteButton.transform.localPosition = position;
				paletteButton.transform.localScale = Vector3.one;

				// Set the color
				int localColorIndex = colorIndex;
				// paletteWidth times paletteHeight must not exceed the color count, or indexing
				// fails.
				paletteButton.GetComponent<Image>().color = MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors[localColorIndex];
				// Convert max color index to -1
				localColorIndex = localColorIndex == MonoBehaviourSingleton<BuildAndDestroy_GameManager>.Instance.gameData.colors.Length - 1 ? -1 : localColorIndex;

				// Set button to select color
				paletteButton.onClick.RemoveAllListeners();
				paletteButton.onClick.AddListener( delegate { SelectColor( localColorIndex ); } );

				// Set eraser to off if localColorIndex isn't the eraser
				Text eraserText = paletteButton.GetComponentInChildren<Text>();
				if ( eraserText != null ) {
					eraserText.gameObject.SetActive( localColorIndex == -1 );
				}
				// Increment colorIndex
				colorIndex++;
			}
		}

	}

	// Update is called once per frame
	void Update() {

	}

	private void SelectColor( int newColorIndex ) {
		Debug.LogFormat( "SelectColor({0}", newColorIndex );
		buildController.SetColorIndex( newColorIndex );
		buildController.SetBuildState( BuildAndDestroy_BuildManager.BuildState.Draw );
	}
}
