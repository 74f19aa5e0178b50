using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The SDK's settings, read once from the Resources text file PPLSDKConfig; the game changes the
/// heart cooldown as boosters are bought.
/// </summary>
public class PPLSDKConfig
{
	private static PPLSDKConfig instance;

	public static PPLSDKConfig inst
	{
		get
		{
			if (instance == null)
			{
				TextAsset file = Resources.Load<TextAsset>("PPLSDKConfig");
				if (file == null || string.IsNullOrEmpty(file.text))
				{
					Debug.LogError("[PPLSDK] Resources/PPLSDKConfig is missing; using defaults.");
					instance = new PPLSDKConfig();
				}
				else
				{
					instance = JsonReader.Deserialize<PPLSDKConfig>(file.text);
				}
			}
			return instance;
		}
	}

	public int ExtraHeartSlot { get; set; }			//!<Heart slots with the extra-heart booster
	public int HeartCooldown { get; set; }			//!<Seconds to refill one heart
	public bool ThreadedSaveUserFileOperation { get; set; }
	public bool OptimizedCryptographicServices { get; set; }
}
