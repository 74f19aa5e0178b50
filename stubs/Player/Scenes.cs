// Stand-in for the game's Unity scenes: each scene's root objects and the game components it holds, found by name in the Game assembly.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
	static class Scenes
	{
		public const string First = "Main";
		// the worlds of the map, as WorldTransitionPopup counts them
		const int Worlds = 10;

		static Dictionary<string, Type> gameTypes;
		static List<string> missing = new List<string>();
		static List<GameObject> built = new List<GameObject>();

		public static void Register()
		{
			Engine.RegisterScene(First, delegate { Build(First, BuildMain); });
			Engine.RegisterScene("WelcomeScreen", delegate { Build("WelcomeScreen", BuildTitle); });
			// the map of a world is "LevelSelect" + its number; plain "LevelSelect" is what the code asks the game's SceneManager for
			Engine.RegisterScene("LevelSelect", delegate { Build("LevelSelect", BuildMap); });
			for (int i = 1; i <= Worlds; i++)
			{
				string name = "LevelSelect" + i;
				Engine.RegisterScene(name, delegate { Build(name, BuildMap); });
			}
			Engine.RegisterScene("GameScreen", delegate { Build("GameScreen", BuildGame); });
			Engine.RegisterScene("AssetBundleLoaderScene", delegate { Build("AssetBundleLoaderScene", BuildLoader); });
			Engine.RegisterScene("HalloweenAdvent", delegate { Build("HalloweenAdvent", BuildAdvent); });
		}

		// Main and what it reaches beside it; Main keeps its object across loads, AudioManager and SFXManager keep theirs.
		static void BuildMain()
		{
			SceneCamera();
			GameObject main = Root("Main", "Main", "Localization", "SceneManager", "PopupInSceneManager", "GoldStoreManager", "VideoAdsController", "TALRORAChartBoostController", "HUDFPS");
			// Localization falls back to its first font and multiplier
			Font font = new Font();
			font.name = "Default";
			Set(main, "Localization", "fontList", new Font[] { font });
			Set(main, "Localization", "fontSizeMultipliers", new float[] { 1f });
			GameObject audio = Root("AudioManager", "AudioManager");
			BlankSounds(audio);
			Root("SFXManager", "SFXManager");
		}

		static void BuildTitle()
		{
			SceneCamera();
			Root("TitleScreen", "TitleScreen");
		}

		static void BuildMap()
		{
			SceneCamera("LevelSelect", "SceneBundleLoader");
			Root("Map");
			Root("LevelSelectGUI", "LevelSelectGUI");
		}

		// the board's layers are found by name (GameObject.Find), so they are made here
		static void BuildGame()
		{
			SceneCamera("GameSceneManager");
			GameObject elements = Root("GameScreenElements", "BoardManager", "CubeManager", "TutorialManager");
			foreach (string layer in new string[] { "1_BoardTile", "3_Cubes", "4_Bombs", "05_LinePath", "6_Consequence", "7_FingerIndicator" })
				elements.transform.Find(layer);
			Root("GUIManager", "GUIManager");
		}

		static void BuildLoader()
		{
			SceneCamera("InGameLoaderScreen", "LoaderGameManager");
			Root("LoaderBar", "LoaderBarBhv");
		}

		static void BuildAdvent()
		{
			SceneCamera();
			Console.WriteLine("[Player] scene HalloweenAdvent: no class of the game holds it; a camera only");
		}

		static void Build(string scene, Action build)
		{
			missing.Clear();
			built.Clear();
			build();
			Wire();
			if (missing.Count > 0)
				Console.WriteLine("[Player] scene " + scene + ": not in the Game assembly yet: " + string.Join(", ", missing.ToArray()));
		}

		// The scene's camera, as 2D Toolkit sets it: orthographic, its view's bottom-left at the origin, 1000 in front.
		static GameObject SceneCamera(params string[] components)
		{
			GameObject go = Root("Main Camera", components);
			go.tag = "MainCamera";
			go.transform.position = new Vector3(0f, 0f, -1000f);
			go.AddComponent<Camera>();
			return go;
		}

		static GameObject Root(string name, params string[] components)
		{
			GameObject go = Engine.Placeholder(name);
			built.Add(go);
			foreach (string typeName in components)
			{
				Type type = GameType(typeName);
				if (type == null)
					missing.Add(typeName);
				else if (typeof(Component).IsAssignableFrom(type))
					go.AddComponent(type);
			}
			return go;
		}

		// A serialized field of a component the scene holds, as the scene file sets it.
		static void Set(GameObject go, string typeName, string field, object value)
		{
			Type type = GameType(typeName);
			Component c = type == null ? null : go.GetComponent(type);
			if (c == null)
				return;
			FieldInfo f = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f == null)
				Console.WriteLine("[Player] " + typeName + " has no field " + field);
			else
				f.SetValue(c, value);
		}

		// A scene's references between its own components, as the scene file holds them.
		static void Wire()
		{
			List<Component> all = new List<Component>();
			foreach (GameObject go in built)
				all.AddRange(go.GetComponentsInChildren<Component>(true));
			foreach (Component c in all)
			{
				for (Type t = c.GetType(); t != null && t.Assembly.GetName().Name == "Game"; t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsDefined(typeof(HideInInspector), true))
							continue;
						if (!typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Transform) || (object)f.GetValue(c) != null)
							continue;
						Component match = all.Find(delegate(Component other) { return other != c && f.FieldType.IsInstanceOfType(other); });
						if (match != null)
							f.SetValue(c, match);
					}
				}
			}
		}

		// AudioManager indexes its music by BGM and its effects by their enums: a blank clip for each value.
		static void BlankSounds(GameObject holder)
		{
			Type managerType = GameType("AudioManager");
			Component manager = managerType == null ? null : holder.GetComponent(managerType);
			Type bgm = GameType("BGM");
			if (manager == null)
				return;
			HashSet<int> used = new HashSet<int>();
			foreach (FieldInfo f in managerType.GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				if (!f.FieldType.IsArray)
					continue;
				Type item = f.FieldType.GetElementType();
				if (item == typeof(AudioClip) && bgm != null && bgm.IsEnum)
				{
					List<AudioClip> clips = new List<AudioClip>();
					foreach (object value in Enum.GetValues(bgm))
					{
						int index = Convert.ToInt32(value);
						while (index >= 0 && clips.Count <= index)
							clips.Add(null);
						if (index >= 0)
							clips[index] = Clip(value.ToString());
					}
					f.SetValue(manager, clips.ToArray());
					continue;
				}
				FieldInfo key = item.GetField("SFXEnum");
				if (key == null || !key.FieldType.IsEnum)
					continue;
				List<object> sounds = new List<object>();
				foreach (object value in Enum.GetValues(key.FieldType))
				{
					// all effect enums share one key space in AudioManager
					if (!used.Add(Convert.ToInt32(value)))
						continue;
					object sound = Activator.CreateInstance(item);
					key.SetValue(sound, value);
					item.GetField("Name").SetValue(sound, value.ToString());
					item.GetField("Audio").SetValue(sound, Clip(value.ToString()));
					sounds.Add(sound);
				}
				Array array = Array.CreateInstance(item, sounds.Count);
				for (int i = 0; i < sounds.Count; i++)
					array.SetValue(sounds[i], i);
				f.SetValue(manager, array);
			}
		}

		static AudioClip Clip(string name)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}

		// By simple name, whatever namespace its writer gave it.
		static Type GameType(string name)
		{
			if (gameTypes == null)
			{
				gameTypes = new Dictionary<string, Type>();
				Type[] types;
				try
				{
					types = Assembly.Load("Game").GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					types = e.Types;
				}
				catch (System.IO.IOException e)
				{
					Console.WriteLine("[Player] no Game assembly: " + e.Message);
					types = new Type[0];
				}
				foreach (Type t in types)
				{
					if (t != null && !t.IsNested && (!gameTypes.ContainsKey(t.Name) || t.Namespace == null))
						gameTypes[t.Name] = t;
				}
			}
			Type found;
			gameTypes.TryGetValue(name, out found);
			return found;
		}
	}
}
