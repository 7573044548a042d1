// A plain stand-in of the Unity engine's UI (UnityEngine.UI): texts, images, buttons, sliders and toggles.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI {

	public class Text : Component {

		public string text;
	}

	public class Image : Component {

		public Sprite sprite;
	}

	public class Button : Component {

		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent();
	}

	// onValueChanged fires when the value changes
	public class Slider : Component {

		public float minValue = 0, maxValue = 1;
		public UnityEvent<float> onValueChanged = new UnityEvent<float>();
		float current;

		public float value {
			get { return current; }
			set {
				value = Math.Clamp(value, minValue, maxValue);
				if (value != current) {
					current = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	// onValueChanged fires when isOn changes; turning one toggle of a group on turns the others off
	public class Toggle : Component {

		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		ToggleGroup toggle_group;
		bool on;

		public ToggleGroup group {
			get { return toggle_group; }
			set {
				toggle_group = value;
				value.toggles.Add(this);
			}
		}

		public bool isOn {
			get { return on; }
			set {
				if (value == on) return;
				on = value;
				if (on && toggle_group != null) {
					foreach (Toggle other in toggle_group.toggles) {
						if (other != this) other.isOn = false;
					}
				}
				onValueChanged.Invoke(on);
			}
		}
	}

	public class ToggleGroup : Component {

		internal List<Toggle> toggles = new List<Toggle>();
	}
}
