using System;
using System.Collections.Generic;
using JungleCubes;
using UnityEngine;

/// <summary>
/// The rules of the player's way through the map. Nodes go in play order: each chapter's levels and
/// then its gate (if it has one). A node is unlocked once it is in the progress list; a gate is
/// reached when the level before it is won and passed with MAP_PIECES_TO_PASS pieces. Every change
/// is saved at once.
/// </summary>
public class UserProgressController
{
	public const int MAP_PIECES_TO_PASS = 3;

	private UserProgress model;
	private List<int> nodeOrder = new List<int>();
	private Dictionary<int, LevelData> levels;
	private Action<UserProgress> save;

	public UserProgressController(UserProgress model, List<ChapterData> adventureData,
		Dictionary<int, LevelData> levelDataPack, Action<UserProgress> save)
	{
		this.model = model;
		this.levels = levelDataPack;
		this.save = save;
		foreach (ChapterData chapter in adventureData)
		{
			nodeOrder.AddRange(chapter.LevelIds);
			if (chapter.GateId != 0)
			{
				nodeOrder.Add(chapter.GateId);
			}
		}
	}

	/// <summary>
	/// Takes progress from elsewhere (the account just signed in) in place of the current one.
	/// </summary>
	public void SetUserDataModel(UserProgress progress)
	{
		model = progress;
		save(model);
	}

	/// <summary>
	/// True until the first level has been started.
	/// </summary>
	public bool IsFreshStart()
	{
		return model.UserLevelList.Count <= 1 && GetLevelPlayCount(UserProgress.FIRST_LEVEL_ID) == 0;
	}

	public UserNode GetUserNode(int nodeId)
	{
		foreach (UserNode node in model.UserLevelList)
		{
			if (node.NodeId == nodeId)
			{
				return node;
			}
		}
		return null;
	}

	public bool IsNodeUnlocked(int nodeId)
	{
		return GetUserNode(nodeId) != null;
	}

	/// <summary>
	/// The furthest unlocked node in play order; with skipGate, the furthest unlocked level.
	/// </summary>
	public int GetLastUnlockedNodeId(bool skipGate = false)
	{
		int lastId = UserProgress.FIRST_LEVEL_ID;
		foreach (int nodeId in nodeOrder)
		{
			if (skipGate && UserProgress.IsGateLevel(nodeId))
			{
				continue;
			}
			if (IsNodeUnlocked(nodeId))
			{
				lastId = nodeId;
			}
		}
		return lastId;
	}

	public int GetLastUnlocedkWorldId()
	{
		ChapterData chapter = LevelDataManager.GetChapterData(GetLastUnlockedNodeId(true));
		return chapter == null ? 1 : chapter.WorldId;
	}

	public int GetLevelStar(int levelId)
	{
		UserLevel level = GetUserNode(levelId) as UserLevel;
		return level == null ? 0 : level.Star;
	}

	public int GetLevelHighScore(int levelId)
	{
		UserLevel level = GetUserNode(levelId) as UserLevel;
		return level == null ? 0 : level.HighScore;
	}

	public int GetLevelPlayCount(int levelId)
	{
		UserLevel level = GetUserNode(levelId) as UserLevel;
		return level == null ? 0 : level.PlayCount;
	}

	/// <summary>
	/// Only an unlocked level counts its plays.
	/// </summary>
	public void IncreaseLevelPlayCount(int levelId)
	{
		UserLevel level = GetUserNode(levelId) as UserLevel;
		if (level == null)
		{
			Debug.LogWarning("UserProgressController: level " + levelId + " is not unlocked");
			return;
		}
		level.PlayCount++;
		save(model);
	}

	/// <summary>
	/// A won level: keeps the best score and the most stars (the score targets reached, at least
	/// one) and unlocks the node after it. True when that node was newly unlocked.
	/// </summary>
	public bool SetLevelCleared(int levelId, int score)
	{
		UserLevel level = GetUserNode(levelId) as UserLevel;
		if (level == null)
		{
			Debug.LogWarning("UserProgressController: level " + levelId + " is not unlocked");
			return false;
		}

		int star = 1;
		LevelData data;
		if (levels.TryGetValue(levelId, out data))
		{
			star = 0;
			foreach (int target in data.scoreTarget)
			{
				if (score >= target)
				{
					star++;
				}
			}
			star = Math.Max(1, star);
		}
		level.HighScore = Math.Max(level.HighScore, score);
		level.Star = Math.Max(level.Star, star);

		int nextId = nextNodeId(levelId);
		bool newlyUnlocked = nextId != 0 && !IsNodeUnlocked(nextId);
		if (newlyUnlocked)
		{
			unlock(nextId);
		}
		save(model);
		return newlyUnlocked;
	}

