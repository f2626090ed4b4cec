/*
 * Helpers that every test uses. Start resets Host and the static score and levels, sets an 800x480
 * screen and loads a scene through Scenes.Build. Game then waits through the title, taps start and
 * waits for the game scene. Tap, TapCell and Swap go through Player and pass Run along for
 * advancing time. Set, Call and Field reach private members by reflection. Test parallelization is
 * off because these helpers share static engine and game state.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts scenes with the example's scene builder and plays them as the engine and a player would.</summary>
static class Play
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	public static void Start(string scene, int stars = 0)
	{
		Host.Reset();
		Set(typeof(title), "firstTime", false);
		global::Main.score = global::Main.level = Map.level = 0;
		// Stars is written only for a positive count. Start("menu") alone leaves it as Host.Reset
		// left it, which the title tests read as 0.
		if (stars > 0) PlayerPrefs.SetInt("Stars", stars);
		Host.SetScreen(800, 480);
		Host.SceneBuilder = Scenes.Build;
		Host.LoadLevel(scene);
	}

	/// <summary>From the title through "start" to a game that has counted down.</summary>
	public static Main Game(int stars = 1)
	{
		Start("menu", stars);
		// By 4.1 s the title has opened its door and enabled the buttons; the 8 s after start
		// covers loading and the countdown.
		Run(4.1f);
		Tap("start");
		Run(8);
		Assert.Equal("game", Application.loadedLevelName);
		return Main;
	}

	public static void Run(float seconds) { Host.Run(seconds); }
	public static void Tap(string id) { Player.Tap(Player.Button(id).transform.position, Run); }
	public static void TapCell(int x, int y) { Player.Tap(Player.Cell(x, y), Run); }
	public static void Swap(int x1, int y1, int x2, int y2) { TapCell(x1, y1); TapCell(x2, y2); }

	public static Main Main { get { return (Main)Object.FindObjectOfType(typeof(Main)); } }

	/// <summary>
	/// A Type target names a static field, so SetValue gets null as the instance. An unknown name
	/// makes Field return null, and SetValue then throws.
	/// </summary>
	public static void Set(object target, string field, object value) { Field(target, field).SetValue(target is System.Type ? null : target, value); }
	public static object Call(object target, string method, params object[] args) { return target.GetType().GetMethod(method, Any).Invoke(target, args); }
	static FieldInfo Field(object target, string field) { return (target as System.Type ?? target.GetType()).GetField(field, Any); }

	/// <summary>Colours the board: (x + 2y) % 7, no line anywhere, then the given cells (x, y, colour).</summary>
	public static void Board(Main main, params int[] cells)
	{
		Stone[] stones = Scenes.Field<Stone[]>(main, "stoneMatrix");
		// Along a row the colour steps by 1 and down a column by 2, so no three neighbours match.
		// For example, cell 10, (2,1), gets (2 + 2) % 7 = 4.
		for (int i = 0; i < 64; i++) stones[i].sprite.frameNumber = (i % 8 + 2 * (i / 8)) % 7;
		for (int i = 0; i < cells.Length; i += 3) stones[cells[i + 1] * 8 + cells[i]].sprite.frameNumber = cells[i + 2];
	}

	public static bool HasLine(int[] cells)
	{
		// i % 8 < 6 keeps row checks inside one row and i / 8 < 6 keeps column checks on the
		// board. Emptied cells, -1, never start a line.
		return Enumerable.Range(0, 64).Any(i => cells[i] >= 0 &&
			(i % 8 < 6 && cells[i + 1] == cells[i] && cells[i + 2] == cells[i] || i / 8 < 6 && cells[i + 8] == cells[i] && cells[i + 16] == cells[i]));
	}

	public static bool Labelled(string text)
	{
		return Object.FindObjectsOfType(typeof(exSpriteFont)).Cast<exSpriteFont>().Any(f => f.text == text);
	}
}

/// <summary>A test's listener: counts the messages that reach its object.</summary>
class Recorder : MonoBehaviour
{
	public readonly System.Collections.Generic.List<string> heard = new System.Collections.Generic.List<string>();
	void OpenDoor(bool animate) { heard.Add("OpenDoor"); }
	void OnDismissChartBoost() { heard.Add("OnDismissChartBoost"); }
}
