// Stand-in for the Unity editor's Hierarchy and Inspector: prints the active objects, their places and their readable state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Player
{
	static class Tree
	{
		// the engine's own list of objects (a Unity scene's root objects are no public member here)
		static readonly MethodInfo liveObjects = typeof(Engine).GetMethod("LiveObjects", BindingFlags.Static | BindingFlags.NonPublic);
		static readonly FieldInfo stateName = typeof(AnimatorStateInfo).GetField("m_Name", BindingFlags.Instance | BindingFlags.NonPublic);

		public static List<GameObject> Roots()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in (GameObject[])liveObjects.Invoke(null, null))
			{
				if (go.transform.parent == null && go.activeInHierarchy)
					roots.Add(go);
			}
			return roots;
		}

		// "a/b/c" from a root, through active objects only; unlike Transform.Find it never grows a placeholder.
		// "name#2" is the second active child of that name (clones share their prefab's name).
		public static GameObject Find(string path)
		{
			string[] names = path.Trim('/').Split('/');
			foreach (GameObject root in Roots())
			{
				if (root.name != names[0])
					continue;
				Transform at = root.transform;
				for (int i = 1; i < names.Length && at != null; i++)
					at = Child(at, names[i]);
				if (at != null)
					return at.gameObject;
			}
			return null;
		}

		static Transform Child(Transform parent, string name)
		{
			int nth = 1;
			int mark = name.LastIndexOf('#');
			int given;
			if (mark > 0 && int.TryParse(name.Substring(mark + 1), out given))
			{
				nth = given;
				name = name.Substring(0, mark);
			}
			for (int i = 0; i < parent.childCount; i++)
			{
				Transform child = parent.GetChild(i);
				if (child.name == name && child.gameObject.activeInHierarchy && --nth == 0)
					return child;
			}
			return null;
		}

		public static void Print(string path)
		{
			if (path == null)
			{
				Console.WriteLine("[Player] scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", frame " + Program.Frame + ", time " + Time.time.ToString("F2", CultureInfo.InvariantCulture));
				foreach (GameObject root in Roots())
					Print(root, 0);
				return;
			}
			GameObject found = Find(path);
			if (found == null)
				Console.WriteLine("[Player] no active object at " + path);
			else
				Print(found, 0);
		}

		static void Print(GameObject go, int depth)
		{
			string indent = new string(' ', depth * 2);
			Console.WriteLine(indent + go.name + " " + go.transform.position + (go.tag == "Untagged" ? string.Empty : " tag " + go.tag));
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				if (c.gameObject == go && !(c is Transform))
					Console.WriteLine(indent + "  [" + c.GetType().Name + "]" + Describe(c));
			}
			for (int i = 0; i < go.transform.childCount; i++)
			{
				GameObject child = go.transform.GetChild(i).gameObject;
				// Unity's Hierarchy also lists inactive children, greyed out, but this stub leaves
				// them and their whole subtrees out.
				if (child.activeInHierarchy)
					Print(child, depth + 1);
			}
		}

		// Reads state only: a GetComponent here would grow a placeholder.
		static string Describe(Component c)
		{
			StringBuilder s = new StringBuilder();
			Behaviour behaviour = c as Behaviour;
			if (behaviour != null && !behaviour.enabled)
				s.Append(" disabled");
			if (c is SpriteRenderer)
			{
				Sprite sprite = ((SpriteRenderer)c).sprite;
				s.Append(" sprite=").Append(sprite == null ? "none" : sprite.name);
			}
			else if (c is tk2dBaseSprite)
			{
				s.Append(" sprite=").Append(((tk2dBaseSprite)c).CurrentSpriteName);
				if (c is tk2dAnimatedSprite)
					s.Append(" clip=").Append(((tk2dAnimatedSprite)c).CurrentClipName);
			}
			else if (c is TextMesh)
				s.Append(" text=\"").Append(((TextMesh)c).text).Append('"');
			else if (c is tk2dTextMesh)
				s.Append(" text=\"").Append(((tk2dTextMesh)c).text).Append('"');
			else if (c is Animator && stateName != null)
				s.Append(" state=").Append(stateName.GetValue(((Animator)c).GetCurrentAnimatorStateInfo(0)) ?? "none");
			else if (c is AudioSource)
			{
				AudioSource audio = (AudioSource)c;
				if (audio.clip != null)
					s.Append(" clip=").Append(audio.clip.name).Append(audio.isPlaying ? " playing" : string.Empty);
				if (audio.volume != 1f)
					s.Append(" volume=").Append(audio.volume.ToString(CultureInfo.InvariantCulture));
			}
			else if (c is MonoBehaviour && c.GetType().Assembly.GetName().Name == "Game")
				Labels(c, s);
			return s.ToString();
		}

		// The game's own labels: its public string, int, bool and enum fields.
		static void Labels(Component c, StringBuilder s)
		{
			// Unity's Inspector also shows other serializable public fields, such as floats,
			// vectors and object references, and private fields marked SerializeField, but this
			// stub prints none of those.
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Type t = f.FieldType;
				if (t != typeof(string) && t != typeof(int) && t != typeof(bool) && !t.IsEnum)
					continue;
				object value = f.GetValue(c);
				s.Append(' ').Append(f.Name).Append('=');
				if (t == typeof(string))
					s.Append('"').Append(value).Append('"');
				else
					s.Append(value);
			}
		}
	}
}
