/*
 * Tracks which interstitial ad IDs are cached on the Android plugin and shows them. The abstract
 * Interstitial base holds the ID list, the auto-display ID and the listener. It also handles
 * dismissal and load failure by calling Cache again. ChartBoostControl hooks the plugin's events
 * in Awake and unhooks them on quit. Initialize must run before the first Cache, because Cache
 * sizes viewsCached from viewsIDs, which Initialize fills. An ID's flag goes false when Cache
 * requests it, true when the cached event arrives, and false again once it is shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ChartBoostControl : Interstitial
{

	public ChartBoostID iOS;
	public ChartBoostID android;
	
	/// <summary>
	/// One flag per entry of viewsIDs, at the same index; null until the first Cache call made
	/// while viewsIDs is set.
	/// </summary>
	private bool[] viewsCached;
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake ()
	{
		ChartBoostAndroidManager.didFinishInterstitialEvent += dismissInterstitial;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent += reloadInterstitial;
		ChartBoostAndroidManager.didCacheInterstitialEvent += cachedInterstitial;

	}
	
	void OnApplicationQuit()
	{
		ChartBoostAndroid.onStop();
		
		// Remove all event handlers
		ChartBoostAndroidManager.didFinishInterstitialEvent -= dismissInterstitial;
		ChartBoostAndroidManager.didFailToLoadInterstitialEvent -= reloadInterstitial;
		ChartBoostAndroidManager.didCacheInterstitialEvent -= cachedInterstitial;
	}
	
	void OnDestroy()
	{
		ChartBoostAndroid.onDestroy();
	}

	/// <summary>
	/// Returns false until viewsCached exists and for IDs not in viewsIDs, so an unknown ID reads
	/// as not loaded.
	/// </summary>
	public override bool Loaded( string ID )
	{
		int index;
		bool available = false;
		
		if(viewsCached!=null){

			index = getIndexOf(ID);
		
			if(index!=-1){
				available = viewsCached[index];
			}
		
		}
		
		return available;
	}

	public override void Initialize() {
		// Setup runs only when both Android credentials are non-null; otherwise viewsIDs stays as
		// set in the inspector.
		if((android.appID != null)&&(android.appSignature != null))
		{
			ChartBoostAndroid.init(android.appID, android.appSignature, true);
			ChartBoostAndroid.onStart();
			
			KeyValuePair[] _keys = new KeyValuePair[1]; 
			_keys[0] = new KeyValuePair();
			_keys[0].Key = InterstitialEnum.INTERSTITIAL_ID;
			_keys[0].Value = "Default";
			
			// Replaces viewsIDs with the single ID "Default", which also becomes the auto-display
			// ID.
			setInterstitials(_keys);
			SetAutodisplayID(_keys[0].Value.ToString());
		}
	}
	
	public override void Cache(string ID){
		
		// The flag array is sized once, from the viewsIDs length at that moment.
		if((viewsIDs!=null)&&(viewsCached==null)){
			viewsCached = new bool[viewsIDs.Length];
		}
		
		if(viewsCached!=null){
			
			int index = getIndexOf(ID);
			
			if(index!=-1){
			
				// The flag is cleared before the request, so Loaded reports false until the cached
				// event sets it again.
				viewsCached[index] = false;
				ChartBoostAndroid.cacheInterstitial(ID);
			
			}
		}
		
	}
	
	public override void Show(string ID){
		
		base.Show(ID);
		
		ChartBoostAndroid.showInterstitial(ID);
		
		if(viewsCached!=null){
			
			int index = getIndexOf(ID);
			if(index!=-1){
				// A shown ad is used up, so its flag is cleared until it is cached again.
				viewsCached[index] = false;	
			}
			
		}
		
	}

	private void clickInterstitial(string ID)
	{
	}

	protected override void dismissInterstitial(string ID)
	{

		base.dismissInterstitial(ID);

		// The base call has already requested a new ad; the listener is then told, and a missing
		// receiver method is not an error.
		if(listener!=null) { listener.SendMessage("OnDismissChartBoost", SendMessageOptions.DontRequireReceiver); }
		
	}
	
	private void cachedInterstitial(string ID)
	{

		if(viewsCached!=null){
			int index = getIndexOf(ID);
			
			if(index!=-1){
				viewsCached[index] = true;
			}
			
		}
	}
}


[System.Serializable]
public class ChartBoostID
{
	public string appID;
	public string appSignature;
}

/// <summary>
/// Base of the interstitial ad networks: the ad IDs it serves, the one shown automatically, and
/// the object told when an ad is dismissed.
/// </summary>
public abstract class Interstitial : MonoBehaviour
{
	public string[] viewsIDs;
	public GameObject listener;
	[HideInInspector]
	public string autodisplayID;

	/// <summary>
	/// Index of the ID in viewsIDs, or -1.
	/// </summary>
	public int getIndexOf(string ID)
	{
		// Array.IndexOf gives -1 for an ID that is absent, the same value returned when there is
		// no list.
		return viewsIDs == null ? -1 : Array.IndexOf(viewsIDs, ID);
	}

	/// <summary>
	/// Takes the INTERSTITIAL_ID values as viewsIDs.
	/// </summary>
	public void setInterstitials(KeyValuePair[] keys)
	{
		List<string> ids = new List<string>();
		foreach (KeyValuePair key in keys)
		{
			// Keys of any other kind are skipped, and duplicate values are kept as separate
			// entries.
			if (key.Key == InterstitialEnum.INTERSTITIAL_ID) { ids.Add(key.Value); }
		}
		viewsIDs = ids.ToArray();
	}

	public void SetAutodisplayID(string ID)
	{
		autodisplayID = ID;
	}

	public abstract bool Loaded(string ID);
	public abstract void Initialize();
	public abstract void Cache(string ID);

	public virtual void Show(string ID)
	{
	}

	/// <summary>
	/// A dismissed ad is cached again, so the next one is ready.
	/// </summary>
	protected virtual void dismissInterstitial(string ID)
	{
		Cache(ID);
	}

	protected void reloadInterstitial(string ID)
	{
		Cache(ID);
	}
}

[System.Serializable]
public class KeyValuePair
{
	public InterstitialEnum Key;
	public string Value;
}
