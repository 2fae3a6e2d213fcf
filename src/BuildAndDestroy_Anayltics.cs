/*
 * Records analytics events as entries in two queues and posts each one as a form to a web
 * endpoint. A level result and a "more balls" event follow the same path: the Send method fills an
 * entry with the device ID, app identifier and version, enqueues it, and starts the matching
 * upload coroutine. That coroutine dequeues one entry before its first yield, posts it, and waits
 * for the reply. Only a successful reply with entries still queued starts the next upload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level result as posted: the ID strings plus level, level index, shot count and a status
/// code, each sent as a form field.
/// </summary>
public class BuildAndDestroy_Analytics_LevelData {
	public string userID = string.Empty;
	public string appID = string.Empty;
	public string appVersion = string.Empty;

	public int levelIndex;
	public int level;
	public int numShots;
	public int status;

	public BuildAndDestroy_Analytics_LevelData() {}
}

/// <summary>
/// Same ID strings as the level record but carries only level and level index.
/// </summary>
public class BuildAndDestroy_Analytics_MoreBalls {
	public string userID = string.Empty;
	public string appID = string.Empty;
	public string appVersion = string.Empty;

	public int levelIndex;
	public int level;

	public BuildAndDestroy_Analytics_MoreBalls() {}
}

public class BuildAndDestroy_Anayltics : Singleton<BuildAndDestroy_Anayltics> {
	public Queue<BuildAndDestroy_Analytics_LevelData> levelDataQueue = new Queue<BuildAndDestroy_Analytics_LevelData> ();
	public Queue<BuildAndDestroy_Analytics_MoreBalls> moreBallsQueue = new Queue<BuildAndDestroy_Analytics_MoreBalls> ();
	
	// Queue Analytics LevelData
	public void SendLevelData(int level, int levelIndex, int numShots, int status) {
		BuildAndDestroy_Analytics_LevelData nextData = new BuildAndDestroy_Analytics_LevelData ();
		nextData.userID = SystemInfo.deviceUniqueIdentifier;
		nextData.appID = Application.identifier;
		nextData.appVersion = Application.version;
		nextData.level = level;
		nextData.levelIndex = levelIndex;
		nextData.numShots = numShots;
		nextData.status = status;
		// Enqueue comes before StartCoroutine because the coroutine dequeues at once, so the new
		// entry is normally the one it takes.
		levelDataQueue.Enqueue (nextData);
		StartCoroutine (UploadLevelData ());
	}

	IEnumerator UploadLevelData () {
		// Runs synchronously when started, so every started coroutine removes exactly one entry;
		// starting it with an empty queue would throw.
		BuildAndDestroy_Analytics_LevelData tempData = levelDataQueue.Dequeue ();
		WWWForm form = new WWWForm ();
		form.AddField ("UserID", tempData.userID);
		form.AddField ("AppID", tempData.appID);
		form.AddField ("AppVersion", tempData.appVersion);
		form.AddField ("Level", tempData.level);
		form.AddField ("LevelIndex", tempData.levelIndex);
		form.AddField ("NumShots", tempData.numShots);
		form.AddField ("Status", tempData.status);
		using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post("http://analytics.example/buildanddestroy/analytics_leveldata.php", form))
		{
			yield return www.Send();
			// On a network or HTTP error the entry already dequeued is only logged, not re-queued,
			// and this chain stops.
			if(www.isNetworkError || www.isHttpError) {
				Debug.Log(www.error);
			}
			else {
				Debug.Log("Form upload complete!");
				// Several coroutines can run at once, since each Send starts its own; this check
				// only drains entries left after a success.
				if (levelDataQueue.Count > 0) {
					StartCoroutine (UploadLevelData ());
				}
			}
		}
	}

	// Queue Analytics MoreBalls
	public void SendMoreBallsData(int level, int levelIndex) {
		BuildAndDestroy_Analytics_MoreBalls nextData = new BuildAndDestroy_Analytics_MoreBalls ();
		nextData.userID = SystemInfo.deviceUniqueIdentifier;
		nextData.appID = Application.identifier;
		nextData.appVersion = Application.version;
		nextData.level = level;
		nextData.levelIndex = levelIndex;
		moreBallsQueue.Enqueue (nextData);
		StartCoroutine (UploadMoreBallsData ());
	}

	IEnumerator UploadMoreBallsData () {
		BuildAndDestroy_Analytics_MoreBalls tempData = moreBallsQueue.Dequeue ();
		WWWForm form = new WWWForm ();
		form.AddField ("UserID", tempData.userID);
		form.AddField ("AppID", tempData.appID);
		form.AddField ("AppVersion", tempData.appVersion);
		form.AddField ("Level", tempData.level);
		form.AddField ("LevelIndex", tempData.levelIndex);
		using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.Post("http://analytics.example/buildanddestroy/analytics_moreballs.php", form))
		{
			yield return www.Send();
			if(www.isNetworkError || www.isHttpError) {
				Debug.Log(www.error);
			}
			else {
				Debug.Log("Form upload complete!");
				if (moreBallsQueue.Count > 0) {
					StartCoroutine (UploadMoreBallsData ());
				}
			}
		}
	}
}
