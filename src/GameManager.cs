/*
 * Keeps one persistent manager alive across scenes. It loads saved settings and high scores from
 * PlayerPrefs into the static GameParameters fields, derives animation timings from them, and
 * handles scene changes and the Escape key. The first instance to wake claims the static instance
 * and survives loads, while later copies update the version label and destroy themselves.
 * MyGetPrefKeyInt is the shared load step: a missing key is seeded from the current field value,
 * so the GameParameters defaults become the stored values on first run. Scene loads go through
 * LoadScene, which records the scene name that ReturnToMenu and Update later branch on.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour {

	/// <summary>
	/// Set by the first Awake; other scripts and LoadScene reach the surviving manager through it.
	/// </summary>
	public static GameManager instance;

	/// <summary>
	/// Name of the last scene requested through Load. It is static and shared, and ReturnToMenu and
	/// Update read it to decide what Escape does.
	/// </summary>
	private static string currentScene;

	/// <summary>
	/// Operation of the most recent load, kept so LoadScene can re-enable activation after the
	/// coroutine has started it.
	/// </summary>
	private AsyncOperation async;

	/// <summary>
	/// Blocks repeated ReturnToMenu calls from the start of a menu load until Load clears it once
	/// that load finishes.
	/// </summary>
	private bool isReturningToMenu;

	/// <summary>
	/// While true, Escape in the Game scene no longer toggles the menu panel.
	/// </summary>
	public bool gameOver = false;

	public Text screenResolutionText;

	// Called right after the game starts
	private void Awake() {
		// Only the first manager runs the setup; any later copy falls to the else branch.
		if(instance == null) {
			Screen.fullScreen = true;

			// Shows the display's current resolution alongside the window width and height in
			// pixels.
			screenResolutionText.text = Screen.currentResolution.ToString() + " : " + Screen.width + "x" + Screen.height;
			
			// Keeps this object, and with it any coroutine it runs, alive through scene changes.
			DontDestroyOnLoad(this.gameObject);
			instance = this.GetComponent<GameManager>();

			VerifyGameVersion();
			ShowVersion();

			// Reload global variables from previous matches and keep it here as the game enters a new scene at this point
			MyGetPrefKeyInt(ref GameParameters.SETTING_GAME_MODE, "SETTING_GAME_MODE");
			MyGetPrefKeyInt(ref GameParameters.SETTING_BOARD_TILES, "SETTING_BOARD_TILES");
			MyGetPrefKeyInt(ref GameParameters.SETTING_LAST_DENSITY, "SETTING_LAST_DENSITY");
			MyGetPrefKeyInt(ref GameParameters.SETTING_HIGHSCORE_DEFAULT, "SETTING_HIGHSCORE_DEFAULT");
			
			MyGetPrefKeyInt(ref GameParameters.FUSION_SPEED, "FUSION_SPEED");
			MyGetPrefKeyInt(ref GameParameters.FALL_SPEED, "FALL_SPEED");
			MyGetPrefKeyInt(ref GameParameters.MUSIC_VOLUME, "MUSIC_VOLUME");
			MyGetPrefKeyInt(ref GameParameters.EFFECTS_VOLUME, "EFFECTS_VOLUME");

			// Timings must be derived after the speeds are loaded, and the 100f and 40f keep the
			// division in floating point. With the defaults FUSION_SPEED 40 and FALL_SPEED 60,
			// WAIT_BEFORE_POP = 1 - 0.4 + 0.1 = 0.7, WAIT_AFTER_POP = 0.35 and ANIMATION_SPEED =
			// 1.5 + 0.5 = 2.0. SettingsSliders repeats these formulas, so change both places
			// together.
			GameParameters.WAIT_BEFORE_POP = 1 - GameParameters.FUSION_SPEED / 100f + 0.1f;
			Debug.Log("WAIT_BEFORE_POP is " + GameParameters.WAIT_BEFORE_POP);
			GameParameters.WAIT_AFTER_POP = GameParameters.WAIT_BEFORE_POP / 2;
			GameParameters.ANIMATION_SPEED = GameParameters.FALL_SPEED / 40f + 0.5f;

			GetAllHighScores();
			
			// Writes any keys seeded by MyGetPrefKeyInt to disk so the first-run defaults persist.
			PlayerPrefs.Save();
		} else {
			// A duplicate still refreshes the version label of the scene it woke in before it
			// destroys itself.
			ShowVersion();
			Destroy(gameObject);
		}
	}

	// Save the current game version somewhere but if the existing one is older then update it
	private void VerifyGameVersion () {
		// If either version key is missing, both are written from the constants; if both exist,
		// they are overwritten only when the comparison below finds a difference.
		bool isMajorVerFound = PlayerPrefs.HasKey("GAME_MAJOR_VERSION");
		bool isMinorVerFound = PlayerPrefs.HasKey("GAME_MINOR_VERSION");
		if (isMajorVerFound && isMinorVerFound) {
			// Migration scripts come here later on
			if (GameParameters.GAME_MAJOR_VERSION != PlayerPrefs.GetInt("GAME_MAJOR_VERSION") || GameParameters.GAME_MAJOR_VERSION != PlayerPrefs.GetInt("GAME_MAJOR_VERSION")) {
				PlayerPrefs.SetInt("GAME_MAJOR_VERSION", GameParameters.GAME_MAJOR_VERSION);
				PlayerPrefs.SetInt("GAME_MINOR_VERSION", GameParameters.GAME_MINOR_VERSION);
			}
		} else {
			PlayerPrefs.SetInt("GAME_MAJOR_VERSION", GameParameters.GAME_MAJOR_VERSION);
			PlayerPrefs.SetInt("GAME_MINOR_VERSION", GameParameters.GAME_MINOR_VERSION);
		}
	}

	public void ShowVersion() {
		// Does nothing in scenes without a VersionText object. With major 1 and minor 0 the label
		// reads V1.00.
		if (GameObject.Find("VersionText") != null) {
			GameObject.Find("VersionText").GetComponent<Text>().text = "V" + GameParameters.GAME_MAJOR_VERSION.ToString() + ".0" + GameParameters.GAME_MINOR_VERSION.ToString();
		}
	}

	public void ResetAllHighScores () {
		// These are all stored as 0 in the GameParameters and if PlayerPrefs keys are found she'll be no prob.
		PlayerPrefs.SetInt("HIGH_CLASSIC_07x5", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_07x6", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_07x7", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_07x8", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_08x5", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_08x6", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_08x7", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_08x8", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_09x5", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_09x6", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_09x7", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_09x8", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_10x5", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_10x6", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_10x7", 0);
		PlayerPrefs.SetInt("HIGH_CLASSIC_10x8", 0);
		
		PlayerPrefs.SetInt("HIGH_PREDICTED_07x5", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_07x6", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_07x7", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_07x8", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_08x5", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_08x6", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_08x7", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_08x8", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_09x5", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_09x6", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_09x7", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_09x8", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_10x5", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_10x6", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_10x7", 0);
		PlayerPrefs.SetInt("HIGH_PREDICTED_10x8", 0);

		PlayerPrefs.SetInt("HIGH_ENDLESS_07x5", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_07x6", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_07x7", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_07x8", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_08x5", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_08x6", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_08x7", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_08x8", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_09x5", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_09x6", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_09x7", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_09x8", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_10x5", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_10x6", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_10x7", 0);
		PlayerPrefs.SetInt("HIGH_ENDLESS_10x8", 0);	

		// Every key now exists, so this reads the zeros back into GameParameters. The following
		// call needs HighScoreGUIManager.instance to be set in the current scene.
		GetAllHighScores();
		HighScoreGUIManager.instance.SetToClassic();
	}
	
	// Every single variation of these
	private void GetAllHighScores () {

		// Loads each of the 48 mode and board-size scores. The key strings must stay identical to
		// those in ResetAllHighScores, or a reset will not reach that field.
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_07x5, "HIGH_CLASSIC_07x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_07x6, "HIGH_CLASSIC_07x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_07x7, "HIGH_CLASSIC_07x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_07x8, "HIGH_CLASSIC_07x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_08x5, "HIGH_CLASSIC_08x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_08x6, "HIGH_CLASSIC_08x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_08x7, "HIGH_CLASSIC_08x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_08x8, "HIGH_CLASSIC_08x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_09x5, "HIGH_CLASSIC_09x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_09x6, "HIGH_CLASSIC_09x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_09x7, "HIGH_CLASSIC_09x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_09x8, "HIGH_CLASSIC_09x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_10x5, "HIGH_CLASSIC_10x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_10x6, "HIGH_CLASSIC_10x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_10x7, "HIGH_CLASSIC_10x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_CLASSIC_10x8, "HIGH_CLASSIC_10x8");

		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_07x5, "HIGH_PREDICTED_07x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_07x6, "HIGH_PREDICTED_07x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_07x7, "HIGH_PREDICTED_07x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_07x8, "HIGH_PREDICTED_07x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_08x5, "HIGH_PREDICTED_08x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_08x6, "HIGH_PREDICTED_08x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_08x7, "HIGH_PREDICTED_08x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_08x8, "HIGH_PREDICTED_08x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_09x5, "HIGH_PREDICTED_09x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_09x6, "HIGH_PREDICTED_09x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_09x7, "HIGH_PREDICTED_09x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_09x8, "HIGH_PREDICTED_09x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_10x5, "HIGH_PREDICTED_10x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_10x6, "HIGH_PREDICTED_10x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_10x7, "HIGH_PREDICTED_10x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_PREDICTED_10x8, "HIGH_PREDICTED_10x8");

		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_07x5, "HIGH_ENDLESS_07x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_07x6, "HIGH_ENDLESS_07x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_07x7, "HIGH_ENDLESS_07x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_07x8, "HIGH_ENDLESS_07x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_08x5, "HIGH_ENDLESS_08x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_08x6, "HIGH_ENDLESS_08x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_08x7, "HIGH_ENDLESS_08x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_08x8, "HIGH_ENDLESS_08x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_09x5, "HIGH_ENDLESS_09x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_09x6, "HIGH_ENDLESS_09x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_09x7, "HIGH_ENDLESS_09x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_09x8, "HIGH_ENDLESS_09x8");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_10x5, "HIGH_ENDLESS_10x5");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_10x6, "HIGH_ENDLESS_10x6");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_10x7, "HIGH_ENDLESS_10x7");
		MyGetPrefKeyInt(ref GameParameters.HIGH_ENDLESS_10x8, "HIGH_ENDLESS_10x8");
	}

	/// <summary>
	/// Seeds a missing key with the field's current value, or else overwrites the field with the
	/// stored value; ref lets this one helper update any static field. Only SetInt is done here, so
	/// callers must call PlayerPrefs.Save to persist.
	/// </summary>
	public void MyGetPrefKeyInt (ref int ref_GameParameters, string key_name) {
		if(PlayerPrefs.HasKey(key_name) == false) {
			PlayerPrefs.SetInt(key_name, ref_GameParameters);
		} else {
			ref_GameParameters = PlayerPrefs.GetInt(key_name);
		}
	}

	public void LoadScene (string sceneName) {
		// StartCoroutine runs Load up to its first yield at once, so async is already assigned and
		// held from activating when the next line re-enables activation. It runs on the persistent
		// instance, so the coroutine outlives the current scene.
		instance.StartCoroutine(Load(sceneName));
		
		async.allowSceneActivation = true;
	}

	// Asynchronous transferring to another scene
	private IEnumerator Load(string sceneName) {
		Debug.Log("Load scene : " + sceneName);
		currentScene = sceneName;
		async = SceneManager.LoadSceneAsync(sceneName);
		// Activation is held off here; LoadScene turns it back on right after this coroutine first
		// yields.
		async.allowSceneActivation = false;
		yield return async;
		// Runs once the load completes, which allows ReturnToMenu to act again.
		isReturningToMenu = false;
	}

	public void ResumeGame () {
		GUIManager.instance.MenuDialogPanel.SetActive(false);
	}

	public void ReturnToMenu () {
		// Ignored while a menu load is already underway or when the current scene is already Menu.
		if(isReturningToMenu == false) {
			if(currentScene != "Menu") {
				// Save parameters in the Settings scene only
				if(currentScene == "Settings") {
					// Only the four option values edited in Settings are written here; they reach
					// disk on PlayerPrefs.Save, as in ExitGame.
					PlayerPrefs.SetInt("FUSION_SPEED", GameParameters.FUSION_SPEED);
					PlayerPrefs.SetInt("FALL_SPEED", GameParameters.FALL_SPEED);
					PlayerPrefs.SetInt("MUSIC_VOLUME", GameParameters.MUSIC_VOLUME);
					PlayerPrefs.SetInt("EFFECTS_VOLUME", GameParameters.EFFECTS_VOLUME);
				}
				// Stops any pending Load on this manager before the menu load starts.
				StopAllCoroutines();
				LoadScene("Menu");
				// Set after LoadScene; Load clears it only after its yield, so the flag holds
				// until the menu has loaded.
				isReturningToMenu = true;
			}
		}
	}

	public void ExitGame () {
		PlayerPrefs.Save();
		Application.Quit();
	}

	private void Update () {
		// Open the game menu
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Debug.Log("Escape pressed");
			// In Game, Escape toggles the menu panel unless the game is over; in every other scene
			// it goes back to the menu.
			if(currentScene == "Game") {
				if(gameOver == false) {
					if(GUIManager.instance.MenuDialogPanel.activeSelf == true) {
						GUIManager.instance.MenuDialogPanel.SetActive(false);
					} else {
						GUIManager.instance.MenuDialogPanel.SetActive(true);
					}
				}
			} else {
				ReturnToMenu();
			}
		}
	}
}
