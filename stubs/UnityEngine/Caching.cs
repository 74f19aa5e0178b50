// Stand-in for UnityEngine.Caching: downloaded bundles kept on disk under the data folder, one file per URL and hash.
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

		private static string FileFor(string url, Hash128 hash)
		{
			using (SHA1 sha = SHA1.Create())
			{
				string key = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", string.Empty);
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

		// For WWW.LoadFromCacheOrDownload after a download: keeps this version as the only one for the URL.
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
