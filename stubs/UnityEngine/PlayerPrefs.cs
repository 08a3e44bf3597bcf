// Stand-in for UnityEngine.PlayerPrefs: the values live in PlayerPrefs.txt under Application.persistentDataPath, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // One line a key: type letter (i, f, s), escaped key and escaped value, tab-separated.
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string s_path;

        static Dictionary<string, object> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                // Unlike Unity, whose saved values do not depend on persistentDataPath, this stub
                // drops the in-memory values whenever that path changes and reloads them from the
                // file under the new path.
                if (path != s_path)
                {
                    s_path = path;
                    s_values.Clear();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string value = Uri.UnescapeDataString(parts[2]);
                            s_values[Uri.UnescapeDataString(parts[1])] = parts[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                                : parts[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
                        }
                    }
                }
                return s_values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object value) && value is T t ? t : defaultValue;

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);

        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);

        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Set(key, value);

        public static void SetFloat(string key, float value) => Set(key, value);

        public static void SetString(string key, string value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                lines.Add(type + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(value));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(s_path));
            File.WriteAllLines(s_path, lines);
        }
    }
}
