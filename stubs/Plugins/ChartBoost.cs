// Stand-in for the Chartboost Android ad plug-in (ChartBoostAndroid, ChartBoostAndroidManager): no ad
// network; a cache request is reported cached, a shown ad is remembered, the host or a test closes it.
using System;
using System.Collections.Generic;

public static class ChartBoostAndroid
{
	/// <summary>The locations shown, in order.</summary>
	public static readonly List<string> shown = new List<string>();

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInTestMode) { }
	public static void onStart() { }
	public static void onStop() { }
	public static void onDestroy() { }
	public static void cacheInterstitial(string location) { ChartBoostAndroidManager.didCacheInterstitial(location); }
	public static void showInterstitial(string location) { shown.Add(location); }
}

public static class ChartBoostAndroidManager
{
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string> didFailToLoadInterstitialEvent;
	public static event Action<string> didFinishInterstitialEvent;

	internal static void didCacheInterstitial(string location) { if (didCacheInterstitialEvent != null) didCacheInterstitialEvent(location); }
	/// <summary>What the device reports when the player closes a shown ad.</summary>
	public static void didFinishInterstitial(string location) { if (didFinishInterstitialEvent != null) didFinishInterstitialEvent(location); }
}
