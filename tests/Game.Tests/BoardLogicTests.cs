using System.Collections.Generic;
using System.IO;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Utils.Board;
using GameScenes.Utils.Board.MoveRangeCalculation;
using GameScenes.Utils.TileBombCalculation;
using UnityEngine;
using Xunit;

// Rules the board rests on: the bomb each pattern of runs makes, walls in a blast's and a drag's
// way, paying for boosters, beating the boss.
public class BoardLogicTests
{
    private static Dictionary<Vector2, GenericBoardTileData> grid = new Dictionary<Vector2, GenericBoardTileData>();

    private static GenericBoardTileData tile(int x, int y)
    {
        Vector2 key = new Vector2(x, y);
        if (!grid.ContainsKey(key))
            grid[key] = new NormalBoardTile() { PositionInBoard = key };
        return grid[key];
    }

    // A run of count tiles from (x, y), along the row or down the column.
    private static CombineCubeData run(int x, int y, int count, bool isRow)
    {
        List<GenericBoardTileData> tiles = new List<GenericBoardTileData>();
        for (int i = 0; i < count; i++)
            tiles.Add(isRow ? tile(x + i, y) : tile(x, y + i));
        return new CombineCubeData(tiles, isRow ? CombineCubeData.Axis.Horizontal : CombineCubeData.Axis.Vertical);
    }

    private static List<CombinePatternData> bombs(params CombineCubeData[] runs)
    {
        return TileBombPatternFactory.DefineBombTypeFromPattern(TilebombPatternUtil.CreateCombinePatternFromCombineList(new List<CombineCubeData>(runs)));
    }

    [Fact]
    public void EachPatternMakesItsBomb()
    {
        Assert.Equal(CubeType.HorizontalTilebomb, bombs(run(0, 0, 4, true))[0].BombType);
        Assert.Equal(CubeType.VerticalTilebomb, bombs(run(0, 0, 4, false))[0].BombType);
        Assert.Equal(CubeType.SuperTileBomb, bombs(run(0, 0, 5, true))[0].BombType);
        Assert.Empty(bombs(run(0, 0, 3, true)));

        // An L: the bomb's place is the corner the runs share.
        List<CombinePatternData> l = bombs(run(0, 0, 3, true), run(0, 0, 3, false));
        Assert.Single(l);
        Assert.Equal(CubeType.SurroundTileBomb, l[0].BombType);
        Assert.Equal(new List<GenericBoardTileData> { tile(0, 0) }, l[0].Joints);

        // A plus: crossing in both middles.
        List<CombinePatternData> plus = bombs(run(4, 5, 3, true), run(5, 4, 3, false));
        Assert.Equal(CubeType.CrossTilebomb, plus[0].BombType);
        Assert.Equal(tile(5, 5), plus[0].Joints[0]);
    }

    [Fact]
    public void RunsApartMakeSeparatePatternsAndARunInAPatternLeavesTheList()
    {
        CombineCubeData four = run(0, 0, 4, true);
        CombineCubeData three = run(0, 3, 3, true);
        List<CombinePatternData> patterns = TilebombPatternUtil.CreateCombinePatternFromCombineList(new List<CombineCubeData> { four, three });
        Assert.Equal(2, patterns.Count);
        List<CombineCubeData> rest = TilebombPatternUtil.DeleteCombineDataThatAlreadyExistInBombPattern(patterns[0], new List<CombineCubeData> { four, three });
        Assert.Equal(new List<CombineCubeData> { three }, rest);
    }

    [Fact]
    public void WallsInABlastsWay()
    {
        WallManager.Init();
        GenericWall wall = WallManager.SpawnWallInGrid(null, new Vector2(1, 1), WallManager.WallSide.Right, (int)CubeType.WallVertical1, 0, false);
        // The same edge seen from the next cell.
        Assert.Same(wall, WallManager.GetWallAtDirection(new Vector2(2, 1), WallManager.DirectionFromBoardPosition.Left));
        Assert.Same(wall, WallManager.GetWallInBetweenPosition(new Vector2(2, 1), new Vector2(1, 1)));
        // A surround bomb at (2, 2) reaching (1, 1) meets the walls facing it.
        GenericWall below = WallManager.SpawnWallInGrid(null, new Vector2(1, 1), WallManager.WallSide.Buttom, (int)CubeType.WallHorizontal1, 0, false);
        Assert.Equal(new List<GenericWall> { wall, below }, new List<GenericWall>(WallManager.GetWallFromStartPositionTowardEndPosition(new Vector2(1, 1), new Vector2(2, 2))));
        Assert.Equal(2, WallManager.CountSurroundWallsAtBoardPosition(new Vector2(1, 1)));
        // A wall is broken once, however many blasts reach it.
        Assert.True(WallManager.AddWallDataToDestroyList(wall, new Vector2(3, 1)));
        Assert.False(WallManager.AddWallDataToDestroyList(wall, new Vector2(0, 1)));
        List<GenericWall> gone = new List<GenericWall>();
        WallManager.DestroyAllWallInDestroyList(gone.Add);
        Assert.Equal(new List<GenericWall> { wall }, gone);
        Assert.Null(WallManager.GetWallAtDirection(new Vector2(1, 1), WallManager.DirectionFromBoardPosition.Right));
    }

    [Fact]
    public void AnOpenTrapIsNoWallAndAClosedWallStopsADrag()
    {
        WallManager.Init();
        GenericWall trap = WallManager.SpawnWallInGrid(null, new Vector2(0, 0), WallManager.WallSide.Buttom, (int)CubeType.TrapWallHorizontal, 1, false);
        Assert.Null(WallManager.GetWallAtDirection(new Vector2(0, 0), WallManager.DirectionFromBoardPosition.Buttom));
        WallManager.UpdateToggleTraps();
        Assert.Same(trap, WallManager.GetWallAtDirection(new Vector2(0, 1), WallManager.DirectionFromBoardPosition.Top));

        WallManager.SpawnWallInGrid(null, new Vector2(1, 3), WallManager.WallSide.Right, (int)CubeType.WallVertical1, 0, false);
        MoveRangeData range = new MoveRangeData();
        for (int x = 0; x < 5; x++)
            range.AddTileToAvaliableMoveRange(tile(x, 3));
        List<GenericBoardTileData> reach = MoveRangeCalculationUtil.GetTrimMoveRange(tile(0, 3), 4, range);
        Assert.Equal(new List<GenericBoardTileData> { tile(1, 3) }, reach);
    }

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
