using UnityEngine;

/// <summary>
/// The frames-per-second readout, measured over half-second intervals, and the warning shown
/// when the game talks to a staging server.
/// </summary>
public class HUDFPS : MonoBehaviour
{
	private const float UPDATE_INTERVAL = 0.5f;
	private static HUDFPS instance;

	public string FpsText = string.Empty;
	public bool StagingWarningShown;

	private float timeLeft = UPDATE_INTERVAL;
	private float accumulated;
	private int frames;

	public static HUDFPS GetInstance()
	{
		if (instance == null)
		{
			GameObject owner = new GameObject("HUDFPS");
			DontDestroyOnLoad(owner);
			instance = owner.AddComponent<HUDFPS>();
		}
		return instance;
	}

	public void ShowStagingWarning()
	{
		if (!StagingWarningShown)
		{
			StagingWarningShown = true;
			Debug.LogWarning("STAGING SERVER: " + PPLSDK.HostName);
		}
	}

	void Update()
	{
		// A paused game (time scale 0) has no frame time to measure.
		if (Time.deltaTime <= 0f)
		{
			return;
		}
		timeLeft -= Time.deltaTime;
		accumulated += 1f / Time.deltaTime;
		frames++;
		if (timeLeft <= 0f)
		{
			FpsText = (accumulated / frames).ToString("F1") + " FPS";
			timeLeft = UPDATE_INTERVAL;
			accumulated = 0f;
			frames = 0;
		}
	}
}
