// Stand-in for UnityEngine.PlayerPrefs: keys and values kept in a file in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		// each value is stored with its kind: i (int) or s (string)
		static Dictionary<string, string> values = new Dictionary<string, string>();

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
		}

		internal static void Load()
		{
			values.Clear();
			if (!File.Exists(FilePath))
				return;
			foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0)
					values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
			}
		}

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in values)
				text.Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(kv.Value)).Append('\n');
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
		}

		static string Get(string key, char kind)
		{
			string value;
			if (key != null && values.TryGetValue(key, out value) && value.Length > 0 && value[0] == kind)
				return value.Substring(1);
			return null;
		}

		static void Set(string key, char kind, string value)
		{
			values[key] = kind + value;
			// Every Set writes the whole file straight away here, while Unity keeps changes in
			// memory and writes them on Save or on quit.
			Save();
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value = Get(key, 'i');
			return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue)
		{
			string value = Get(key, 's');
			return value == null ? defaultValue : value;
		}

		public static void SetString(string key, string value)
		{
			Set(key, 's', value == null ? string.Empty : value);
		}

		public static bool HasKey(string key)
		{
			return key != null && values.ContainsKey(key);
		}
	}
}
