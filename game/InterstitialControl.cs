using UnityEngine;

public class InterstitialControl : MonoBehaviour
{
	Interstitial[] interstitials;

	static InterstitialControl instance;

	void Awake()
	{
		if (instance == null)
		{
			// The first instance survives scene loads, so the game scene can show an ad too.
			instance = this;
			DontDestroyOnLoad(gameObject);

			interstitials = (Interstitial[])GetComponents(typeof(Interstitial));
			foreach (Interstitial interstitial in interstitials)
			{
				interstitial.Initialize();
				if (interstitial.viewsIDs != null)
					foreach (string ID in interstitial.viewsIDs)
						interstitial.Cache(ID);
			}
		}
		else Destroy(gameObject);
	}

	/// <summary>
	/// Shows the auto-display ad of each network that has it loaded.
	/// </summary>
	public static void ShowDoubleAd()
	{
		if (instance == null)
			return;

		foreach (Interstitial interstitial in instance.interstitials)
			if (interstitial.Loaded(interstitial.autodisplayID))
				interstitial.Show(interstitial.autodisplayID);
	}
}
