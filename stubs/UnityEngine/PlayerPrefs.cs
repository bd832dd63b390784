// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file (LUDO_PREFS, default
// playerprefs.json in the current directory), one file per device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // Read on first use, written on every change. Strings are JSON strings, ints numbers.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_Path;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("LUDO_PREFS");
                if (string.IsNullOrEmpty(path))
                    path = "playerprefs.json";
                if (s_Values == null || path != s_Path)
                    Load(path);
                return s_Values;
            }
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : "";
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : 0;
        }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }

        /// <summary>
        /// Each change rewrites the whole file at once, while Unity keeps changes in memory until
        /// PlayerPrefs.Save or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Values[key] = value;
            string dir = Path.GetDirectoryName(Path.GetFullPath(s_Path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values, new JsonSerializerOptions { WriteIndented = true }));
        }

        static void Load(string path)
        {
            s_Path = path;
            s_Values = new Dictionary<string, object>();
            if (!File.Exists(path))
                return;
            try
            {
                foreach (KeyValuePair<string, JsonElement> p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
                {
                    // Values that are neither strings nor 32-bit integers, floats among them, are
                    // dropped on load, while Unity's PlayerPrefs also stores floats.
                    if (p.Value.ValueKind == JsonValueKind.String)
                        s_Values[p.Key] = p.Value.GetString();
                    else if (p.Value.TryGetInt32(out int i))
                        s_Values[p.Key] = i;
                }
            }
            catch (Exception e)
            {
                Debug.Log("PlayerPrefs: can't read " + path + ": " + e.Message);
            }
        }
    }
}
