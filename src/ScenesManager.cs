/*
 * Stores the requested scene and switches to the loading scene, refusing requests for the loading
 * scene itself.
 */
using UnityEngine.SceneManagement;

namespace com.RalleVel
{
    public class ScenesManager : GlobalSingleton<ScenesManager>
    {
        public enum Scene
        {
            LoadingScene,
            /// <summary>
            /// The numeric value of LoadingScene is used as a build index, so reordering these
            /// members changes which scene loads.
            /// </summary>
            GameScene
        }

        private Scene _currentScene = Scene.GameScene;
        public Scene CurrentScene
        {
            get
            {
                return _currentScene;
            }

            set
            {
                _currentScene = value;
            }
        }

        /// <summary>
        /// Load the scene
        /// </summary>
        public void LoadScene(Scene scene)
        {
            if (scene == Scene.LoadingScene)
            {
                Debug.LogWarning("[SceneManager] Some script is attempting to load the Loading Scene");
                // An early return leaves _currentScene unchanged.
                return;
            }

            _currentScene = scene;
            // The target is never loaded here; only the scene at build index 0 is.
            SceneManager.LoadScene((int)Scene.LoadingScene);
        }
    }
}
