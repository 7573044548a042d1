/// <summary>
/// Shared static state. The initial values of the option, setting and high score fields are
/// first-run defaults. GameManager writes them to PlayerPrefs when no key exists and replaces them
/// with the stored values when one does.
/// </summary>
public static class GameParameters {

	// Game Version needed for migration scripts
	public const int GAME_MAJOR_VERSION = 1;
	public const int GAME_MINOR_VERSION = 0;

	// Global parameters. Access them with the "static class GameParameters" and call it with "GameParameters.VARIABLE"
	public const bool IS_DBG_BOARD = false; // Declaring a const meaning there will only be booleen, it will be alway readonly
	public const int TILE_SIZE = 90; // This is just a reminder of the tile's size
	public const float WAIT_ANIM_END_SAMPLE_TIME = 0.02f;
	public const int STARTING_MOVES = 15;

	// Parameters setted at the start of the game under the Awake method
	public static int FUSION_SPEED = 40; // Option
	/// <summary>
	/// These four options are written back to prefs only when leaving the Settings scene through
	/// ReturnToMenu.
	/// </summary>
	public static int FALL_SPEED = 60; // Option
	public static int MUSIC_VOLUME = 40; // Option
	public static int EFFECTS_VOLUME = 70; // Option
	// Time used in a coroutine and used to make animations happen
	public static float WAIT_BEFORE_POP = 0.25f; // the lower this setting is, the faster matched tiles fuse
	public static float WAIT_AFTER_POP = 0.1f; 
	public static float ANIMATION_SPEED = 1f; // This is for a smoother fall animation if WAIT_BEFORE_POP was changed
	
	
	// GameManager
	public static int SETTING_GAME_MODE = 0; // This is reachable from GameParameters.SETTING_GAME_MODE
	public static int SETTING_BOARD_TILES = 8;
	public static int SETTING_LAST_DENSITY = 6;
	public static int SETTING_HIGHSCORE_DEFAULT = 0;

	// Coded as the same as the series post-fix in the key pair values in GameManager all 48 variations. e.g. 07x5, 07x6, 07x7, 07x8, 08x5...
	// Every single variation of CLASSIC
	public static int HIGH_CLASSIC_07x5 = 0; 
	/// <summary>
	/// Each field name is also its PlayerPrefs key. Renaming one means updating both key lists in
	/// GameManager.
	/// </summary>
	public static int HIGH_CLASSIC_07x6 = 0;
	public static int HIGH_CLASSIC_07x7 = 0; 
	public static int HIGH_CLASSIC_07x8 = 0; 
	public static int HIGH_CLASSIC_08x5 = 0; 
	public static int HIGH_CLASSIC_08x6 = 0; 
	public static int HIGH_CLASSIC_08x7 = 0; 
	public static int HIGH_CLASSIC_08x8 = 0; 
	public static int HIGH_CLASSIC_09x5 = 0; 
	public static int HIGH_CLASSIC_09x6 = 0; 
	public static int HIGH_CLASSIC_09x7 = 0; 
	public static int HIGH_CLASSIC_09x8 = 0; 
	public static int HIGH_CLASSIC_10x5 = 0; 
	public static int HIGH_CLASSIC_10x6 = 0; 
	public static int HIGH_CLASSIC_10x7 = 0; 
	public static int HIGH_CLASSIC_10x8 = 0; 

	// Every single variation of PREDICTED
	public static int HIGH_PREDICTED_07x5 = 0; 
	public static int HIGH_PREDICTED_07x6 = 0;
	public static int HIGH_PREDICTED_07x7 = 0; 
	public static int HIGH_PREDICTED_07x8 = 0; 
	public static int HIGH_PREDICTED_08x5 = 0; 
	public static int HIGH_PREDICTED_08x6 = 0; 
	public static int HIGH_PREDICTED_08x7 = 0; 
	public static int HIGH_PREDICTED_08x8 = 0; 
	public static int HIGH_PREDICTED_09x5 = 0; 
	public static int HIGH_PREDICTED_09x6 = 0; 
	public static int HIGH_PREDICTED_09x7 = 0; 
	public static int HIGH_PREDICTED_09x8 = 0; 
	public static int HIGH_PREDICTED_10x5 = 0; 
	public static int HIGH_PREDICTED_10x6 = 0; 
	public static int HIGH_PREDICTED_10x7 = 0; 
	public static int HIGH_PREDICTED_10x8 = 0;

	// Every single variation of ENDLESS
	public static int HIGH_ENDLESS_07x5 = 0; 
	public static int HIGH_ENDLESS_07x6 = 0;
	public static int HIGH_ENDLESS_07x7 = 0; 
	public static int HIGH_ENDLESS_07x8 = 0; 
	public static int HIGH_ENDLESS_08x5 = 0; 
	public static int HIGH_ENDLESS_08x6 = 0; 
	public static int HIGH_ENDLESS_08x7 = 0; 
	public static int HIGH_ENDLESS_08x8 = 0; 
	public static int HIGH_ENDLESS_09x5 = 0; 
	public static int HIGH_ENDLESS_09x6 = 0; 
	public static int HIGH_ENDLESS_09x7 = 0; 
	public static int HIGH_ENDLESS_09x8 = 0; 
	public static int HIGH_ENDLESS_10x5 = 0; 
	public static int HIGH_ENDLESS_10x6 = 0; 
	public static int HIGH_ENDLESS_10x7 = 0; 
	public static int HIGH_ENDLESS_10x8 = 0;
}
