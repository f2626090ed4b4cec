/*
 * Holds banner settings as inspector fields, but Awake destroys its own game object as soon as it
 * loads, and the static Show and Hide do nothing.
 */
using UnityEngine;

public class BannerControl : MonoBehaviour {
	public bool paidVersion;
	public Transform image;
	public Transform topButton;
	public Transform bottomButton;
	public bool bottomAlignment;
	public int intervalSecs = 90;
	public string server = "http://www.ads-host.example/ads/";
	public string defaultURL = "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=YOUR_APP_STORE_ID";
	public string removeAdsURL;

	void Awake()
	{
		Destroy(gameObject);
	}

	public static void Show() {}
	public static void Hide() {}
}
