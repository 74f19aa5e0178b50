using UnityEngine;

/// <summary>
/// Small values the game keeps on the device whoever is signed in (install date, cooldowns,
/// counters), saved at once.
/// </summary>
public class PersistentStorage
{
	private const string PREFIX = "PersistentStorage.";

	public static bool Exists(string key)
	{
		return PlayerPrefs.HasKey(PREFIX + key);
	}

	/// <summary>
	/// string.Empty when the key was never set.
	/// </summary>
	public static string GetString(string key)
	{
		return PlayerPrefs.GetString(PREFIX + key, string.Empty);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(PREFIX + key, value);
		PlayerPrefs.Save();
	}

	public static void SetStringIfNotExist(string key, string value)
	{
		if (!Exists(key))
		{
			SetString(key, value);
		}
	}

	/// <summary>
	/// 0 when the key was never set.
	/// </summary>
	public static int GetInt(string key)
	{
		return PlayerPrefs.GetInt(PREFIX + key, 0);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(PREFIX + key, value);
		PlayerPrefs.Save();
	}
}
