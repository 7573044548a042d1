/*
 * Shows and sets the game mode as a number from 0 to 3. On Start, each toggle switches itself on
 * if its object name matches the stored mode. When a toggle is switched on, it writes its number
 * to GameParameters and saves it to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ToggleGameMode : MonoBehaviour {
	Toggle m_Toggle;

	void Start () {
		//Fetch the Toggle GameObject
		m_Toggle = GetComponent<Toggle>();
		//Add listener for when the state of the Toggle changes, to take action
		m_Toggle.onValueChanged.AddListener(delegate {
			ToggleValueChanged(m_Toggle);
		});

		// The listener is added before isOn is set. Turning the matching toggle on here fires
		// ToggleValueChanged, which saves the current mode again.
		if(m_Toggle.name.Equals("ToggleClassic") && GameParameters.SETTING_GAME_MODE == 0) {
			m_Toggle.isOn = true;
		}

		if(m_Toggle.name.Equals("TogglePredicted") && GameParameters.SETTING_GAME_MODE == 1) {
			m_Toggle.isOn = true;
		}

		if(m_Toggle.name.Equals("ToggleEndless") && GameParameters.SETTING_GAME_MODE == 2) {
			m_Toggle.isOn = true;
		}

		if(m_Toggle.name.Equals("ToggleArcade") && GameParameters.SETTING_GAME_MODE == 3) {
			m_Toggle.isOn = true;
		}
	}

    void ToggleValueChanged(Toggle change) {
    	// Only a toggle that is turned on changes the mode. A toggle being turned off skips every
    	// branch and just saves the unchanged value.
    	if(m_Toggle.name.Equals("ToggleClassic") && m_Toggle.isOn == true) {
    		GameParameters.SETTING_GAME_MODE = 0;
    		Debug.LogError("Changed game setting to Classic!");
    	}

    	if(m_Toggle.name.Equals("TogglePredicted") && m_Toggle.isOn == true) {
    		GameParameters.SETTING_GAME_MODE = 1;
    		Debug.LogError("Changed game setting to Predicted!");
    	}

    	if(m_Toggle.name.Equals("ToggleEndless") && m_Toggle.isOn == true) {
    		GameParameters.SETTING_GAME_MODE = 2;
    		Debug.LogError("Changed game setting to Endless!");
    	}

        if(m_Toggle.name.Equals("ToggleArcade") && m_Toggle.isOn == true) {
            GameParameters.SETTING_GAME_MODE = 3;
            Debug.LogError("Changed game setting to Arcade!");
        }

    	/* save the new state */
    	PlayerPrefs.SetInt("SETTING_GAME_MODE", GameParameters.SETTING_GAME_MODE);
    }

    void Update () {
    }
}
