// Stand-in for Unity's PlayerPrefs: ints, floats and strings by key, kept in "playerprefs.json" inside
// Application.persistentDataPath; read when first needed and again whenever that folder changes, and
// written on each change.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Stored
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Stored prefs;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Stored Prefs
        {
            get
            {
                string path = FilePath;
                if (prefs == null || path != loadedFrom)
                {
                    prefs = File.Exists(path) ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(path)) ?? new Stored() : new Stored();
                    loadedFrom = path;
                }
                return prefs;
            }
        }

        /// <summary>
        /// Each setter writes the file at once; Unity keeps changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); Prefs.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); Prefs.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Prefs.strings[key] = value; Save(); }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.ints.TryGetValue(key, out int v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.floats.TryGetValue(key, out float v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static bool HasKey(string key) => Prefs.ints.ContainsKey(key) || Prefs.floats.ContainsKey(key) || Prefs.strings.ContainsKey(key);

        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));

        // A key holds one value of one type, as in Unity.
        static void Remove(string key)
        {
            Prefs.ints.Remove(key);
            Prefs.floats.Remove(key);
            Prefs.strings.Remove(key);
        }
    }
}
