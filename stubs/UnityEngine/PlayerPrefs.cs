// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file (LUDO_PREFS, default
// playerprefs.json in the current directory), one file per device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    // Read on first use, written on every change. Strings are JSON strings, ints whole numbers, floats have a point.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string s_Path;

        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("LUDO_PREFS");
                return string.IsNullOrEmpty(p) ? "playerprefs.json" : p;
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                string path = FilePath;
                if (s_Values == null || path != s_Path)
                    Load(path);
                return s_Values;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            if (Values.TryGetValue(key, out object v))
            {
                if (v is float f)
                    return f;
                if (v is int i)
                    return i;
            }
            return defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
                Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Dictionary<string, object> values = Values;
            using MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in values)
                {
                    if (kv.Value is string s)
                        w.WriteString(kv.Key, s);
                    else if (kv.Value is int i)
                        w.WriteNumber(kv.Key, i);
                    else if (kv.Value is float f)
                    {
                        w.WritePropertyName(kv.Key);
                        w.WriteRawValue(FloatText(f));
                    }
                }
                w.WriteEndObject();
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(s_Path));
            Directory.CreateDirectory(dir);
            File.WriteAllText(s_Path, Encoding.UTF8.GetString(ms.ToArray()) + "\n");
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        static string FloatText(float f)
        {
            if (float.IsNaN(f) || float.IsInfinity(f))
                return "0.0";
            string t = f.ToString("R", CultureInfo.InvariantCulture);
            return t.IndexOfAny(new[] { '.', 'E', 'e' }) >= 0 ? t : t + ".0";
        }

        static void Load(string path)
        {
            s_Path = path;
            s_Values = new Dictionary<string, object>();
            if (!File.Exists(path))
                return;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    if (p.Value.ValueKind == JsonValueKind.String)
                        s_Values[p.Name] = p.Value.GetString();
                    else if (p.Value.ValueKind == JsonValueKind.Number)
                    {
                        string raw = p.Value.GetRawText();
                        if (raw.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 && p.Value.TryGetInt32(out int i))
                            s_Values[p.Name] = i;
                        else
                            s_Values[p.Name] = (float)p.Value.GetDouble();
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: can't read " + path + ": " + e.Message);
            }
        }

        // PlayerLoop.Clear: read the file again on next use.
        internal static void Forget()
        {
            s_Values = null;
        }
    }
}
