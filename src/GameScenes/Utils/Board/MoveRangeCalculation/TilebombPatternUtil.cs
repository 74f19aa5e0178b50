using System.Collections.Generic;
using GameScenes.Data.Board;

namespace GameScenes.Utils.Board.MoveRangeCalculation
{
    /// <summary>
    /// Groups the runs found on the board into patterns: runs that share a tile belong to one
    /// pattern. TileBombPatternFactory then says which bomb each pattern makes.
    /// </summary>
    public static class TilebombPatternUtil
    {
        /// <summary>
        /// One pattern per group of touching runs, in the order of each group's first run; a run
        /// touching no other is a pattern of its own.
        /// </summary>
        public static List<CombinePatternData> CreateCombinePatternFromCombineList(List<CombineCubeData> combineList)
        {
            List<CombinePatternData> patterns = new List<CombinePatternData>();
            List<CombineCubeData> placed = new List<CombineCubeData>();
            foreach (CombineCubeData combine in combineList)
            {
                if (placed.Contains(combine))
                    continue;
                List<CombineCubeData> group = new List<CombineCubeData>();
                group.Add(combine);
                placed.Add(combine);
                // Grows the group until no other run touches it.
                for (int i = 0; i < group.Count; i++)
                {
                    foreach (CombineCubeData other in combineList)
                    {
                        if (placed.Contains(other) || !isTouching(group[i], other))
                            continue;
                        group.Add(other);
                        placed.Add(other);
                    }
                }
                patterns.Add(new CombinePatternData(group));
            }
            return patterns;
        }

        /// <summary>
        /// combineList without the runs the pattern holds.
        /// </summary>
        public static List<CombineCubeData> DeleteCombineDataThatAlreadyExistInBombPattern(CombinePatternData combinePattern, List<CombineCubeData> combineList)
        {
            List<CombineCubeData> rest = new List<CombineCubeData>();
            foreach (CombineCubeData combine in combineList)
            {
                if (!combinePattern.IsCombineIsAlreadyInside(combine))
                    rest.Add(combine);
            }
            return rest;
        }

        private static bool isTouching(CombineCubeData a, CombineCubeData b)
        {
            foreach (GenericBoardTileData tile in a.TileList)
            {
                if (b.TileList.Contains(tile))
                    return true;
            }
            return false;
        }
    }
}
