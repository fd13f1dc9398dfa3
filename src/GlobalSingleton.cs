/*
 * Lazily provides one persistent instance of T. Instance first looks for an existing T in the
 * scene, and if none exists it creates a new GameObject with T added. Awake registers the first
 * instance to wake up and marks it DontDestroyOnLoad. On application quit the cached instance is
 * cleared and creation is blocked.
 */
namespace com.RalleVel
{
    using DG.Tweening;
    using UnityEngine;

    public abstract class GlobalSingleton<T> : BetterBehaviour where T : BetterBehaviour
    {
        /// <summary>
        /// Static fields belong to each closed generic type, so every T has its own instance and
        /// flag.
        /// </summary>
        private static T _instance;

        protected GlobalSingleton() { }

        private static bool _destroyed = false;

        public static T Instance
        {
            get
            {
                CreateInstance();

                return _instance;
            }
        }

        public static bool HasInstance
        {
            get
            {
                return _instance != null;
            }
        }

        private static void CreateInstance()
        {
            // Once _destroyed is set, Instance returns null instead of spawning an object during
            // shutdown.
            if (!_destroyed && _instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    _instance = obj.AddComponent<T>();
                }
            }
        }

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// NOTE: Inherited classes that override Awake should call base.Awake(), or manage duplicate instances on their own.
        /// </summary>
        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                DontDestroyOnLoad(_instance.gameObject);
            }
        }

        private void OnApplicationQuit()
        {
            _instance = null;
            _destroyed = true;
        }
    }
}
