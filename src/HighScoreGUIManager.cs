/*
 * Fills the high-score screen's sixteen classic texts with the stored classic bests when the
 * behaviour starts. Awake publishes the component in the static instance, and Start calls
 * SetToClassic. The texts must be filled in the scene in the same order as the score array, or the
 * wrong board's best lands in a text.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScoreGUIManager : MonoBehaviour {

	public static HighScoreGUIManager instance;

	// Classic best scores in the GameParameters order, 07x5 ... 10x8
	public Text[] classicHighScoreTxts = new Text[16];

	void Awake() {
		instance = GetComponent<HighScoreGUIManager>();
	}

	void Start() {
		SetToClassic();
	}

	public void SetToClassic() {
		int[] high_scores = {
			GameParameters.HIGH_CLASSIC_07x5, GameParameters.HIGH_CLASSIC_07x6, GameParameters.HIGH_CLASSIC_07x7, GameParameters.HIGH_CLASSIC_07x8,
			GameParameters.HIGH_CLASSIC_08x5, GameParameters.HIGH_CLASSIC_08x6, GameParameters.HIGH_CLASSIC_08x7, GameParameters.HIGH_CLASSIC_08x8,
			GameParameters.HIGH_CLASSIC_09x5, GameParameters.HIGH_CLASSIC_09x6, GameParameters.HIGH_CLASSIC_09x7, GameParameters.HIGH_CLASSIC_09x8,
			GameParameters.HIGH_CLASSIC_10x5, GameParameters.HIGH_CLASSIC_10x6, GameParameters.HIGH_CLASSIC_10x7, GameParameters.HIGH_CLASSIC_10x8
		};
		// Shown as efficiency, the way GUIManager shows a best score
		for (int i = 0; i < high_scores.Length; i++) {
			// A stored best is in tenths of a percent, so 455 shows as 45.5% and 0 as 0%.
			classicHighScoreTxts[i].text = (high_scores[i] / 10.0f).ToString() + "%";
		}
	}
}
