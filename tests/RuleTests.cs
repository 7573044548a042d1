/*
 * Checks single game rules by laying out small boards with Play.Board and swapping tiles, then
 * reading the tile values, GUIManager's score and move counter, the screen and the log. Every test
 * starts a fresh game, so the moves always start at 15.
 */
using System.Linq;
using Xunit;

// The rules the jobs rest on, related cases grouped
public class RuleTests {

	/// <summary>
	/// For lengths 3, 4 and 5, row 0 holds length-1 2s and one 2 sits above the last of them. The
	/// fused 3 stays at the swapped cell, and the middle cell takes an 8 from above. The moves
	/// become 14, 15 or 16: a line of three costs the move, four is free and five gains one.
	/// </summary>
	[Fact]
	public void The_largest_line_sets_the_moves_and_fuses_into_the_next_value_at_the_swapped_tile() {
		int[] moves_after = { 14, 15, 16 };
		for (int length = 3; length <= 5; length++) {
			Play.StartGame();
			Play.Board(new string('.', length - 1) + "2", new string('2', length - 1));
			Play.Swap(length - 1, 1, length - 1, 0);
			Assert.Equal(3, Play.Value(length - 1, 0));
			Assert.Equal(8, Play.Value((length - 1) / 2, 0));
			Assert.Equal(moves_after[length - 3], GUIManager.instance.MoveCounter);
		}
	}

	/// <summary>
	/// The tiles swap there and back, so Swap is logged twice, the moves stay at 15 and
	/// MovesDoneText stays empty.
	/// </summary>
	[Fact]
	public void A_swap_that_makes_no_line_goes_back_and_costs_nothing() {
		Play.StartGame();
		Play.Board("01");
		Play.Swap(0, 0, 1, 0);
		Assert.Equal(0, Play.Value(0, 0));
		Assert.Equal(1, Play.Value(1, 0));
		Assert.Equal(15, GUIManager.instance.MoveCounter);
		Assert.Equal(2, Play.log.ToString().Split('\n').Count(line => line == "Sound: Swap"));
		Assert.True(Play.Shows("MovesDoneText: "));
	}

	/// <summary>
	/// The first pair taps two equal 0s, the second pair taps a cell three columns away, and (8,0)
	/// and (0,8) lie off the eight-by-eight board. None of them swaps, so the score stays 0. A tap
	/// followed by a drag onto the cell below then swaps like two taps.
	/// </summary>
	[Fact]
	public void Second_taps_on_the_same_value_far_away_or_off_the_board_do_nothing_and_a_drag_swaps() {
		Play.StartGame();
		Play.Board("..0", "00.");
		Play.Swap(0, 0, 1, 0);
		Play.Swap(0, 0, 3, 0);
		Play.Do("tap 8 0", "tap 0 8");
		Assert.DoesNotContain("RedSquare", Program.Show());
		Assert.Equal(8, Play.Value(2, 0));
		Assert.Equal(0, GUIManager.instance.Score);

		Play.Do("tap 2 1", "drag 2 0");
		Assert.Equal(1, Play.Value(2, 0));
		Assert.Equal(1, GUIManager.instance.Score);
	}

	/// <summary>
	/// A line of 6s, the default top density, doesn't fuse, so the swap goes back and the score
	/// stays 0.
	/// </summary>
	[Fact]
	public void Tiles_at_the_top_density_never_fuse() {
		Play.StartGame();
		Play.Board("..6", "66.");
		Play.Swap(2, 1, 2, 0);
		Assert.Equal(8, Play.Value(2, 0));
		Assert.Equal(6, Play.Value(2, 1));
		Assert.Equal(0, GUIManager.instance.Score);
	}

	/// <summary>
	/// After the first fusion, the 1s in row 5 can still be completed by moving (7,5) into (6,5).
	/// Only after that swap is no line left.
	/// </summary>
	[Fact]
	public void No_moves_shows_only_when_no_swap_can_make_a_line() {
		Play.StartGame();
		Play.Board("....11.1", ".", ".", ".", "..0", "00.");
		Play.Swap(2, 1, 2, 0);
		Assert.False(Play.Shows("NoMovesMessage: "));
		Play.Swap(7, 5, 6, 5);
		Assert.True(Play.Shows("NoMovesMessage: "));
	}

	/// <summary>
	/// The message shows, yet swapping the 6 down completes the row of 6s at columns 1 to 6, which
	/// is fused away. The 7 goes back to (6,0).
	/// </summary>
	[Fact]
	public void In_endless_mode_a_no_moves_swap_that_makes_the_bottom_row_fuses_it_away() {
		Play.StartGame(("SETTING_GAME_MODE", 2));
		Play.Board("...0", ".", "...0", "...0", "......6", "86666678");
		Play.Swap(3, 5, 3, 4);
		Assert.True(Play.Shows("NoMovesMessage: "));
		Play.Swap(6, 1, 6, 0);
		Assert.All(Enumerable.Range(1, 5), column => Assert.Equal(8, Play.Value(column, 0)));
		Assert.Equal(7, Play.Value(6, 0));
	}

	/// <summary>
	/// A 15 beats the saved 5 and is stored under the endless 10x5 key only. A 15 against the saved
	/// 500 shows the old best of 50% and leaves the key unchanged.
	/// </summary>
	[Fact]
	public void The_best_score_is_kept_for_the_mode_size_and_density_and_only_a_higher_one_is_new() {
		Play.StartGame(("SETTING_GAME_MODE", 2), ("SETTING_BOARD_TILES", 10), ("SETTING_LAST_DENSITY", 5), ("HIGH_ENDLESS_10x5", 5));
		Play.RunOutOfMoves();
		Assert.True(Play.Shows("HighScoreText: New Best: 1.5%"));
		Assert.Equal(15, UnityEngine.PlayerPrefs.GetInt("HIGH_ENDLESS_10x5"));
		Assert.Equal(1, Play.HighScoreKeys.Count(key => UnityEngine.PlayerPrefs.GetInt(key) != 0));

		Play.StartGame(("SETTING_GAME_MODE", 1), ("SETTING_BOARD_TILES", 7), ("SETTING_LAST_DENSITY", 8), ("HIGH_PREDICTED_07x8", 500));
		Play.RunOutOfMoves();
		Assert.True(Play.Shows("HighScoreText: Best: 50%"));
		Assert.Equal(500, UnityEngine.PlayerPrefs.GetInt("HIGH_PREDICTED_07x8"));
	}

	[Fact]
	public void Slider_to_db_is_silence_at_0_and_full_volume_at_100() {
		Assert.Equal(-80f, SettingsSliders.slider_to_db(0));
		Assert.Equal(0f, SettingsSliders.slider_to_db(100));
	}

	/// <summary>
	/// Command returns an error for a button that can't be clicked. BackButton fails on page 1 and
	/// FwdButton fails on page 5. Going back to page 4 makes FwdButton clickable again, because the
	/// line has no "can't be clicked".
	/// </summary>
	[Fact]
	public void The_rules_pages_stop_at_both_ends() {
		Play.Start();
		Play.Do("click RulesButton");
		Assert.NotNull(Program.Command("click BackButton"));
		Play.Do("click FwdButton", "click FwdButton", "click FwdButton", "click FwdButton");
		Assert.True(Play.Shows("RulesPage5: 5"));
		Assert.NotNull(Program.Command("click FwdButton"));
		Play.Do("click BackButton");
		Assert.True(Play.Shows("RulesPage4: 4"));
		Assert.True(Play.Shows("[FwdButton]"));
	}
}
