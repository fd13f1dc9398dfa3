namespace com.RalleVel
{
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Loads the scene ScenesManager names as its target in the background, holds it at 90% and
    /// switches to it only once ActivateScene is called.
    /// </summary>
    public class SceneLoader : BetterBehaviour
    {
        /// <summary>
        /// Load progress from 0 to 0.9, where 0.9 means loaded and waiting for activation.
        /// </summary>
        private static float _progress;

        private AsyncOperation _loadOperation;
        private bool _activationAllowed;

        #region Properties
        public static float Progress { get { return _progress; } }
        #endregion

        #region MonoBehaviour's Methods
        private void Update()
        {
            if (_loadOperation != null)
            {
                _progress = Mathf.Min(_loadOperation.progress, 0.9f);
            }
        }
        #endregion

        #region Methods
        public void Init()
        {
            _progress = 0f;
            _loadOperation = SceneManager.LoadSceneAsync((int)GlobalSingleton<ScenesManager>.Instance.CurrentScene);
            _loadOperation.allowSceneActivation = _activationAllowed;
        }

        /// <summary>
        /// Lets the loaded scene replace this one. Called before Init, it applies once Init starts
        /// the load.
        /// </summary>
        public void ActivateScene()
        {
            _activationAllowed = true;

            if (_loadOperation != null)
            {
                _loadOperation.allowSceneActivation = true;
            }
        }
        #endregion
    }
}
