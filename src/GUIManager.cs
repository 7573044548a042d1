/*
 * Drives the in-game overlay: it shows the move counter and the score with its efficiency
 * percentage, and it shows the game-over panel when moves run out. Setting MoveCounter to zero or
 * below starts a coroutine that waits for the board's animation lock to clear and then calls
 * GameOver. GameOver reads and updates the stored best score for the current mode, board size and
 * density through SetHighScore, then fills in the panel texts. The static instance field is set in
 * Awake, and GameManager.instance must already be assigned by then.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Scene-level UI controller; other scripts reach it through the static instance rather than by
/// holding a reference to it.
/// </summary>
public class GUIManager : MonoBehaviour {

	/// <summary>
	/// Assigned at the end of Awake, so reads of it before this component has awoken see null.
	/// </summary>
	public static GUIManager instance;

		/// <summary>
		/// Scene objects wired in the inspector; Awake hides all three so that a new round starts
		/// with none of them showing.
		/// </summary>
		public GameObject noMovesMessage;
		public GameObject gameOverPanel;
		public GameObject MenuDialogPanel;
		/// <summary>
		/// Labels filled only by GameOver, once the final efficiency and the stored best are known.
		/// </summary>
		public Text yourScoreTxt;
		public Text highScoreTxt;

		public bool hasHighScorePref = false;

		/// <summary>
		/// Raw score; it is divided by 10 to give the percentage shown on screen, and it is the
		/// value that is compared and stored as the best.
		/// </summary>
		private int score;
		/// <summary>
		/// Updated only in the Score setter, so it stays 0 until Score has been assigned at least
		/// once, and GameOver then shows 0%.
		/// </summary>
		private float efficiency;

		/// <summary>
		/// Remaining moves; it starts at GameParameters.STARTING_MOVES and ends the round when it
		/// reaches zero.
		/// </summary>
		private int moveCounter;

		/// <summary>
		/// movesdoneTxt shows the raw score, effTxt shows its percentage, and moveCounterTxt shows
		/// the remaining moves.
		/// </summary>
		public Text movesdoneTxt;
		public Text effTxt;
		public Text moveCounterTxt;


			/// <summary>
			/// Resets the round: it clears the global game-over flag, loads the starting move count
			/// into both the field and its label, and hides the three overlays.
			/// </summary>
			void Awake(){
				GameManager.instance.gameOver  = false;
				// Writes the backing field directly rather than through MoveCounter, so a starting
				// value of zero or below shows on the label but does not start the game-over
				// coroutine.
				moveCounter                    = GameParameters.STARTING_MOVES;
				moveCounterTxt.text            = moveCounter.ToString ();
				gameOverPanel.SetActive (false);
				MenuDialogPanel.SetActive (false);
				noMovesMessage.SetActive (false);

				// GetComponent returns the first GUIManager on this GameObject; with a single one,
				// that is this component.
				instance                       = GetComponent<GUIManager>();
			}


		/// <summary>
		/// Setting the score also refreshes both labels and recomputes efficiency, so callers
		/// should go through this property rather than the field.
		/// </summary>
		public int Score {
				get {
					return score;
				}
				set {
					score           = value;
					movesdoneTxt.text = score.ToString();
					// Float division keeps the fraction: a score of 257 gives 25.7, which is shown
					// as "25.7%".
					efficiency = score / 10.0f;
					effTxt.text       = efficiency.ToString() + "%";
				}
			}
			

			/// <summary>
			/// Every assignment refreshes the label; a value at or below zero also schedules the
			/// end of the round.
			/// </summary>
			public int MoveCounter {
				get {
					return moveCounter;
				}
				set {
					moveCounter            = value;
					moveCounterTxt.text    = moveCounter.ToString();
					// Every assignment of a value at or below zero starts a new coroutine, so each
					// such assignment leads to its own GameOver call once animations finish.
					if(moveCounter <= 0){
						StartCoroutine (WaitForTurnEnd ());			
					}
				}
			}

			/// <summary>
			/// Shows or hides the no-moves message; nothing else in this class reads or changes its
			/// state.
			/// </summary>
			public void SetNoMoves(bool val){
				noMovesMessage.SetActive (val);
			}


			/// <summary>
			/// Ends the round: it raises the global flag, updates the stored best, shows the panel
			/// and writes the result texts.
			/// </summary>
			public void GameOver (){
				GameManager.instance.gameOver = true;
				Debug.Log ("Game Over sets to true");
				// SetHighScore returns the best as it was before this round, so the comparison
				// below can tell whether this score beat it.
				int HighScore = SetHighScore ();
				gameOverPanel.SetActive (true);
				// A strict greater-than matches SetHighScore, so tying the old best shows "Best:"
				// and not "New Best:".
				if(score > HighScore){
					highScoreTxt.text    = "New Best: " +  efficiency.ToString () + "%";
				} else {
					// The stored best is a raw score, so it is divided by 10 here as well: a
					// stored 300 shows "Best: 30%".
					highScoreTxt.text    = "Best: " +  (HighScore/10.0f).ToString () + "%";
				}

				// Uses the efficiency cached by the last Score assignment, not a value recomputed
				// from score.
				yourScoreTxt.text    =  efficiency.ToString () + "% efficiency";
			}

		/// <summary>
		/// Delays GameOver until the board is no longer animating, so the panel does not appear
		/// over a move that is still playing out.
		/// </summary>
		IEnumerator WaitForTurnEnd(){
			// WaitUntil checks the predicate once per frame, so BoardManager.instance must be
			// non-null for as long as the coroutine is waiting.
			yield return new WaitUntil( ()=>  BoardManager.instance.IsAnimatingLock == false);
			GameOver ();
		}

					/// <summary>
					/// Chooses one of 48 best-score slots by game mode (0 to 2), board size (7 to
					/// 10) and density (5 to 8), and returns the value it held before this call.
					/// When the current score is strictly higher, the score is written both to
					/// PlayerPrefs under the slot's key and to the matching GameParameters field.
					/// </summary>
					public  int SetHighScore (){
						// Stays 0 when the mode, size or density matches none of the branches;
						// nothing is stored then, and any positive score counts as a new best in
						// GameOver.
						int val = 0;

						// Mode 0 is the classic branch; modes 1 and 2 below use the same size and
						// density layout with their own fields and keys.
						if (GameParameters.SETTING_GAME_MODE == 0) {
						//classic
							if (GameParameters.SETTING_BOARD_TILES == 7) {
								//7x7
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									// The in-memory field is taken as the current best, so it must
									// have been loaded from PlayerPrefs beforehand for stored
									// results to count.
									val = GameParameters.HIGH_CLASSIC_07x5;
									// Example: the slot holds 300 and score is 350, so 350 is
									// stored and 300 is returned, and GameOver shows "New Best:
									// 35%". With a score of 300, nothing is written and 300 is
									// returned.
									if (score > val) {
										// The key string has to match the one used wherever this
										// slot is loaded, or the saved value would never be read
										// back.
										PlayerPrefs.SetInt ("HIGH_CLASSIC_07x5", score);
										// Keeps the in-memory copy in step with PlayerPrefs, so a
										// later call in the same session compares against the new
										// best.
										GameParameters.HIGH_CLASSIC_07x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_CLASSIC_07x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_07x6", score);
										GameParameters.HIGH_CLASSIC_07x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_CLASSIC_07x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_07x7", score);
										GameParameters.HIGH_CLASSIC_07x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_CLASSIC_07x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_07x8", score);
										GameParameters.HIGH_CLASSIC_07x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 8) {
								//8x8
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_CLASSIC_08x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_08x5", score);
										GameParameters.HIGH_CLASSIC_08x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_CLASSIC_08x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_08x6", score);
										GameParameters.HIGH_CLASSIC_08x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_CLASSIC_08x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_08x7", score);
										GameParameters.HIGH_CLASSIC_08x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_CLASSIC_08x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_08x8", score);
										GameParameters.HIGH_CLASSIC_08x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 9) {
								//9x9
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_CLASSIC_09x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_09x5", score);
										GameParameters.HIGH_CLASSIC_09x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_CLASSIC_09x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_09x6", score);
										GameParameters.HIGH_CLASSIC_09x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_CLASSIC_09x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_09x7", score);
										GameParameters.HIGH_CLASSIC_09x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_CLASSIC_09x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_09x8", score);
										GameParameters.HIGH_CLASSIC_09x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 10) {
								//10x10
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_CLASSIC_10x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_10x5", score);
										GameParameters.HIGH_CLASSIC_10x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_CLASSIC_10x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_10x6", score);
										GameParameters.HIGH_CLASSIC_10x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_CLASSIC_10x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_10x7", score);
										GameParameters.HIGH_CLASSIC_10x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_CLASSIC_10x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_CLASSIC_10x8", score);
										GameParameters.HIGH_CLASSIC_10x8 = score;
									}
								}
							}
						} else if (GameParameters.SETTING_GAME_MODE == 1) {
						//predicted
							if (GameParameters.SETTING_BOARD_TILES == 7) {
								//7x7
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									// The predicted-mode slots follow the same read, compare and
									// write pattern as the classic ones, with their own keys.
									val = GameParameters.HIGH_PREDICTED_07x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_07x5", score);
										GameParameters.HIGH_PREDICTED_07x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_PREDICTED_07x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_07x6", score);
										GameParameters.HIGH_PREDICTED_07x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_PREDICTED_07x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_07x7", score);
										GameParameters.HIGH_PREDICTED_07x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_PREDICTED_07x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_07x8", score);
										GameParameters.HIGH_PREDICTED_07x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 8) {
								//8X8
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_PREDICTED_08x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_08x5", score);
										GameParameters.HIGH_PREDICTED_08x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_PREDICTED_08x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_08x6", score);
										GameParameters.HIGH_PREDICTED_08x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_PREDICTED_08x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_08x7", score);
										GameParameters.HIGH_PREDICTED_08x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_PREDICTED_08x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_08x8", score);
										GameParameters.HIGH_PREDICTED_08x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 9) {
								//9X9
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_PREDICTED_09x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_09x5", score);
										GameParameters.HIGH_PREDICTED_09x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_PREDICTED_09x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_09x6", score);
										GameParameters.HIGH_PREDICTED_09x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_PREDICTED_09x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_09x7", score);
										GameParameters.HIGH_PREDICTED_09x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_PREDICTED_09x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_09x8", score);
										GameParameters.HIGH_PREDICTED_09x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 10) {
								//10x10
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_PREDICTED_10x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_10x5", score);
										GameParameters.HIGH_PREDICTED_10x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_PREDICTED_10x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_10x6", score);
										GameParameters.HIGH_PREDICTED_10x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_PREDICTED_10x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_10x7", score);
										GameParameters.HIGH_PREDICTED_10x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_PREDICTED_10x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_PREDICTED_10x8", score);
										GameParameters.HIGH_PREDICTED_10x8 = score;
									}
								}
							}
						} else if (GameParameters.SETTING_GAME_MODE == 2) {
						//endless
							if (GameParameters.SETTING_BOARD_TILES == 7) {
								//7x7
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									// The endless-mode slots follow the same pattern again; each
									// density test is a separate if, but the values exclude each
									// other, so at most one of them runs.
									val = GameParameters.HIGH_ENDLESS_07x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_07x5", score);
										GameParameters.HIGH_ENDLESS_07x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_ENDLESS_07x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_07x6", score);
										GameParameters.HIGH_ENDLESS_07x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_ENDLESS_07x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_07x7", score);
										GameParameters.HIGH_ENDLESS_07x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_ENDLESS_07x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_07x8", score);
										GameParameters.HIGH_ENDLESS_07x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 8) {
								//8X8
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_ENDLESS_08x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_08x5", score);
										GameParameters.HIGH_ENDLESS_08x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_ENDLESS_08x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_08x6", score);
										GameParameters.HIGH_ENDLESS_08x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_ENDLESS_08x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_08x7", score);
										GameParameters.HIGH_ENDLESS_08x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_ENDLESS_08x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_08x8", score);
										GameParameters.HIGH_ENDLESS_08x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 9) {
								//9X9
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_ENDLESS_09x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_09x5", score);
										GameParameters.HIGH_ENDLESS_09x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_ENDLESS_09x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_09x6", score);
										GameParameters.HIGH_ENDLESS_09x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_ENDLESS_09x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_09x7", score);
										GameParameters.HIGH_ENDLESS_09x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_ENDLESS_09x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_09x8", score);
										GameParameters.HIGH_ENDLESS_09x8 = score;
									}
								}
							} else if (GameParameters.SETTING_BOARD_TILES == 10) {
								//10x10
								if (GameParameters.SETTING_LAST_DENSITY == 5) {
									val = GameParameters.HIGH_ENDLESS_10x5;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_10x5", score);
										GameParameters.HIGH_ENDLESS_10x5 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 6) {
									val = GameParameters.HIGH_ENDLESS_10x6;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_10x6", score);
										GameParameters.HIGH_ENDLESS_10x6 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 7) {
									val = GameParameters.HIGH_ENDLESS_10x7;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_10x7", score);
										GameParameters.HIGH_ENDLESS_10x7 = score;
									}
								}
								if (GameParameters.SETTING_LAST_DENSITY == 8) {
									val = GameParameters.HIGH_ENDLESS_10x8;
									if (score > val) {
										PlayerPrefs.SetInt ("HIGH_ENDLESS_10x8", score);
										GameParameters.HIGH_ENDLESS_10x8 = score;
									}
								}
							}
						}

						// This is the best before this round, never the updated value, which is
						// why GameOver can compare the score against it afterwards.
						return val;
					}

}
