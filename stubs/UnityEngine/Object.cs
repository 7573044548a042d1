// A plain stand-in of the Unity engine: objects, game objects, components and transforms.
// Every live GameObject is kept in one list, so that Find, FindWithTag and the frame loop can see it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public class Object {

		internal bool destroyed;

		public virtual string name { get; set; }

		internal virtual bool alive { get { return !destroyed; } }

		// A clone with no parent; its behaviours get Awake at once, as Unity does
		public static GameObject Instantiate(GameObject original) {
			// Unity names the clone with (Clone) appended, copies its children and points
			// references among the copied components at the copies. This stub keeps the name,
			// copies only the object's own components and leaves copied fields pointing where the
			// original's did.
			GameObject clone = new GameObject(original.name) { tag = original.tag };
			clone.SetActive(original.activeSelf);
			clone.components = original.components.Select(component => component.Clone(clone)).ToList();
			foreach (MonoBehaviour behaviour in clone.GetComponents<MonoBehaviour>()) {
				behaviour.Awaken();
			}
			return clone;
		}

		public static void Destroy(Object obj, float t = 0) {
			if (t > 0) {
				Engine.delayed.Add((obj, Time.time + t));
			} else if (obj is GameObject game_object && obj) {
				// Unity delays every Destroy to the end of the frame. Here a zero delay removes
				// the object at once, so it is gone from GameObject.all and Find before the
				// caller's next line.
				game_object.Remove();
			} else if (obj is Component component && obj) {
				component.destroyed = true;
				component.gameObject.components.Remove(component);
			}
		}

		public static void DontDestroyOnLoad(GameObject target) {
			target.kept = true;
		}

		// The components of type T on active objects
		public static T[] FindObjectsOfType<T>() {
			return GameObject.all.Where(game_object => game_object.activeInHierarchy).SelectMany(game_object => game_object.GetComponents<T>()).ToArray();
		}

		// As in Unity, a destroyed object counts as null
		public static implicit operator bool(Object obj) {
			return !ReferenceEquals(obj, null) && obj.alive;
		}

		public static bool operator ==(Object a, Object b) {
			return (a || b) ? ReferenceEquals(a, b) : true;
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object other) {
			return base.Equals(other);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}
	}

	public class GameObject : Object {

		internal static List<GameObject> all = new List<GameObject>();

		internal List<Component> components = new List<Component>();
		internal bool kept;

		public string tag;

		public GameObject(string name) {
			this.name = name;
			activeSelf = true;
			AddComponent<RectTransform>();
			all.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get; private set; }

		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			activeSelf = value;
		}

		public T AddComponent<T>() where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() {
			return components.OfType<T>().ToArray();
		}

		public static GameObject Find(string name) {
			return all.FirstOrDefault(game_object => game_object.name == name && game_object.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) {
			return all.FirstOrDefault(game_object => game_object.tag == tag && game_object.activeInHierarchy);
		}

		// Destroys this object and its children
		internal void Remove() {
			destroyed = true;
			all.Remove(this);
			foreach (GameObject child in all.Where(game_object => ReferenceEquals(game_object.transform.parent, transform)).ToList()) {
				child.Remove();
			}
		}
	}

	public class Component : Object {

		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		internal override bool alive { get { return !destroyed && !gameObject.destroyed; } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return gameObject.GetComponents<T>();
		}

		internal virtual Component Clone(GameObject owner) {
			Component copy = (Component)MemberwiseClone();
			copy.gameObject = owner;
			return copy;
		}
	}

	// Rotation is always the identity here, so points go through position and scale only
	public class Transform : Component {

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

		public Transform parent { get; private set; }

		// Positions are kept local, so worldPositionStays changes nothing
		public void SetParent(Transform parent, bool worldPositionStays) {
			this.parent = parent;
		}

		public Vector3 TransformPoint(float x, float y, float z) {
			Vector3 point = new Vector3(localPosition.x + localScale.x * x, localPosition.y + localScale.y * y, localPosition.z + localScale.z * z);
			return parent == null ? point : parent.TransformPoint(point.x, point.y, point.z);
		}

		internal override Component Clone(GameObject owner) {
			Transform copy = (Transform)base.Clone(owner);
			copy.parent = null;
			return copy;
		}
	}

	public class RectTransform : Transform {

		public Rect rect { get; set; }
	}
}
