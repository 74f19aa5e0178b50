using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scene flow over the engine's scene loading: loads a scene after a delay, fading
/// out and in if asked, keeps the current and previous scene names and the scene's root object
/// (the one holding its camera), moves that camera, and hands messages to the scene.
/// </summary>
public partial class SceneManager : MonoBehaviour
{
	public enum ScenceState
	{
		Normal,
		FadeOut,
		Loading,
		FadeIn
	}

	// Events a popup sends to a scene when the game ends.
	public enum SceneEvent
	{
		Close = 1,
		GameOver = 11
	}

	// Scene ids in messages; the same numbers as MessageData.ENUMSCENE.
	public enum Scene
	{
		GameScene = 4,
		LevelSelectScene = 5
	}

	public enum SceneName
	{
		LevelSelect = 5,
		HowToPlayPopup = 6
	}

	public const float FADE_TIME = 0.3f;

	public static SceneManager inst;

	[HideInInspector]
	public GameObject currentScene;
	public string currentSceneName = string.Empty;
	public string previousSceneName = string.Empty;
	public ScenceState state = ScenceState.Normal;

	// Messages wait here while no scene can take them (during a load).
	private List<MessageData> pending = new List<MessageData>();

	void Awake()
	{
		inst = this;
		DontDestroyOnLoad(gameObject);
		string active = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		currentSceneName = active == null ? string.Empty : active;
	}

	void Start()
	{
		if (currentScene == null)
		{
			currentScene = FindSceneRoot();
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !IsFading())
		{
			SceneStateManager.PostBackKey();
		}
	}

	public bool IsFading()
	{
		return state != ScenceState.Normal;
	}

	public void LoadScene(string sceneName, bool isAsync, bool isFade)
	{
		LoadScene(0f, sceneName, isAsync, isFade);
	}

	public void LoadScene(float delay, string sceneName, bool isAsync, bool isFade)
	{
		if (IsFading())
		{
			Debug.LogWarning("SceneManager.LoadScene: already loading, " + sceneName + " ignored");
			return;
		}
		StartCoroutine(Load(delay, sceneName, isAsync, isFade));
	}

	private IEnumerator Load(float delay, string sceneName, bool isAsync, bool isFade)
	{
		state = ScenceState.FadeOut;
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (isFade)
		{
			yield return new WaitForSeconds(FADE_TIME);
		}
		state = ScenceState.Loading;
		if (sceneName == "LevelSelect")
		{
			sceneName = "LevelSelect" + mapOfLevel();
		}
		if (SceneBundleManager.IsBundleScene(sceneName))
		{
			// the scene can load only while its bundle is loaded: without the bundle the current scene stays
			NorneRel.AssetBundle.ILoadResult bundles = null;
			SceneBundleManager.inst.LoadSceneBundles(null, (NorneRel.AssetBundle.ILoadResult result) => { bundles = result; });
			while (bundles == null)
			{
				yield return null;
			}
			if (!bundles.IsSuccess)
			{
				state = ScenceState.Normal;
				yield break;
			}
		}
		BaseScene leaving = Held<BaseScene>(currentScene);
		if (leaving != null)
		{
			leaving.Destroy();
		}
		// Named before the load: the new scene's Start reads it (LevelSelect takes its world from it).
		string leavingName = currentSceneName;
		string leavingPrevious = previousSceneName;
		previousSceneName = currentSceneName;
		currentSceneName = sceneName;
		if (isAsync)
		{
			AsyncOperation op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName);
			if (op != null)
			{
				yield return op;
			}
		}
		else
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
		}
		// The engine swaps scenes at the end of the frame.
		yield return null;
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != sceneName)
		{
			currentSceneName = leavingName;
			previousSceneName = leavingPrevious;
			state = ScenceState.Normal;
			yield break;
		}
		currentScene = FindSceneRoot();
		BaseScene entered = Held<BaseScene>(currentScene);
		if (entered != null)
		{
			entered.Init();
		}
		OnChangeCameraPosition();
		if (isFade)
		{
			state = ScenceState.FadeIn;
			yield return new WaitForSeconds(FADE_TIME);
		}
		state = ScenceState.Normal;
		DeliverPending();
	}

	// The map asked for by plain "LevelSelect": the world of the level chosen, else of the last one unlocked.
	private static int mapOfLevel()
	{
		LevelData selected = LevelDataManager.GetSelectedLevelData();
		int world = selected == null ? 0 : LevelDataManager.GetWorldIdByLevelId(selected.id);
		return world > 0 ? world : UserProgressHandler.GetInstance().Controller.GetLastUnlocedkWorldId();
	}

	/// <summary>
	/// The component of that type on the object itself, if it has one; unlike GetComponent this
	/// never grows one on a placeholder.
	/// </summary>
	public static T Held<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		foreach (T c in go.GetComponentsInChildren<T>(true))
		{
			if (c.gameObject == go)
			{
				return c;
			}
		}
		return null;
	}

	// The scene's root: its message handler's object, else the main camera's.
	private GameObject FindSceneRoot()
	{
		MessageHandler handler = FindObjectOfType<MessageHandler>();
		if (handler != null)
		{
			return handler.gameObject;
		}
		Camera cam = Camera.main;
		if (cam == null)
		{
			cam = FindObjectOfType<Camera>();
		}
		return cam != null ? cam.gameObject : null;
	}

	/// <summary>
	/// Hands the message to the current scene's MessageReciever, at once if it can take it, else
	/// once the next scene has loaded.
	/// </summary>
	public void PushMessageData(MessageData data)
	{
		pending.Add(data);
		if (state == ScenceState.Normal || state == ScenceState.FadeOut)
		{
			DeliverPending();
		}
	}

	private void DeliverPending()
	{
		MessageHandler handler = Held<MessageHandler>(currentScene);
		if (handler == null)
		{
			return;
		}
		List<MessageData> messages = new List<MessageData>(pending);
		pending.Clear();
		foreach (MessageData msg in messages)
		{
			handler.MessageReciever(msg);
		}
	}

	public void SetCameraPosition(Vector3 pos)
	{
		if (currentScene == null)
		{
			return;
		}
		currentScene.transform.position = pos;
		OnChangeCameraPosition();
	}

	public void TranslateCamera(Vector3 delta)
	{
		if (currentScene == null)
		{
			return;
		}
		SetCameraPosition(currentScene.transform.position + delta);
	}

	public void OnChangeCameraPosition()
	{
		MoveListener();
	}

	// Sounds are heard from the camera's centre (SceneManager.Audio.cs, once AudioManager builds).
	partial void MoveListener();
}
