// The scenes the scripts expect, built in code as Unity would load them from its scene files: only the
// objects the scripts reference or find. Art and texts are blank placeholders (a tile sprite is named after
// its value, a rules page's text is its page number). Prefabs sit under an inactive holder object.
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes {

	/// <summary>
	/// Set by the wrapper in Add just before a builder runs, so it names the scene last built by
	/// SceneManager.Activate, and it stays null until a load first activates in a frame.
	/// </summary>
	public static string current;

	/// <summary>
	/// Has to run before the first frame that activates a load, because Activate looks each scene
	/// up in Engine.scenes by name, and a name not registered makes the dictionary indexer throw
	/// KeyNotFoundException.
	/// </summary>
	public static void Register() {
		Add("Menu", Menu);
		Add("Game", Game);
		Add("Settings", Settings);
		Add("Rules", Rules);
		Add("HighScores", HighScores);
	}

	static void Add(string name, Action build) {
		// A second Add under the same name replaces the earlier builder.
		Engine.scenes[name] = () => {
			current = name;
			build();
		};
	}

	static void Menu() {
		GameManager game_manager = New("GameManager").AddComponent<GameManager>();
		game_manager.screenResolutionText = NewText("ResolutionText", "");
		GameObject sfx = New("SFXManager");
		sfx.AddComponent<SFXManager>().audio_mixer = new AudioMixer { name = "AudioMixer" };
		// One AudioSource per Clip member, in the enum's declared order, each clip named after its
		// member.
		foreach (Clip clip in Enum.GetValues<Clip>()) {
			sfx.AddComponent<AudioSource>().clip = new AudioClip { name = clip.ToString() };
		}
		NewText("VersionText", "");
		ToggleGroup game_modes = New("GameModes").AddComponent<ToggleGroup>();
		foreach (string name in new[] { "ToggleClassic", "TogglePredicted", "ToggleEndless", "ToggleArcade" }) {
			GameObject toggle = New(name);
			// All four toggles join one group, so turning one on through the toggle command turns
			// the other three off.
			toggle.AddComponent<Toggle>().group = game_modes;
			toggle.AddComponent<ToggleGameMode>();
		}
		// The lambdas read GameManager.instance when clicked, not when the scene is built.
		NewButton("PlayButton", () => GameManager.instance.LoadScene("Game"));
		NewButton("SettingsButton", () => GameManager.instance.LoadScene("Settings"));
		NewButton("RulesButton", () => GameManager.instance.LoadScene("Rules"));
		NewButton("HighScoresButton", () => GameManager.instance.LoadScene("HighScores"));
		NewButton("ExitButton", () => GameManager.instance.ExitGame());
	}

	static void Game() {
		GameObject canvas = New("Canvas");
		canvas.tag = "MainCanvas";
		canvas.AddComponent<Canvas>();
		GameObject prefabs = New("Prefabs");
		// The holder is inactive, so the prefabs under it are skipped by Start, Update, Find and
		// FindObjectsOfType. Instantiate copies a prefab's own activeSelf, which is true, and
		// gives the clone no parent, so each clone is active.
		prefabs.SetActive(false);

		GameObject board = New("Board", canvas);
		((RectTransform)board.transform).rect = new Rect { width = 800, height = 900 };
		BoardManager board_manager = board.AddComponent<BoardManager>();
		// One sprite per slot of sprites_array, named by its index, so a cell showing the sprite
		// in slot 3 prints as 3 in Program.Show's grid.
		for (int value = 0; value < board_manager.sprites_array.Length; value++) {
			board_manager.sprites_array[value] = new Sprite { name = value.ToString() };
		}
		// Program.Show reads each tile's Image sprite and CanvasRenderer alpha, and Tile.Update
		// drives its fall through the Animator, so the prefab carries all three besides Tile.
		GameObject tile = NewImage("Tile", prefabs);
		tile.AddComponent<CanvasRenderer>();
		tile.AddComponent<Animator>();
		tile.AddComponent<Tile>();
		board_manager.instant_tile = tile;
		board_manager.instant_red_square = NewImage("RedSquare", prefabs);
		board_manager.instant_fusion = NewImage("Fusion", prefabs);
		board_manager.instant_frame_bottom = NewImage("FrameBottom", prefabs);
		board_manager.instant_frame_right = NewImage("FrameRight", prefabs);
		board_manager.instant_frame_left = NewImage("FrameLeft", prefabs);
		// The board's text fields take GameObjects, so the Text's gameObject is stored.
		board_manager.instant_minus_one_text = NewText("MinusOneText", "-1", prefabs).gameObject;
		board_manager.instant_zero_text = NewText("ZeroText", "0", prefabs).gameObject;
		board_manager.instant_plus_one_text = NewText("PlusOneText", "+1", prefabs).gameObject;
		board_manager.instant_match_3_lights = NewImage("Match3Lights", prefabs);
		board_manager.instant_match_4_lights = NewImage("Match4Lights", prefabs);
		board_manager.instant_match_5_lights = NewImage("Match5Lights", prefabs);
		board_manager.instant_red_line = NewImage("RedLine", prefabs);
		board_manager.moveCounterImage = NewImage("MoveCounterImage", canvas);

		GUIManager gui = New("GUIManager", canvas).AddComponent<GUIManager>();
		gui.movesdoneTxt = NewText("MovesDoneText", "", canvas);
		gui.effTxt = NewText("EfficiencyText", "", canvas);
		gui.moveCounterTxt = NewText("MoveCounterText", "", canvas);
		gui.noMovesMessage = NewText("NoMovesMessage", "", canvas).gameObject;
		gui.gameOverPanel = New("GameOverPanel", canvas);
		gui.yourScoreTxt = NewText("YourScoreText", "", gui.gameOverPanel);
		gui.highScoreTxt = NewText("HighScoreText", "", gui.gameOverPanel);
		// Two objects share the name MenuButton. Program's click command takes the first active
		// one in creation order, which is this one whenever the game-over panel is active.
		NewButton("MenuButton", () => GameManager.instance.ReturnToMenu(), gui.gameOverPanel);
		gui.MenuDialogPanel = New("MenuDialogPanel", canvas);
		NewButton("ResumeButton", () => GameManager.instance.ResumeGame(), gui.MenuDialogPanel);
		NewButton("MenuButton", () => GameManager.instance.ReturnToMenu(), gui.MenuDialogPanel);

		// The left pane
		foreach (string name in new[] { "ArrowDown6", "ArrowDown7", "ArrowDown8", "TileUI6", "TileUI7", "TileUI8", "Infinity5", "Infinity6", "Infinity7", "Infinity8" }) {
			NewImage(name, canvas);
		}
	}

	static void Settings() {
		SettingsSliders settings = New("SettingsSliders").AddComponent<SettingsSliders>();
		NewSlider("FusionSpeedSlider", settings.SettingsChangedFusionSpeed);
		NewSlider("FallSpeedSlider", settings.SettingsChangedFallSpeed);
		NewSlider("EffectsVolumeSlider", settings.SettingsChangedEffectsVolume);
		NewSlider("MusicVolumeSlider", settings.SettingsChangedMusicVolume);
		NewButton("BackButton", () => GameManager.instance.ReturnToMenu());
	}

	static void Rules() {
		RulesManager rules = New("RulesManager").AddComponent<RulesManager>();
		for (int page = 0; page < rules.rulesTexts.Length; page++) {
			// Page texts are numbered from 1 while the array is indexed from 0, so slot 0 is
			// RulesPage1 with text 1.
			rules.rulesTexts[page] = NewText("RulesPage" + (page + 1), (page + 1).ToString()).gameObject;
		}
		rules.back_button = NewButton("BackButton", rules.BackAPage);
		rules.fwd_button = NewButton("FwdButton", rules.FwdAPage);
		NewButton("MenuButton", () => GameManager.instance.ReturnToMenu());
	}

	static void HighScores() {
		HighScoreGUIManager high_scores = New("HighScoreGUIManager").AddComponent<HighScoreGUIManager>();
		for (int i = 0; i < high_scores.classicHighScoreTxts.Length; i++) {
			// Four names per first number: i = 0 gives Classic07x5, i = 3 gives Classic07x8 and i
			// = 5 gives Classic08x6.
			high_scores.classicHighScoreTxts[i] = NewText("Classic" + (7 + i / 4).ToString("00") + "x" + (5 + i % 4), "");
		}
		NewButton("ResetButton", () => GameManager.instance.ResetAllHighScores());
		NewButton("BackButton", () => GameManager.instance.ReturnToMenu());
	}

	static GameObject New(string name, GameObject parent = null) {
		GameObject game_object = new GameObject(name);
		if (parent != null) game_object.transform.SetParent(parent.transform, false);
		return game_object;
	}

	static Text NewText(string name, string text, GameObject parent = null) {
		Text component = New(name, parent).AddComponent<Text>();
		component.text = text;
		return component;
	}

	static GameObject NewImage(string name, GameObject parent) {
		GameObject image = New(name, parent);
		image.AddComponent<Image>();
		return image;
	}

	static Button NewButton(string name, UnityAction click, GameObject parent = null) {
		Button button = New(name, parent).AddComponent<Button>();
		button.onClick.AddListener(click);
		return button;
	}

	static void NewSlider(string name, UnityAction changed) {
		Slider slider = New(name).AddComponent<Slider>();
		// The tag is the slider's own name, so FindWithTag can find the slider by that name.
		slider.gameObject.tag = name;
		// With minValue 0 the range is 0 to 100, so the slide command clamps values outside it. A
		// slider starts at 0, so a first slide to 0 fires no change.
		slider.maxValue = 100;
		// The new value is dropped, and changed is called with no argument.
		slider.onValueChanged.AddListener(value => changed());
	}
}
