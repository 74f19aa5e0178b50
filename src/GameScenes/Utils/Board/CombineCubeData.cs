/*
 * Holds the runs a board check finds and groups touching ones into bomb patterns. A
 * CombineCubeData keeps one run's tiles and axis. Its CombinationData is added later through
 * SetupCombinationData, not by the constructor. A CombinePatternData is built from a list of runs,
 * and its constructor works out the shared joint tiles once. BombType starts as None and
 * TileBombOrigin as null, for other code to fill in.
 */
using System.Collections.Generic;
using GameScenes.Data.Board;

namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The tiles of one run found on the board, in order from its first tile.
    /// </summary>
    public class CombineCubeData
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public List<GenericBoardTileData> TileList { get; private set; }
        public Axis CombineAxis { get; private set; }
        /// <summary>
        /// Until SetupCombinationData runs, this is the struct default, with every field zero.
        /// </summary>
        public CombinationData CombinationData { get; private set; }

        public CombineCubeData(List<GenericBoardTileData> tileList, Axis axis)
        {
            TileList = tileList;
            CombineAxis = axis;
        }

        public void SetupCombinationData(CombinationData combinationData)
        {
            CombinationData = combinationData;
        }
    }

    /// <summary>
    /// Runs that touch each other and together make a bomb: BombType is the bomb, TileBombOrigin
    /// the tile it appears on, Joints the tiles shared by two runs.
    /// </summary>
    public class CombinePatternData
    {
        public List<CombineCubeData> CombineList { get; private set; }
        public List<GenericBoardTileData> Joints { get; private set; }
        public CubeType BombType { get; set; }
        public GenericBoardTileData TileBombOrigin { get; set; }

        public CombinePatternData(List<CombineCubeData> combineList)
        {
            CombineList = combineList;
            Joints = new List<GenericBoardTileData>();
            // A tile's first sighting goes into seen, and each later one goes into Joints only
            // once. For example, a row run and a column run crossing at one tile give one joint.
            // Three runs through the same tile still give one joint.
            List<GenericBoardTileData> seen = new List<GenericBoardTileData>();
            foreach (CombineCubeData combine in combineList)
            {
                foreach (GenericBoardTileData tile in combine.TileList)
                {
                    if (!seen.Contains(tile))
                        seen.Add(tile);
                    else if (!Joints.Contains(tile))
                        Joints.Add(tile);
                }
            }
            BombType = CubeType.None;
        }

        // Each tile once, in run order.
        public List<GenericBoardTileData> GetAllTileListInPattern()
        {
            List<GenericBoardTileData> tiles = new List<GenericBoardTileData>();
            foreach (CombineCubeData combine in CombineList)
                foreach (GenericBoardTileData tile in combine.TileList)
                    if (!tiles.Contains(tile))
                        tiles.Add(tile);
            return tiles;
        }

        public bool IsPositionIsExistinPattern(int x, int y)
        {
            // This rebuilds the merged tile list on every call. Positions are cast to int, so
            // fractional coordinates truncate before the comparison.
            foreach (GenericBoardTileData tile in GetAllTileListInPattern())
                if ((int)tile.PositionInBoard.x == x && (int)tile.PositionInBoard.y == y)
                    return true;
            return false;
        }

        public bool IsCombineIsAlreadyInside(CombineCubeData combine)
        {
            // CombineCubeData does not override Equals, so this matches the same instance, not an
            // equal run.
            return CombineList.Contains(combine);
        }
    }
}
