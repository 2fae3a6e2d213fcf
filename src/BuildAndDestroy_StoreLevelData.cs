/*
 * Uploads each encoded level as a form post to a web endpoint. SendLevelData fills in a record,
 * queues it and starts a coroutine. The coroutine takes one record off the queue and posts it.
 * After a successful post it starts itself again if records remain, so queued records go out one
 * after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class BuildAndDestroy_StoreLevelData : Singleton<BuildAndDestroy_StoreLevelData> {
	public Queue<BuildAndDestroy_SendLevelData> levelDataQueue = new Queue<BuildAndDestroy_SendLevelData>();
	
	public void SendLevelData( string levelData ) {
		BuildAndDestroy_SendLevelData tempData = new BuildAndDestroy_SendLevelData();
		tempData.userID = SystemInfo.deviceUniqueIdentifier;
		tempData.appID = Application.identifier;
		tempData.appVersion = Application.version;
		tempData.levelData = levelData;

		levelDataQueue.Enqueue( tempData );
		StartCoroutine( UploadLevelData() );
	}

	IEnumerator UploadLevelData() {
		BuildAndDestroy_SendLevelData tempData = levelDataQueue.Dequeue();

		WWWForm form = new WWWForm();
		form.AddField( "UserID", tempData.userID );
		form.AddField( "AppID", tempData.appID );
		form.AddField( "AppVersion", tempData.appVersion );
		form.AddField( "LevelData", tempData.levelData );

		using ( UnityWebRequest www = UnityWebRequest.Post( "http://levels.example/buildanddestroy/buildanddestroy_addlevel.php", form ) ) {
			yield return www.Send();
			// On a network or HTTP error the error is only logged and no next upload is started
			// here. The dequeued record is not put back.
			if ( www.isNetworkError || www.isHttpError ) {
				Debug.Log( www.error );
			}
			else {
				Debug.Log( "Form upload complete!" );
				Debug.Log( www.downloadHandler.text );
				// Send out next data, if there is more
				if ( levelDataQueue.Count > 0 ) {
					StartCoroutine( UploadLevelData() );
				}
			}
		}
	}
}
