// Stand-in for Unity's PlayerPrefs: a JSON file in a folder of its own under Engine.DataPath (kept apart from the
// game's files, as on the phone), written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Store _store;
        private static string _file;

        public static int GetInt(string key, int defaultValue = 0) => Data.Ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Data.Floats.TryGetValue(key, out float v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Data.Strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Change(key, s => s.Ints[key] = value);

        public static void SetFloat(string key, float value) => Change(key, s => s.Floats[key] = value);

        public static void SetString(string key, string value) => Change(key, s => s.Strings[key] = value);

        public static bool HasKey(string key) => Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);

        public static void DeleteKey(string key) => Change(key, s => { });

        public static void DeleteAll() => Change(null, s => { s.Ints.Clear(); s.Floats.Clear(); s.Strings.Clear(); });

        /// <summary>
        /// Empty because Change already writes the file on every set or delete; in Unity, Save
        /// writes pending changes to disk.
        /// </summary>
        public static void Save()
        {
        }

        internal static void Reload()
        {
            _store = null;
        }

        private static Store Data
        {
            get
            {
                string file = Path.Combine(Engine.DataPath, "PlayerPrefs", "PlayerPrefs.json");
                if (_store == null || file != _file)
                {
                    _file = file;
                    _store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                }
                return _store;
            }
        }

        private static void Change(string key, System.Action<Store> change)
        {
            Store store = Data;
            if (key != null)
            {
                store.Ints.Remove(key);
                store.Floats.Remove(key);
                store.Strings.Remove(key);
            }
            change(store);
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true }));
        }

        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }
    }
}
