using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player's progress controller; the progress is kept in the account's local store as
/// PlayerProgress (file "playerProgress", the one old saves are converted to).
/// </summary>
public class UserProgressHandler
{
	public const string PROGRESS_FILE = "playerProgress";

	private static UserProgressHandler instance;

	public static UserProgressHandler GetInstance()
	{
		if (instance == null)
		{
			instance = new UserProgressHandler();
		}
		return instance;
	}

	public UserProgressController Controller { get; private set; }

	/// <summary>
	/// Needs the level data loaded (LevelDataManager.Init) first.
	/// </summary>
	public void Initialize(List<ChapterData> adventureData, Dictionary<int, LevelData> levelDataPack)
	{
		PlayerProgress saved = LocalStorage.ForCurrentAccount().LoadUserData<PlayerProgress>(PROGRESS_FILE, false);
		UserProgress progress = new UserProgress();
		progress.GenerateFromPlayerProgress(saved);
		Controller = new UserProgressController(progress, adventureData, levelDataPack, saveProgress);
		// The boosters on offer follow the progress (Main sets them up before it loads).
		BoosterManager.inst.ReloadAllBoosterStatus();
		Debug.Log("UserProgressHandler: last unlocked node " + Controller.GetLastUnlockedNodeId());
	}

	private static void saveProgress(UserProgress progress)
	{
		PPLSDK.PlayerProgressStore.SaveProgress(progress.ConvertToPlayerProgress(), instance.Controller.GetLastUnlockedNodeId());
	}
}
