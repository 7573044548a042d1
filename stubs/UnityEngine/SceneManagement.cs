// A plain stand-in of the Unity engine's scene loading (UnityEngine.SceneManagement). Scenes are built by
// the builders the host registered in Engine.scenes; a load happens in the first frame after its
// operation is allowed to activate.
using System.Linq;

namespace UnityEngine.SceneManagement {

	public static class SceneManager {

		internal static AsyncOperation loading;

		public static AsyncOperation LoadSceneAsync(string sceneName) {
			loading = new AsyncOperation { scene = sceneName };
			return loading;
		}

		// Destroys every object not kept by DontDestroyOnLoad, builds the scene and wakes its behaviours
		internal static void Activate() {
			if (loading == null || !loading.allowSceneActivation) return;
			foreach (GameObject game_object in GameObject.all.ToList()) {
				Transform root = game_object.transform;
				while (root.parent != null) root = root.parent;
				if (!root.gameObject.kept) Object.Destroy(game_object);
			}
			Engine.scenes[loading.scene]();
			foreach (MonoBehaviour behaviour in GameObject.all.SelectMany(game_object => game_object.GetComponents<MonoBehaviour>()).ToList()) {
				behaviour.Awaken();
			}
			loading.isDone = true;
			loading = null;
		}
	}
}
