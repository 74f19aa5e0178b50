using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boosters on offer and the player's choice of them. Start-game boosters are chosen on a
/// level's brief and paid for there; in-game boosters are chosen one at a time during play (the
/// chosen one is CurrentActiveIngameBooster, the others disabled meanwhile) and paid with gold
/// through the SDK when used on the board; permanent boosters are bought once and kept in the
/// player's progress. A booster is offered once the player has reached its unlock level.
/// Temporary gold is the brief's running balance while boosters are chosen.
/// </summary>
public class BoosterManager
{
	private static BoosterManager instance;

	public static BoosterManager inst
	{
		get
		{
			if (instance == null)
				instance = new BoosterManager();
			return instance;
		}
	}

	private List<Booster> boosterList = new List<Booster>();
	private List<BoosterStatus> boosterStatusList = new List<BoosterStatus>();
	private List<BoosterTypeDef> selectedStartGameBoosters = new List<BoosterTypeDef>();
	private Action<List<BoosterStatus>> boosterGuiUpdater;
	private Action<BoosterStatus> selectedInGameBoosterCallBack;
	private Action deSelectedInGameBoosterCallBack;
	private int minTemporaryGold;
	private int maxTemporaryGold;

	public int CurrentTemporaryGold { get; private set; }
	public BoosterStatus CurrentActiveIngameBooster { get; private set; }
	public Vector2 BoosterTargetBoardPosition { get; private set; }

	public void Init()
	{
		boosterList = new List<Booster>();
		// Type, use, gold cost, unlock level.
		addBooster(BoosterTypeDef.Random_Color_Tilebombs, BoosterUsageTypeDef.StartGame, 90, 7);
		addBooster(BoosterTypeDef.Random_Surround_Tilebombs, BoosterUsageTypeDef.StartGame, 60, 5);
		addBooster(BoosterTypeDef.Random_Line_Tilebombs, BoosterUsageTypeDef.StartGame, 50, 2);
		addBooster(BoosterTypeDef.FiveMoreMove, BoosterUsageTypeDef.InGame, 90, 1);
		addBooster(BoosterTypeDef.AddMoreTime, BoosterUsageTypeDef.InGame, 90, 1);
		addBooster(BoosterTypeDef.ShuffleBoard, BoosterUsageTypeDef.InGame, 40, 3);
		addBooster(BoosterTypeDef.DestroyObject, BoosterUsageTypeDef.InGame, 50, 4);
		addBooster(BoosterTypeDef.NoTimeLimitation, BoosterUsageTypeDef.InGame, 60, 5);
		addBooster(BoosterTypeDef.RemoveColorCube, BoosterUsageTypeDef.InGame, 80, 6);
		addBooster(BoosterTypeDef.PlusMaxHeart, BoosterUsageTypeDef.PermanantBooster, 300, 1);
		addBooster(BoosterTypeDef.GoldIdol, BoosterUsageTypeDef.PermanantBooster, 400, 1);
		addBooster(BoosterTypeDef.DiamondIdol, BoosterUsageTypeDef.PermanantBooster, 600, 1);
		addBooster(BoosterTypeDef.FastHeartCooldown, BoosterUsageTypeDef.PermanantBooster, 250, 1);
		boosterStatusList = new List<BoosterStatus>();
		selectedStartGameBoosters.Clear();
		CurrentActiveIngameBooster = null;
		ReloadAllBoosterStatus();
	}

	#region Offer

	public Booster GetBooster(BoosterTypeDef boosterType)
	{
		foreach (Booster booster in boosterList)
		{
			if (booster.BoosterType == boosterType)
				return booster;
		}
		return null;
	}

	// 0 for a booster not on offer.
	public int GetCostFromBoosterType(BoosterTypeDef boosterType)
	{
		Booster booster = GetBooster(boosterType);
		return booster == null ? 0 : booster.Cost;
	}

	public List<BoosterTypeDef> GetAvaliableBoosterByType(BoosterUsageTypeDef usageType)
	{
		List<BoosterTypeDef> types = new List<BoosterTypeDef>();
		foreach (Booster booster in boosterList)
		{
			if (booster.UsageType == usageType)
				types.Add(booster.BoosterType);
		}
		return types;
	}

