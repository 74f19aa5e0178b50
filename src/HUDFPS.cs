using UnityEngine;

/// <summary>
/// The warning shown when the game talks to a staging server.
/// </summary>
public class HUDFPS : MonoBehaviour
{
	private static HUDFPS instance;

	public bool StagingWarningShown;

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
}
