// Stand-in for Unity's PlayerPrefs: one JSON file under Application.persistentDataPath, written through on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.json";
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(EngineHost.PersistentDataPath, FileName); } }

        internal static void Unload() { values = null; }

        // Each key keeps its kind (int or string), as in Unity: GetInt on a string key gives the default.
        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return values;
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        JsonElement v = p.Value.GetProperty("v");
                        switch (p.Value.GetProperty("t").GetString())
                        {
                            case "int": values[p.Name] = v.GetInt32(); break;
                            default: values[p.Name] = v.GetString(); break;
                        }
                    }
                return values;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
                {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in Values)
                    {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int i) { w.WriteString("t", "int"); w.WriteNumber("v", i); }
                        else { w.WriteString("t", "string"); w.WriteString("v", (string)kv.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string tmp = FilePath + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, FilePath, true);
            }
        }

        static void Set(string key, object value) { Values[key] = value; Write(); }

        static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }

        public static void SetInt(string key, int value) { Set(key, value); }

        public static int GetInt(string key) { return Get(key, 0); }

        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }

        /// <summary>
        /// A null value is stored as an empty string.
        /// </summary>
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static string GetString(string key) { return Get(key, ""); }

        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { if (Values.Remove(key)) Write(); }

        public static void DeleteAll() { Values.Clear(); Write(); }

        /// <summary>
        /// Every change is already on disk, so this only rewrites the same content; Unity keeps
        /// changes in memory until Save or quit.
        /// </summary>
        public static void Save() { Write(); }
    }
}
