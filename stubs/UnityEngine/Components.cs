// A plain stand-in of the Unity engine: canvas, sprites, the animator and the sound device.
// The animator has a placeholder controller whose only state is "Base Layer.Idle"; AudioSource.Play
// writes a log line naming the clip instead of playing it.
using System.Collections.Generic;

namespace UnityEngine {

	public class Canvas : Component {

		public float scaleFactor = 1;
	}

	public class CanvasRenderer : Component {

		float alpha = 1;

		public void SetAlpha(float alpha) {
			this.alpha = alpha;
		}

		public float GetAlpha() {
			return alpha;
		}
	}

	public class Sprite : Object {
	}

	public class Animator : Component {

		public float speed = 1;

		Dictionary<string, int> integers = new Dictionary<string, int>();

		// No state but Idle, so a trigger starts nothing
		public void SetTrigger(string name) {
		}

		public void SetInteger(string name, int value) {
			integers[name] = value;
		}

		public int GetInteger(string name) {
			integers.TryGetValue(name, out int value);
			return value;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			return new AnimatorStateInfo();
		}

		internal override Component Clone(GameObject owner) {
			Animator copy = (Animator)base.Clone(owner);
			copy.integers = new Dictionary<string, int>(integers);
			return copy;
		}
	}

	public struct AnimatorStateInfo {

		public bool IsName(string name) {
			return name == "Base Layer.Idle";
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Component {

		public AudioClip clip;

		public void Play() {
			Debug.Log("Sound: " + clip.name);
		}
	}
}
