// Stand-in for UnityEngine.AssetBundleManifest: the bundle names, hashes and dependencies read from a manifest bundle's "manifest" lines.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AssetBundleManifest : Object
	{
		private List<string> names = new List<string>();
		private Dictionary<string, Hash128> hashes = new Dictionary<string, Hash128>();
		private Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();

		// "manifest <bundle> <hash> [<dependency> ...]"
		internal void AddEntry(string[] words)
		{
			string bundle = words[1];
			names.Add(bundle);
			hashes[bundle] = Hash128.Parse(words.Length > 2 ? words[2] : string.Empty);
			string[] direct = new string[System.Math.Max(0, words.Length - 3)];
			System.Array.Copy(words, 3, direct, 0, direct.Length);
			dependencies[bundle] = direct;
		}

		public string[] GetAllAssetBundles()
		{
			return names.ToArray();
		}

		public string[] GetAllAssetBundlesWithVariant()
		{
			return names.FindAll(delegate(string name) { return name.Contains("."); }).ToArray();
		}

		public Hash128 GetAssetBundleHash(string assetBundleName)
		{
			Hash128 hash;
			hashes.TryGetValue(assetBundleName, out hash);
			return hash;
		}

		// Every bundle the named one needs, directly or through others, each once.
		public string[] GetAllDependencies(string assetBundleName)
		{
			List<string> all = new List<string>();
			Collect(assetBundleName, all);
			all.Remove(assetBundleName);
			return all.ToArray();
		}

		private void Collect(string bundle, List<string> all)
		{
			string[] direct;
			if (!dependencies.TryGetValue(bundle, out direct))
				return;
			foreach (string dependency in direct)
			{
				if (all.Contains(dependency))
					continue;
				all.Add(dependency);
				Collect(dependency, all);
			}
		}
	}
}
