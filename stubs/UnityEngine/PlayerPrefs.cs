// Part of the stand-in for the Unity engine: PlayerPrefs, kept in a file (PlayerPrefs.path) written on every set and read lazily.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string s_path = "player.prefs";
		static Dictionary<string, KeyValuePair<char, string>> s_values;   // key -> (i|f, invariant text)

		public static string path
		{
			get { return s_path; }
			set { s_path = value; s_values = null; }
		}

		// read the file again on next use (Player.Reset)
		internal static void Invalidate()
		{
			s_values = null;
		}

		static Dictionary<string, KeyValuePair<char, string>> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, KeyValuePair<char, string>>();
				if (File.Exists(s_path))
				{
					foreach (string line in File.ReadAllLines(s_path, Encoding.UTF8))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 3 && parts[0].Length == 1)
							s_values[parts[1]] = new KeyValuePair<char, string>(parts[0][0], parts[2]);
					}
				}
				return s_values;
			}
		}

		static void Set(string key, char kind, string value)
		{
			Values[key] = new KeyValuePair<char, string>(kind, value);
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, KeyValuePair<char, string>> e in s_values)
				sb.Append(e.Value.Key).Append('\t').Append(e.Key).Append('\t').Append(e.Value.Value).Append('\n');
			File.WriteAllText(s_path, sb.ToString(), new UTF8Encoding(false));
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			if (Values.TryGetValue(key, out KeyValuePair<char, string> v) && v.Key == 'i')
				return int.Parse(v.Value, CultureInfo.InvariantCulture);
			return defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			if (Values.TryGetValue(key, out KeyValuePair<char, string> v) && v.Key == 'f')
				return float.Parse(v.Value, CultureInfo.InvariantCulture);
			return defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
		}
	}
}
