// A plain stand-in of the Unity engine: time, log, keyboard, screen, application and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class Time {

		public static float time { get; internal set; }

		// A fixed step a frame, so that runs repeat
		public static float deltaTime { get { return 0.02f; } }
	}

	// The log goes to standard error, a line a message
	public static class Debug {

		public static void Log(object message) {
			Console.Error.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public enum KeyCode { Escape }

	public static class Input {

		internal static KeyCode? key_down;

		public static bool GetKeyDown(KeyCode key) {
			return key_down == key;
		}
	}

	public struct Resolution {

		public int width, height, refreshRate;

		public override string ToString() {
			return width + " x " + height + " @ " + refreshRate + "Hz";
		}
	}

	public static class Screen {

		public static bool fullScreen { get; set; }

		public static int width { get { return 1080; } }

		public static int height { get { return 1920; } }

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
	}

	public static class Application {

		public static event Action quitting;

		public static void Quit() {
			PlayerPrefs.Save();
			quitting?.Invoke();
		}
	}

	// Integers kept in a plain text file in the working folder, a KEY=value line each
	public static class PlayerPrefs {

		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> prefs;

		static Dictionary<string, int> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, int>();
					if (File.Exists(file)) {
						foreach (string[] pair in File.ReadAllLines(file).Select(line => line.Split('=')).Where(pair => pair.Length == 2)) {
							prefs[pair[0].Trim()] = int.Parse(pair[1]);
						}
					}
				}
				return prefs;
			}
		}

		public static bool HasKey(string key) {
			return Prefs.ContainsKey(key);
		}

		public static int GetInt(string key) {
			Prefs.TryGetValue(key, out int value);
			return value;
		}

		public static void SetInt(string key, int value) {
			Prefs[key] = value;
		}

		public static void Save() {
			File.WriteAllLines(file, Prefs.Select(pair => pair.Key + "=" + pair.Value));
		}

		public static void DeleteAll() {
			prefs = new Dictionary<string, int>();
		}
	}
}
