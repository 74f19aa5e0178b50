using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EngineCoreTests
{
	public class Probe : MonoBehaviour
	{
		public static List<string> log = new List<string>();
		public Transform target;
		public Probe peer;
		public GameObject[] items;
		public string label;
		[HideInInspector] public Transform hidden;

		void Awake() { log.Add("Awake " + name); }
		void OnEnable() { log.Add("OnEnable " + name); }
		void Start() { log.Add("Start " + name); }
		void Update() { log.Add("Update " + name); }
		void OnDisable() { log.Add("OnDisable " + name); }
		void OnDestroy() { log.Add("OnDestroy " + name); }

		public IEnumerator Waits()
		{
			yield return new WaitForSeconds(0.5f);
			log.Add("waited " + Time.time.ToString("0.00"));
			yield return StartCoroutine(Twice());
			log.Add("nested done");
		}

		IEnumerator Twice() { yield return null; yield return null; }
	}

	static void Fresh()
	{
		Engine.Reset(Path.Combine(Path.GetTempPath(), "engine-core-tests"), false);
		Probe.log.Clear();
	}

	[Fact]
	public void ScenesRunTheLifecycleAndDestroyAtTheEndOfTheFrame()
	{
		Engine.RegisterScene("One", delegate
		{
			GameObject kept = new GameObject("Kept");
			kept.AddComponent<Probe>();
			new GameObject("Dropped").AddComponent<Probe>();
			Assert.Empty(Probe.log); // no Awake while the scene builds
		});
		Engine.RegisterScene("Two", delegate { new GameObject("Next"); });
		Fresh();
		Engine.LoadFirstScene("One");
		Assert.Equal(new[] { "Awake Kept", "OnEnable Kept", "Awake Dropped", "OnEnable Dropped" }, Probe.log);
		Object.DontDestroyOnLoad(GameObject.Find("Kept"));
		Engine.Step();
		Assert.Equal(new[] { "Start Kept", "Start Dropped", "Update Kept", "Update Dropped" }, Probe.log.GetRange(4, 4));

		GameObject dropped = GameObject.Find("Dropped");
		Object.Destroy(dropped);
		Assert.True(dropped != null);
		Engine.Step();
		Assert.True(dropped == null);
		Assert.Contains("OnDestroy Dropped", Probe.log);
		List<LogType> logged = new List<LogType>();
		Application.LogCallback record = delegate(string text, string stack, LogType type) { logged.Add(type); };
		Application.logMessageReceived += record;
		UnityEngine.SceneManagement.SceneManager.LoadScene("Missing");
		UnityEngine.SceneManagement.SceneManager.LoadScene("Two");
		Application.logMessageReceived -= record;
		Assert.Equal(new[] { LogType.Error }, logged);
		Engine.Step();
		Assert.NotNull(GameObject.Find("Kept"));
		Assert.NotNull(GameObject.Find("Next"));
	}

	[Fact]
	public void CoroutinesFollowGameTimeAndStopWithTheirObject()
	{
		Fresh();
		Probe probe = new GameObject("P").AddComponent<Probe>();
		probe.StartCoroutine(probe.Waits());
		Engine.Step(29);
		Assert.DoesNotContain("waited 0.50", Probe.log);
		Engine.Step(1);
		Assert.Contains("waited 0.50", Probe.log);
		Engine.Step(2);
		Assert.Contains("nested done", Probe.log);
		probe.StartCoroutine(probe.Waits());
		probe.gameObject.SetActive(false);
		probe.gameObject.SetActive(true);
		Engine.Step(60);
		Assert.Single(Probe.log.FindAll(delegate(string s) { return s.StartsWith("waited"); }));
	}

	[Fact]
	public void PlaceholdersFillTheirFieldsAndClonesPointInsideTheClone()
	{
		Fresh();
		Probe probe = Engine.Placeholder("Panel").AddComponent<Probe>();
		Assert.Equal("target", probe.target.name);
		Assert.Same(probe.transform, probe.target.parent);
		Assert.NotNull(probe.peer);
		Assert.Empty(probe.items);
		Assert.Equal(string.Empty, probe.label);
		Assert.Null(probe.hidden);
		Assert.Equal("c", probe.transform.Find("a/b/c").name);
		GameObject plain = new GameObject("Plain");
		Assert.Null(plain.transform.Find("a"));
		Assert.Null(plain.GetComponent<Probe>());
		Probe copy = Object.Instantiate(probe);
		Assert.Equal("Panel(Clone)", copy.name);
		Assert.Same(copy.transform, copy.target.parent);
		Assert.NotSame(probe.target, copy.target);
	}
}
