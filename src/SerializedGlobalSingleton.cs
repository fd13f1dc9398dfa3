namespace com.RalleVel
{
    using UnityEngine;

    /// <summary>
    /// Persistent single instance of T. Every instance this class resolves is marked
    /// DontDestroyOnLoad.
    /// </summary>
    public abstract class SerializedGlobalSingleton<T> : SerializedBetterBehaviour where T : SerializedBetterBehaviour
    {
        private static T _instance;

        protected SerializedGlobalSingleton() { }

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
            if (!_destroyed && _instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject obj = new GameObject(typeof(T).Name);
                    // AddComponent runs Awake immediately, and that nested call finds this new
                    // component before the outer assignment repeats it.
                    _instance = obj.AddComponent<T>();
                }
                // This runs whether the instance was found in the scene or created.
                DontDestroyOnLoad(_instance.gameObject);
            }
        }

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// NOTE: Inherited classes that override Awake should call base.Awake(), or manage duplicate instances on their own.
        /// </summary>
        protected virtual void Awake()
        {
            // Awake resolves rather than self-registers: if another T exists, the lookup may
            // return that one.
            CreateInstance();
        }

        private void OnApplicationQuit()
        {
            _instance = null;
            // Stops Instance from creating objects during shutdown.
            _destroyed = true;
        }
    }
}
