// Stand-in for Unity's SceneManager and AsyncOperation: loads are handed to Engine at the end of a frame.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal int _scene;

        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
            completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        /// <summary>
        /// Loaded and valid follow buildIndex alone here; in Unity a loaded scene that is not in
        /// the build settings has buildIndex -1 yet is valid and loaded.
        /// </summary>
        public bool isLoaded => buildIndex >= 0;
        public bool IsValid() => buildIndex >= 0;
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings => Engine.SceneNames?.Length ?? 0;

        public static void LoadScene(int sceneBuildIndex) => Engine.RequestScene(sceneBuildIndex);

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName));

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation { _scene = sceneBuildIndex };
            Engine.Loads.Add(op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName));

        public static Scene GetActiveScene()
        {
            int i = Engine.ActiveScene;
            string name = i >= 0 && i < sceneCountInBuildSettings ? Engine.SceneNames[i] : "";
            return new Scene { name = name, buildIndex = i };
        }

        private static int IndexOf(string sceneName)
        {
            int index = Array.FindIndex(Engine.SceneNames ?? new string[0], n => n == sceneName || n.EndsWith("/" + sceneName));
            if (index < 0)
            {
                Console.Error.WriteLine($"[SceneManager] scene '{sceneName}' is not in Engine.SceneNames");
            }
            return index;
        }
    }
}
