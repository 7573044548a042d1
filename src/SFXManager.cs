/*
 * Persistent sound player that applies the saved volumes to the mixer at start and plays effects
 * by Clip value.
 */
using UnityEngine;
using UnityEngine.Audio;

public enum Clip { Click, Select, Swap, Fuse, Exturn };

public class SFXManager : MonoBehaviour {

	public static SFXManager instance;

	public AudioMixer audio_mixer;

	private AudioSource[] sfx;

	private void Start() {
		if(instance == null) {
			DontDestroyOnLoad(this.gameObject);
			instance = this.GetComponent<SFXManager>();
			sfx = GetComponents<AudioSource>();
			
			audio_mixer.SetFloat ("sfxVol", SettingsSliders.slider_to_db(GameParameters.EFFECTS_VOLUME));
			audio_mixer.SetFloat ("musicVol", SettingsSliders.slider_to_db(GameParameters.MUSIC_VOLUME));
		} else
			Destroy(this.gameObject);
	}

	public void PlaySFX (Clip audioClip) {
		// Clip values index the AudioSource components in their returned order, so that order must
		// match the enum.
		sfx[(int)audioClip].Play();
	}
}
