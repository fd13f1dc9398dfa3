namespace com.RalleVel
{
    using UnityEngine;

    /// <summary>
    /// Single instance of T tied to the current scene. After its object is destroyed, Unity's null
    /// check treats the field as null, so the next access looks it up again.
    /// </summary>
    public abstract class Singleton<T> : BetterBehaviour where T : BetterBehaviour
    {
        private static T _instance;

        private static bool _destroyed = false;

        protected Singleton() { }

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
                // The first Awake wins; later instances stay alive but are never returned by
                // Instance.
                _instance = this as T;
            }
        }

        private void OnApplicationQuit()
        {
            _instance = null;
            // Stops Instance from creating objects during shutdown.
            _destroyed = true;
        }
    }
}
