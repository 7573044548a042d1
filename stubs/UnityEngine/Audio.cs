// A plain stand-in of the Unity engine's audio mixer (UnityEngine.Audio): SetFloat writes a log line
// naming the parameter and its value instead of setting a sound device.
namespace UnityEngine.Audio {

	public class AudioMixer : Object {

		public bool SetFloat(string name, float value) {
			Debug.Log("Mixer: " + name + " = " + value);
			return true;
		}
	}
}
