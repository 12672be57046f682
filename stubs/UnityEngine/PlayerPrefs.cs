// Stand-in for the engine's PlayerPrefs (kept in prefs.txt under persistentDataPath) and Application.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class PlayerPrefs {
		internal static Dictionary<string, (char type, string value)> cache;
		static string cachePath;
		static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.txt");

		static Dictionary<string, (char type, string value)> Data {
			get {
				if (cache != null && cachePath == FilePath) return cache;
				cache = new Dictionary<string, (char, string)>();
				cachePath = FilePath;
				if (File.Exists(cachePath))
					foreach (string line in File.ReadAllLines(cachePath)) {
						string[] p = line.Split('\t');
						if (p.Length == 3) cache[System.Uri.UnescapeDataString(p[1])] = (p[0][0], System.Uri.UnescapeDataString(p[2]));
					}
				return cache;
			}
		}
		static void Set(string key, char type, string value) {
			Data[key] = (type, value);
			Directory.CreateDirectory(Application.persistentDataPath);
			// The whole file is rewritten on every set here. Unity keeps changes in memory until
			// PlayerPrefs.Save or quit.
			File.WriteAllLines(cachePath, cache.Select(kv => kv.Value.type + "\t" + System.Uri.EscapeDataString(kv.Key) + "\t" + System.Uri.EscapeDataString(kv.Value.value)));
		}
		static string Get(string key, char type) => Data.TryGetValue(key, out var v) && v.type == type ? v.value : null;

		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
	}

	public static class Application {
		public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "data");
		/// <summary>
		/// Always false here, while Unity gives true inside the Editor.
		/// </summary>
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;
		public static void LoadLevel(string name) { Engine.pendingScene = name; }
		/// <summary>
		/// This stub only logs the address. Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("open url " + url); }
	}
}