	/// <summary>
	/// The buttons of the in-game booster bar. Extra moves and time are sold on the fail screen,
	/// not from the bar.
	/// </summary>
	public List<BoosterTypeDef> GetAvaliableBoosterTypeFromLevelType(TALRORALevelData.OBJECTIVE objective)
	{
		List<BoosterTypeDef> types = new List<BoosterTypeDef>();
		types.Add(BoosterTypeDef.ShuffleBoard);
		types.Add(BoosterTypeDef.DestroyObject);
		types.Add(BoosterTypeDef.RemoveColorCube);
		types.Add(BoosterTypeDef.NoTimeLimitation);
		return types;
	}

	/// <summary>
	/// Unlocks boosters up to the player's furthest level.
	/// </summary>
	public void ReloadAllBoosterStatus()
	{
		int lastLevelId = lastUnlockedLevelId();
		foreach (Booster booster in boosterList)
			booster.UnlockBooster = lastLevelId >= booster.UnlockLevelId;
	}

	/// <summary>
	/// The in-game boosters that unlock at levelId, now unlocked.
	/// </summary>
	public List<BoosterTypeDef> GetInGameBoosterUnlockAtCurrentLevelId(int levelId)
	{
		List<BoosterTypeDef> unlocked = new List<BoosterTypeDef>();
		foreach (Booster booster in boosterList)
		{
			if (booster.UsageType != BoosterUsageTypeDef.InGame || booster.UnlockLevelId != levelId)
				continue;
			booster.UnlockBooster = true;
			unlocked.Add(booster.BoosterType);
			Debug.Log("BoosterManager: " + booster.BoosterType + " unlocked at level " + levelId);
		}
		return unlocked;
	}

	#endregion

	#region Choice

	/// <summary>
	/// The boosters a screen shows, each starting idle and unchosen.
	/// </summary>
	public List<BoosterStatus> CreateBoosterStatusList(List<BoosterTypeDef> boosterTypes)
	{
		boosterStatusList = new List<BoosterStatus>();
		foreach (BoosterTypeDef boosterType in boosterTypes)
		{
			BoosterStatus status = new BoosterStatus();
			status.BoosterType = boosterType;
			status.CurrentState = BoosterState.Idle;
			boosterStatusList.Add(status);
			selectedStartGameBoosters.Remove(boosterType);
		}
		CurrentActiveIngameBooster = null;
		return boosterStatusList;
	}

	public BoosterStatus GetBoosterStatus(BoosterTypeDef boosterType)
	{
		foreach (BoosterStatus status in boosterStatusList)
		{
			if (status.BoosterType == boosterType)
				return status;
		}
		return null;
	}

	public void SetupBoosterGuiUpdater(Action<List<BoosterStatus>> updater)
	{
		// Only kept: both callers bind their buttons after registering (BriefPopup has no list yet).
		boosterGuiUpdater = updater;
	}

	public void SetupSelectedInGameBoosterCallBack(Action<BoosterStatus> selectedCallBack, Action deSelectedCallBack)
	{
		selectedInGameBoosterCallBack = selectedCallBack;
		deSelectedInGameBoosterCallBack = deSelectedCallBack;
	}

	/// <summary>
	/// A tap on a booster: selects it, or deselects it when selected. A start-game booster tells
	/// the selected callback either way (the brief moves its gold); an in-game one becomes the
	/// active booster, disabling the others, and deselecting it calls the deselected callback.
	/// Locked and permanent boosters are not chosen this way.
	/// </summary>
	public void SetSelectedStartGameBooster(BoosterTypeDef boosterType)
	{
		BoosterStatus status = toggle(boosterType);
		if (status == null)
			return;
		Booster booster = GetBooster(boosterType);
		if (booster.UsageType == BoosterUsageTypeDef.InGame && status.CurrentState != BoosterState.Selected)
		{
			if (deSelectedInGameBoosterCallBack != null)
				deSelectedInGameBoosterCallBack();
		}
		else if (selectedInGameBoosterCallBack != null)
		{
			selectedInGameBoosterCallBack(status);
		}
	}

	public void SetSelectedStartGameBoosterWithoutCallBack(BoosterTypeDef boosterType)
	{
		toggle(boosterType);
	}

	public List<BoosterTypeDef> GetStartGameBooster()
	{
		return new List<BoosterTypeDef>(selectedStartGameBoosters);
	}

	// Remembers this level's choice for its next brief.
	public void SaveCurrentStarGameBoosterStatueToList()
	{
		LevelData levelData = LevelDataManager.GetSelectedLevelData();
		if (levelData != null)
			SelectedBoosterUtil.SaveSelectedBooster(levelData.id, GetStartGameBooster());
	}

