/*
 * Tests shipped level data, unlock and star progress, old-save conversion and heart refills
 * without a server. Each test instance resets the engine onto its own temp directory and deletes
 * it in Dispose. Heart cooldown is set to 1800 seconds, then game config, level data and the
 * progress handler are loaded. Tests that check saving call Initialize again to read back what was
 * written. The heart tests write a UserItemData file first and then initialize the item handler
 * from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorneRel;
using NorneRel.Account;
using UnityEngine;
using Xunit;

// Levels and progress: the shipped level data, unlocking and stars, hearts over time.
public class ProgressTests : IDisposable
{
	/// <summary>
	/// A new GUID per instance, and xUnit makes an instance per test, so tests never share saved
	/// data.
	/// </summary>
	string dataPath = Path.Combine(Path.GetTempPath(), "progress-tests-" + Guid.NewGuid().ToString("N"));

	public ProgressTests()
	{
		Engine.Reset(dataPath, false);
		Services.SetService<IAccountManager>(null);
		// 1800 s is one heart every 30 minutes, the rate the heart test counts on.
		PPLSDKConfig.inst.HeartCooldown = 1800;
		GameConfig.LoadGameConfig();
		LevelDataManager.Init(TALRORALevelDataLoaderDelegate.LoadLevelDataPack);
		UserProgressHandler.GetInstance().Initialize(LevelDataManager.adventureData, LevelDataManager.levelDataPack);
	}

	public void Dispose()
	{
		// A recursive delete removes everything the test saved.
		Directory.Delete(dataPath, true);
	}

	/// <summary>
	/// Read through the handler each time, because tests call Initialize again and the controller
	/// may change.
	/// </summary>
	static UserProgressController progress
	{
		get { return UserProgressHandler.GetInstance().Controller; }
	}

	[Fact]
	public void LevelDataHoldsWhatTheBoardReadsAndEveryObjectiveOnABoard()
	{
		// Level 3 has a 60-second time attack, an area limit of 3 and three standard cages to
		// destroy.
		TALRORALevelData level = (TALRORALevelData)LevelDataManager.GetLevelDataById(3);
		Assert.Equal(TALRORALevelData.OBJECTIVE.DestroyCube, level.objective);
		Assert.Equal(TALRORALevelData.CONSTRAINT.TimeAttack, level.constraint);
		Assert.Equal(60, level.objConfig);
		Assert.Equal(TALRORALevelData.LIMITATION_CONSTRAINT.AreaLimitation, level.moveLimitation);
		Assert.Equal(3, level.moveLimitationConfig);
		Assert.Equal(new[] { TALRORALevelData.TARGET_TYPE.StandardCage }, level.targetType);
		Assert.Equal(new[] { 3 }, level.targetNumber);
		Assert.Equal(new[] { 1000, 2500, 4000 }, level.scoreTarget);

		List<TALRORALevelData> levels = LevelDataManager.levelDataPack.Values.Cast<TALRORALevelData>().ToList();
		// Drop4Puzzle is left out: no rule of the board wins it (ObjectiveCleared has none).
		foreach (TALRORALevelData.OBJECTIVE objective in Enum.GetValues(typeof(TALRORALevelData.OBJECTIVE)))
			Assert.Equal(objective != TALRORALevelData.OBJECTIVE.Drop4Puzzle, levels.Any(l => l.objective == objective));
		foreach (TALRORALevelData.LIMITATION_CONSTRAINT limit in Enum.GetValues(typeof(TALRORALevelData.LIMITATION_CONSTRAINT)))
			Assert.Contains(levels, l => l.moveLimitation == limit);
		Assert.Contains(levels, l => l.constraint == TALRORALevelData.CONSTRAINT.TimeAttack);
		Assert.Contains(levels, l => l.constraint == TALRORALevelData.CONSTRAINT.Move);
		foreach (TALRORALevelData l in levels)
		{
			// Each level's board file exists and is not empty, and each level has three score
			// targets and one count per target type.
			Assert.NotEmpty(FileManager.LoadAppFile("Boards/" + l.boardName + ".txt"));
			Assert.Equal(3, l.scoreTarget.Count);
			Assert.Equal(l.targetType.Count, l.targetNumber.Count);
		}

		// Node 13 is the coming-soon node. Gate 10002 is in chapter 2, and world 1 holds gates
		// 10001 to 10006.
		Assert.Equal(13, LevelDataManager.ComingSoonNodeId);
		Assert.Equal(2, LevelDataManager.GetChapterNo(10002));
		Assert.Equal(new[] { 10001, 10002, 10003, 10004, 10005, 10006 }, LevelDataManager.GetGateIdsByWorldId(1));
		Assert.Equal(1, LevelDataManager.GetWorldIdByLevelId(10006));
	}

	[Fact]
	public void AWinKeepsTheBestScoreAndStarsAndUnlocksTheNextNodeUpToTheGate()
	{
		// A fresh start lasts until a play count is recorded.
		Assert.True(progress.IsFreshStart());
		Assert.False(progress.IsNodeUnlocked(2));
		progress.IncreaseLevelPlayCount(1);
		Assert.False(progress.IsFreshStart());

		// Targets 1000/2000/3000: 2500 earns two stars.
		Assert.True(progress.SetLevelCleared(1, 2500));
		// A lower score returns false and leaves the best at 2500 and two stars.
		Assert.False(progress.SetLevelCleared(1, 1200));
		Assert.Equal(2, progress.GetLevelStar(1));
		Assert.Equal(2500, progress.GetLevelHighScore(1));
		Assert.Equal(2, progress.GetLastUnlockedNodeId());

		// Saved: a new start reads the same progress.
		UserProgressHandler.GetInstance().Initialize(LevelDataManager.adventureData, LevelDataManager.levelDataPack);
		Assert.Equal(2, progress.GetLevelStar(1));
		Assert.Equal(1, progress.GetLevelPlayCount(1));

		// The last level of chapter 1 reaches the gate, which opens with three map pieces.
		for (int id = 2; id <= 3; id++)
			progress.SetLevelCleared(id, 0);
		Assert.Equal(1, progress.GetLevelStar(3));
		// The last unlocked node is gate 10001; with true the call gives 3, the last level.
		Assert.Equal(10001, progress.GetLastUnlockedNodeId());
		Assert.Equal(3, progress.GetLastUnlockedNodeId(true));
		Assert.False(progress.CanPassGate(10001));
		// Two bought pieces plus the friend's pieces leave none needed to pass.
		progress.BuyMapPiece(10001, 2, false);
		progress.AddFriendMapPiece(10001, "friend");
		progress.AddFriendMapPiece(10001, "friend");
		Assert.Equal(0, progress.GetMapPieceNeededToPass(10001));
		// Passing the gate unlocks level 4 and returns its id.
		Assert.Equal(4, progress.UnlockNextLevel(10001));
		Assert.True(progress.IsNodeUnlocked(4));
	}

	[Fact]
	public void AnOldSaveIsConvertedOnceIntoTheProgressTheGameReads()
	{
		UserProgress old = new UserProgress();
		old.GenerateDefaultData();
		old.UserLevelList.Add(new JungleCubes.UserLevel() { NodeId = 2 });
		// An old-format save with level 2 reached, written under "NoId" as "UserProgress".
		new LocalStorage("NoId").SaveUserData(old, "UserProgress");

		// Converted before Initialize so the handler reads the new form, and the old XML file is
		// removed.
		OldFormatConverter.checkAndConvertOldSaveData();
		UserProgressHandler.GetInstance().Initialize(LevelDataManager.adventureData, LevelDataManager.levelDataPack);

		Assert.Equal(2, progress.GetLastUnlockedNodeId());
		Assert.False(File.Exists(Path.Combine(dataPath, "NoId", "UserProgress.xml")));
	}

	// Hearts saved count hearts, refilling since "ago".
	static void startWithHearts(int hearts, TimeSpan ago)
	{
		// The refill clock is set back by ago from now.
		UserItemData saved = new UserItemData() { Hearts = hearts, RefillStartTicks = (DateTime.UtcNow - ago).Ticks };
		new LocalStorage("NoId").SaveUserData(saved, UserItemHandler.ITEM_FILE);
		// Initialize reads the file just written.
		UserItemHandler.GetInstance().Initialize();
	}

	[Fact]
	public void HeartsRefillOverTimeAndStopAtTheSlotCount()
	{
		UserItemController hearts;

		// One heart every 30 minutes: 65 minutes give two, the third is 25 minutes away.
		startWithHearts(1, TimeSpan.FromMinutes(65));
		hearts = UserItemHandler.GetInstance().Controller;
		Assert.Equal(3, hearts.Hearts);
		// 65 minutes is 2 × 30 + 5, so two hearts are added and the next is 25 minutes off.
		Assert.InRange(hearts.GetTimeToNextHeartFulfilment().TotalMinutes, 24.9, 25.1);

		// Ten hours would give twenty hearts, but the refill stops at the five slots.
		startWithHearts(1, TimeSpan.FromHours(10));
		hearts = UserItemHandler.GetInstance().Controller;
		Assert.Equal(5, hearts.Hearts);
		Assert.True(hearts.IsHeartFull());
		Assert.Equal(TimeSpan.Zero, hearts.GetTimeToNextHeartFulfilment());

		// Spending from full starts the clock; gifts may go above the slots.
		Assert.True(hearts.UseHeart(5));
		// No hearts are left after spending five, so this is refused.
		Assert.False(hearts.UseHeart(1));
		Assert.InRange(hearts.GetTimeToNextHeartFulfilment().TotalMinutes, 29.9, 30.1);
		// AddHeart(7) from zero gives 7, above the five slots.
		hearts.AddHeart(7);
		Assert.Equal(7, hearts.Hearts);

		// The extra-heart booster raises the slots the refill stops at.
		progress.AddPermanentBooster(BoosterData.PermanentBoosterDict[BoosterTypeDef.PlusMaxHeart]);
		// With PlusMaxHeart owned, the same ten-hour refill stops at ExtraHeartSlot.
		startWithHearts(1, TimeSpan.FromHours(10));
		Assert.Equal(PPLSDKConfig.inst.ExtraHeartSlot, UserItemHandler.GetInstance().Controller.Hearts);
	}
}
