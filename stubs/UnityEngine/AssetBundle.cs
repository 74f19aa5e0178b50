// Stand-in for UnityEngine.AssetBundle: a text file ("AssetBundle", then "asset <name>", "scene <name>" and, in a manifest bundle, "manifest <bundle> <hash> <dependencies>" lines); assets load as blank placeholders, scenes are loadable by name while the bundle is loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private const string Signature = "AssetBundle";

		private List<string> assetNames = new List<string>();
		private List<string> sceneNames = new List<string>();
		private AssetBundleManifest manifest;
		private Dictionary<string, Object> loadedAssets = new Dictionary<string, Object>();
		private bool unloaded;

		private AssetBundle() { }

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			return Parse(binary == null ? string.Empty : Encoding.UTF8.GetString(binary), string.Empty);
		}

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return Parse(File.ReadAllText(path), Path.GetFileName(path));
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			return new AssetBundleCreateRequest(LoadFromFile(path));
		}

		private static AssetBundle Parse(string text, string name)
		{
			string[] lines = text.Replace("\r", string.Empty).Split('\n');
			if (lines[0].Trim() != Signature)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle '" + name + "'.");
				return null;
			}

			// Nothing here checks for an already loaded bundle of the same name, so a second load
			// gives a second bundle. Unity refuses such a load with an error and returns null.
			AssetBundle bundle = new AssetBundle();
			bundle.name = name;
			for (int i = 1; i < lines.Length; i++)
			{
				string[] words = lines[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length < 2)
					continue;
				if (words[0] == "asset")
					bundle.assetNames.Add(words[1]);
				else if (words[0] == "scene")
					bundle.sceneNames.Add(words[1]);
				else if (words[0] == "manifest")
				{
					if (bundle.manifest == null)
					{
						bundle.manifest = new AssetBundleManifest();
						bundle.manifest.name = "AssetBundleManifest";
					}
					bundle.manifest.AddEntry(words);
				}
			}

			foreach (string scene in bundle.sceneNames)
				Engine.OpenBundleScene(scene);
			return bundle;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return (T)Load(name, typeof(T));
		}

		private Object Load(string name, Type type)
		{
			// A null name gives null in this stub, where Unity throws.
			if (unloaded || name == null)
				return null;
			if (manifest != null && name == manifest.name)
				return type.IsInstanceOfType(manifest) ? manifest : null;

			string assetName = assetNames.Find(delegate(string n) { return string.Equals(n, name, StringComparison.OrdinalIgnoreCase); });
			if (assetName == null)
				return null;

			string key = assetName + "|" + type.FullName;
			Object asset;
			if (!loadedAssets.TryGetValue(key, out asset))
			{
				asset = Resources.Blank(type, assetName);
				loadedAssets[key] = asset;
			}
			return asset;
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			List<T> assets = new List<T>();
			foreach (string assetName in assetNames)
			{
				T asset = LoadAsset<T>(assetName);
				if (asset != null)
					assets.Add(asset);
			}
			return assets.ToArray();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
			{
				foreach (Object asset in loadedAssets.Values)
					DestroyImmediate(asset, true);
			}
			loadedAssets.Clear();
			if (!unloaded)
			{
				foreach (string scene in sceneNames)
					Engine.CloseBundleScene(scene);
			}
			unloaded = true;
		}
	}
}
