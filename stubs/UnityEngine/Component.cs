// Stand-in for Unity's Component, Behaviour and MonoBehaviour (messages, enabled, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string tag) => _gameObject.tag == tag;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    (this as MonoBehaviour)?.Refresh();
                }
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject is not null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
        internal bool _running;
        internal bool _dying;

        /// <summary>
        /// On an inactive object the routine ends without running and nothing is logged; Unity also
        /// skips it but logs an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine._done = true;
            }
        }

        public void StopAllCoroutines()
        {
            Engine.Coroutines.ForEach(c => c._done |= ReferenceEquals(c._owner, this));
        }

        // Brings the messages up to date: Awake once when first live, then OnEnable/OnDisable on changes.
        internal void Refresh()
        {
            if (_destroyed || _gameObject is null)
            {
                return;
            }
            bool live = !_dying && _gameObject.IsLive;
            if (live && !_awoken)
            {
                _awoken = true;
                Engine.Behaviours.Add(this);
                Engine.Send(this, Msg.Awake);
                live = !_dying && !_destroyed && _gameObject.IsLive;
            }
            bool run = live && _enabled;
            if (run != _running)
            {
                _running = run;
                Engine.Send(this, run ? Msg.OnEnable : Msg.OnDisable);
            }
        }
    }
}