	public void ClearCurrentStarGameBoosterStatueToList()
	{
		selectedStartGameBoosters.Clear();
		foreach (BoosterStatus status in boosterStatusList)
		{
			if (isUsage(status.BoosterType, BoosterUsageTypeDef.StartGame))
				status.CurrentState = BoosterState.Idle;
		}
		updateGui();
	}

	/// <summary>
	/// Every booster back to idle and none chosen.
	/// </summary>
	public void EnableAllBooster()
	{
		selectedStartGameBoosters.Clear();
		foreach (BoosterStatus status in boosterStatusList)
			status.CurrentState = BoosterState.Idle;
		CurrentActiveIngameBooster = null;
		updateGui();
	}

	public void SetTargetForInGameBooster(Vector2 positionInBoard)
	{
		BoosterTargetBoardPosition = positionInBoard;
	}

	#endregion

	#region Temporary gold

	public void SetupTemporaryGoldAndResetMinMaxLimit(int gold)
	{
		CurrentTemporaryGold = gold;
		minTemporaryGold = 0;
		maxTemporaryGold = gold;
	}

	public void SetupTemporaryGoldOlny(int gold)
	{
		CurrentTemporaryGold = gold;
	}

	// False, changing nothing, when the balance would leave 0..the real gold.
	public bool AddTemporaryGold(int gold)
	{
		int newGold = CurrentTemporaryGold + gold;
		if (newGold < minTemporaryGold || newGold > maxTemporaryGold)
			return false;
		CurrentTemporaryGold = newGold;
		return true;
	}

	#endregion

	/// <summary>
	/// Pays for one use of an in-game booster with the player's gold, as every purchase does
	/// (GoldBuyHelper: the gold shop opens when the gold is short). callback(false) when the
	/// booster is locked or not on offer, or it is not paid for.
	/// </summary>
	public void UseBooster(BoosterTypeDef boosterType, Action<bool> callback, Analytics.ScreenType fromScreen)
	{
		Booster booster = GetBooster(boosterType);
		if (booster == null || !booster.UnlockBooster)
		{
			callback(false);
			return;
		}
		GoldBuyHelper.BuyInGameBooster(boosterType, callback, fromScreen);
	}

	private BoosterStatus toggle(BoosterTypeDef boosterType)
	{
		Booster booster = GetBooster(boosterType);
		if (booster == null || !booster.UnlockBooster || booster.UsageType == BoosterUsageTypeDef.PermanantBooster)
			return null;
		BoosterStatus status = GetBoosterStatus(boosterType);
		if (status == null)
		{
			status = new BoosterStatus();
			status.BoosterType = boosterType;
			status.CurrentState = BoosterState.Idle;
			boosterStatusList.Add(status);
		}
		bool isSelect = status.CurrentState != BoosterState.Selected;
		if (booster.UsageType == BoosterUsageTypeDef.StartGame)
		{
			status.CurrentState = isSelect ? BoosterState.Selected : BoosterState.Idle;
			if (isSelect)
				selectedStartGameBoosters.Add(boosterType);
			else
				selectedStartGameBoosters.Remove(boosterType);
		}
		else
		{
			foreach (BoosterStatus other in boosterStatusList)
			{
				if (other != status && isUsage(other.BoosterType, BoosterUsageTypeDef.InGame))
					other.CurrentState = isSelect ? BoosterState.Disabled : BoosterState.Idle;
			}
			status.CurrentState = isSelect ? BoosterState.Selected : BoosterState.Idle;
			CurrentActiveIngameBooster = isSelect ? status : null;
		}
		updateGui();
		return status;
	}

	private bool isUsage(BoosterTypeDef boosterType, BoosterUsageTypeDef usageType)
	{
		Booster booster = GetBooster(boosterType);
		return booster != null && booster.UsageType == usageType;
	}

	private void updateGui()
	{
		if (boosterGuiUpdater != null)
			boosterGuiUpdater(boosterStatusList);
	}

	private void addBooster(BoosterTypeDef boosterType, BoosterUsageTypeDef usageType, int cost, int unlockLevelId)
	{
		Booster booster = new Booster();
		booster.BoosterType = boosterType;
		booster.UsageType = usageType;
		booster.Cost = cost;
		booster.UnlockLevelId = unlockLevelId;
		boosterList.Add(booster);
	}

	private int lastUnlockedLevelId()
	{
		UserProgressHandler handler = UserProgressHandler.GetInstance();
		if (handler == null || handler.Controller == null)
			return 1;
		return handler.Controller.GetLastUnlockedNodeId(true);
	}
}
