using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns popups from their prefabs ("Popups/" + name; a placeholder where there is none) in the
/// middle of the screen, keeps the open ones in a stack whose top gets the input, and destroys a
/// despawned popup once it has finished closing. Popups are children of the current scene's root
/// (its camera's object), so they move with the camera and a scene load takes them.
/// </summary>
public class PopupInSceneManager : MonoBehaviour
{
	public const string PREFAB_FOLDER = "Popups/";
	// Each popup sits this much nearer the camera than the one below.
	public const float LAYER_DEPTH = 10f;

	public static PopupInSceneManager inst;

	private List<BasePopup> stack = new List<BasePopup>();
	private List<BasePopup> closing = new List<BasePopup>();

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		Prune();
		foreach (BasePopup popup in closing.ToArray())
		{
			if (popup.IsFinishedDestroy())
			{
				closing.Remove(popup);
				Destroy(popup.gameObject);
			}
		}
	}

	public BasePopup SpawnPopup(string popupType)
	{
		return SpawnPopup(popupType, string.Empty, null);
	}

	public BasePopup SpawnPopup(string popupType, string param)
	{
		return SpawnPopup(popupType, param, null);
	}

	public BasePopup SpawnPopup(string popupType, string param, Action<string> callback)
	{
		Prune();
		GameObject prefab = Resources.Load<GameObject>(PREFAB_FOLDER + popupType);
		if (prefab == null)
		{
			Debug.LogError("PopupInSceneManager.SpawnPopup: no prefab for " + popupType);
			return null;
		}
		GameObject go = (GameObject)Instantiate(prefab);
		go.name = popupType;
		Transform parent = SceneRoot();
		if (parent != null)
		{
			go.transform.SetParent(parent, false);
		}
		// In the middle of the screen, in front of the scene and of the popups below.
		float z = (parent != null ? parent.position.z : 0f) - LAYER_DEPTH * (stack.Count + 1);
		go.transform.position = ScreenToWorld(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), z);

		Type type = PopupType.ClassOf(popupType);
		BasePopup popup = (BasePopup)go.GetComponent(type);
		if (popup == null)
		{
			popup = (BasePopup)go.AddComponent(type);
		}
		popup.popupName = popupType;
		popup.callback = callback;

		if (stack.Count > 0)
		{
			stack[stack.Count - 1].DidBecomeDeactive();
		}
		stack.Add(popup);
		popup.Init(param == null ? string.Empty : param);
		popup.DidBecomeActive();
		return popup;
	}

	/// <summary>
	/// Spawns the popup unless one of that name is open already, which it then returns.
	/// </summary>
	public BasePopup SpawnSpecialPopup(string popupType, string param, Action<string> callback = null)
	{
		BasePopup open = GetPopupByType(popupType);
		if (open != null)
		{
			return open;
		}
		return SpawnPopup(popupType, param, callback);
	}

	// Crossfade and auto-close only change the look of the close, which is not drawn.
	public void DespawnPopup(BasePopup popup, bool crossfade = false, bool isAutoClose = false)
	{
		Prune();
		if (popup == null || !stack.Contains(popup))
		{
			return;
		}
		bool wasTop = stack[stack.Count - 1] == popup;
		stack.Remove(popup);
		closing.Add(popup);
		popup.DespawnPopup();
		if (wasTop && stack.Count > 0)
		{
			stack[stack.Count - 1].DidBecomeActive();
		}
	}

	/// <summary>
	/// The top popup gets the input; while any popup is open nothing beneath gets it.
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		Prune();
		if (stack.Count == 0)
		{
			return false;
		}
		stack[stack.Count - 1].ProcessInput(pressed, hold, released, ray);
		return true;
	}

	public BasePopup GetPopupByType(string popupType)
	{
		Prune();
		for (int i = stack.Count - 1; i >= 0; i--)
		{
			if (stack[i].popupName == popupType)
			{
				return stack[i];
			}
		}
		return null;
	}

	public string GetLatestPopupName()
	{
		Prune();
		return stack.Count == 0 ? string.Empty : stack[stack.Count - 1].popupName;
	}

	// The game may pause unless that popup is open or still closing.
	public bool CheckIsGameCanPause(string popupType)
	{
		Prune();
		if (GetPopupByType(popupType) != null)
		{
			return false;
		}
		return closing.Find(p => p.popupName == popupType) == null;
	}

	public bool IsNoPopupOpen()
	{
		Prune();
		return stack.Count == 0;
	}

	// No popup open, and none still closing.
	public bool IsClean()
	{
		Prune();
		return stack.Count == 0 && closing.Count == 0;
	}

	// A scene load destroys the popups with it.
	private void Prune()
	{
		stack.RemoveAll(p => p == null);
		closing.RemoveAll(p => p == null);
	}

	private static Transform SceneRoot()
	{
		if (SceneManager.inst != null && SceneManager.inst.currentScene != null)
		{
			return SceneManager.inst.currentScene.transform;
		}
		return null;
	}

	/// <summary>
	/// The world point at a screen point, seen by the current scene's camera, at depth z.
	/// </summary>
	public static Vector3 ScreenToWorld(Vector3 screenPoint, float z)
	{
		Transform root = SceneRoot();
		Camera cam = root != null ? SceneManager.Held<Camera>(root.gameObject) : null;
		if (cam == null)
		{
			cam = Camera.main;
		}
		if (cam == null)
		{
			return new Vector3(screenPoint.x, screenPoint.y, z);
		}
		Vector3 origin = cam.ScreenPointToRay(screenPoint).origin;
		return new Vector3(origin.x, origin.y, z);
	}
}