	/// <summary>
	/// Unlocks the node after this one (a passed gate opens its chapter's first level) and returns
	/// its id; after the last node, the coming-soon node, which stays locked.
	/// </summary>
	public int UnlockNextLevel(int nodeId)
	{
		int nextId = nextNodeId(nodeId);
		if (nextId == 0)
		{
			return LevelDataManager.ComingSoonNodeId;
		}
		if (!IsNodeUnlocked(nextId))
		{
			unlock(nextId);
			save(model);
		}
		return nextId;
	}

	/// <summary>
	/// A gate can be passed once it holds enough pieces, or when it was passed already.
	/// </summary>
	public bool CanPassGate(int gateId)
	{
		UserGate gate = GetUserNode(gateId) as UserGate;
		if (gate == null)
		{
			return false;
		}
		int nextId = nextNodeId(gateId);
		if (nextId != 0 && IsNodeUnlocked(nextId))
		{
			return true;
		}
		return GetMapPieceNeededToPass(gateId) == 0;
	}

	public int GetMapPieceNeededToPass(int gateId)
	{
		UserGate gate = GetUserNode(gateId) as UserGate;
		if (gate == null)
		{
			return MAP_PIECES_TO_PASS;
		}
		return Math.Max(0, MAP_PIECES_TO_PASS - gate.FriendMapPieceList.Count - gate.BoughtMapPieces);
	}

	/// <summary>
	/// Pieces paid for with gold, or found by a search (isFound).
	/// </summary>
	public void BuyMapPiece(int gateId, int count, bool isFound)
	{
		UserGate gate = GetUserNode(gateId) as UserGate;
		if (gate == null)
		{
			Debug.LogWarning("UserProgressController: gate " + gateId + " is not reached");
			return;
		}
		gate.BoughtMapPieces += count;
		Debug.Log("UserProgressController: gate " + gateId + (isFound ? " found " : " bought ") + count + " map piece(s)");
		save(model);
	}

	/// <summary>
	/// A friend's piece counts once, however often it is sent.
	/// </summary>
	public void AddFriendMapPiece(int gateId, string fromSocialId)
	{
		UserGate gate = GetUserNode(gateId) as UserGate;
		if (gate == null || gate.FriendMapPieceList.Contains(fromSocialId))
		{
			return;
		}
		gate.FriendMapPieceList.Add(fromSocialId);
		save(model);
	}

	/// <summary>
	/// The running search; a pending one whose time is up is finished.
	/// </summary>
	public LottoResult GetLottoResult()
	{
		if (model.Lotto.Status == LottoResult.LottoStatus.Pending && DateTime.UtcNow >= model.Lotto.EndTime)
		{
			model.Lotto.Status = LottoResult.LottoStatus.Finished;
			save(model);
		}
		return model.Lotto;
	}

	/// <summary>
	/// Starts a search: drawn now, told when its waiting time is over.
	/// </summary>
	public LottoResult SetupLotto(ILottoGenerator generator)
	{
		LottoResult lotto = new LottoResult();
		lotto.Result = generator.GetLottoResult();
		lotto.EndTime = DateTime.UtcNow.AddHours(generator.WaitingTimeInHour());
		lotto.Status = LottoResult.LottoStatus.Pending;
		model.Lotto = lotto;
		save(model);
		return lotto;
	}

	public void ClearLotto()
	{
		model.Lotto = new LottoResult();
		save(model);
	}

	public string[] GetPermanentBoosters()
	{
		return model.PermanentBoosters.ToArray();
	}

	public void AddPermanentBooster(string boosterName)
	{
		if (!model.PermanentBoosters.Contains(boosterName))
		{
			model.PermanentBoosters.Add(boosterName);
			save(model);
		}
	}

	/// <summary>
	/// 0 after the last node or for a node not on the map.
	/// </summary>
	private int nextNodeId(int nodeId)
	{
		int index = nodeOrder.IndexOf(nodeId);
		if (index < 0 || index + 1 >= nodeOrder.Count)
		{
			return 0;
		}
		return nodeOrder[index + 1];
	}

	private void unlock(int nodeId)
	{
		if (UserProgress.IsGateLevel(nodeId))
		{
			model.UserLevelList.Add(new UserGate() { NodeId = nodeId });
		}
		else
		{
			model.UserLevelList.Add(new UserLevel() { NodeId = nodeId });
		}
	}
}
