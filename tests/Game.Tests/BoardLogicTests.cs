/*
 * Each pattern test builds runs of tiles from a shared position-to-tile cache and passes them
 * through TilebombPatternUtil and TileBombPatternFactory, then inspects the bomb types and joints
 * that come back. The blast tests go further: boardManager resets the engine, creates the cube,
 * pool, board and wall managers, loads board 1-9 and injects it into BoardManager's private
 * fields. setOff then places blockers and a bomb, turns the bomb's row neighbours into a run and
 * reads the resulting sequence from BombSequencePool. The wall, drag and booster tests each
 * reinitialise the static manager they use before acting on it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Utils.Board;
using GameScenes.Utils.Board.MoveRangeCalculation;
using GameScenes.Utils.TileBombCalculation;
using PathologicalGames;
using UnityEngine;
using Xunit;

// Rules the board rests on: the bomb each pattern of runs makes, what a tile bomb reaches, walls in
// a blast's and a drag's way, paying for boosters.
public class BoardLogicTests
{
    /// <summary>
    /// Static and never cleared, so every test in the class shares the same tile object for a given
    /// position.
    /// </summary>
    private static Dictionary<Vector2, GenericBoardTileData> grid = new Dictionary<Vector2, GenericBoardTileData>();

    private static GenericBoardTileData tile(int x, int y)
    {
        Vector2 key = new Vector2(x, y);
        // Creates a NormalBoardTile on the first request for a position and returns that same
        // object afterwards, so two runs through one position hold one tile, and lists of tiles
        // compare like objects.
        if (!grid.ContainsKey(key))
            grid[key] = new NormalBoardTile() { PositionInBoard = key };
        return grid[key];
    }

    // A run of count tiles from (x, y), along the row or down the column.
    private static CombineCubeData run(int x, int y, int count, bool isRow)
    {
        List<GenericBoardTileData> tiles = new List<GenericBoardTileData>();
        // For a column, y grows: run(0, 0, 4, false) holds (0,0), (0,1), (0,2), (0,3).
        for (int i = 0; i < count; i++)
            tiles.Add(isRow ? tile(x + i, y) : tile(x, y + i));
        return new CombineCubeData(tiles, isRow ? CombineCubeData.Axis.Horizontal : CombineCubeData.Axis.Vertical);
    }

    private static List<CombinePatternData> bombs(params CombineCubeData[] runs)
    {
        // Groups the runs into patterns first, then asks the factory for one bomb per pattern that
        // earns one.
        return TileBombPatternFactory.DefineBombTypeFromPattern(TilebombPatternUtil.CreateCombinePatternFromCombineList(new List<CombineCubeData>(runs)));
    }

    [Fact]
    public void EachPatternMakesItsBomb()
    {
        Assert.Equal(CubeType.HorizontalTilebomb, bombs(run(0, 0, 4, true))[0].BombType);
        Assert.Equal(CubeType.VerticalTilebomb, bombs(run(0, 0, 4, false))[0].BombType);
        Assert.Equal(CubeType.SuperTileBomb, bombs(run(0, 0, 5, true))[0].BombType);
        // A plain run of three makes no bomb, so the list is empty rather than holding an entry
        // with no type.
        Assert.Empty(bombs(run(0, 0, 3, true)));

        // An L: the bomb's place is the corner the runs share.
        List<CombinePatternData> l = bombs(run(0, 0, 3, true), run(0, 0, 3, false));
        Assert.Single(l);
        Assert.Equal(CubeType.SurroundTileBomb, l[0].BombType);
        Assert.Equal(new List<GenericBoardTileData> { tile(0, 0) }, l[0].Joints);

        // A plus: crossing in both middles.
        List<CombinePatternData> plus = bombs(run(4, 5, 3, true), run(5, 4, 3, false));
        // The row covers (4,5), (5,5), (6,5) and the column covers (5,4), (5,5), (5,6), so the
        // only shared tile, and the joint, is (5,5).
        Assert.Equal(CubeType.CrossTilebomb, plus[0].BombType);
        Assert.Equal(tile(5, 5), plus[0].Joints[0]);
    }

    [Fact]
    public void RunsApartMakeSeparatePatternsAndARunInAPatternLeavesTheList()
    {
        // The four lies on row 0 and the three on row 3, so no tile is shared and each run forms
        // its own pattern, in input order.
        CombineCubeData four = run(0, 0, 4, true);
        CombineCubeData three = run(0, 3, 3, true);
        List<CombinePatternData> patterns = TilebombPatternUtil.CreateCombinePatternFromCombineList(new List<CombineCubeData> { four, three });
        Assert.Equal(2, patterns.Count);
        // patterns[0] is the four's pattern, so removing its runs leaves only the three.
        List<CombineCubeData> rest = TilebombPatternUtil.DeleteCombineDataThatAlreadyExistInBombPattern(patterns[0], new List<CombineCubeData> { four, three });
        Assert.Equal(new List<CombineCubeData> { three }, rest);
    }

    // Board 1-9 in a BoardManager as LoadBoardData sets it up, without the scene it also builds.
    private static BoardManager boardManager(out BoardData board)
    {
        // The reset comes before any object is created, so the managers below belong to the world
        // it sets up.
        Engine.Reset(Path.Combine(Path.GetTempPath(), "board-logic-tests"), false);
        new GameObject("Cubes").AddComponent<CubeManager>();
        PoolManager.Pools.Create("BonusCubePool");
        BoardManager manager = new GameObject("Board").AddComponent<BoardManager>();
        // WallManager is initialised before the file is read because loading registers the board's
        // walls with it, as BoardModelTests checks on this same board.
        WallManager.Init();
        BoardData loaded = BoardDataFilesUtil.LoadBoardDataFromFile("1-9");
        GameBoard<GenericBoardTileData> gameBoard = new GameBoard<GenericBoardTileData>();
        // Width comes from row 0's length and height from the number of rows; 1-9 is 7 by 7.
        gameBoard.CreateSquareBoard((uint)loaded.TileList[0].Count, (uint)loaded.TileList.Count);
        // TileList is indexed by row then column, so the cell at (x, y) is TileList[y][x].
        gameBoard.SetTilesUserData((x, y) => loaded.TileList[(int)y][(int)x]);
        // GetField returns null if either private field is renamed, and SetValue then throws,
        // failing every test that uses this helper.
        typeof(BoardManager).GetField("boardData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, loaded);
        typeof(BoardManager).GetField("gameBoard", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, gameBoard);
        board = loaded;
        return manager;
    }

    // Sets off a bomb at (x, y) as a move does, with a run of three through its tile; the tiles it
    // reaches, in order, and the walls it strikes.
    private static void setOff(CubeType bomb, int x, int y, out List<Vector2> reached, out List<GenericWall> struck, params Vector2[] blockers)
    {
        BoardData board;
        BoardManager manager = boardManager(out board);
        foreach (Vector2 blocker in blockers)
            CubeManager.inst.SpawnCubeInTile(CubeType.StandardBlocker1, board.TileList[(int)blocker.y][(int)blocker.x]);
        CubeManager.inst.SpawnCubeInTile(bomb, board.TileList[y][x]);
        // This covers x-1 through x+1 on row y, the bomb's own tile included, so x must be at
        // least 1 and at most width-2; for x = 3 it colours (2,y), (3,y) and (4,y).
        for (int i = x - 1; i <= x + 1; i++)
            board.TileList[y][i].GetCubeData(TileLayer.Mid).Type = CubeType.Emerald;
        // The check must find the run; the sequence it builds for the bomb is then stored under
        // the bomb's position.
        Assert.True(manager.CheckIsCubeCombineInBoardExist(true));
        IBombSequence blast = manager.BombSequencePool[new Vector2(x, y)];
        // Null entries are dropped and order is kept, so reached lists the tiles in the order the
        // blast meets them.
        reached = blast.TileList.Where(t => t != null).Select(t => t.PositionInBoard).ToList();
        // WallList holds one list of walls per entry, flattened here into a single list.
        struck = blast.WallList.Where(w => w != null).SelectMany(w => w).ToList();
    }

    [Fact]
    public void ATileBombReachesToABlockerAndStrikesTheWallsOnItsWay()
    {
        List<Vector2> reached;
        List<GenericWall> struck;
        // On 1-9 a wall lies over (2..4, 5). A column bomb from the bottom row goes on past the
        // wall, striking it once, and stops at the first blocker, which it takes.
        setOff(CubeType.VerticalTilebomb, 3, 6, out reached, out struck, new Vector2(3, 2));
        // The blast runs up the column (y falling) from the row above the bomb and ends on the
        // blocker at (3,2); the bomb's tile and (3,1), (3,0) are not included.
        Assert.Equal(new List<Vector2> { new Vector2(3, 5), new Vector2(3, 4), new Vector2(3, 3), new Vector2(3, 2) }, reached);
        // The Top edge of (3,5) is the edge between (3,5) and (3,4), which the column blast
        // crosses.
        GenericWall wall = WallManager.GetWallAtDirection(new Vector2(3, 5), WallManager.DirectionFromBoardPosition.Top);
        Assert.NotNull(wall);
        Assert.Equal(new List<GenericWall> { wall }, struck);

        // A surround bomb over the wall reaches all eight tiles round it, and strikes each wall
        // that faces it, a diagonal neighbour's too.
        setOff(CubeType.SurroundTileBomb, 3, 4, out reached, out struck);
        Assert.Equal(8, reached.Count);
        Assert.Contains(new Vector2(2, 5), reached);
        List<GenericWall> walls = new List<GenericWall>();
        for (int x = 2; x <= 4; x++)
            walls.Add(WallManager.GetWallAtDirection(new Vector2(x, 5), WallManager.DirectionFromBoardPosition.Top));
        Assert.Equal(walls, struck);
    }

    [Fact]
    public void AWallIsOneEdgeOfTwoCellsAndIsBrokenOnce()
    {
        WallManager.Init();
        // The wall is placed on the right edge of (1,1), which is also the left edge of (2,1).
        GenericWall wall = WallManager.SpawnWallInGrid(null, new Vector2(1, 1), WallManager.WallSide.Right, (int)CubeType.WallVertical1, 0, false);
        // The same edge seen from the next cell.
        Assert.Same(wall, WallManager.GetWallAtDirection(new Vector2(2, 1), WallManager.DirectionFromBoardPosition.Left));
        Assert.Same(wall, WallManager.GetWallInBetweenPosition(new Vector2(2, 1), new Vector2(1, 1)));
        // A wall is broken once, however many blasts reach it.
        Assert.True(WallManager.AddWallDataToDestroyList(wall, new Vector2(3, 1)));
        // The second add returns false for the same wall, even when the blast comes from the other
        // side.
        Assert.False(WallManager.AddWallDataToDestroyList(wall, new Vector2(0, 1)));
        List<GenericWall> gone = new List<GenericWall>();
        // The callback is run once for each wall on the destroy list, and the wall is then gone
        // from the grid.
        WallManager.DestroyAllWallInDestroyList(gone.Add);
        Assert.Equal(new List<GenericWall> { wall }, gone);
        Assert.Null(WallManager.GetWallAtDirection(new Vector2(1, 1), WallManager.DirectionFromBoardPosition.Right));
    }

    [Fact]
    public void AnOpenTrapIsNoWallAndAClosedWallStopsADrag()
    {
        WallManager.Init();
        GenericWall trap = WallManager.SpawnWallInGrid(null, new Vector2(0, 0), WallManager.WallSide.Buttom, (int)CubeType.TrapWallHorizontal, 1, false);
        // The trap does not count as a wall until UpdateToggleTraps is called; after that, it is
        // found from the cell below, (0,1), looking Top.
        Assert.Null(WallManager.GetWallAtDirection(new Vector2(0, 0), WallManager.DirectionFromBoardPosition.Buttom));
        WallManager.UpdateToggleTraps();
        Assert.Same(trap, WallManager.GetWallAtDirection(new Vector2(0, 1), WallManager.DirectionFromBoardPosition.Top));

        WallManager.SpawnWallInGrid(null, new Vector2(1, 3), WallManager.WallSide.Right, (int)CubeType.WallVertical1, 0, false);
        MoveRangeData range = new MoveRangeData();
        for (int x = 0; x < 5; x++)
            range.AddTileToAvaliableMoveRange(tile(x, 3));
        // The range covers (0,3) to (4,3) and allows 4 steps, but the wall on the right of (1,3)
        // cuts the reach to (1,3) alone; the start tile is not included.
        List<GenericBoardTileData> reach = MoveRangeCalculationUtil.GetTrimMoveRange(tile(0, 3), 4, range);
        Assert.Equal(new List<GenericBoardTileData> { tile(1, 3) }, reach);
    }

    [Fact]
    public void ABoosterNotYetUnlockedIsRefused()
    {
        BoosterManager.inst.Init();
        bool? paid = null;
        BoosterManager.inst.UseBooster(BoosterTypeDef.RemoveColorCube, delegate (bool result) { paid = result; }, Analytics.ScreenType.GameScreen);
        // Assert.False on a bool? fails if paid is still null, so the refusal has to arrive
        // through the callback before UseBooster returns.
        Assert.False(paid);
    }

    [Fact]
    public void ATapOnABoosterButtonOrItsTutorialCopySelectsTheBoosterOrLetsItGo()
    {
        Engine.Reset(Path.Combine(Path.GetTempPath(), "board-logic-tests"), false);
        BoosterManager.inst.Init();
        List<string> heard = new List<string>();
        BoosterManager.inst.SetupSelectedInGameBoosterCallBack(delegate (BoosterStatus s) { heard.Add(s.BoosterType + " " + s.CurrentState); }, delegate { heard.Add("none"); });
        ButtonBooster button = Engine.Placeholder("Booster").AddComponent<ButtonBooster>();
        button.BoosterType = BoosterTypeDef.FiveMoreMove;
        button.gameObject.AddComponent<BoxCollider2D>();
        // Moving the tutorial copy to x = 500 keeps the two taps below from hitting each other's
        // colliders.
        button.ButtonTutorial.transform.localPosition = new Vector3(500f, 0f, 0f);
        Engine.Step();
        // The ray starts 1000 units in front along +z; a press call followed by a release call on
        // the same ray counts as one tap.
        Ray ray = new Ray(new Vector3(0f, 0f, -1000f), new Vector3(0f, 0f, 1f));
        button.ProcessInput(true, true, false, ray);
        Assert.True(button.ProcessInput(false, false, true, ray));
        ray = new Ray(new Vector3(500f, 0f, -1000f), new Vector3(0f, 0f, 1f));
        button.ProcessInputTutorialButton(true, true, false, ray);
        Assert.True(button.ProcessInputTutorialButton(false, false, true, ray));
        // The first tap selects FiveMoreMove; the tap on its tutorial copy releases it, which
        // calls the second callback.
        Assert.Equal(new List<string> { "FiveMoreMove Selected", "none" }, heard);
    }
}
