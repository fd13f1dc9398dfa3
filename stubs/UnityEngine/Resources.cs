// Stand-in for Unity's Resources: <Engine.ResourcesPath>/<path>.json, prefabs as templates, blank placeholders for what is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        private static readonly HashSet<string> _blank = new HashSet<string>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance;
            string file = Engine.ResourcesPath == null ? null : Path.Combine(Engine.ResourcesPath, path + ".json");
            string json = File.Exists(file) ? File.ReadAllText(file) : null;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            bool prefab = typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)
                || type == typeof(Object) && (_cache.ContainsKey("prefab:" + path) || json != null && (json.Contains("\"components\"") || json.Contains("\"children\"")));
            string key = (prefab ? "prefab:" : "asset:") + path;
            if (!_cache.TryGetValue(key, out Object cached))
            {
                if (json == null)
                {
                    _blank.Add(key);
                }
                cached = !prefab ? Filling.LoadAsset(json, name, type, a => _cache[key] = a)
                    : json != null ? Filling.BuildTemplate(json, name, go => _cache[key] = go)
                    : Filling.Blank(null, name, type);
                _cache[key] = cached;
            }
            if (!prefab)
            {
                return type.IsInstanceOfType(cached) ? cached : null;
            }
            Object found = Filling.Pick((GameObject)cached, type);
            if (found is null && _blank.Contains(key))
            {
                // Unity returns null for a path that does not exist; here a prefab with no file
                // yields a blank object holding the requested type.
                found = Filling.Pick(Filling.Blank((GameObject)cached, name, type), type);
            }
            else if (found is null)
            {
                Console.Error.WriteLine($"[Resources] {path}.json holds no {type.Name}");
            }
            return found;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in _cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList())
            {
                _cache.Remove(key);
            }
        }

        internal static void Clear()
        {
            _cache.Clear();
            _blank.Clear();
        }
    }
}
