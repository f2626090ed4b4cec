// The start: plays the engine's part for one scene and reads a player's commands from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Stands in for the engine for one scene. Each input line becomes frames, taps or an alert answer,
/// and the program prints what the plug-in stubs recorded. The counters hold how many entries of
/// each stub record are already printed, so Report prints only new ones.
/// </summary>
static class Program
{
	/// <summary>
	/// Game time per Host.Step call: a "wait 0.5" runs 15 steps.
	/// </summary>
	const float Frame = 1 / 30f;
	const string Usage = "usage: example menu|game|sprites  (commands on standard input: wait S, tap ID, tap X Y, answer LABEL, show)";
	static int ads, scores, urls, leaderboards, checkins;
	/// <summary>
	/// The alert text printed last, so an alert that stays open is not printed again on every
	/// frame.
	/// </summary>
	static string alert;

	static int Main(string[] args)
	{
		// With no argument the menu scene loads; any other unknown name prints the usage and exits
		// with code 2.
		string scene = args.Length > 0 ? args[0] : "menu";
		if (scene != "menu" && scene != "game" && scene != "sprites")
		{
			Console.Error.WriteLine(Usage);
			return 2;
		}
		// The screen size is set before the first load, because ToScreen and Camera.aspect read
		// it.
		Host.SetScreen(800, 480);
		// Set before LoadLevel so that the first scene is printed and built like every later one.
		Host.SceneBuilder = level => { Console.WriteLine("scene " + level); Scenes.Build(level); };
		Host.LoadLevel(scene);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Empty entries are dropped, so repeated spaces between words do no harm.
			string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			int x, y;
			float seconds;
			switch (words[0])
			{
			case "wait":
				// The invariant culture makes "0.5" parse whatever the machine's locale is.
				if (words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Run(seconds);
				else Console.WriteLine(Usage);
				break;
			case "tap":
				// Two integers tap a board cell; one word is a button id, so "tap 3" looks for a
				// button named 3.
				if (words.Length == 3 && int.TryParse(words[1], out x) && int.TryParse(words[2], out y)) TapCell(x, y);
				else if (words.Length == 2) TapButton(words[1]);
				else Console.WriteLine(Usage);
				break;
			case "answer":
				// The label is rejoined with single spaces before Answer compares it with the
				// alert's button labels.
				if (words.Length > 1) Answer(string.Join(" ", words.Skip(1)));
				else Console.WriteLine(Usage);
				break;
			case "show": Show(); break;
			default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		}
		return 0;
	}

	static void Run(float seconds)
	{
		// The small tolerance keeps float rounding from adding a step: for 0.1 s, three additions
		// of 1/30 can land just under 0.1, and without it a fourth frame would run. Any wait above
		// 1e-4 runs at least one frame.
		for (float t = 0; t < seconds - 1e-4f; t += Frame)
		{
			Host.Step(Frame);
			Report();
		}
	}

	/// <summary>Prints what the services were asked to do; a shown ad is closed, as a player would.</summary>
	static void Report()
	{
		// Null while no alert is open; otherwise title, message on one line, and each button in
		// brackets.
		string open = EtceteraAndroid.alertButtons == null ? null : EtceteraAndroid.alertTitle + " / " + EtceteraAndroid.alertMessage.Replace("\n", " ") + " [" + string.Join("] [", EtceteraAndroid.alertButtons) + "]";
		// An alert is printed only when it differs from the last frame's, so one that closes and
		// reopens is printed again.
		if (open != null && open != alert) Console.WriteLine("alert " + open);
		alert = open;
		// Each newly shown ad is printed and at once reported finished, so the game goes on as if
		// a player had closed it.
		for (; ads < ChartBoostAndroid.shown.Count; ads++)
		{
			Console.WriteLine("ad shown " + ChartBoostAndroid.shown[ads]);
			ChartBoostAndroidManager.didFinishInterstitial(ChartBoostAndroid.shown[ads]);
		}
		// Index 1 of a submission is its display score.
		for (; scores < HeyzapLib.scores.Count; scores++) Console.WriteLine("score submitted " + HeyzapLib.scores[scores][1]);
		for (; urls < Host.OpenedUrls.Count; urls++) Console.WriteLine("address opened " + Host.OpenedUrls[urls]);
		for (; leaderboards < HeyzapLib.leaderboardsShown; leaderboards++) Console.WriteLine("leaderboards shown");
		for (; checkins < HeyzapLib.checkinPrompts; checkins++) Console.WriteLine("check-in prompted");
	}

	static void TapButton(string id)
	{
		OnMouseEvents button = Player.Button(id);
		if (button == null) Console.WriteLine("no button " + id);
		else Player.Tap(button.transform.position, Run);
	}

	static void TapCell(int x, int y)
	{
		if (UnityEngine.Object.FindObjectOfType(typeof(Main)) == null) Console.WriteLine("no board");
		else Player.Tap(Player.Cell(x, y), Run);
	}

	static void Answer(string label)
	{
		// Only a label of the open alert is accepted; alertButtonClicked clears the alert, and one
		// frame then lets the game react and Report print.
		if (EtceteraAndroid.alertButtons == null || !EtceteraAndroid.alertButtons.Contains(label)) { Console.WriteLine("no alert button " + label); return; }
		EtceteraAndroidManager.alertButtonClicked(label);
		Run(Frame);
	}

	static void Show()
	{
		Console.WriteLine("scene: " + Application.loadedLevelName);
		Main main = (Main)UnityEngine.Object.FindObjectOfType(typeof(Main));
		if (main != null)
		{
			foreach (string row in Board.Rows(main)) Console.WriteLine("  " + row);
			// The selection is a cell index 0 to 63 and is printed as column then row: 19 gives "3
			// 2". A negative value means nothing is selected.
			int selected = Scenes.Field<int>(main, "stoneOverlayNumber");
			Console.WriteLine("selection: " + (selected < 0 ? "none" : (selected % 8) + " " + (selected / 8)));
			// The level is printed one higher than Main.level, and the used time is clamped at
			// zero.
			Console.WriteLine("score: " + global::Main.score + "  moves: " + main.counterText.text + "  level: " + (global::Main.level + 1)
				+ "  time used: " + Math.Max(0, Scenes.Field<float>(main, "barScale")).ToString("0.00", CultureInfo.InvariantCulture));
		}
		MoreGamesPanel panel = (MoreGamesPanel)UnityEngine.Object.FindObjectOfType(typeof(MoreGamesPanel));
		Console.WriteLine("stars: " + Collector.Get() + "  alert: " + (alert ?? "none") + "  ads shown: " + ads + "  scores submitted: " + scores + "  addresses opened: " + urls
			+ (panel == null ? "" : "  more games: " + (panel.showing ? "shown" : "hidden")));
		foreach (Tile tile in UnityEngine.Object.FindObjectsOfType(typeof(Tile)))
			Console.WriteLine("tile vertices: " + string.Join(" ", ((MeshFilter)tile.GetComponent(typeof(MeshFilter))).sharedMesh.vertices.Take(3)));
		foreach (Sprite sprite in UnityEngine.Object.FindObjectsOfType(typeof(Sprite)))
		{
			Mesh mesh = ((MeshFilter)sprite.GetComponent(typeof(MeshFilter))).sharedMesh;
			Console.WriteLine("sprite mesh: " + mesh.vertices.Length + " vertices, " + mesh.triangles.Length / 3 + " triangles");
		}
		foreach (SpriteData data in UnityEngine.Object.FindObjectsOfType(typeof(SpriteData)))
			if (data.isPlaying) Console.WriteLine("animation frame: " + data.frameNumber);
	}
}

/// <summary>What a player does with the mouse.</summary>
public static class Player
{
	public static OnMouseEvents Button(string id)
	{
		// Returns null when no button has the id; with duplicate ids the first one found wins.
		return UnityEngine.Object.FindObjectsOfType(typeof(OnMouseEvents)).Cast<OnMouseEvents>().FirstOrDefault(b => b.id == id);
	}

