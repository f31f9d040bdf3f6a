// Stand-in for the Unity engine's PlayerPrefs, written for this project (not Unity's code): one text
// file, named by the PLAYERPREFS environment variable (else under the user's config folder), read
// when first used or when the variable names another file, written on each set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class PlayerPrefs {
		private static string _path;
		private static Dictionary<string, object> _prefs;

		private static Dictionary<string, object> Prefs {
			get {
				string path = Environment.GetEnvironmentVariable("PLAYERPREFS");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GameDice", "playerprefs");
				if (path != _path) {
					_path = path;
					_prefs = new Dictionary<string, object>();
					// One line a key: type, key and value, split by tabs.
					foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0]) {
						string[] part = line.Split('\t');
						if (part[0] == "int")
							_prefs[part[1]] = int.Parse(part[2], CultureInfo.InvariantCulture);
						else if (part[0] == "float")
							_prefs[part[1]] = float.Parse(part[2], CultureInfo.InvariantCulture);
						else
							_prefs[part[1]] = part[2];
					}
				}
				return _prefs;
			}
		}

		private static void Set(string key, object value) {
			Prefs[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
			File.WriteAllLines(_path, _prefs.Select(p => (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + p.Key + "\t" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
		}

		public static void SetInt(string key, int value) {
			Set(key, value);
		}

		public static void SetFloat(string key, float value) {
			Set(key, value);
		}

		public static void SetString(string key, string value) {
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue = 0) {
			return Prefs.TryGetValue(key, out object value) && value is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f) {
			return Prefs.TryGetValue(key, out object value) && value is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") {
			return Prefs.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
		}

		public static bool HasKey(string key) {
			return Prefs.ContainsKey(key);
		}
	}
}
