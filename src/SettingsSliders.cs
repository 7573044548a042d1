/*
 * Links the four settings sliders to GameParameters. Each handler recomputes the same timings as
 * GameManager.Awake or pushes the new volume to the mixer. Sliders are found by tag in Start and
 * set from the current values, and GameManager.ReturnToMenu later stores them.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsSliders : MonoBehaviour {

    public static Slider fusion_speed_slider, fall_speed_slider, effects_volume_slider, music_volume_slider;

    // Start is called before the first frame update
    void Start() {
        fusion_speed_slider = GameObject.FindWithTag("FusionSpeedSlider").GetComponent<Slider>();
        fall_speed_slider = GameObject.FindWithTag("FallSpeedSlider").GetComponent<Slider>();
        effects_volume_slider = GameObject.FindWithTag("EffectsVolumeSlider").GetComponent<Slider>();
        music_volume_slider = GameObject.FindWithTag("MusicVolumeSlider").GetComponent<Slider>();
        fusion_speed_slider.value = GameParameters.FUSION_SPEED;
        fall_speed_slider.value = GameParameters.FALL_SPEED;
        effects_volume_slider.value = GameParameters.EFFECTS_VOLUME;
        music_volume_slider.value = GameParameters.MUSIC_VOLUME;
    }

    public void SettingsChangedFusionSpeed() {
        GameParameters.FUSION_SPEED = (int)fusion_speed_slider.value;
        GameParameters.WAIT_BEFORE_POP = 1 - GameParameters.FUSION_SPEED / 100f + 0.1f;
        GameParameters.WAIT_AFTER_POP = GameParameters.WAIT_BEFORE_POP / 2;
    }

    public void SettingsChangedFallSpeed() {
        GameParameters.FALL_SPEED = (int)fall_speed_slider.value;
        GameParameters.ANIMATION_SPEED = GameParameters.FALL_SPEED / 40f + 0.5f;
    }

    public void SettingsChangedEffectsVolume() {
        GameParameters.EFFECTS_VOLUME = (int)effects_volume_slider.value;
        // These volume handlers need SFXManager.instance to be set.
        SFXManager.instance.audio_mixer.SetFloat ("sfxVol", slider_to_db(GameParameters.EFFECTS_VOLUME));
    }

    public void SettingsChangedMusicVolume() {
        GameParameters.MUSIC_VOLUME = (int)music_volume_slider.value;
        SFXManager.instance.audio_mixer.SetFloat ("musicVol", slider_to_db(GameParameters.MUSIC_VOLUME));
    }

    // Converting a slider value to a dB value
    public static float slider_to_db (float slider_val) {
        // A value of 100 gives 0 dB, 40 gives about -8 dB and 10 gives -20 dB. Zero is handled
        // apart because log10(0) is negative infinity, so it maps to -80 instead.
        if(slider_val != 0) {   // The range of a mixer value is between -80 and 20.
            return 20f * Mathf.Log10(slider_val / 100f);
        }
        else return -80;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
