/*
 * Most of these tests build small GameBoard<Cell> boards from strings, where each string is a row
 * and its index is y (the top row is 0). Predicates that read Cell.Kind are handed to the board's
 * match, fall, slide and refill calculators. The fall helper's move callback copies a cube's
 * letter to its target and empties the source, and rows reads the result back as strings. The
 * remaining tests check the game flow, the link between goal targets and CubeType, the symbol file
 * and shipped board files, and loading board 1-9 into the managers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Utils.Board;
using GameScenes.Utils.GameObject;
using UnityEngine;
using Xunit;

// Rules of the board model: runs, falls, refills, slides, the flow, and the shipped board files.
public class BoardModelTests
{
    // A cell: '.' empty, '#' blocks, ' ' a gap cubes fall through, a letter a cube of that colour;
    // '^' under a letter is a wall below that cube.
    private class Cell
    {
        public char Kind;
        /// <summary>
        /// This flag is set directly by a test; board() leaves it false.
        /// </summary>
        public bool WallBelow;
    }

    private static GameBoard<Cell> board(params string[] rows)
    {
        GameBoard<Cell> b = new GameBoard<Cell>();
        // Width is taken from the first row, so every row is expected to have that same length.
        b.CreateSquareBoard((uint)rows[0].Length, (uint)rows.Length);
        b.SetTilesUserData((x, y) => new Cell { Kind = rows[(int)y][(int)x] });
        return b;
    }

    /// <summary>
    /// Letters and '.' can hold a cube, but only letters can move or match.
    /// </summary>
    private static bool holds(GameTile<Cell> t) { return t.UserData.Kind != '#' && t.UserData.Kind != ' '; }
    private static bool empty(GameTile<Cell> t) { return t.UserData.Kind == '.'; }
    private static bool blocked(GameTile<Cell> t) { return t.UserData.Kind == '#'; }
    private static bool gap(GameTile<Cell> t) { return t.UserData.Kind == ' '; }
    private static bool movable(GameTile<Cell> t) { return char.IsLetter(t.UserData.Kind); }
    private static TileFeature feature(GameTile<Cell> t) { return t.UserData.WallBelow ? TileFeature.WallBottom : TileFeature.None; }

    private static List<string> matches(GameBoard<Cell> b)
    {
        List<string> found = new List<string>();
        // Records the start tile, the run length, and "row" when dx is 1, otherwise "column"; for
        // example "4,0 x4 row".
        GameBoard<Cell>.MatchCallback add = (s, n, dx, dy) => found.Add(s.X + "," + s.Y + " x" + n + (dx == 1 ? " row" : " column"));
        b.CalculateHorizontalMatches(t => t.UserData.Kind, holds, empty, movable, add);
        // Rows are scanned before columns, so row matches come first in the expected lists.
        b.CalculateVerticalMatches(t => t.UserData.Kind, holds, empty, movable, add);
        return found;
    }

    // Moves each cube to its target; returns how many moved.
    private static int fall(GameBoard<Cell> b, bool slide)
    {
        // Finds the target by scanning every tile and ignores the warp flag; returning true
        // reports the move as done.
        GameBoard<Cell>.MoveTileCallback move = (t, warp) =>
        {
            GameTile<Cell> to = b.AllTilesByRow().First(o => o.X == t.TargetX && o.Y == t.TargetY);
            to.UserData.Kind = t.UserData.Kind;
            t.UserData.Kind = '.';
            return true;
        };
        return slide ? b.CalculateCubesSlide(blocked, movable, empty, gap, move, feature)
                     : b.CalculateCubesFall(blocked, movable, empty, gap, move, feature);
    }

    private static string[] rows(GameBoard<Cell> b)
    {
        return b.AllTilesByRow().GroupBy(t => t.Y).Select(r => new string(r.Select(t => t.UserData.Kind).ToArray())).ToArray();
    }

    [Fact]
    public void RunsOfThreeFourAndFiveAreFoundAlongRowsAndColumns()
    {
        // In the first row, A runs over x 0..2 and C over x 4..7; in the second, D covers x 0..4.
        // No column has three of one letter.
        Assert.Equal(new[] { "0,0 x3 row", "4,0 x4 row", "0,1 x5 row" }, matches(board("AAABCCCC", "DDDDDEFG")));
        // Column 0 has A three times, then B; column 1 has B, then D four times from y 1; column 2
        // has C all five times.
        Assert.Equal(new[] { "0,0 x3 column", "1,1 x4 column", "2,0 x5 column" },
            matches(board("ABC", "ADC", "ADC", "BDC", "BDC")));
    }

    [Fact]
    public void NoRunCrossesAnEmptyOrBlockedTile()
    {
        // Every pair is cut short by '.' or '#', so no run reaches three.
        Assert.Empty(matches(board("AA.AA#AA")));
        Assert.Empty(matches(board("A", "A", "#", "A", ".", "A")));
    }

    [Fact]
    public void CubesFallIntoHolesThroughGapsAndStopAtWalls()
    {
        GameBoard<Cell> b = board("AB", "..", "C ", "..");
        // C falls from (0,2) to (0,3), A from (0,0) to (0,2), and B from (1,0) through the gap at
        // (1,2) to (1,3): three moves. The gap cell stays ' ' afterwards.
        Assert.Equal(3, fall(b, false));
        Assert.Equal(new[] { "..", "..", "A ", "CB" }, rows(b));

        GameBoard<Cell> walled = board("A", ".", ".");
        walled.AllTilesByRow().First().UserData.WallBelow = true;
        // The wall under A keeps it in place, even with two empty tiles below.
        Assert.Equal(0, fall(walled, false));
    }

    [Fact]
    public void NewCubesFillEmptyTilesFromTheTopDownToTheFirstFullOrBlockedTile()
    {
        GameBoard<Cell> b = board(".#..", " A.A", "....");
        List<string> filled = new List<string>();
        b.FillBoardWithNewCubes(tiles => filled.Add(string.Join(" ", tiles.Select(t => t.X + "," + t.Y))), holds, empty, blocked, gap, feature);
        // There is one callback per column that gets new cubes. Column 0 skips its gap, column 1
        // is capped by '#' and reported nowhere, and column 3 stops above the A at (3,1).
        Assert.Equal(new[] { "0,0 0,2", "2,0 2,1 2,2", "3,0" }, filled);
    }

    [Fact]
    public void ACubeSlidesDiagonallyIntoATileABlockerShelters()
    {
        GameBoard<Cell> b = board("A#", "B.");
        // B cannot move, so A slides from (0,0) to (1,1), the tile under the blocker.
        Assert.Equal(1, fall(b, true));
        Assert.Equal(new[] { ".#", "BA" }, rows(b));

        // A tile open to the top is left for the refill.
        Assert.Equal(0, fall(board("A.", ".."), true));
    }

    [Fact]
    public void TheFlowLeavesInitializeBoardByItselfAndTellsWhereItCameFrom()
    {
        Match3Flow flow = new Match3Flow();
        List<GameFlow.State> from = new List<GameFlow.State>();
        // When ResolveCombination updates, its delegate moves the flow to WaitForUserInput; when
        // WaitForUserInput is entered, its delegate records the state the flow came from.
        flow.SetUpdateDelegate(() => flow.GetState(Match3Flow.GameState.WaitForUserInput), Match3Flow.GameState.ResolveCombination);
        flow.SetTransitionDelegate(s => from.Add(s), Match3Flow.GameState.WaitForUserInput);
        flow.Start(Match3Flow.GameState.InitializeBoard);
        // InitializeBoard has no delegate, yet the first Update still carries the flow to
        // ResolveCombination.
        flow.Update();
        Assert.Same(flow.GetState(Match3Flow.GameState.ResolveCombination), flow.CurrentState);
        flow.Update();
        Assert.Same(flow.GetState(Match3Flow.GameState.WaitForUserInput), flow.CurrentState);
        Assert.Equal(new[] { flow.GetState(Match3Flow.GameState.ResolveCombination) }, from);
    }

    /// <summary>
    /// Enum.IsDefined with a string is case-sensitive, so a target whose case differs from the
    /// CubeType name fails.
    /// </summary>
    [Fact]
    public void EveryGoalTargetNamesACubeType()
    {
        // The board turns a level's targets into cube types by name.
        foreach (string target in Enum.GetNames(typeof(TALRORALevelData.TARGET_TYPE)))
            Assert.True(Enum.IsDefined(typeof(CubeType), target), target);
    }

    private static Dictionary<string, KeyValuePair<string, string>> symbols()
    {
        // Read as BoardSymbolUtil reads it: entries under the document's second node.
        XmlDocument xml = new XmlDocument();
        // The file is read from the test output folder, so it must be copied there by the build.
        xml.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "BoardSymbolReference.xml"));
        Dictionary<string, KeyValuePair<string, string>> bySymbol = new Dictionary<string, KeyValuePair<string, string>>();
        // Nodes without a Name child are skipped. Add throws on a repeated symbol, which also
        // fails every test that uses this.
        foreach (XmlNode node in xml.ChildNodes[1].ChildNodes)
            if (node["Name"] != null)
                bySymbol.Add(node["Symbol"].InnerXml, new KeyValuePair<string, string>(node.Attributes["TypeName"].Value, node["Name"].InnerXml));
        return bySymbol;
    }

    private static List<string> names(string cell, Dictionary<string, KeyValuePair<string, string>> bySymbol)
    {
        // A part with a hyphen is looked up by its prefix up to and including the hyphen (a part
        // "X-2" looks up "X-"). An unknown key throws KeyNotFoundException.
        return cell.Split(',').Select(p => bySymbol[p.Contains("-") ? p.Substring(0, p.IndexOf('-') + 1) : p].Value).ToList();
    }

    [Fact]
    public void EveryShippedBoardNamesOneTileInEachCellAndOnlyKnownObjects()
    {
        Dictionary<string, KeyValuePair<string, string>> bySymbol = symbols();
        // Every cube entry except RandomCube must match a CubeType name.
        foreach (KeyValuePair<string, string> entry in bySymbol.Values.Where(e => e.Key == "Cube" && e.Value != "RandomCube"))
            Assert.True(Enum.IsDefined(typeof(CubeType), entry.Value), entry.Value);
        string[] boards = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Boards"), "*.txt");
        // Adding or removing a board file changes this count.
        Assert.Equal(12, boards.Length);
        foreach (string path in boards)
        {
            BoardFile file = BoardFile.Parse(File.ReadAllText(path));
            Assert.NotEmpty(file.CubeChances);
            foreach (string cell in file.Cells.SelectMany(r => r))
            {
                // Each cell must hold exactly one part that names a board tile, and every part
                // must be a known symbol.
                Assert.Single(cell.Split(','), p => bySymbol.ContainsKey(p) && bySymbol[p].Key == "BoardTile");
                names(cell, bySymbol); // throws on a part no entry names
            }
        }
        // Rows of different lengths.
        Assert.Throws<FormatException>(() => BoardFile.Parse("CubeChance Ruby:1\nBoard\nN N\nN\n"));
    }

    [Fact]
    public void ABoardFileIsLoadedIntoTheTilesCubesAndWallsItNames()
    {
        Engine.Reset(Path.Combine(Path.GetTempPath(), "board-model-tests"), false);
        new GameObject("Cubes").AddComponent<CubeManager>();
        WallManager.Init();
        // The cube, wall and portal managers are set up before the file is loaded, since loading
        // places cubes, walls and portals into them.
        PortalManager.InitPortalManager();

        // 1-9: random cubes of its four colours, blocked cells, a portal pair and walls.
        BoardData board = BoardDataFilesUtil.LoadBoardDataFromFile("1-9");
        Assert.Equal(7, board.TileList.Count);
        Assert.All(board.TileList, r => Assert.Equal(7, r.Count));
        // TileList[2][1] is row 2, column 1, which is board position (1,2).
        GenericBoardTileData portalIn = board.TileList[2][1];
        Assert.IsType<NormalBoardTile>(portalIn);
        // Its random cube falls within the CubeType range from Ruby to Topaz, which depends on the
        // enum's order.
        Assert.InRange(portalIn.GetCubeData(TileLayer.Mid).Type, CubeType.Ruby, CubeType.Topaz);
        Assert.IsType<PortalIn>(portalIn.PortalData);
        // Portal pair 1 comes out at (1,4).
        Assert.Equal(new Vector2(1, 4), PortalManager.GetPortalOutPosition(1));
        Assert.IsType<EmptyBlockBoardTile>(board.TileList[3][1]);
        // The wall below (3,4) is the same edge BoardLogicTests finds above (3,5); the cell below
        // (3,4) has none.
        Assert.NotNull(WallManager.GetWallAtDirection(new Vector2(3, 4), WallManager.DirectionFromBoardPosition.Buttom));
        Assert.Null(WallManager.GetWallAtDirection(new Vector2(3, 3), WallManager.DirectionFromBoardPosition.Buttom));

        // The boss level's board holds the cubes the boss stands on.
        board = BoardDataFilesUtil.LoadBoardDataFromFile("1-10");
        // Exactly two of 1-10's tiles hold cubes that CubeManager counts as boss cubes.
        Assert.Equal(2, board.TileList.SelectMany(r => r).Count(t => t.GetCubeData(TileLayer.Mid) != null && CubeManager.IsBossCube(t.GetCubeData(TileLayer.Mid).Type)));
    }
}
