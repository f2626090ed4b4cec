using UnityEngine;

/// <summary>
/// The player's stars, kept in PlayerPrefs. Stars come from the store; a new player has none.
/// </summary>
public class Collector : MonoBehaviour
{
	const string STARS_KEY = "Stars";

	public delegate void SpendDone();

	exSpriteFont counter;

	static Collector instance;

	void Awake()
	{
		instance = this;
		counter = GetComponentInChildren(typeof(exSpriteFont)) as exSpriteFont;
		Hide();
	}

	public static int Get()
	{
		return PlayerPrefs.GetInt(STARS_KEY, 0);
	}

	/// <summary>
	/// Takes the stars and saves; with too few nothing is taken and false is returned.
	/// </summary>
	public static bool Spend(int stars)
	{
		int total = Get();
		if (total < stars)
			return false;

		PlayerPrefs.SetInt(STARS_KEY, total - stars);
		PlayerPrefs.Save();
		if (instance != null)
			instance.counter.text = Get().ToString();
		return true;
	}

	/// <summary>
	/// As Spend(stars); done is called once the stars are taken.
	/// </summary>
	public static bool Spend(int stars, Vector3 position, SpendDone done)
	{
		if (!Spend(stars))
			return false;

		done();
		return true;
	}

	public static void Show()
	{
		if (instance != null)
		{
			instance.counter.text = Get().ToString();
			instance.counter.enabled = true;
		}
	}

	public static void Hide()
	{
		if (instance != null)
			instance.counter.enabled = false;
	}
}
