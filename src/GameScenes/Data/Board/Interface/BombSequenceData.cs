using System.Collections.Generic;
using GameScenes.Utils.Board;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// What a bomb or a combination destroys, as steps: TileList, TileRaduisList (tiles hit
    /// around a step's tile) and WallList are parallel, one entry a step, and a null tile is a
    /// pause. The board fires BombStep steps at a time.
    /// </summary>
    public interface IBombSequence
    {
        GenericBoardTileData OriginateTile { get; set; }
        CubeType Type { get; set; }
        int BombStep { get; set; }
        List<GenericBoardTileData> TileList { get; }
        List<List<GenericBoardTileData>> TileRaduisList { get; }
        List<List<GenericWall>> WallList { get; }
        List<GenericWall> WallAtOriginalTile { get; }
        bool IsDelayForOriginalTile { get; set; }
        bool IsPlayOriginTileEffectDone { get; set; }
        bool IsPlayEffectTileDone { get; set; }
        bool IsThisCombineSequence { get; set; }

        void CheckWallExistenseAndAddWallToList(List<GenericWall> walls);
        void UpdateModifierStep();
    }

    /// <summary>
    /// A bomb that goes off in steps, spreading from its tile.
    /// </summary>
    public class BombSequenceData : IBombSequence
    {
        public GenericBoardTileData OriginateTile { get; set; }
        public CubeType Type { get; set; }
        public int BombStep { get; set; }
        public List<GenericBoardTileData> TileList { get; private set; }
        public List<List<GenericBoardTileData>> TileRaduisList { get; private set; }
        public List<List<GenericWall>> WallList { get; private set; }
        public List<GenericWall> WallAtOriginalTile { get; private set; }
        public bool IsDelayForOriginalTile { get; set; }
        public bool IsPlayOriginTileEffectDone { get; set; }
        public bool IsPlayEffectTileDone { get; set; }
        public bool IsThisCombineSequence { get; set; }

        public BombSequenceData()
        {
            BombStep = 1;
            TileList = new List<GenericBoardTileData>();
            TileRaduisList = new List<List<GenericBoardTileData>>();
            WallList = new List<List<GenericWall>>();
            WallAtOriginalTile = new List<GenericWall>();
        }

        /// <summary>
        /// Adds one step's walls, leaving out nulls and walls an earlier step (or the bomb's own
        /// tile) already hits, so no wall is hit twice; an empty step is stored as null.
        /// </summary>
        public void CheckWallExistenseAndAddWallToList(List<GenericWall> walls)
        {
            List<GenericWall> newWalls = new List<GenericWall>();
            foreach (GenericWall wall in walls)
            {
                if (wall == null || newWalls.Contains(wall) || WallAtOriginalTile.Contains(wall))
                    continue;
                bool listed = false;
                foreach (List<GenericWall> step in WallList)
                    if (step != null && step.Contains(wall))
                        listed = true;
                if (!listed)
                    newWalls.Add(wall);
            }
            WallList.Add(newWalls.Count > 0 ? newWalls : null);
        }

        /// <summary>
        /// Called after each round of steps; a bomb speeds up as it spreads, one more step a round.
        /// </summary>
        public virtual void UpdateModifierStep()
        {
            if (TileList.Count > 0)
                BombStep++;
        }
    }
}
