/*
 * One upload record: device, app and version identifiers plus the encoded level.
 */
using UnityEngine;
using UnityEngine.Networking;

public class BuildAndDestroy_SendLevelData {
	public string userID = string.Empty;
	public string appID = string.Empty;
	public string appVersion = string.Empty;
	public string levelData;
}
