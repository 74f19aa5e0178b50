/*
 * Probes connectivity in a coroutine and reports every status change through ConnectivityChanged.
 * The probe sets Checking, then NoConnectivity if the OS reports no reachability; otherwise it
 * requests the Probe URL from ServicesConfig and waits up to six seconds. A finished request
 * without an error gives Connected, and an error or a timeout gives BadInternet. Pausing the app
 * stops a running probe and leaves the status as it last was.
 */
using System.Collections;
using UnityEngine;

public class InternetChecker : MonoBehaviour, IInternetChecker
{
    public delegate void ConnectivityEventHandler(InternetStatus status);

    /// <summary>
    /// Handlers receive the new status; notifyEvent raises this after each assignment of
    /// ConnectivityStatus in the probe.
    /// </summary>
    public event ConnectivityEventHandler ConnectivityChanged;

    InternetStatus connectionStatus;

    public InternetStatus ConnectivityStatus 
	{ 
		get { return connectionStatus; } 
		private set{ connectionStatus = value; }
	}

    public void CheckInternet()
    {
        // Stopping before starting keeps repeated calls from running two probes at once; both
        // calls use the method name as a string.
        StopCoroutine("checkForInternet");
        StartCoroutine("checkForInternet");
    }

    void Start()
    {
    }
    void Update()
    {
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus) StopCoroutine("checkForInternet");
    }

    void notifyEvent()
    {
        if (ConnectivityChanged != null)
            ConnectivityChanged(ConnectivityStatus);
    }

    bool IsWebplayer()
    {
		// Returns false, so the early Connected branch in the probe is never taken.
		return false;
    }

#region 診断コルーチン
//=============================================================================
// 診断コルーチン
// 
//-----------------------------------------------------------------------------
    private IEnumerator checkForInternet()
    {
		DebugEx.Print(Channel.InternetChecker, "Start Checking");
        ConnectivityStatus = InternetStatus.Checking;
        notifyEvent();

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			DebugEx.Print(Channel.InternetChecker, "No Connectivity");
			ConnectivityStatus = InternetStatus.NoConnectivity;
			notifyEvent();
			yield break;
		}

		if (this.IsWebplayer())
		{
			ConnectivityStatus = InternetStatus.Connected;
			notifyEvent();
			yield break;
		}

		// タイムアウト設定
		float timeElapsed = 0.0f;
		// Elapsed time is summed from Time.deltaTime and checked once per frame.
		float timeout = 6.0f;
		
		DebugEx.Print(Channel.InternetChecker, "Start to test connection");
		// 接続テスト
		WWW www = new WWW(NorneRel.ServicesConfig.inst.GetURL(NorneRel.ServicesConfigData.Server.Probe));
		while (!www.isDone && timeElapsed < timeout)
		{
			timeElapsed += Time.deltaTime;
			yield return null;
		}

		// If the request is not done here, the loop ended because the six seconds ran out.
		if (www.isDone)
		{
			DebugEx.Print(Channel.InternetChecker, "WWW done");
			if (!string.IsNullOrEmpty(www.error))
			{
				DebugEx.Print(Channel.InternetChecker, "WWW error: " + www.error);
				Debug.LogWarning("InternetChecker WWW error: " + www.error);
				ConnectivityStatus = InternetStatus.BadInternet;
				notifyEvent();
				yield break;
			}
			else
			{
				DebugEx.Print(Channel.InternetChecker, "Connected Yaay!");
				Debug.LogWarning("InternetChecker Connected Yaay!");
				ConnectivityStatus = InternetStatus.Connected;
				notifyEvent();
				yield break;
			}
		}
		else
		{
			DebugEx.Print(Channel.InternetChecker, "WWW timeout");
			Debug.LogWarning("InternetChecker WWW timeout: ");
			ConnectivityStatus = InternetStatus.BadInternet;
			notifyEvent();
			yield break;
		}
    }
#endregion

}
