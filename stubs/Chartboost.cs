// Stand-in for the Chartboost Android plug-in (ChartboostAndroid and its ChartboostAndroidManager events):
// a blank interstitial that caches on the next frame (not without a network), shows, and is closed on the
// frame after it is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ChartboostAndroid
{
	static readonly HashSet<string> s_Cached = new HashSet<string>();

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		// Only logged here, whatever shouldRequestInterstitialsInFirstSession says; the plug-in
		// starts its session with it.
		Debug.Log("Chartboost: started for app " + appId);
	}

	public static void cacheInterstitial(string location)
	{
		Scene.Later(() =>
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
				ChartboostAndroidManager.Raise(false, location);
			else
				s_Cached.Add(location);
		});
	}

	public static bool hasCachedInterstitial(string location) { return s_Cached.Contains(location); }

	public static void showInterstitial(string location)
	{
		s_Cached.Remove(location);
		Debug.Log("Chartboost: showing interstitial " + location);
		Scene.Later(() =>
		{
			Debug.Log("Chartboost: interstitial " + location + " closed");
			ChartboostAndroidManager.Raise(true, location);
		});
	}
}

public static class ChartboostAndroidManager
{
	public static event Action<string> didFinishInterstitialEvent;
	public static event Action<string> didFailToCacheInterstitialEvent;

	internal static void Raise(bool finished, string location)
	{
		if (finished && didFinishInterstitialEvent != null) didFinishInterstitialEvent("close");
		if (!finished && didFailToCacheInterstitialEvent != null) didFailToCacheInterstitialEvent("no network: " + location);
	}
}
