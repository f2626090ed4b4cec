// Stand-in for the Heyzap social plug-in (HeyzapLib): no service; every request is remembered.
using System.Collections.Generic;

public static class HeyzapLib
{
	public static bool loaded;
	public static int checkinPrompts, leaderboardsShown;
	/// <summary>Each submission as score, display score and leaderboard id.</summary>
	public static readonly List<string[]> scores = new List<string[]>();

	public static void load(bool showCheckin) { loaded = true; }
	public static void promptCheckin() { checkinPrompts++; }
	public static void showLeaderboards() { leaderboardsShown++; }
	public static void submitScore(string score, string displayScore, string leaderboardId) { scores.Add(new[] { score, displayScore, leaderboardId }); }

	internal static void Reset() { loaded = false; checkinPrompts = leaderboardsShown = 0; scores.Clear(); }
}
