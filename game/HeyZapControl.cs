/*
 * Keeps one persistent instance across scene loads and destroys any later copies in Awake. Static
 * Show and Hide toggle the first exSprite child's object. A button event with id "heyzap" prompts
 * a check-in only after the library load has run.
 */
using UnityEngine;
using System.Collections;

public class HeyZapControl : MonoBehaviour
{
	public string appID = "YOUR_HEYZAP_APP_ID";
	public string URLScheme = "montecarlo";
	public string Leaderboard = "1Df";
	GameObject obj;

	static bool initialized;
	static HeyZapControl instance;
	public static string LeaderboardID;

	public static void Show()
	{
		if (instance != null)
			instance.obj.SetActive(true);
	}

	public static void Hide()
	{
		if (instance != null)
			instance.obj.SetActive(false);
	}

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			LeaderboardID = Leaderboard;
			exSprite sprite = instance.GetComponentInChildren(typeof(exSprite)) as exSprite;
			obj = sprite.gameObject;
			DontDestroyOnLoad(gameObject);

			StartCoroutine(initialize());
			// Hide works here because instance and obj were assigned just above.
			Hide();
		}
		else Destroy(gameObject);
	}
	
	void OnButton (OnMouseEvents mouseEvent)
	{
		if (mouseEvent.id.ToLower().Equals("heyzap"))
			if (initialized)
				HeyzapLib.promptCheckin();
	}

	/// <summary>
	/// StartCoroutine runs this body at once up to the yield, so initialized is already true when
	/// Awake returns.
	/// </summary>
	IEnumerator initialize()
	{
		HeyzapLib.load(false);
		initialized = true;
		yield break;
	}
}
