/*
 * Opens the configured Facebook or Twitter address with Application.OpenURL, through static calls
 * that use the last instance to wake; before any instance wakes, the calls do nothing.
 */
using UnityEngine;

public class SocialControl : MonoBehaviour
{
	public string facebookURL = "http://www.facebook.com/YOUR_PAGE";
	public string twitterURL = "http://twitter.com/YOUR_ACCOUNT";

	static SocialControl instance;

	void Awake()
	{
		instance = this;
	}

	public static void RunFacebook()
	{
		if (instance != null)
			Application.OpenURL(instance.facebookURL);
	}

	public static void RunTwitter()
	{
		if (instance != null)
			Application.OpenURL(instance.twitterURL);
	}
}
