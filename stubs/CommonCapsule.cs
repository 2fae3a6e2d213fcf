// Stand-in for the ad and event services: nothing is shown or sent, each call writes one line.
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonCapsule : MonoBehaviour {
	private List<Action<bool>> rewardedAvailableVideoDelegates = new List<Action<bool>>();
	private List<Action<string>> rvRewardReceivedDelegates = new List<Action<string>>();

	public void RegisterRewardedAvailableVideoDelegate( Action<bool> availableDelegate ) {
		rewardedAvailableVideoDelegates.Add( availableDelegate );
	}

	public void RegisterRVRewardReceivedDelegate( Action<string> rewardDelegate ) {
		rvRewardReceivedDelegates.Add( rewardDelegate );
	}

	public void ShowBanner() {
		Debug.Log( "CommonCapsule ShowBanner" );
	}

	public void SendEvent( string eventName ) {
		Debug.LogFormat( "CommonCapsule SendEvent({0})", eventName );
	}

	public void SendEvent( string eventName, string eventType, string eventValue ) {
		Debug.LogFormat( "CommonCapsule SendEvent({0}, {1}, {2})", eventName, eventType, eventValue );
	}

	// As if the ad was shown
	public bool ShowInterstitial() {
		Debug.Log( "CommonCapsule ShowInterstitial" );
		return true;
	}

	// A rewarded video is always ready
	public void CheckInternetConnection() {
		foreach ( Action<bool> availableDelegate in rewardedAvailableVideoDelegates.ToArray() ) {
			availableDelegate( true );
		}
	}

	// Shows nothing: the video counts as watched at once
	public void ShowRV( string rvName ) {
		Debug.LogFormat( "CommonCapsule ShowRV({0})", rvName );
		foreach ( Action<string> rewardDelegate in rvRewardReceivedDelegates.ToArray() ) {
			rewardDelegate( rvName );
		}
	}
}
