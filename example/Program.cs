// The Unity player's part for the game's scripts: loads the Menu, then reads commands from standard input,
// one a line, feeds them to the scripts, runs frames until nothing is pending and prints the screen.
//   tap C R, drag C R   a pointer down, or a drag, at the centre of the board's cell in column C, row R
//   click NAME          a click on a button
//   toggle NAME         turns a toggle on
//   slide NAME VALUE    moves a slider
//   key Escape          the key is down for one frame
// The end of input closes the window (Application.Quit, which saves the PlayerPrefs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {

	static bool quit;

	public static void Main() {
		Scenes.Register();
		Application.quitting += () => quit = true;
		SceneManager.LoadSceneAsync("Menu");
		Command("");
		Console.Write(Show());
		string line;
		while (!quit && (line = Console.ReadLine()) != null) {
			string answer = Command(line);
			if (answer != null) Console.WriteLine(answer);
			if (!quit) Console.Write(Show());
		}
		if (!quit) Application.Quit();
	}

	// Feeds one command to the scripts, then runs frames until no coroutine or delayed Destroy is pending.
	// Returns what went wrong, or null.
	public static string Command(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string answer = words.Length == 0 ? null : Feed(words);
		do {
			Engine.Frame();
		} while (Engine.busy);
		return answer;
	}

	static string Feed(string[] words) {
		string name = words.Length > 1 ? words[1] : null;
		switch (words[0] + " " + words.Length) {
			case "tap 3":
			case "drag 3":
				// The board is the scene's pointer down and drag handler
				BoardManager board = Object.FindObjectsOfType<BoardManager>().FirstOrDefault();
				if (board == null) return "no board to " + words[0];
				if (!int.TryParse(words[1], out int column) || !int.TryParse(words[2], out int row)) break;
				Vector3 corner = Cells()[(0, 0)].transform.localPosition;
				Vector3 point = board.transform.TransformPoint(corner.x + board.tile_size * (column + 0.5f), corner.y + board.tile_size * (row + 0.5f), 0);
				PointerEventData pointer = new PointerEventData { position = new Vector2(point.x, point.y) };
				if (words[0] == "tap") board.OnPointerDown(pointer);
				else board.OnDrag(pointer);
				return null;
			case "click 2":
				Button button = Active<Button>(name);
				if (button == null || !button.interactable) return "no button " + name + " to click";
				button.onClick.Invoke();
				return null;
			case "toggle 2":
				Toggle toggle = Active<Toggle>(name);
				if (toggle == null) return "no toggle " + name;
				toggle.isOn = true;
				return null;
			case "slide 3":
				Slider slider = Active<Slider>(name);
				if (slider == null) return "no slider " + name;
				if (!float.TryParse(words[2], out float value)) break;
				slider.value = value;
				return null;
			case "key 2":
				if (!Enum.TryParse(name, out KeyCode key)) return "no key " + name;
				Engine.PressKey(key);
				return null;
		}
		return "unknown command: " + string.Join(" ", words);
	}

	static T Active<T>(string name) where T : Component {
		return Object.FindObjectsOfType<T>().FirstOrDefault(component => component.name == name);
	}

	// The board's tiles by column and row, counted from the lower left a tile_size apart, as the board lays them out
	public static Dictionary<(int column, int row), Tile> Cells() {
		Tile[] tiles = Object.FindObjectsOfType<Tile>();
		if (tiles.Length == 0) return new Dictionary<(int, int), Tile>();
		float left = tiles.Min(tile => tile.transform.localPosition.x), bottom = tiles.Min(tile => tile.transform.localPosition.y);
		int size = BoardManager.instance.tile_size;
		return tiles.ToDictionary(tile => ((int)MathF.Round((tile.transform.localPosition.x - left) / size), (int)MathF.Round((tile.transform.localPosition.y - bottom) / size)));
	}

	// The scene's name, its active texts, buttons, toggles, sliders and other images, and the board's visible tiles
	public static string Show() {
		StringBuilder screen = new StringBuilder("== " + Scenes.current + " ==\n");
		foreach (Text text in Object.FindObjectsOfType<Text>()) {
			screen.AppendLine(text.name + ": " + text.text);
		}
		foreach (Button button in Object.FindObjectsOfType<Button>()) {
			screen.AppendLine("[" + button.name + "]" + (button.interactable ? "" : " can't be clicked"));
		}
		foreach (Toggle toggle in Object.FindObjectsOfType<Toggle>()) {
			screen.AppendLine(toggle.name + (toggle.isOn ? " (on)" : " (off)"));
		}
		foreach (Slider slider in Object.FindObjectsOfType<Slider>()) {
			screen.AppendLine(slider.name + " = " + slider.value);
		}
		IEnumerable<string> images = Object.FindObjectsOfType<Image>().Where(image => image.GetComponent<Tile>() == null)
			.GroupBy(image => image.name).Select(same => same.Count() > 1 ? same.Key + " x" + same.Count() : same.Key);
		if (images.Any()) screen.AppendLine("Images: " + string.Join(", ", images));

		Dictionary<(int column, int row), Tile> visible = Cells().Where(cell => cell.Value.GetComponent<CanvasRenderer>().GetAlpha() > 0)
			.ToDictionary(cell => cell.Key, cell => cell.Value);
		if (visible.Count > 0) {
			int columns = visible.Keys.Max(cell => cell.column) + 1;
			for (int row = visible.Keys.Max(cell => cell.row); row >= 0; row--) {
				screen.Append(row.ToString().PadLeft(2) + " |");
				for (int column = 0; column < columns; column++) {
					screen.Append(" " + (visible.TryGetValue((column, row), out Tile tile) ? tile.GetComponent<Image>().sprite.name : "."));
				}
				screen.AppendLine();
			}
			screen.AppendLine("    " + string.Concat(Enumerable.Range(0, columns).Select(column => " " + column)));
		}
		return screen.ToString();
	}
}
