using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the example's scenes and commands, as the player program does
static class Play {

	public static StringWriter log;

	// The scripts' static fields as they are before any of their code runs
	static readonly Dictionary<FieldInfo, object> first_state = typeof(GameManager).Assembly.GetTypes()
		.SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
		.Where(field => !field.IsLiteral && !field.IsInitOnly)
		.ToDictionary(field => field, field => field.GetValue(null));

	/// <summary>
	/// The 48 best-score keys, named the way GUIManager.SetHighScore names them.
	/// </summary>
	public static IEnumerable<string> HighScoreKeys =
		from mode in new[] { "CLASSIC", "PREDICTED", "ENDLESS" }
		from size in new[] { "07", "08", "09", "10" }
		from density in new[] { 5, 6, 7, 8 }
		select "HIGH_" + mode + "_" + size + "x" + density;

	// A start with only these PlayerPrefs saved
	public static void Start(params (string key, int value)[] prefs) {
		// Clears the prefs left over from the previous test.
		PlayerPrefs.DeleteAll();
		foreach ((string key, int value) in prefs) {
			PlayerPrefs.SetInt(key, value);
		}
		Restart();
	}

	// A start, then a click on PlayButton
	public static void StartGame(params (string key, int value)[] prefs) {
		Start(prefs);
		Do("click PlayButton");
	}

	// The next start of the program: the scripts' static state is new, the PlayerPrefs are kept
	public static void Restart() {
		// The managers are destroyed before the static fields are reset, because the reset drops
		// the only handle to them.
		if (GameManager.instance) Object.Destroy(GameManager.instance.gameObject);
		if (SFXManager.instance) Object.Destroy(SFXManager.instance.gameObject);
		foreach (KeyValuePair<FieldInfo, object> field in first_state) {
			field.Key.SetValue(null, field.Value);
		}
		log = new StringWriter();
		Console.SetError(log);
		// A fixed seed gives the same board on every run.
		UnityEngine.Random.InitState(1);
		Scenes.Register();
		SceneManager.LoadSceneAsync("Menu");
		Do("");
	}

	public static void Do(params string[] commands) {
		foreach (string command in commands) {
			// Command returns null when it accepts a command; any returned message fails the test.
			Assert.Null(Program.Command(command));
		}
	}

	public static void Swap(int column, int row, int to_column, int to_row) {
		Do("tap " + column + " " + row, "tap " + to_column + " " + to_row);
	}

	// Lays out the board from rows of values, the top one first and the last one at row 0, over 8s that never fuse
	public static void Board(params string[] rows) {
		foreach (((int column, int row), Tile tile) in Program.Cells()) {
			// rows[0] is the top row, so row 0 reads the last string. Rows past the list are
			// empty.
			string line = row < rows.Length ? rows[rows.Length - 1 - row] : "";
			// A '.' and any cell past the end of its string become 8.
			tile.tile_value = column < line.Length && line[column] != '.' ? line[column] - '0' : 8;
			// The sprite follows the value so the screen matches the board.
			tile.GetComponent<Image>().sprite = BoardManager.instance.sprites_array[tile.tile_value];
		}
	}

	public static int Value(int column, int row) {
		return Program.Cells()[(column, row)].tile_value;
	}

	public static bool Shows(string line) {
		return Program.Show().Split('\n').Contains(line);
	}

	// A line of three, then no line is left to make, and fourteen swaps spend the moves
	public static void RunOutOfMoves() {
		Board("..0", "00.");
		Swap(2, 1, 2, 0);
		for (int turn = 0; turn < 14; turn++) {
			// Swaps (2,0) and (3,0) back and forth, and each swap costs a move. The first fusion
			// leaves 14 moves, so these 14 swaps end the game at score 15, which is 1.5%.
			Swap(2 + turn % 2, 0, 3 - turn % 2, 0);
		}
	}
}
