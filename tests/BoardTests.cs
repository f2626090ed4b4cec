/*
 * Plays Main's match-three board through Play's helpers: each test enters a game from the title,
 * paints the 8x8 stone colours with Play.Board, taps or swaps cells, and advances time with
 * Play.Run. It then reads Main's private fields (counter, stoneOverlayNumber, barScale,
 * stoneMatrix) by reflection, beside the static score and level. Cells are numbered y * 8 + x, so
 * board triples, taps and the selection share one index. Main.score outlives a scene reload, so a
 * level's points carry into the next game.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests
{
	/// <summary>
	/// Moves left: a game starts at 15, and a scoring swap takes one while an undone swap takes
	/// none.
	/// </summary>
	static int Moves(Main main) { return Scenes.Field<int>(main, "counter"); }
	/// <summary>
	/// The selected cell as y * 8 + x, or -1 with nothing selected.
	/// </summary>
	static int Selection(Main main) { return Scenes.Field<int>(main, "stoneOverlayNumber"); }

	[Fact]
	public void StartBoardHasNoLineAndASwapThatMatchesScoresAndRefills()
	{
		Main main = Play.Game();
		int[] start = Board.Cells(main);
		Assert.False(Play.HasLine(start));
		Assert.Equal(15, Moves(main));

		// (x + 2y) % 7 rows; swapping (2,0) and (2,1) lines up three 5s on row 0.
		Play.Board(main, 0, 0, 5, 1, 0, 5, 2, 1, 5);
		Play.TapCell(2, 0);
		Assert.Equal(2, Selection(main));
		Play.TapCell(2, 1);
		Assert.Equal(-1, Selection(main));
		Play.Run(0.6f);
		Assert.Equal(10, Main.score);
		Assert.Equal(14, Moves(main));
		Assert.Equal("14", main.counterText.text);
		Assert.True(Play.Labelled("+10"));
		// After the refill no cell is empty (-1). The stone moved down to (2,1), cell 10, keeps
		// its pattern colour (2 + 0) % 7 = 2.
		Play.Run(3);
		int[] cells = Board.Cells(main);
		Assert.DoesNotContain(-1, cells);
		Assert.Equal(2, cells[8 + 2]);
		Assert.Equal(-1, Scenes.Field<int>(main, "freeStonesPos"));
	}

	[Fact]
	public void ASwapWithNoMatchIsUndoneAndMovesTheSelection()
	{
		Main main = Play.Game();
		Play.Board(main);
		int[] before = Board.Cells(main);
		// (3,3) has colour (3 + 6) % 7 = 2 and (4,3) has colour 3, so the swap forms no line. The
		// stones go back, no move is spent, and the second cell, 3 * 8 + 4 = 28, stays selected.
		Play.Swap(3, 3, 4, 3);
		Play.Run(1);
		Assert.Equal(before, Board.Cells(main));
		Assert.Equal(3 * 8 + 4, Selection(main));
		Assert.Equal(15, Moves(main));

		// The end of one row is no neighbour of the start of the next.
		Play.Board(main, 7, 0, 6, 1, 1, 6, 2, 1, 6, 0, 1, 1);
		// Moving the 6 from (7,0) to (0,1) would line up with the 6s at (1,1) and (2,1). Instead
		// the tap only selects cell 8 and nothing scores.
		Play.Swap(7, 0, 0, 1);
		Play.Run(1);
		Assert.Equal(8, Selection(main));
		Assert.Equal(0, Main.score);
	}

	[Fact]
	public void ACascadeScoresAgainWithTheComboLabel()
	{
		Main main = Play.Game();
		// Row 2 lines up 5s; the 6 above (0,2) then falls onto the 6s below it.
		Play.Board(main, 0, 1, 6, 0, 2, 5, 1, 2, 5, 2, 3, 5, 0, 4, 6);
		// After the swap row 2 reads 5,5,5 at x 0 to 2 and scores 10. The falling 6 then joins the
		// pattern's 6 at (0,3), (0 + 6) % 7, and the 6 set at (0,4), and the combo label comes
		// only with this second line.
		Play.Swap(2, 2, 2, 3);
		Play.Run(0.6f);
		Assert.Equal(10, Main.score);
		Assert.False(Play.Labelled("Combo x2"));
		Play.Run(3);
		Assert.Equal(20, Main.score);
		Assert.True(Play.Labelled("Combo x2"));
		Assert.Equal(14, Moves(main));
		Assert.Equal(64, Object.FindObjectsOfType(typeof(SpriteData)).Cast<SpriteData>().Count(s => s.transform.parent.name == "Stones" && s.Visible()));

		// Six separate lines of 4s (columns 0-2 and 4-6 of rows 0, 3 and 6) in one scan score each.
		Play.Board(main, Enumerable.Range(0, 18).SelectMany(i => new[] { i % 6 + i % 6 / 3, i / 6 * 3, 4 }).ToArray());
		Play.Set(main, "matrixRescan", true);
		Play.Run(0.1f);
		Assert.Equal(80, Main.score);
	}

	/// <summary>
	/// In the first case, swapping (2,0) with (2,1) gives row 0 four 5s, which score 20. In the
	/// second, swapping with (3,0) gives three 5s on row 0 and three down column 2 that share
	/// (2,0); the five stones score 50.
	/// </summary>
	[Theory]
	[InlineData(20, 2, 1, 0, 0, 5, 1, 0, 5, 3, 0, 5, 2, 1, 5)]
	[InlineData(50, 3, 0, 0, 0, 5, 1, 0, 5, 3, 0, 5, 2, 1, 5, 2, 2, 5)]
	public void LongerAndCrossingLinesScoreAsOneGroup(int points, int x, int y, params int[] cells)
	{
		Main main = Play.Game();
		Play.Board(main, cells);
		Play.Swap(2, 0, x, y);
		Play.Run(0.6f);
		Assert.Equal(points, Main.score);
	}

	[Theory]
	[InlineData(1, 26, 25)]
	[InlineData(2, 16, 17)]
	[InlineData(3, 19, 11, 3)]
	[InlineData(4, 3, 11, 19)]
	[InlineData(5, 52, 51, 53)]
	[InlineData(6, 29, 21, 37)]
	[InlineData(0, 8, 7)]
	[InlineData(0, 7, 8, 9)]
	public void CheckMatchNamesTheLineThroughACellAndNeverWraps(int code, int pos, params int[] same)
	{
		Main main = Play.Game();
		Play.Board(main);
		Stone[] stones = Scenes.Field<Stone[]>(main, "stoneMatrix");
		foreach (int cell in same.Concat(new[] { pos })) stones[cell].sprite.frameNumber = 6;
		// With pos and the named cells set to 6, CheckMatch returns 1 when pos ends a row line on
		// the right (26 = (2,3) with 25 and the pattern's 6 at (0,3)) and 2 when pos ends one on
		// the left. It returns 3 or 4 when pos is the last or first row of a column line, and 5 or
		// 6 when pos is the middle of a row or column line. It returns 0 when cells 7 and 8 could
		// only join across a row end.
		Assert.Equal(code, (int)Play.Call(main, "CheckMatch", pos));
	}

	/// <summary>The last move of a level: a match with one move left.</summary>
	static void LastMove(Main main)
	{
		Play.Set(main, "counter", 1);
		Play.Board(main, 0, 0, 5, 1, 0, 5, 2, 1, 5);
		Play.Swap(2, 0, 2, 1);
	}

	[Theory]
	[InlineData(0.1f, 300)]
	[InlineData(0.5f, 200)]
	[InlineData(0.8f, 100)]
	[InlineData(0.95f, 0)]
	public void ALevelEndsWithATimeBonusAndTheNextHasOneMoreMove(float timeUsed, int bonus)
	{
		Main main = Play.Game();
		// barScale is the share of the time bar used up. The cases show 0.1 earning 300, 0.5
		// earning 200, 0.8 earning 100 and 0.95 earning nothing.
		Play.Set(main, "barScale", timeUsed);
		LastMove(main);
		Play.Run(7);
		Assert.Equal(new[] { (10 + bonus).ToString(), (10 + bonus) + " points", "1Df" }, HeyzapLib.scores.Single());
		Assert.Equal(0, Map.level);
		Assert.Equal(1, Main.level);
		Assert.Equal("game", Application.loadedLevelName);
		// The reload made a new Main, so it is fetched again: it has one more move, shows level 2
		// and keeps the score.
		main = Play.Main;
		Play.Run(0.1f);
		Assert.Equal(16, Moves(main));
		Assert.Equal("2", main.levelText.text);
		Assert.Equal(10 + bonus, Main.score);
	}

	[Fact]
	public void DemoModeEndsTheGameAtLevelTwo()
	{
		Main main = Play.Game();
		main.demoMode = true;
		Main.level = 2;
		LastMove(main);
		Play.Run(12);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(2, Main.level);
		Assert.Single(HeyzapLib.scores);
	}

	[Fact]
	public void TheBarDrainsWarnsAndAtTheEndGameOverShowsAnAdAndGoesToTheMenu()
	{
		Main main = Play.Game();
		// Finishing the title's interstitial makes Default count as loaded again, as the
		// ChartBoost test shows, before the game-over ad.
		ChartBoostAndroidManager.didFinishInterstitial("Default");
		float used = Scenes.Field<float>(main, "barScale");
		Play.Run(1);
		Assert.Equal(used + 0.011f, Scenes.Field<float>(main, "barScale"), 3);
		Assert.False(main.gameoverWarning);
		Play.Set(main, "barScale", 0.95f);
		Play.Run(0.1f);
		Assert.True(main.gameoverWarning);
		Assert.True(main.audio.isPlaying);
		Material bar = GameObject.FindWithTag("Bar").transform.renderer.sharedMaterial;
		float red = bar.color.r;
		Play.Run(0.2f);
		Assert.NotEqual(red, bar.color.r);
		// The one star was spent on start, so no continue alert appears. At the end one score is
		// sent, a second ad is shown and the menu loads.
		Play.Run(5);
		Assert.Null(EtceteraAndroid.alertButtons);
		Play.Run(10);
		Assert.Single(HeyzapLib.scores);
		Assert.Equal(2, ChartBoostAndroid.shown.Count);
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Theory]
	[InlineData("Yes", 0, true)]
	[InlineData("No", 5, false)]
	public void AtTheEndFiveStarsOfferToContinue(string answer, int starsLeft, bool goesOn)
	{
		// Six stars become five after start. Yes spends all five, resets the bar and stays without
		// submitting a score; No keeps them and ends with one score.
		Main main = Play.Game(stars: 6);
		Play.Set(main, "barScale", 0.999f);
		Play.Run(1);
		Assert.Equal("Time Over", EtceteraAndroid.alertTitle);
		Assert.Equal(new[] { "Yes", "No" }, EtceteraAndroid.alertButtons);
		EtceteraAndroidManager.alertButtonClicked(answer);
		Play.Run(8);
		Assert.Equal(starsLeft, Collector.Get());
		Assert.Equal(goesOn, Application.loadedLevelName == "game");
		Assert.Equal(goesOn, Scenes.Field<float>(main, "barScale") < 0.1f);
		Assert.Equal(goesOn ? 0 : 1, HeyzapLib.scores.Count);
	}

	[Fact]
	public void ResetCostsTimeAndRerollsEveryCellWithNoLine()
	{
		Main main = Play.Game();
		int[] before = Board.Cells(main);
		float used = Scenes.Field<float>(main, "barScale");
		Play.Tap("reset");
		Play.Run(1);
		int[] after = Board.Cells(main);
		Assert.NotEqual(before, after);
		Assert.False(Play.HasLine(after));
		// The check allows 1.2 s of normal drain, about 0.013, so the reset itself must add over
		// 0.01.
		Assert.True(Scenes.Field<float>(main, "barScale") - used > 0.011f * 1.2f + 0.01f);
	}

	[Fact]
	public void PauseFreezesTimeUntilResumeAndExitGoesToTheMenu()
	{
		Main main = Play.Game();
		Play.Tap("pause");
		Assert.Equal(0, Time.timeScale);
		Assert.True(main.pauseControl.activeSelf);
		Assert.False(main.bottomButtons.activeSelf);
		float used = Scenes.Field<float>(main, "barScale");
		Play.Run(2);
		Assert.Equal(used, Scenes.Field<float>(main, "barScale"));
		Play.Tap("resume");
		Assert.Equal(1, Time.timeScale);
		Assert.False(main.pauseControl.activeSelf);
		Assert.True(main.bottomButtons.activeSelf);
		Play.Run(1);
		Assert.True(Scenes.Field<float>(main, "barScale") > used);
		Play.Tap("pause");
		Play.Tap("exit");
		Assert.Equal(1, Time.timeScale);
		Play.Run(2);
		Assert.Equal("menu", Application.loadedLevelName);
	}
}