	/// <summary>The world position of the board cell at column x, row y.</summary>
	public static Vector3 Cell(int x, int y)
	{
		Main main = (Main)UnityEngine.Object.FindObjectOfType(typeof(Main));
		return GameObject.FindWithTag("FirstStone").transform.position + new Vector3(x * main.stoneShiftX, -y * main.stoneShiftY, 0);
	}

	public static Vector3 ToScreen(Vector3 world)
	{
		// The viewport position is scaled to pixels and its depth is dropped. With the stub camera
		// at (0,0,-10), size 5 and an 800 by 480 screen, world (0,0) maps to (400,240).
		Vector3 v = Camera.main.WorldToViewportPoint(world);
		return new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
	}

	/// <summary>Presses and releases the mouse there, running frames for 0.1 s after each.</summary>
	public static void Tap(Vector3 world, Action<float> run)
	{
		// run is the caller's frame runner, so frames run during the press and the release report
		// their output.
		Vector3 p = ToScreen(world);
		Host.Press(p.x, p.y);
		run(0.1f);
		Host.Release(p.x, p.y);
		run(0.1f);
	}
}

/// <summary>Reads the board from Main's stone matrix: a digit a stone's colour, '.' an empty cell.</summary>
public static class Board
{
	public static int[] Cells(Main main)
	{
		Stone[] stones = Scenes.Field<Stone[]>(main, "stoneMatrix");
		bool[] enabled = Scenes.Field<bool[]>(main, "stoneMatrixEnabled");
		// Row-major, 64 cells. A disabled cell gives -1; otherwise the stone sprite's frame number
		// stands for its colour.
		return Enumerable.Range(0, 64).Select(i => enabled[i] ? stones[i].sprite.frameNumber : -1).ToArray();
	}

	public static IEnumerable<string> Rows(Main main)
	{
		int[] cells = Cells(main);
		// Each row is 8 characters, with '.' for -1.
		return Enumerable.Range(0, 8).Select(y => string.Concat(cells.Skip(y * 8).Take(8).Select(c => c < 0 ? "." : c.ToString())));
	}
}
