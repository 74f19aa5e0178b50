// Stand-in for the Unity player loop: the world of objects, frames, lifecycle calls, scenes and placeholders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due;
		}

		class PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
			// taken when the load is asked for: a bundle let go of as the old scene goes still gives its scene
			public Action build;
		}

		// fields filled on placeholders create nested placeholders; this bounds the nesting
		const int MaxPlaceholderDepth = 3;

		internal static int frame;
		internal static string activeScene;
		static List<GameObject> objects = new List<GameObject>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		// the content of scenes that asset bundles hold, loadable only while such a bundle is loaded
		static Dictionary<string, Action> bundleScenes = new Dictionary<string, Action>();
		static List<PendingLoad> pendingLoads = new List<PendingLoad>();
		static List<Object> destroyQueue = new List<Object>();
		static List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static List<InvokeEntry> invokes = new List<InvokeEntry>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static bool building;
		// serialized fields that content leaves empty (the code reads empty as "this object" or "none")
		static HashSet<FieldInfo> leftEmpty = new HashSet<FieldInfo>();

		public static event Action FrameStarted;
		public static event Action FrameEnded;

		public static void Reset(string dataPath, bool debugBuild)
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			Coroutine.running.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			timedDestroys.Clear();
			pendingLoads.Clear();
			building = false;
			frame = 0;
			activeScene = null;
			Time.Reset();
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = dataPath;
			PlayerPrefs.Load();
			Debug.isDebugBuild = debugBuild;
			Resources.Clear();
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes[name] = build;
		}

		public static void RegisterBundleScene(string name, Action build)
		{
			bundleScenes[name] = build;
		}

		// A loaded bundle's scene: the host's content for it, else a placeholder named after it.
		internal static void OpenBundleScene(string name)
		{
			Action build;
			if (!bundleScenes.TryGetValue(name, out build))
				build = delegate { Placeholder(name); };
			scenes[name] = build;
		}

		internal static void CloseBundleScene(string name)
		{
			scenes.Remove(name);
		}

		// Placeholders leave this serialized field empty instead of filling it.
		public static void LeaveEmpty(Type type, string field)
		{
			leftEmpty.Add(type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
		}

		public static void LoadFirstScene(string name)
		{
			if (HasScene(name))
				LoadNow(name, false, scenes[name]);
		}

		public static void Step()
		{
			WWW.Pace();
			frame++;
			Time.Advance();
			if (FrameStarted != null)
				FrameStarted();
			GameObject[] live = LiveObjects();
			foreach (GameObject go in live)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (c.started || !Runs(c))
						continue;
					c.started = true;
					MethodInfo start = FindMethod(c.GetType(), "Start", 0);
					if (start == null)
						continue;
					IEnumerator routine = Call(c, start, null) as IEnumerator;
					if (routine != null && c is MonoBehaviour)
						((MonoBehaviour)c).StartCoroutine(routine);
				}
			}
			// The loop makes no FixedUpdate call of its own and calls Physics2D.Step exactly once
			// a frame, whereas Unity runs FixedUpdate and physics on a fixed time step, zero or
			// more times a frame.
			Physics2D.Step();
			CallAll(live, "Update");
			RunInvokes();
			Coroutine.Resume(false);
			CallAll(live, "LateUpdate");
			// OnGUI runs once a frame here, while Unity calls it at least twice a frame, once for
			// each GUI event such as layout and repaint.
			CallAll(live, "OnGUI");
			Coroutine.Resume(true);
			EndFrame();
			if (FrameEnded != null)
				FrameEnded();
		}

		public static void Step(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		public static bool StepUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done())
					return true;
				Step();
			}
			return done();
		}

		public static void Pause(bool paused)
		{
			if (paused)
			{
				Broadcast("OnApplicationFocus", false);
				Broadcast("OnApplicationPause", true);
			}
			else
			{
				Broadcast("OnApplicationPause", false);
				Broadcast("OnApplicationFocus", true);
			}
		}

		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
		}

		public static GameObject Placeholder(string name)
		{
			GameObject go = new GameObject(name, true);
			go.isPlaceholder = true;
			Register(go);
			return go;
		}

		static void Broadcast(string method, object arg)
		{
			object[] args = arg == null ? null : new object[] { arg };
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || !c.awoken)
						continue;
					MethodInfo m = FindMethod(c.GetType(), method, args == null ? 0 : 1);
					if (m != null)
						Call(c, m, args);
				}
			}
		}

		static bool Runs(Component c)
		{
			if (c.destroyed || !c.awoken || c is Transform)
				return false;
			Behaviour b = c as Behaviour;
			if (b != null && !b.m_enabled)
				return false;
			return c.m_gameObject.activeInHierarchy;
		}

		static void CallAll(GameObject[] live, string method)
		{
			foreach (GameObject go in live)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!c.started || !Runs(c))
						continue;
					MethodInfo m = FindMethod(c.GetType(), method, 0);
					if (m != null)
						Call(c, m, null);
				}
			}
		}

		internal static GameObject[] LiveObjects()
		{
			List<GameObject> live = new List<GameObject>(objects.Count);
			foreach (GameObject go in objects)
			{
				if (!go.destroyed)
					live.Add(go);
			}
			return live.ToArray();
		}

		// ---- lifecycle ----

		internal static void Register(GameObject root)
		{
			List<GameObject> tree = new List<GameObject>();
			Collect(root.transform, tree);
			foreach (GameObject go in tree)
			{
				if (go.registered)
					continue;
				go.registered = true;
				objects.Add(go);
			}
			if (building)
				return;
			foreach (GameObject go in tree)
			{
				foreach (Component c in go.components.ToArray())
					Fill(c);
			}
			Refresh(root);
		}

		static void Collect(Transform t, List<GameObject> tree)
		{
			tree.Add(t.m_gameObject);
			foreach (Transform child in t.children)
				Collect(child, tree);
		}

		internal static void Added(Component c)
		{
			if (!c.m_gameObject.registered || building)
				return;
			Fill(c);
			Refresh(c);
		}

		internal static void Refresh(GameObject go)
		{
			if (!go.registered || building || go.destroyed)
				return;
			foreach (Component c in go.components.ToArray())
				Refresh(c);
			foreach (Transform child in go.transform.children.ToArray())
				Refresh(child.m_gameObject);
		}

		internal static void Refresh(Component c)
		{
			if (c.destroyed || !c.m_gameObject.registered || building || c is Transform)
				return;
			bool active = c.m_gameObject.activeInHierarchy;
			if (active && !c.awoken)
			{
				c.awoken = true;
				CallNamed(c, "Awake");
				if (c.destroyed)
					return;
				active = c.m_gameObject.activeInHierarchy;
			}
			Behaviour b = c as Behaviour;
			bool enable = active && (b == null || b.m_enabled);
			if (enable && !c.enableCalled)
			{
				c.enableCalled = true;
				CallNamed(c, "OnEnable");
			}
			else if (!enable && c.enableCalled)
			{
				c.enableCalled = false;
				CallNamed(c, "OnDisable");
			}
			if (!active && c is MonoBehaviour && Coroutine.running.Count > 0)
				Coroutine.Stop((MonoBehaviour)c, null);
		}

		static void CallNamed(Component c, string method)
		{
			MethodInfo m = FindMethod(c.GetType(), method, 0);
			if (m != null)
				Call(c, m, null);
		}

		internal static object Call(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		// parameters: the count wanted, or -1 for none if there is such a method, else one
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				methods[type] = byName;
			}
			string key = parameters == 0 ? name : name + "/" + parameters;
			MethodInfo found;
			if (byName.TryGetValue(key, out found))
				return found;
			if (parameters < 0)
			{
				found = FindMethod(type, name, 0);
				if (found == null)
					found = FindMethod(type, name, 1);
			}
			else
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameters)
						{
							found = m;
							break;
						}
					}
				}
			}
			byName[key] = found;
			return found;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.due = Time.time + time;
			invokes.Add(e);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.due > Time.time)
					continue;
				invokes.Remove(e);
				if (e.owner.destroyed)
					continue;
				MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
				else
					Call(e.owner, m, null);
			}
		}

		// ---- destruction ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (delay > 0f)
			{
				timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
				return;
			}
			if (obj.destroyQueued)
				return;
			obj.destroyQueued = true;
			destroyQueue.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if ((object)go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				Collect(go.transform, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
						Disable(c);
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components.ToArray())
						Kill(c);
					g.destroyed = true;
				}
				go.transform.Attach(null);
			}
			else if ((object)component != null)
			{
				Disable(component);
				Kill(component);
				component.m_gameObject.components.Remove(component);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void Disable(Component c)
		{
			if (!c.enableCalled || c.destroyed)
				return;
			c.enableCalled = false;
			CallNamed(c, "OnDisable");
		}

		static void Kill(Component c)
		{
			if (c.destroyed)
				return;
			if (c.awoken)
				CallNamed(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour)
			{
				Coroutine.Stop((MonoBehaviour)c, null);
				invokes.RemoveAll(delegate(InvokeEntry e) { return ReferenceEquals(e.owner, c); });
			}
		}

		static void EndFrame()
		{
			foreach (KeyValuePair<Object, float> timed in timedDestroys.ToArray())
			{
				if (timed.Value <= Time.time)
				{
					timedDestroys.Remove(timed);
					QueueDestroy(timed.Key, 0f);
				}
			}
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object obj in queue)
					DestroyNow(obj);
			}
			while (pendingLoads.Count > 0)
			{
				PendingLoad load = pendingLoads[0];
				pendingLoads.RemoveAt(0);
				LoadNow(load.name, load.additive, load.build);
				if (load.operation != null)
					load.operation.Complete();
			}
			objects.RemoveAll(delegate(GameObject go) { return go.destroyed; });
		}

		// ---- scenes ----

		internal static bool HasScene(string name)
		{
			if (name != null && scenes.ContainsKey(name))
				return true;
			Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
			return false;
		}

		internal static void QueueLoad(string name, bool additive, AsyncOperation operation)
		{
			PendingLoad load = new PendingLoad();
			load.name = name;
			load.additive = additive;
			load.operation = operation;
			load.build = scenes[name];
			pendingLoads.Add(load);
		}

		static void LoadNow(string name, bool additive, Action build)
		{
			if (!additive)
			{
				foreach (GameObject go in LiveObjects())
				{
					if ((object)go.transform.m_parent == null && !go.keepOnLoad && !go.isAsset)
						DestroyNow(go);
				}
				objects.RemoveAll(delegate(GameObject go) { return go.destroyed; });
				activeScene = name;
				Time.LevelLoaded();
			}
			int first = objects.Count;
			bool wasBuilding = building;
			building = true;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				building = wasBuilding;
			}
			if (building)
				return;
			// as a scene loads: every object exists and holds its fields before the first Awake
			List<GameObject> created = objects.GetRange(first, objects.Count - first);
			foreach (GameObject go in created)
			{
				foreach (Component c in go.components.ToArray())
					Fill(c);
			}
			foreach (GameObject go in created)
				Refresh(go);
		}

		// ---- placeholders ----

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			// Here a field counts as serialized by its modifiers and attributes alone, but Unity
			// also needs a serializable field type, so a public Dictionary or delegate field is
			// serialized here but not in Unity.
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static void Fill(Component c)
		{
			if (c.filled || c.destroyed)
				return;
			c.filled = true;
			GameObject go = c.m_gameObject;
			if (!go.isPlaceholder || c is Transform)
				return;
			for (Type type = c.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Empty serialized fields of components on placeholder objects get blank
					// values here, whereas in Unity such a field holds only what the scene or
					// prefab stored.
					if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true) || leftEmpty.Contains(f) || f.GetValue(c) != null)
						continue;
					object value = Blank(go, f.FieldType, f.Name);
					if (value != null)
						f.SetValue(c, value);
				}
			}
		}

		static object Blank(GameObject go, Type type, string name)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.IsAbstract)
					return null;
				bool part = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
				if (!part)
				{
					if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
						return null;
					Object asset = (Object)Activator.CreateInstance(type, true);
					asset.name = name;
					return asset;
				}
				if (go.placeholderDepth >= MaxPlaceholderDepth)
					return null;
				Transform child = go.transform.Find(name);
				child.m_gameObject.placeholderDepth = go.placeholderDepth + 1;
				if (type == typeof(GameObject))
					return child.m_gameObject;
				return child.m_gameObject.GetComponent(type);
			}
			if (type == typeof(string))
				return string.Empty;
			if (type.IsArray)
				return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return Activator.CreateInstance(type);
			if (type.IsClass && !type.IsAbstract && !type.IsGenericType && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(type);
			return null;
		}
	}
}
