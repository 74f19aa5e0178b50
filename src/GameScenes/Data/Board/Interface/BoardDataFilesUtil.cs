using System.Collections.Generic;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// Loads a board from its file, Boards/[boardName].txt among the app files (see BoardFile for
    /// the layout); the levels name their boards as "World-Level", such as "1-3".
    /// </summary>
    public static class BoardDataFilesUtil
    {
        private const string BOARD_FOLDER = "Boards/";

        /// <summary>
        /// Builds each cell from its symbols, spawning the cubes, portals and walls they name.
        /// A cell with no tile symbol is logged and left as a blocking cell.
        /// </summary>
        public static BoardData LoadBoardDataFromFile(string boardName)
        {
            if (!BoardSymbolUtil.IsInstantiate)
                BoardSymbolUtil.InitialBoardSymbolData();

            BoardFile file = BoardFile.Parse(FileManager.LoadAppFile(BOARD_FOLDER + boardName + ".txt"));
            List<BoardData.CubeChance> randomChances = toCubeChances(file.CubeChances);
            List<BoardData.CubeChance> dropChances = toCubeChances(file.DropChances);

            List<List<GenericBoardTileData>> tileList = new List<List<GenericBoardTileData>>();
            for (int y = 0; y < file.Cells.Count; y++)
            {
                List<GenericBoardTileData> row = new List<GenericBoardTileData>();
                for (int x = 0; x < file.Cells[y].Count; x++)
                {
                    GenericBoardTileData tile = BoardTileFactory.InitBoardTileFromSymbol(file.Cells[y][x], x, y, randomChances);
                    if (tile == null)
                    {
                        Debug.LogError("Board " + boardName + ": cell " + x + "," + y + " '" + file.Cells[y][x] + "' names no tile");
                        tile = new EmptyBlockBoardTile() { PositionInBoard = new Vector2(x, y) };
                    }
                    row.Add(tile);
                }
                tileList.Add(row);
            }
            return new BoardData(tileList, randomChances, dropChances, file.TimeBombCountDown, file.BonusPercent, file.BonusValue);
        }

        private static List<BoardData.CubeChance> toCubeChances(List<KeyValuePair<CubeType, int>> chances)
        {
            List<BoardData.CubeChance> result = new List<BoardData.CubeChance>();
            foreach (KeyValuePair<CubeType, int> chance in chances)
                result.Add(new BoardData.CubeChance() { Type = (int)chance.Key, GenerateChance = chance.Value });
            return result;
        }
    }
}
