using System.Collections.Generic;
using GameScenes.Data.Board;

namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The tiles a drag may reach this move, and those it may not.
    /// </summary>
    public class MoveRangeData
    {
        private List<GenericBoardTileData> unavaliableMoveTileList = new List<GenericBoardTileData>();

        public List<GenericBoardTileData> AvaliableMoveTileList { get; private set; }

        public MoveRangeData()
        {
            AvaliableMoveTileList = new List<GenericBoardTileData>();
        }

        public void AddTileToAvaliableMoveRange(GenericBoardTileData tile)
        {
            if (tile != null && !AvaliableMoveTileList.Contains(tile) && !unavaliableMoveTileList.Contains(tile))
                AvaliableMoveTileList.Add(tile);
        }

        public void AddTilesToAvaliableMoveRange(List<GenericBoardTileData> tiles)
        {
            foreach (GenericBoardTileData tile in tiles)
                AddTileToAvaliableMoveRange(tile);
        }

        // A tile found blocked stays out of the range, however else it is reached.
        public void AddTileToUnavaliableMoveRange(GenericBoardTileData tile)
        {
            if (tile == null || unavaliableMoveTileList.Contains(tile))
                return;
            unavaliableMoveTileList.Add(tile);
            AvaliableMoveTileList.Remove(tile);
        }

        public bool IsTileExistinAvaliableMoveList(GenericBoardTileData tile)
        {
            return AvaliableMoveTileList.Contains(tile);
        }
    }
}
