// A plain stand-in of the Unity engine: behaviours, coroutines and the frame loop that the host runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class MonoBehaviour : Component {

		internal bool awoken, started;

		// Runs the coroutine to its first yield at once, as Unity does
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines() {
			Engine.coroutines.RemoveAll(coroutine => ReferenceEquals(coroutine.owner, this));
		}

		/// <summary>
		/// This is called only at scene load and from Instantiate, so an object set active later
		/// never gets Awake here, whereas Unity calls Awake on its first activation.
		/// </summary>
		internal void Awaken() {
			if (!awoken && alive && gameObject.activeInHierarchy) {
				awoken = true;
				Call("Awake");
			}
		}

		// Awake, Start and Update are found by name, whatever their access
		internal void Call(string method) {
			GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public class Coroutine {

		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		object wait;
		float resume_at;

		internal bool Ready() {
			if (wait is WaitForSeconds) return Time.time >= resume_at;
			if (wait is WaitUntil until) return until.predicate();
			if (wait is Coroutine inner) return inner.done;
			if (wait is AsyncOperation operation) return operation.isDone;
			return true;
		}

		internal void Step() {
			if (routine.MoveNext()) {
				wait = routine.Current;
				if (wait is WaitForSeconds seconds) resume_at = Time.time + seconds.seconds;
			} else {
				done = true;
				Engine.coroutines.Remove(this);
			}
		}
	}

	public class WaitForSeconds {

		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}

	public class WaitUntil {

		internal Func<bool> predicate;

		public WaitUntil(Func<bool> predicate) {
			this.predicate = predicate;
		}
	}

	public class AsyncOperation {

		internal string scene;

		public bool allowSceneActivation = true;

		public bool isDone { get; internal set; }
	}

	// What the host (the Unity player) does: registers the scenes, holds keys down and runs the frames
	public static class Engine {

		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<(Object obj, float time)> delayed = new List<(Object, float)>();
		static KeyCode? next_key;

		public static bool busy { get { return coroutines.Count > 0 || delayed.Count > 0 || SceneManagement.SceneManager.loading != null; } }

		// The key is down during the next frame
		public static void PressKey(KeyCode key) {
			next_key = key;
		}

		public static void Frame() {
			Time.time += Time.deltaTime;
			Input.key_down = next_key;
			next_key = null;
			SceneManagement.SceneManager.Activate();

			List<Coroutine> waiting = coroutines.ToList();
			List<MonoBehaviour> behaviours = GameObject.all.SelectMany(game_object => game_object.GetComponents<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(behaviour => behaviour && behaviour.gameObject.activeInHierarchy && !behaviour.started)) {
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(behaviour => behaviour && behaviour.gameObject.activeInHierarchy)) {
				behaviour.Call("Update");
			}

			// A destroyed behaviour's coroutines stop
			foreach (Coroutine coroutine in waiting.Where(coroutine => coroutines.Contains(coroutine))) {
				// Only a destroyed owner ends its coroutines here; Unity also stops them when the
				// owner's object is deactivated.
				if (!coroutine.owner) {
					coroutines.Remove(coroutine);
				} else if (coroutine.Ready()) {
					coroutine.Step();
				}
			}

			foreach ((Object obj, float time) due in delayed.Where(due => Time.time >= due.time).ToList()) {
				delayed.Remove(due);
				Object.Destroy(due.obj);
			}
			Input.key_down = null;
		}
	}
}
