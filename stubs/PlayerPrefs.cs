// Stand-in for the PreviewLabs PlayerPrefs plug-in: typed values in memory, written by Flush to "PlayerPrefs.txt" under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PreviewLabs {
	/// <summary>
	/// Flush writes one tab-separated, escaped line per key: the key, a type letter (i, f, b or s)
	/// and the value. Reading skips a line without three fields, and a typed getter gives its
	/// type's default for a missing or differently typed value.
	/// </summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;
		static CultureInfo Inv { get { return CultureInfo.InvariantCulture; } }
		static string FilePath { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "PlayerPrefs.txt"); } }

		// (Re)reads the file whenever persistentDataPath points somewhere new.
		static Dictionary<string, object> Values {
			get {
				string path = FilePath;
				if (path == loadedFrom) return values;
				loadedFrom = path;
				values.Clear();
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path)) {
						string[] p = line.Split('\t');
						if (p.Length != 3) continue;
						string v = Uri.UnescapeDataString(p[2]);
						object o = v;
						if (p[1] == "i") o = int.Parse(v, Inv);
						else if (p[1] == "f") o = float.Parse(v, Inv);
						else if (p[1] == "b") o = bool.Parse(v);
						values[Uri.UnescapeDataString(p[0])] = o;
					}
				return values;
			}
		}

		static string Text(object v) { return v is float ? ((float)v).ToString("R", Inv) : Convert.ToString(v, Inv); }
		static T Get<T>(string key) { object v; return Values.TryGetValue(key, out v) && v is T ? (T)v : default(T); }

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetBool(string key, bool value) { Values[key] = value; }
		public static string GetString(string key) { object v; return Values.TryGetValue(key, out v) ? Text(v) : ""; }
		public static int GetInt(string key) { return Get<int>(key); }
		public static float GetFloat(string key) { return Get<float>(key); }
		public static bool GetBool(string key) { return Get<bool>(key); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Flush() {
			string path = FilePath;
			Dictionary<string, object> vals = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, vals.Select(kv => Uri.EscapeDataString(kv.Key) + "\t"
				+ (kv.Value is int ? "i" : kv.Value is float ? "f" : kv.Value is bool ? "b" : "s") + "\t" + Uri.EscapeDataString(Text(kv.Value))).ToArray());
		}
	}
}
