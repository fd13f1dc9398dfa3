// Stand-in for what the Unity editor and serializer did: scenes and prefabs built from JSON data,
// serialized fields filled (data, then auto-fill with blank placeholders; null in the data leaves a field empty,
// "@Name" also fills an interface field), hierarchies cloned by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    // One scene, template or clone being made: its objects (for "@Name" and the one-of-a-kind rule), its field data,
    // and the builds it was started from (a Resources.Load while a scene is built sees that scene's objects).
    internal sealed class Build
    {
        private static Build _open;
        private readonly Build _outer = _open;
        private List<Component> _candidates;
        public readonly List<GameObject> Objects = new List<GameObject>();
        public readonly List<KeyValuePair<object, JsonElement>> Data = new List<KeyValuePair<object, JsonElement>>();
        public readonly List<Component> Made = new List<Component>();

        public IEnumerable<Build> Chain
        {
            get
            {
                for (Build b = this; b != null; b = b._outer)
                {
                    yield return b;
                }
            }
        }

        public List<Component> Candidates => _candidates ??= Chain.SelectMany(b => b.Objects).Concat(Engine.SceneObjects(true))
            .SelectMany(g => g._components).Where(c => !c._destroyed).ToList();

        public void Run(Action fill)
        {
            Build saved = _open;
            _open = this;
            try
            {
                fill();
            }
            finally
            {
                _open = saved;
            }
        }
    }

    internal static class Filling
    {
        private const int MaxDepth = 4;
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly JsonDocumentOptions Options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        private static readonly Dictionary<Type, FieldInfo[]> _serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Assembly, bool> _system = new Dictionary<Assembly, bool>();
        private static readonly ConditionalWeakTable<object, HashSet<FieldInfo>> _none = new ConditionalWeakTable<object, HashSet<FieldInfo>>();
        private static Dictionary<string, Type> _types;
        private static int _assemblies;

        internal static void BuildScene(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json, Options);
            var build = new Build();
            var roots = new List<GameObject>();
            if (doc.RootElement.TryGetProperty("objects", out JsonElement objects))
            {
                foreach (JsonElement data in objects.EnumerateArray())
                {
                    roots.Add(Create(data, null, build));
                }
            }
            Fill(build);
            roots.ForEach(PutInScene);
            roots.ForEach(Engine.Refresh);
        }

        // A prefab asset: not in the scene, no messages; `created` caches it before its fields are filled (cycles).
        internal static GameObject BuildTemplate(string json, string name, Action<GameObject> created)
        {
            using JsonDocument doc = JsonDocument.Parse(json, Options);
            var build = new Build();
            GameObject go = Create(doc.RootElement, null, build);
            go._name = Text(doc.RootElement, "name") ?? name;
            created(go);
            Fill(build);
            return go;
        }

        internal static GameObject Blank(GameObject go, string name, Type type)
        {
            go ??= new GameObject(name, false, null);
            Type concrete = type == typeof(GameObject) || type == typeof(Object) ? null : Concrete(type);
            if (concrete != null && !typeof(Transform).IsAssignableFrom(concrete) && go.GetComponent(type) == null)
            {
                go.Add(concrete, true);
            }
            var build = new Build();
            build.Objects.Add(go);
            Fill(build);
            return go;
        }

        internal static Object LoadAsset(string json, string name, Type type, Action<Object> created)
        {
            using JsonDocument doc = json == null ? null : JsonDocument.Parse(json, Options);
            Type actual = doc != null && doc.RootElement.TryGetProperty("$type", out JsonElement typeName) ? FindType(typeName.GetString()) : Concrete(type);
            if (actual == null)
            {
                return null;
            }
            var asset = (Object)New(actual);
            asset._name = name;
            created(asset);
            var build = new Build();
            build.Run(() =>
            {
                if (doc != null)
                {
                    FillObject(asset, doc.RootElement, build);
                }
                AutoFill(asset, null, build, 0);
            });
            return asset;
        }

        internal static Object Pick(GameObject go, Type type) => go is null ? null : type.IsInstanceOfType(go) ? go : go.GetComponent(type);

        private static GameObject Create(JsonElement data, Transform parent, Build build)
        {
            var go = new GameObject(Text(data, "name") ?? "GameObject", false, null);
            go._activeSelf = !data.TryGetProperty("active", out JsonElement active) || active.GetBoolean();
            go.transform.Attach(parent);
            build.Objects.Add(go);
            if (data.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = FindType(Text(c, "type"));
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        Warn($"no component type '{Text(c, "type")}' (object {go.name})");
                        continue;
                    }
                    Component component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.Add(type, false);
                    if (c.TryGetProperty("fields", out JsonElement fields))
                    {
                        build.Data.Add(new KeyValuePair<object, JsonElement>(component, fields));
                    }
                }
            }
            foreach (Component c in go._components.ToArray())
            {
                foreach (Type need in GameObject.Required(c.GetType()))
                {
                    if (go.GetComponent(need) == null && !need.IsAbstract)
                    {
                        go.Add(need, true);
                    }
                }
            }
            if (data.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    Create(child, go.transform, build);
                }
            }
            return go;
        }

        private static void Fill(Build build) => build.Run(() =>
        {
            foreach (KeyValuePair<object, JsonElement> pair in build.Data)
            {
                FillObject(pair.Key, pair.Value, build);
            }
            foreach (GameObject go in build.Objects.ToArray())
            {
                foreach (Component c in go._components.ToArray())
                {
                    AutoFill(c, go, build, 0);
                }
            }
        });

        private static void PutInScene(GameObject root)
        {
            root.Hierarchy().ForEach(go => go._inScene = true);
            if (root.transform._parent is null)
            {
                Engine.Roots.Add(root);
            }
        }

        // Fields by name from data (private fields of base classes too; a writable property when no field has the name).
        private static void FillObject(object target, JsonElement fields, Build build)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                if (p.Name == "$type")
                {
                    continue;
                }
                try
                {
                    FieldInfo field = null;
                    for (Type t = target.GetType(); t != null && field == null; t = t.BaseType)
                    {
                        field = t.GetField(p.Name, Declared);
                    }
                    PropertyInfo property = field == null ? target.GetType().GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
                    if (field != null)
                    {
                        field.SetValue(target, Value(p.Value, field.FieldType, field.GetValue(target), build));
                        if (p.Value.ValueKind == JsonValueKind.Null)
                        {
                            _none.GetOrCreateValue(target).Add(field); // "None" in the inspector: no auto-fill
                        }
                    }
                    else if (property != null && property.CanWrite)
                    {
                        // Unity's serializer never writes properties, but here data may set any
                        // writable property, private ones included, when no field has that name.
                        property.SetValue(target, Value(p.Value, property.PropertyType, property.CanRead ? property.GetValue(target) : null, build));
                    }
                    else
                    {
                        Warn($"no field '{p.Name}' in {target.GetType().FullName}");
                    }
                }
                catch (Exception e)
                {
                    Warn($"field '{p.Name}' of {target.GetType().FullName}: {e.Message}");
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        private static object Value(JsonElement v, Type type, object current, Build build)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (v.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType && t == type ? Activator.CreateInstance(type) : null;
            }
            if (t == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (t == typeof(bool))
            {
                return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
            }
            if (t.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
            }
            if (t.IsPrimitive || t == typeof(decimal))
            {
                object number = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture)
                    : v.TryGetInt64(out long whole) ? whole : v.GetDouble();
                return Convert.ChangeType(number, t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t) || t.IsInterface && v.ValueKind == JsonValueKind.String)
            {
                return Reference(v, t, build);
            }
            if (t.IsArray)
            {
                JsonElement[] items = v.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Value(items[i], t.GetElementType(), null, build), i);
                }
                return array;
            }
            if (IsGeneric(t, typeof(List<>)))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement item in v.EnumerateArray())
                {
                    list.Add(Value(item, t.GetGenericArguments()[0], null, build));
                }
                return list;
            }
            // Unity's serializer does not store Dictionary fields, yet here data can fill them,
            // and Instantiate copies them too.
            if (IsGeneric(t, typeof(Dictionary<,>)))
            {
                Type[] kv = t.GetGenericArguments();
                var dict = (IDictionary)Activator.CreateInstance(t);
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    dict[Key(p.Name, kv[0], build)] = Value(p.Value, kv[1], null, build);
                }
                return dict;
            }
            if (v.ValueKind == JsonValueKind.Object)
            {
                Type actual = t;
                if (v.TryGetProperty("$type", out JsonElement name))
                {
                    actual = FindType(name.GetString()) ?? throw new ArgumentException($"no type '{name.GetString()}'");
                }
                object target = current != null && current.GetType() == actual ? current : New(actual);
                FillObject(target, v, build);
                return target;
            }
            if (v.ValueKind == JsonValueKind.Array && t.IsValueType)
            {
                object target = current ?? Activator.CreateInstance(t);
                FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
                int i = 0;
                foreach (JsonElement item in v.EnumerateArray())
                {
                    fields[i].SetValue(target, Value(item, fields[i].FieldType, null, build));
                    i++;
                }
                return target;
            }
            if (t == typeof(object))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Number ? v.GetDouble() : v.GetBoolean();
            }
            throw new FormatException($"cannot make {t.Name} from {v.ValueKind}");
        }

        private static object Key(string text, Type type, Build build)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return typeof(Object).IsAssignableFrom(type) ? Named(text, type, build) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // "@Name" or "@A/B": an object of the scene or template being built (or of the live scene); else a Resources path.
        private static Object Named(string text, Type type, Build build)
        {
            if (!text.StartsWith("@"))
            {
                return Resources.Load(text, type);
            }
            string[] parts = text.Substring(1).Split('/', 2);
            GameObject go = build.Objects.Find(g => g._name == parts[0]) ?? Engine.SceneObjects(true).FirstOrDefault(g => g._name == parts[0]);
            if (go is not null && parts.Length > 1)
            {
                go = go.transform.Find(parts[1])?._gameObject;
            }
            Object found = Pick(go, type);
            if (found is null)
            {
                Warn($"no {type.Name} at '{text}'");
            }
            return found;
        }

        private static Object Reference(JsonElement v, Type type, Build build)
        {
            if (v.ValueKind == JsonValueKind.String)
            {
                return Named(v.GetString(), type, build);
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                var inline = new Build();
                GameObject go = Create(v, null, inline);
                Fill(inline);
                return Pick(go, type);
            }
            Type actual = v.TryGetProperty("$type", out JsonElement name) ? FindType(name.GetString()) : Concrete(type);
            var asset = (Object)New(actual);
            FillObject(asset, v, build);
            AutoFill(asset, null, build, 1);
            return asset;
        }

        internal static object New(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return ScriptableObject.CreateInstance(type);
            }
            bool hasConstructor = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            return hasConstructor ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // After data: empty serialized fields get what the Unity editor would have shown (see README.md, "Stand-ins (stubs/)").
        private static void AutoFill(object target, GameObject owner, Build build, int depth)
        {
            if (target == null || depth > MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in Serialized(target.GetType()))
            {
                object value = field.GetValue(target);
                // A field set to null in the data stays null even when its type is a
                // [Serializable] plain class; Unity's serializer always recreates such a field as
                // a new instance.
                if (_none.TryGetValue(target, out HashSet<FieldInfo> none) && none.Contains(field))
                {
                    continue;
                }
                if (value is Object o ? !Object.IsNull(o) : value != null)
                {
                    if (IsPlain(value.GetType()))
                    {
                        AutoFill(value, owner, build, depth + 1);
                    }
                    continue;
                }
                object made = Make(field.FieldType, field.Name, owner, build, depth);
                if (made != null)
                {
                    field.SetValue(target, made);
                }
            }
        }

        private static object Make(Type type, string field, GameObject owner, Build build, int depth)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (IsGeneric(type, typeof(List<>)) || IsGeneric(type, typeof(Dictionary<,>)))
            {
                return Activator.CreateInstance(type);
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
            {
                return Placeholder(type, field, owner, build, depth);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Type concrete = Concrete(type);
                if (concrete == null || depth >= MaxDepth)
                {
                    return null;
                }
                var asset = (Object)New(concrete);
                asset._name = field;
                AutoFill(asset, null, build, depth + 1);
                return asset;
            }
            if (IsPlain(type) && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object plain = Activator.CreateInstance(type, true);
                AutoFill(plain, owner, build, depth + 1);
                return plain;
            }
            return null;
        }

        private static Object Placeholder(Type type, string field, GameObject owner, Build build, int depth)
        {
            bool prefab = field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            bool own = !prefab && IsOwn(type);
            if (own)
            {
                List<Component> matches = build.Candidates.Where(type.IsInstanceOfType).Take(2).ToList();
                Component made = build.Chain.SelectMany(b => b.Made).FirstOrDefault(type.IsInstanceOfType);
                if (matches.Count == 1 || matches.Count == 0 && made != null)
                {
                    return matches.Count == 1 ? matches[0] : made;
                }
            }
            Type concrete = type == typeof(GameObject) ? type : Concrete(type);
            if (concrete == null || depth >= MaxDepth)
            {
                return null;
            }
            var go = new GameObject(field, false, null);
            if (!prefab && owner is not null)
            {
                go.transform.Attach(owner.transform);
            }
            if (concrete != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(concrete))
            {
                Component c = go.Add(concrete, true);
                if (own)
                {
                    build.Made.Add(c);
                }
            }
            foreach (Component c in go._components.ToArray())
            {
                AutoFill(c, go, build, depth + 1);
            }
            return Pick(go, type);
        }

        // Instantiate: copy the hierarchy, construct each component, copy its fields, point references into the copy.
        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            if (source is null)
            {
                return original.CloneAsset();
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var build = new Build();
            GameObject root = CopyObject(source, null, map, build);
            root._name = source._name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    // Copied components get no OnAfterDeserialize call here, whereas Unity's
                    // Instantiate calls OnBeforeSerialize on the source and OnAfterDeserialize on
                    // the copy.
                    CopyFields(c, pair.Value, map, 0);
                }
            }
            Fill(build);
            Transform t = root.transform;
            Vector3 world = source.transform.position;
            Quaternion worldRotation = source.transform.rotation;
            t.Attach(parent);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent is null || worldStays)
            {
                t.position = world;
                t.rotation = worldRotation;
            }
            if (parent is null || parent._gameObject._inScene)
            {
                PutInScene(root);
                Engine.Refresh(root);
            }
            return (Object)map[original];
        }

        private static GameObject CopyObject(GameObject source, Transform parent, Dictionary<object, object> map, Build build)
        {
            var go = new GameObject(source._name, false, null) { _activeSelf = source._activeSelf, layer = source.layer, tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.CopyFrom(source.transform);
            go.transform.Attach(parent);
            build.Objects.Add(go);
            foreach (Component c in source._components)
            {
                if (!(c is Transform) && !c._destroyed)
                {
                    Component copy = go.Add(c.GetType(), false);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)copy)._enabled = b._enabled;
                    }
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform._children)
            {
                CopyObject(child._gameObject, go.transform, map, build);
            }
            return go;
        }

        // Serialized fields by value (nested plain objects, arrays, lists, dictionaries); other fields keep the
        // constructor's value unless they hold a value type, a string or a UnityEngine.Object (remapped into the copy).
        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            for (Type t = source.GetType(); t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    object value = f.GetValue(source);
                    // The field's type is not checked, so public fields of dictionaries and of
                    // classes without [Serializable] are also copied by value. Unity's Instantiate
                    // leaves such fields as the clone's constructor set them.
                    if (IsSerialized(f))
                    {
                        f.SetValue(target, Copy(value, map, depth + 1));
                    }
                    else if (value is Object o)
                    {
                        // Unity's Instantiate copies no non-serialized field. Here, non-serialized
                        // Object references are remapped, and value-type or string values are
                        // carried over.
                        f.SetValue(target, map.TryGetValue(o, out object mapped) ? mapped : o);
                    }
                    else if (value != null && (f.FieldType.IsValueType || value is string) && !f.IsInitOnly)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        private static object Copy(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null || value is string || value is Delegate || value.GetType().IsValueType || depth > 10)
            {
                return value;
            }
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            if (value is Object)
            {
                return value;
            }
            Type t = value.GetType();
            if (value is Array array && array.Rank == 1)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (IsGeneric(t, typeof(List<>)))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    list.Add(Copy(item, map, depth + 1));
                }
                return list;
            }
            if (IsGeneric(t, typeof(Dictionary<,>)))
            {
                var dict = (IDictionary)Activator.CreateInstance(t);
                map[value] = dict;
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    dict[Copy(e.Key, map, depth + 1)] = Copy(e.Value, map, depth + 1);
                }
                return dict;
            }
            if (!IsPlain(t))
            {
                return value;
            }
            object plain = New(t);
            map[value] = plain;
            CopyFields(value, plain, map, depth);
            (plain as ISerializationCallbackReceiver)?.OnAfterDeserialize();
            return plain;
        }

        // Unity's rule (plus Odin's): public or [SerializeField]/[OdinSerialize], not static, readonly or [NonSerialized].
        private static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.GetCustomAttributes(true).Any(a => a.GetType().Name.StartsWith("SerializeField") || a.GetType().Name.StartsWith("OdinSerialize")));

        private static FieldInfo[] Serialized(Type type)
        {
            if (!_serialized.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && !IsCore(t); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(Declared).Where(IsSerialized));
                }
                _serialized[type] = fields = list.ToArray();
            }
            return fields;
        }

        private static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(RectTransform);

        private static bool IsPlain(Type t) => t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t)
            && !typeof(Delegate).IsAssignableFrom(t) && !IsSystem(t.Assembly);

        private static bool IsOwn(Type t) => t.Assembly != typeof(Object).Assembly && !IsSystem(t.Assembly);

        private static bool IsSystem(Assembly a)
        {
            if (!_system.TryGetValue(a, out bool system))
            {
                string n = a.GetName().Name;
                _system[a] = system = n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard"
                    || n.StartsWith("MessagePack") || n.StartsWith("xunit");
            }
            return system;
        }

        private static bool IsGeneric(Type t, Type definition) => t.IsGenericType && t.GetGenericTypeDefinition() == definition;

        // The type itself, or for an abstract stand-in type (Graphic, Renderer, Texture) its first concrete subclass.
        private static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface)
            {
                return t;
            }
            if (IsOwn(t) || t == typeof(Object))
            {
                return null;
            }
            return t.Assembly.GetTypes().Where(x => !x.IsAbstract && t.IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(x => x.FullName, StringComparer.Ordinal).FirstOrDefault();
        }

        // A full name ("Ns.Outer+Inner" or "Ns.Outer.Inner") or a short name unique among the loaded non-system assemblies.
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (_types == null || assemblies.Length != _assemblies)
            {
                _assemblies = assemblies.Length;
                _types = new Dictionary<string, Type>();
                var shortNames = new Dictionary<string, Type>();
                foreach (Assembly a in assemblies.Where(a => !a.IsDynamic && !IsSystem(a)))
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(x => x != null).ToArray();
                    }
                    foreach (Type t in types.Where(x => x.FullName != null))
                    {
                        _types[t.FullName] = t;
                        _types[t.FullName.Replace('+', '.')] = t;
                        shortNames[t.Name] = shortNames.ContainsKey(t.Name) ? null : t;
                    }
                }
                foreach (KeyValuePair<string, Type> pair in shortNames)
                {
                    _types.TryAdd(pair.Key, pair.Value);
                }
            }
            if (_types.TryGetValue(name, out Type found))
            {
                if (found == null)
                {
                    Warn($"type name '{name}' is not unique: use the full name");
                }
                return found;
            }
            return Type.GetType(name);
        }

        private static string Text(JsonElement data, string property) =>
            data.ValueKind == JsonValueKind.Object && data.TryGetProperty(property, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        private static void Warn(string message) => Console.Error.WriteLine("[Filling] " + message);
    }
}
