// Stand-in for Prime31's EtceteraAndroidManager: the events that answer the native dialogs.
using System;
using UnityEngine;

public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void alertButtonClicked(string button)
	{
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(button);
	}
}
