// Stand-in for the Unity player loop: the host's handle on the stand-in engine (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal enum Msg
    {
        Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnDestroy,
        OnApplicationPause, OnApplicationFocus, OnApplicationQuit
    }

    public static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> Loads = new List<AsyncOperation>();
        internal static int ActiveScene = -1;
        private static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<Type, MethodInfo[]> _messages = new Dictionary<Type, MethodInfo[]>();
        private static string _dataPath;
        private static int _pendingScene = -1;

        public static string DataPath
        {
            get => _dataPath ??= Path.GetFullPath("save");
            set => _dataPath = value;
        }

        public static string ResourcesPath { get; set; }
        public static string[] SceneNames { get; set; } = new string[0];
        public static bool IsQuitting { get; private set; }
        // The player's fingers (screen points, finger i is fingerId i) and held keys, read by Input at each frame's start.
        public static Vector2[] Fingers { get; set; } = new Vector2[0];
        public static KeyCode[] Keys { get; set; } = new KeyCode[0];
        public static event Action OnUpdate;
        public static event Action OnLateUpdate;
        public static event Action OnReset;

        public static void LoadScene(int index)
        {
            if (SceneNames == null || index < 0 || index >= SceneNames.Length)
            {
                Console.Error.WriteLine($"[Engine] no scene with build index {index} in SceneNames");
                return;
            }
            foreach (GameObject root in Roots.ToArray())
            {
                if (!root._keep)
                {
                    DestroyNow(root);
                }
            }
            ActiveScene = index;
            string file = Path.Combine(ResourcesPath ?? "", "Scenes", SceneNames[index] + ".json");
            if (File.Exists(file))
            {
                Filling.BuildScene(File.ReadAllText(file));
            }
            else
            {
                Console.Error.WriteLine($"[Engine] no scene data {file}: the scene is empty");
            }
        }

        // No frame runs once the game has quit (Application.Quit): the app has ended.
        public static void Frame(float deltaTime)
        {
            if (IsQuitting)
            {
                return;
            }
            Time.Advance(deltaTime);
            Input.Advance(Fingers, Keys);
            MonoBehaviour[] list = Behaviours.ToArray();
            foreach (MonoBehaviour b in list)
            {
                if (b._running && !b._started)
                {
                    b._started = true;
                    if (Send(b, Msg.Start) is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            // FixedUpdate runs exactly once per frame here, whatever deltaTime is, while Unity
            // runs it as many times as whole fixed timesteps fit in the elapsed time, which can be
            // zero or several times in one frame.
            Each(list, Msg.FixedUpdate);
            Each(list, Msg.Update);
            Coroutine.StepAll();
            Raise(OnUpdate);
            Each(list, Msg.LateUpdate);
            Raise(OnLateUpdate);
            EndOfFrame();
        }

        public static void Pause(bool paused)
        {
            if (paused)
            {
                SendAll(Msg.OnApplicationFocus, false);
                SendAll(Msg.OnApplicationPause, true);
            }
            else
            {
                SendAll(Msg.OnApplicationPause, false);
                SendAll(Msg.OnApplicationFocus, true);
            }
        }

        public static void Quit()
        {
            IsQuitting = true;
            // Only OnApplicationQuit is sent, and every object stays alive; after it, Unity goes
            // on to disable and destroy all objects, sending OnDisable and OnDestroy.
            SendAll(Msg.OnApplicationQuit, null);
        }

        public static void Reset()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                DestroyNow(root);
            }
            Roots.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            Loads.Clear();
            _destroys.Clear();
            _pendingScene = -1;
            ActiveScene = -1;
            IsQuitting = false;
            Resources.Clear();
            Time.Reset();
            Fingers = new Vector2[0];
            Keys = new KeyCode[0];
            Input.Clear();
            PlayerPrefs.Reload();
            Application.OpenedURL = null;
            Raise(OnReset);
        }

        // The parent an object was first placed under (where its scene or prefab put it), kept when code moves it.
        public static Transform HomeOf(Transform transform) => transform._home;

        internal static void RequestScene(int index)
        {
            _pendingScene = index;
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            _destroys.Add(new KeyValuePair<Object, float>(target, Time.time + Math.Max(0f, delay)));
        }

        private static void EndOfFrame()
        {
            for (int i = 0; i < _destroys.Count; i++)
            {
                if (_destroys[i].Value <= Time.time)
                {
                    Object target = _destroys[i].Key;
                    _destroys.RemoveAt(i--);
                    DestroyNow(target);
                }
            }
            foreach (AsyncOperation op in Loads.ToArray())
            {
                // Progress grows by a fixed 0.45 a frame, capped at 0.9. A load starting at 0
                // therefore reaches 0.9 at its second end of frame and, if activation is allowed,
                // loads its scene and finishes there. In Unity, progress follows the actual
                // loading work.
                op.progress = Math.Min(0.9f, op.progress + 0.45f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    Loads.Remove(op);
                    LoadScene(op._scene);
                    op.Finish();
                }
            }
            if (_pendingScene >= 0)
            {
                int index = _pendingScene;
                _pendingScene = -1;
                LoadScene(index);
            }
        }

        // Awake/OnEnable/OnDisable for every behaviour of the object and its children, after a change.
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                (c as MonoBehaviour)?.Refresh();
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                Refresh(child._gameObject);
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target is null || target._destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                go._dying = true;
                Refresh(go);
                List<GameObject> all = go.Hierarchy();
                foreach (GameObject g in all)
                {
                    foreach (Component c in g._components.ToArray())
                    {
                        if (c is MonoBehaviour b && b._awoken && !b._destroyed)
                        {
                            Send(b, Msg.OnDestroy);
                        }
                    }
                }
                foreach (GameObject g in all)
                {
                    g._destroyed = true;
                    g._components.ForEach(c => c._destroyed = true);
                }
                Behaviours.RemoveAll(b => b._destroyed);
                go.transform.Detach();
            }
            else if (target is Transform)
            {
                Console.Error.WriteLine("[Engine] a Transform cannot be destroyed; destroy its GameObject");
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour b)
                {
                    b._dying = true;
                    b.Refresh();
                    if (b._awoken)
                    {
                        Send(b, Msg.OnDestroy);
                    }
                    Behaviours.Remove(b);
                }
                component._gameObject._components.Remove(component);
                component._destroyed = true;
            }
            else
            {
                Send(target, Msg.OnDestroy);
                target._destroyed = true;
            }
        }

        // Live scene objects depth first (inactive ones too when asked).
        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
        {
            foreach (GameObject root in Roots.ToArray())
            {
                foreach (GameObject go in root.Hierarchy())
                {
                    if (!go._destroyed && !go._dying && (includeInactive || go.activeInHierarchy))
                    {
                        yield return go;
                    }
                }
            }
        }

        // Calls a Unity message found by reflection (private or public, inherited); logs what it throws.
        internal static object Send(Object target, Msg msg, object arg = null)
        {
            Type type = target.GetType();
            if (!_messages.TryGetValue(type, out MethodInfo[] methods))
            {
                methods = new MethodInfo[Enum.GetValues<Msg>().Length];
                foreach (Msg m in Enum.GetValues<Msg>())
                {
                    Type[] args = m == Msg.OnApplicationPause || m == Msg.OnApplicationFocus ? new[] { typeof(bool) } : Type.EmptyTypes;
                    for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                    {
                        MethodInfo method = t.GetMethod(m.ToString(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                        if (method != null)
                        {
                            methods[(int)m] = method;
                            break;
                        }
                    }
                }
                _messages[type] = methods;
            }
            MethodInfo mi = methods[(int)msg];
            if (mi == null)
            {
                return null;
            }
            try
            {
                return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, arg == null ? null : new[] { arg }, null);
            }
            catch (Exception e)
            {
                Report(e, target, msg.ToString());
                return null;
            }
        }

        internal static void Report(Exception e, object target, string where)
        {
            string trace = string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains(" UnityEngine.Engine.Send")));
            Console.Error.WriteLine($"[{where}] {target}: {trace}");
        }

        private static void Each(MonoBehaviour[] list, Msg msg)
        {
            foreach (MonoBehaviour b in list)
            {
                if (b._running && b._started)
                {
                    Send(b, msg);
                }
            }
        }

        private static void SendAll(Msg msg, object arg)
        {
            foreach (MonoBehaviour b in Behaviours.ToArray())
            {
                if (!b._destroyed)
                {
                    Send(b, msg, arg);
                }
            }
        }

        private static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action handler in handlers.GetInvocationList())
            {
                try
                {
                    handler();
                }
                catch (Exception e)
                {
                    Report(e, handler.Method.DeclaringType, "Engine event");
                }
            }
        }
    }
}
