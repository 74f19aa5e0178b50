// Stand-in for UnityEngine.Caching: downloaded bundles kept on disk under the data folder, one file per bundle file name and hash.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		private static string Folder
		{
			get { return Path.Combine(Application.persistentDataPath, "AssetBundleCache"); }
		}

		// As in Unity, the URL's file name is the key: its host and path are left out.
		private static string FileFor(string url, Hash128 hash)
		{
			string name = url.Split('?')[0];
			name = name.Substring(name.LastIndexOf('/') + 1);
			using (SHA1 sha = SHA1.Create())
			{
				string key = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(name))).Replace("-", string.Empty);
				return Path.Combine(Folder, key + "_" + hash.ToString());
			}
		}

		public static bool IsVersionCached(string url, Hash128 hash)
		{
			return File.Exists(FileFor(url, hash));
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			return true;
		}

		// For WWW.LoadFromCacheOrDownload: the cached bytes, or null when this version is not cached.
		internal static byte[] Load(string url, Hash128 hash)
		{
			string file = FileFor(url, hash);
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		// For WWW.LoadFromCacheOrDownload after a download: keeps this version as the only one of the file name.
		internal static void Store(string url, Hash128 hash, byte[] data)
		{
			string file = FileFor(url, hash);
			Directory.CreateDirectory(Folder);
			string prefix = Path.GetFileName(file).Split('_')[0] + "_";
			foreach (string old in Directory.GetFiles(Folder, prefix + "*"))
				File.Delete(old);
			File.WriteAllBytes(file, data);
		}
	}
}
