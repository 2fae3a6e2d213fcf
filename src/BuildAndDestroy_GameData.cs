/*
 * Editable asset holding the game's setup; the game manager copies its grid size and floor corner
 * into its own fields in Awake.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "Data", menuName = "BuildAndDestroy/GameData", order = 1 )]
public class BuildAndDestroy_GameData : ScriptableObject {
	public BuildAndDestroy_LevelData levelData;
	public int[] initialLevelIndices;

	public BuildAndDestroy_Cannon cannon;
	public BuildAndDestroy_Ball ballPrefab;
	public GameObject floor;
	public Vector3 floorPosition;
	public Vector3 floorScale;
	public int gridWidth = 8;
	public int gridDepth = 8;
	public int gridHeight = 16;
	public Vector3 floorCorner = Vector3.zero;
	/// <summary>
	/// The last colour doubles as the eraser and is stored as index -1 in cubes.
	/// </summary>
	public Color[] colors;
	public CommonLocalizationData commonLocalizationData;
	public LocalizationData localizationData;
	public CommonSoundData soundData;
	
}
