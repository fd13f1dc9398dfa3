namespace com.RalleVel
{
    using UnityEngine;

    /// <summary>
    /// Single instance of T that belongs to the current scene and is not persisted across loads.
    /// </summary>
    public abstract class SerializedSingleton<T> : SerializedBetterBehaviour where T : SerializedBetterBehaviour
    {
        private static T _instance;

        protected SerializedSingleton() { }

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
                // A scene instance is reused before a new object named after T is created.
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
            // Awake looks up any T in the scene, so the registered one may be a different instance
            // than this.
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
