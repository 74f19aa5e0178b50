using System;
using System.IO;
using System.Threading.Tasks;
using JsonFx.Json;
using NorneRel.Data;
using UnityEngine;

/// <summary>
/// The app's own files (shipped with it, read only) and the user's files (under
/// Application.persistentDataPath). Threaded saves run one after another off the main thread; every
/// read, delete and save of a user file waits for them first, so the files always read as last saved.
/// </summary>
public class FileManager
{
	private static readonly object writeLock = new object();
	private static Task pendingWrites = Task.FromResult(true);

	/// <summary>
	/// A file shipped with the app: from Resources (named without its extension), else from
	/// StreamingAssets. Empty when there is none (Localization falls back to its defaults on that).
	/// </summary>
	public static string LoadAppFile(string fileName)
	{
		TextAsset asset = Resources.Load<TextAsset>(Path.ChangeExtension(fileName, null));
		if (asset != null && !string.IsNullOrEmpty(asset.text))
		{
			return asset.text;
		}

		string path = Path.Combine(Application.streamingAssetsPath, fileName);
		if (File.Exists(path))
		{
			return File.ReadAllText(path);
		}

		Debug.LogWarning("[FileManager] App file not found: " + fileName);
		return string.Empty;
	}

	/// <summary>
	/// A user file's text as stored (still ciphered if it was saved so), or empty when there is none.
	/// </summary>
	public static string LoadUserFile(string fileName)
	{
		WaitForWrites();
		string path = UserPath(fileName);
		return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
	}

	/// <summary>
	/// Saves a user file, ciphered with StringCipher when a key is given. onComplete, when given,
	/// hears whether the write succeeded (on the writing thread for a threaded save).
	/// </summary>
	public static void SaveUserFile(string fileName, string data, bool threaded = false, string cipherKey = "",
		Action<bool> onComplete = null, bool optimizedCryptography = false)
	{
		string text = string.IsNullOrEmpty(cipherKey) ? data : StringCipher.Encrypt(data, cipherKey, optimizedCryptography);
		string path = UserPath(fileName);

		if (!threaded)
		{
			WaitForWrites();
			Write(path, text);
			if (onComplete != null)
			{
				onComplete(true);
			}
			return;
		}

		lock (writeLock)
		{
			pendingWrites = pendingWrites.ContinueWith(previous => {
				bool written = true;
				try
				{
					Write(path, text);
				}
				catch (Exception e)
				{
					Debug.LogWarning("[FileManager] Threaded save of " + fileName + " failed: " + e.Message);
					written = false;
				}
				if (onComplete != null)
				{
					onComplete(written);
				}
			});
		}
	}

	/// <summary>
	/// Saves an object as the text the data serializer reads back (JSON unless the game set another).
	/// </summary>
	public static void SaveUserObject(string fileName, object dataObject, string cipherKey, bool optimizedFileSave,
		bool optimizedCryptography)
	{
		string data = DataSerializer.GetSerializer().Serialize(dataObject);
		SaveUserFile(fileName, data, optimizedFileSave, cipherKey, null, optimizedCryptography);
	}

	/// <summary>
	/// Saves an object as plain JSON in the user file name + ".json".
	/// </summary>
	public static void SaveJson(object dataObject, string name, bool threaded)
	{
		SaveUserFile(name + ".json", JsonWriter.Serialize(dataObject), threaded);
	}

	public static void DeleteUserFile(string fileName)
	{
		WaitForWrites();
		string path = UserPath(fileName);
		if (File.Exists(path))
		{
			File.Delete(path);
		}
	}

	private static string UserPath(string fileName)
	{
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	private static void Write(string path, string text)
	{
		string folder = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(folder))
		{
			Directory.CreateDirectory(folder);
		}
		File.WriteAllText(path, text);
	}

	private static void WaitForWrites()
	{
		Task writes;
		lock (writeLock)
		{
			writes = pendingWrites;
		}
		writes.Wait();
	}
}
