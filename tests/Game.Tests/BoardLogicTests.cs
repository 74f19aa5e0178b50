using System.IO;
using GameScenes.Data.Board.Interface;
using UnityEngine;
using Xunit;

// Rules the board rests on: the bomb each pattern of runs makes, walls in a blast's and a drag's
// way, paying for boosters, beating the boss.
public partial class BoardLogicTests
{
    [Fact]
    public void ABoosterIsRefusedWhenThePlayerCannotPay()
    {
        BoosterManager.inst.Init();
        CYROTO.GoldStore.SpendGold(CYROTO.GoldStore.GetGoldLeft());
        bool? paid = null;
        BoosterManager.inst.UseBooster(BoosterTypeDef.FiveMoreMove, delegate (bool result) { paid = result; }, Analytics.ScreenType.GameScreen);
        Assert.False(paid);
        // A booster not yet unlocked is refused too.
        BoosterManager.inst.UseBooster(BoosterTypeDef.RemoveColorCube, delegate (bool result) { paid = result; }, Analytics.ScreenType.GameScreen);
        Assert.False(paid);
    }

    [Fact]
    public void TheBossIsBeatenOnceItsCubesAreCollected()
    {
        Engine.Reset(Path.Combine(Path.GetTempPath(), "board-logic-tests"), false);
        BossManager boss = new GameObject("Board").AddComponent<BossManager>();
        boss.Reset();
        boss.AddObjective(CubeType.ObjectiveGem1);
        boss.CubesRequired = 3;
        boss.CollectCube(CubeType.Ruby, 5);
        boss.CollectCube(CubeType.ObjectiveGem1, 2);
        Assert.True(boss.PercentComplete < 1f);
        boss.CollectCube(CubeType.ObjectiveGem1, 1);
        Assert.Equal(1f, boss.PercentComplete);
    }
}
