/*
 * Plays the game through Play, which resets the scripts' static state and the PlayerPrefs, and
 * through Program.Command, which runs frames until nothing is pending. Each test then checks the
 * lines Program.Show prints, the PlayerPrefs, GameParameters, or the log the stubs write to
 * standard error. Every test begins with Play.Start or Play.StartGame, so no scene or setting
 * carries over from another test. Random.InitState(1) and the fixed frame step make each board
 * repeat from run to run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// One test a job the game offers, played through the example's scenes and commands
public class JobTests {

	/// <summary>
	/// The first start has no saved PlayerPrefs, so it sees the defaults the game writes, and the
	/// resolution line from the screen stub's fixed 1080 x 1920 at 60Hz. The second start saves
	/// FUSION_SPEED 80, which the game turns into waits of 0.3 before a pop and 0.15 after it. The
	/// stored best comes back unchanged.
	/// </summary>
	[Fact]
	public void Start_stores_the_version_and_defaults_and_reads_saved_settings_back() {
		Play.Start();
		Assert.Equal(1, PlayerPrefs.GetInt("GAME_MAJOR_VERSION"));
		Assert.True(PlayerPrefs.HasKey("GAME_MINOR_VERSION"));
		Assert.Equal(40, PlayerPrefs.GetInt("FUSION_SPEED"));
		Assert.Equal(8, PlayerPrefs.GetInt("SETTING_BOARD_TILES"));
		Assert.All(Play.HighScoreKeys, key => Assert.True(PlayerPrefs.HasKey(key)));
		Assert.True(Play.Shows("VersionText: V1.00"));
		Assert.True(Play.Shows("ResolutionText: 1080 x 1920 @ 60Hz : 1080x1920"));

		Play.Start(("FUSION_SPEED", 80), ("HIGH_CLASSIC_09x7", 42));
		Assert.Equal(0.3f, GameParameters.WAIT_BEFORE_POP, 3);
		Assert.Equal(0.15f, GameParameters.WAIT_AFTER_POP, 3);
		Assert.Equal(42, GameParameters.HIGH_CLASSIC_09x7);
	}

	/// <summary>
	/// Turning ToggleEndless on sets the mode to 2 and turns ToggleClassic off. Restart keeps the
	/// PlayerPrefs, so the next Menu opens with Endless on.
	/// </summary>
	[Fact]
	public void A_game_mode_toggle_sets_the_mode_and_the_next_start_keeps_it() {
		Play.Start();
		Assert.True(Play.Shows("ToggleClassic (on)"));
		Play.Do("toggle ToggleEndless");
		Assert.Equal(2, GameParameters.SETTING_GAME_MODE);
		Assert.Equal(2, PlayerPrefs.GetInt("SETTING_GAME_MODE"));
		Assert.True(Play.Shows("ToggleClassic (off)"));

		Play.Restart();
		Assert.True(Play.Shows("ToggleEndless (on)"));
		Assert.True(Play.Shows("ToggleClassic (off)"));
	}

	/// <summary>
	/// A tour of every scene must leave the same single GameManager and SFXManager.
	/// SceneManager.Activate destroys each object not kept across loads, so another copy would show
	/// up in FindObjectsOfType.
	/// </summary>
	[Fact]
	public void Menu_buttons_open_the_scenes_back_returns_and_exit_saves_and_quits() {
		Play.Start();
		GameManager game_manager = GameManager.instance;
		SFXManager sfx_manager = SFXManager.instance;
		Play.Do("click PlayButton");
		Assert.Equal("Game", Scenes.current);
		// In the Game scene, MenuButton is only reached through the dialog that Escape opens.
		Play.Do("key Escape", "click MenuButton");
		Play.Do("click SettingsButton");
		Assert.Equal("Settings", Scenes.current);
		Play.Do("key Escape", "click RulesButton");
		Assert.Equal("Rules", Scenes.current);
		Play.Do("click MenuButton", "click HighScoresButton");
		Assert.Equal("HighScores", Scenes.current);
		Play.Do("click BackButton");
		Assert.Equal("Menu", Scenes.current);
		Assert.Same(game_manager, Object.FindObjectsOfType<GameManager>().Single());
		Assert.Same(sfx_manager, Object.FindObjectsOfType<SFXManager>().Single());

		bool quit = false;
		Action on_quit = () => quit = true;
		Application.quitting += on_quit;
		// Deleting the file first proves that ExitButton writes it anew through Application.Quit.
		// The handler is removed afterwards so that later quits don't call it.
		File.Delete("PlayerPrefs.txt");
		Play.Do("click ExitButton");
		Application.quitting -= on_quit;
		Assert.True(quit);
		Assert.Contains("GAME_MAJOR_VERSION=1", File.ReadAllLines("PlayerPrefs.txt"));
	}

	/// <summary>
	/// A slide changes GameParameters and the mixer at once, but PlayerPrefs only when BackButton
	/// is clicked: FALL_SPEED still reads 20 until then. An effects volume of 0 gives -80 on the
	/// mixer, and a music volume of 100 gives 0. A fall speed of 100 later shows as an animator
	/// speed of 3 on every tile.
	/// </summary>
	[Fact]
	public void Settings_sliders_set_speeds_and_volumes_and_the_way_back_stores_them() {
		Play.Start(("FALL_SPEED", 20));
		Play.Do("click SettingsButton");
		Assert.True(Play.Shows("FallSpeedSlider = 20"));
		Play.Do("slide FusionSpeedSlider 80", "slide FallSpeedSlider 100", "slide EffectsVolumeSlider 0", "slide MusicVolumeSlider 100");
		Assert.Equal(0.3f, GameParameters.WAIT_BEFORE_POP, 3);
		Assert.Equal(0.15f, GameParameters.WAIT_AFTER_POP, 3);
		Assert.Contains("Mixer: sfxVol = -80", Play.log.ToString());
		Assert.Contains("Mixer: musicVol = 0", Play.log.ToString());
		Assert.Equal(20, PlayerPrefs.GetInt("FALL_SPEED"));

		Play.Do("click BackButton");
		Assert.Equal(80, PlayerPrefs.GetInt("FUSION_SPEED"));
		Assert.Equal(100, PlayerPrefs.GetInt("FALL_SPEED"));
		Assert.Equal(0, PlayerPrefs.GetInt("EFFECTS_VOLUME"));
		Assert.Equal(100, PlayerPrefs.GetInt("MUSIC_VOLUME"));
		Play.Do("click PlayButton");
		Assert.All(Program.Cells().Values, tile => Assert.Equal(3f, tile.animator.speed));
	}

	/// <summary>
	/// Shows matches whole lines, so the False asserts prove that only one page text is active at a
	/// time.
	/// </summary>
	[Fact]
	public void Rules_open_on_the_first_page_and_move_one_page_at_a_time() {
		Play.Start();
		Play.Do("click RulesButton");
		Assert.True(Play.Shows("RulesPage1: 1"));
		Play.Do("click FwdButton");
		Assert.True(Play.Shows("RulesPage2: 2"));
		Assert.False(Play.Shows("RulesPage1: 1"));
		Play.Do("click BackButton");
		Assert.True(Play.Shows("RulesPage1: 1"));
		Assert.False(Play.Shows("RulesPage2: 2"));
	}

	/// <summary>
	/// The ResetButton zeroes all 48 keys of HighScoreKeys (3 modes, 4 sizes, 4 densities), the
	/// endless 10x8 key included.
	/// </summary>
	[Fact]
	public void High_scores_show_the_classic_bests_as_efficiency_and_reset_sets_all_to_zero() {
		Play.Start(("HIGH_CLASSIC_08x6", 455), ("HIGH_ENDLESS_10x8", 7));
		Play.Do("click HighScoresButton");
		Assert.True(Play.Shows("Classic08x6: 45.5%"));
		Assert.True(Play.Shows("Classic07x5: 0%"));
		Play.Do("click ResetButton");
		Assert.True(Play.Shows("Classic08x6: 0%"));
		Assert.All(Play.HighScoreKeys, key => Assert.Equal(0, PlayerPrefs.GetInt(key)));
	}

	/// <summary>
	/// Cells finds 16 rows of 8 tiles, of which the loop checks the lower 8 rows for values 0 to 3
	/// with no run of three.
	/// </summary>
	[Fact]
	public void A_tap_selects_and_a_swap_that_makes_a_line_fuses_it_into_the_next_value() {
		Play.StartGame();
		var cells = Program.Cells();
		Assert.Contains("FrameBottom", Program.Show());
		Assert.Equal(8 * 16, cells.Count);
		Func<int, int, int> value = (column, row) => cells[(column, row)].tile_value;
		for (int column = 0; column < 8; column++) {
			for (int row = 0; row < 8; row++) {
				Assert.InRange(value(column, row), 0, 3);
				Assert.False(row > 1 && value(column, row) == value(column, row - 1) && value(column, row) == value(column, row - 2));
				Assert.False(column > 1 && value(column, row) == value(column - 1, row) && value(column, row) == value(column - 2, row));
			}
		}

		// This lays 0s at (0,0), (1,0) and (2,1), with 8 everywhere else. Moving (2,1) down to
		// (2,0) makes a row of three 0s, which becomes a 1 at the swapped cell, while (0,0) is
		// filled by the 8s above. The score of 1 shows as 0.1%, and the moves go from 15 to 14.
		Play.Board("..0", "00.");
		Play.Do("tap 2 1");
		Assert.Contains("RedSquare", Program.Show());
		Play.Do("tap 2 1");
		Assert.DoesNotContain("RedSquare", Program.Show());
		Play.Swap(2, 1, 2, 0);
		Assert.Equal(1, Play.Value(2, 0));
		Assert.Equal(8, Play.Value(0, 0));
		Assert.True(Play.Shows("MovesDoneText: 1"));
		Assert.True(Play.Shows("EfficiencyText: 0.1%"));
		Assert.True(Play.Shows("MoveCounterText: 14"));

		// Fused tiles make new lines while a column, then a row, is empty up to its last two cells
		Play.StartGame();
		Play.Board("222", "000", "222", "000...1", "222...1", "000.00.0");
		// The 0 swapped into (6,0) completes the 0s at columns 4 to 6. The assert expects a 2
		// there, one value past the 1 that this line alone would give.
		Play.Swap(6, 0, 7, 0);
		Assert.Equal(2, Play.Value(6, 0));
		Play.StartGame();
		Play.Board("....11.0", "......0", "......0", "020202", "020202", "020202");
		Play.Swap(6, 5, 7, 5);
		Assert.Equal(2, Play.Value(6, 3));
	}

	/// <summary>
	/// Once the first fusion leaves no line to make, a swap of (2,0) and (3,0) still goes through.
	/// The 1 lands at (3,0), the score reaches 2 and the moves drop from 14 to 13.
	/// </summary>
	[Fact]
	public void With_no_line_left_to_make_the_message_shows_and_any_swap_costs_a_move() {
		Play.StartGame();
		Play.Board("..0", "00.");
		Play.Swap(2, 1, 2, 0);
		Assert.True(Play.Shows("NoMovesMessage: "));
		Play.Swap(2, 0, 3, 0);
		Assert.Equal(1, Play.Value(3, 0));
		Assert.Equal(2, GUIManager.instance.Score);
		Assert.Equal(13, GUIManager.instance.MoveCounter);
	}

	/// <summary>
	/// One line and fourteen swaps score 15, shown as 1.5%, and spend all 15 moves. The default
	/// mode, the size of 8 and the density of 6 pick the key HIGH_CLASSIC_08x6. Once the game has
	/// ended, a tap selects nothing and Escape opens no dialog.
	/// </summary>
	[Fact]
	public void When_the_moves_run_out_the_game_ends_and_stores_the_best_score() {
		Play.StartGame();
		Play.RunOutOfMoves();
		Assert.True(Play.Shows("YourScoreText: 1.5% efficiency"));
		Assert.True(Play.Shows("HighScoreText: New Best: 1.5%"));
		Assert.Equal(15, PlayerPrefs.GetInt("HIGH_CLASSIC_08x6"));
		Play.Do("tap 2 0", "key Escape");
		Assert.DoesNotContain("RedSquare", Program.Show());
		Assert.False(Play.Shows("[ResumeButton]"));
	}

	/// <summary>
	/// Show groups equal image names, so "RedLine x8" means eight red-line images. After the swap,
	/// a ninth row of tiles becomes visible above the board. Its row-8 line starts with 8s because
	/// Board sets every unlisted cell to 8.
	/// </summary>
	[Fact]
	public void Predicted_mode_shows_a_red_line_and_the_next_row_above_the_board() {
		Play.StartGame(("SETTING_GAME_MODE", 1));
		Assert.Contains("RedLine x8", Program.Show());
		Play.Board("..0", "00.");
		Play.Swap(2, 1, 2, 0);
		Assert.Equal(8 * 9, Program.Cells().Count(cell => cell.Value.GetComponent<CanvasRenderer>().GetAlpha() > 0));
		Assert.StartsWith(" 8 | 8 8 8", Program.Show().Split('\n').First(line => line.StartsWith(" 8 |")));
	}

	/// <summary>
	/// The Infinity mark follows the default top density of 6. The swap lines up three 5s in column
	/// 6, and the row of 6s at columns 1 to 6 of row 0 is then fused away, so the assert expects
	/// all eight cells of row 0 to read 8.
	/// </summary>
	[Fact]
	public void Endless_mode_shows_its_mark_and_fuses_away_a_bottom_row_of_top_density_tiles() {
		Play.StartGame(("SETTING_GAME_MODE", 2));
		string screen = Program.Show();
		Assert.Contains("Infinity6", screen);
		Assert.DoesNotContain("Infinity5", screen);
		Assert.DoesNotContain("Infinity7", screen);
		Play.Board(".......5", "......5.", "86666658");
		Play.Swap(7, 2, 6, 2);
		Assert.All(Enumerable.Range(0, 8), column => Assert.Equal(8, Play.Value(column, 0)));
	}

	/// <summary>
	/// A top density of 7 keeps the arrow and tile images up to 7 and hides those for 8.
	/// </summary>
	[Fact]
	public void The_left_pane_hides_the_arrows_and_tiles_above_the_top_density() {
		Play.StartGame(("SETTING_LAST_DENSITY", 7));
		string screen = Program.Show();
		Assert.Contains("ArrowDown7", screen);
		Assert.Contains("TileUI7", screen);
		Assert.DoesNotContain("ArrowDown8", screen);
		Assert.DoesNotContain("TileUI8", screen);
	}

	/// <summary>
	/// While the dialog is open, a tap on the board selects nothing. Escape closes the dialog as
	/// ResumeButton does.
	/// </summary>
	[Fact]
	public void Escape_in_game_opens_and_closes_the_menu_dialog_which_holds_the_board() {
		Play.Start();
		Play.Do("click PlayButton", "key Escape");
		Assert.True(Play.Shows("[ResumeButton]"));
		Play.Do("tap 0 0");
		Assert.DoesNotContain("RedSquare", Program.Show());
		Play.Do("key Escape");
		Assert.False(Play.Shows("[ResumeButton]"));
		Play.Do("key Escape", "click ResumeButton");
		Assert.False(Play.Shows("[ResumeButton]"));
		Play.Do("key Escape", "click MenuButton");
		Assert.Equal("Menu", Scenes.current);
	}

	/// <summary>
	/// The mixer takes the saved volumes at start: 100 gives 0, and 0 gives -80. A tap, a swap, a
	/// line and its fusion log exactly these four sounds in this order.
	/// </summary>
	[Fact]
	public void Sounds_play_through_the_sfx_manager_and_the_mixer_follows_the_settings_from_start() {
		Play.Start(("EFFECTS_VOLUME", 100), ("MUSIC_VOLUME", 0));
		Assert.Contains("Mixer: sfxVol = 0", Play.log.ToString());
		Assert.Contains("Mixer: musicVol = -80", Play.log.ToString());
		Play.Do("click PlayButton");
		Play.Board("..0", "00.00");
		Play.Swap(2, 1, 2, 0);
		string[] sounds = Play.log.ToString().Split('\n').Where(line => line.StartsWith("Sound: ")).ToArray();
		Assert.Equal(new[] { "Sound: Select", "Sound: Swap", "Sound: Exturn", "Sound: Fuse" }, sounds);
	}
}
