// Stands in for the Unity Ads helper: no ad network here, so an ad is logged and reported finished.
using System;
using UnityEngine;

public static class UnityAdsHelper
{
	public static bool isSupported { get { return true; } }
	public static bool isInitialized { get { return true; } }
	public static bool isShowing { get; private set; }

	public static void ShowAd(string zone, Action handleFinished)
	{
		isShowing = true;
		Debug.Log("ad: " + zone);
		isShowing = false;
		if (handleFinished != null)
			handleFinished();
	}
}
