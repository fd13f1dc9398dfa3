// Stand-in for UnityEngine.Object: names, ids, Unity's null rules, Destroy, Instantiate, FindObjectOfType.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _lastId;
        internal int _id = ++_lastId;
        internal string _name = "";
        internal bool _destroyed;

        public string name
        {
            get => this is Component c && c._gameObject is not null ? c._gameObject._name : _name;
            set
            {
                if (this is Component c && c._gameObject is not null)
                {
                    c._gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public int GetInstanceID() => _id;

        public override int GetHashCode() => _id;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && IsNull(this);

        public override string ToString() => $"{name} ({GetType().FullName})";

        internal static bool IsNull(Object o) => o is null || o._destroyed;

        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj, float t = 0f)
        {
            if (!IsNull(obj))
            {
                Engine.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (go is null)
            {
                return;
            }
            if (go.transform._parent is not null)
            {
                // Unity reports this through its console as a warning; here it goes to standard
                // error, and, as in Unity, the object is left unmarked.
                Console.Error.WriteLine($"[Engine] DontDestroyOnLoad only works for root objects: {go.name}");
                return;
            }
            go._keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Filling.Clone(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Filling.Clone(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Filling.Clone(original, parent, instantiateInWorldSpace, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Filling.Clone(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Filling.Clone(original, parent, true, position, rotation);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Find(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();

        private static System.Collections.Generic.IEnumerable<Object> Find(Type type)
        {
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go._components.ToArray())
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy._id = ++_lastId;
            copy._name = _name + "(Clone)";
            return copy;
        }
    }
}
