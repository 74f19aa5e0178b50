using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;

namespace GameScenes.Utils.TileBombCalculation
{
    /// <summary>
    /// Which bomb a pattern of runs makes:
    ///   a run of five or more          SuperTileBomb
    ///   runs crossing in both middles  CrossTilebomb (a plus)
    ///   other touching runs            SurroundTileBomb (an L or a T)
    ///   a single run of four           HorizontalTilebomb along a row, VerticalTilebomb down a column
    ///   a single run of three          no bomb
    /// </summary>
    public static class TileBombPatternFactory
    {
        private const int SUPER_BOMB_LENGTH = 5;
        private const int LINE_BOMB_LENGTH = 4;

        /// <summary>
        /// Sets BombType on each pattern and returns those that make a bomb, in order.
        /// </summary>
        public static List<CombinePatternData> DefineBombTypeFromPattern(List<CombinePatternData> combinePatternList)
        {
            List<CombinePatternData> bombPatterns = new List<CombinePatternData>();
            foreach (CombinePatternData pattern in combinePatternList)
            {
                pattern.BombType = bombTypeOf(pattern);
                if (pattern.BombType != CubeType.None)
                    bombPatterns.Add(pattern);
            }
            return bombPatterns;
        }

        private static CubeType bombTypeOf(CombinePatternData pattern)
        {
            foreach (CombineCubeData combine in pattern.CombineList)
            {
                if (combine.TileList.Count >= SUPER_BOMB_LENGTH)
                    return CubeType.SuperTileBomb;
            }
            if (pattern.CombineList.Count > 1)
            {
                foreach (GenericBoardTileData joint in pattern.Joints)
                {
                    if (isInMiddleOfEveryRun(pattern, joint))
                        return CubeType.CrossTilebomb;
                }
                return CubeType.SurroundTileBomb;
            }
            CombineCubeData run = pattern.CombineList[0];
            if (run.TileList.Count >= LINE_BOMB_LENGTH)
                return run.CombineAxis == CombineCubeData.Axis.Horizontal ? CubeType.HorizontalTilebomb : CubeType.VerticalTilebomb;
            return CubeType.None;
        }

        private static bool isInMiddleOfEveryRun(CombinePatternData pattern, GenericBoardTileData joint)
        {
            int runs = 0;
            foreach (CombineCubeData combine in pattern.CombineList)
            {
                int index = combine.TileList.IndexOf(joint);
                if (index < 0)
                    continue;
                if (index == 0 || index == combine.TileList.Count - 1)
                    return false;
                runs++;
            }
            return runs > 1;
        }
    }
}
