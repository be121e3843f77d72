// Stand-in for the Unity engine: scenes, built by the host's registered builders.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _active;

        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>
        /// In this stub GetActiveScene gives a default Scene with a null name until a scene is set
        /// active, while Unity always reports a loaded scene.
        /// </summary>
        public static Scene GetActiveScene() => _active;

        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);

        internal static void SetActive(Scene scene)
        {
            var previous = _active;
            _active = scene;
            activeSceneChanged?.Invoke(previous, scene);
        }
    }
}
