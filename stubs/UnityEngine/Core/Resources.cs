// Stand-in for UnityEngine.Resources: loads Resources/<path>.* beside the program; missing art is blank.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = systemTypeInstance.FullName + ":" + path;
			Object found;
			if (loaded.TryGetValue(key, out found) && found)
				return found;
			found = Find(path, systemTypeInstance);
			if (found)
				loaded[key] = found;
			return found;
		}

		static Object Find(string path, Type type)
		{
			string name = Path.GetFileName(path);
			string file = FindFile(path);
			if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
				return new TextAsset(name, File.ReadAllBytes(file));
			// Here only a missing text asset or an untyped load gives null, and any other missing
			// type falls through to a blank, where Unity's Resources.Load returns null.
			if (type == typeof(Object) || type == typeof(TextAsset))
				return null;
			return Blank(type, name);
		}

		// missing art (here and in asset bundles): a prefab outside the scene, cloned by Instantiate, or an empty asset
		internal static Object Blank(Type type, string name)
		{
			bool component = typeof(Component).IsAssignableFrom(type);
			if (type == typeof(GameObject) || (component && !type.IsAbstract))
			{
				GameObject prefab = new GameObject(name, true);
				prefab.isPlaceholder = true;
				prefab.isAsset = true;
				return component ? (Object)prefab.GetComponent(type) : prefab;
			}
			if (component || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
				return null;
			Object blank = (Object)Activator.CreateInstance(type);
			blank.name = name;
			return blank;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string[] files = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
			if (files.Length == 0)
				return null;
			Array.Sort(files, StringComparer.Ordinal);
			return files[0];
		}

		internal static void Clear()
		{
			loaded.Clear();
		}
	}
}
