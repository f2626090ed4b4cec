/// <summary>
/// Five enum keys, numbered 0 to 4 by declaration order, without explicit values.
/// </summary>
public enum InterstitialEnum
{
	INTERSTITIAL_ID,
	CHARTBOOST_ID,
	CHARTBOOST_SIGNATURE,
	REVMOB_IOS,
	REVMOB_ANDROID
}
