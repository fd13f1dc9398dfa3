// Stand-in for Unity's GameObject: components, activation, the GetComponent family.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;
        internal bool _dying;
        internal bool _keep;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true, null)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, true, components)
        {
        }

        // inScene false: a template (prefab asset) or an object still being built; it gets no messages.
        internal GameObject(string name, bool inScene, Type[] components)
        {
            _name = name;
            // Each new object starts with a RectTransform in this stub, whereas Unity gives a new
            // GameObject a plain Transform.
            _components.Add(new RectTransform { _gameObject = this });
            _inScene = inScene;
            if (inScene)
            {
                Engine.Roots.Add(this);
            }
            foreach (Type type in components ?? Type.EmptyTypes)
            {
                AddComponent(type);
            }
        }

        /// <summary>
        /// Any int is stored in this stub, while Unity accepts only layers 0 to 31 and reports an
        /// error for any other value.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string can be set here, while Unity throws when the tag is set to a name that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform => (Transform)_components[0];
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t is not null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // In the scene, active in the hierarchy and not being destroyed: its behaviours get messages.
        internal bool IsLive
        {
            get
            {
                if (!_inScene || _destroyed)
                {
                    return false;
                }
                for (Transform t = transform; t is not null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf || t._gameObject._dying)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                Engine.Refresh(this);
            }
        }

        /// <summary>
        /// In this stub, a tag that is not defined is only a string mismatch and gives false, while
        /// Unity also logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            Component added = Add(type, true);
            foreach (Component c in _components.ToArray())
            {
                (c as MonoBehaviour)?.Refresh();
            }
            return added;
        }

        // Adds a component without messages (its RequireComponent types first when asked).
        internal Component Add(Type type, bool required)
        {
            if (required)
            {
                foreach (Type need in Required(type))
                {
                    if (GetComponent(need) == null && !need.IsAbstract)
                    {
                        Add(need, true);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        internal static IEnumerable<Type> Required(Type type) =>
            type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>().SelectMany(a => a.Types)
                .Where(t => t != null && !typeof(Transform).IsAssignableFrom(t));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => Collect<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(includeInactive).ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t is not null; t = t._parent)
            {
                T found = t._gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        private IEnumerable<T> Collect<T>(bool includeInactive)
        {
            foreach (GameObject go in Hierarchy())
            {
                if (includeInactive || go.activeInHierarchy)
                {
                    foreach (T c in go.GetComponents<T>())
                    {
                        yield return c;
                    }
                }
            }
        }

        // This object and all its children, depth first.
        internal List<GameObject> Hierarchy(List<GameObject> into = null)
        {
            into ??= new List<GameObject>();
            into.Add(this);
            foreach (Transform child in transform._children)
            {
                child._gameObject.Hierarchy(into);
            }
            return into;
        }
    }
}
