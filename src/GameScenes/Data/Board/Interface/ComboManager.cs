using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// Combo scoring. Each round of combinations in one move is a step of the streak; a combo's
    /// score is ScoreData.CalculateNewScore(cubes, cube score) x cubes x streak, shown once at the
    /// middle of the combo's tiles.
    /// </summary>
    public static class ComboManager
    {
        // The score of one cube of a combo, by the combo's length.
        public class ComboScoreData
        {
            /// <summary>
            /// A run of three scores each cube at cubeScore; each cube beyond three adds half of it.
            /// </summary>
            public int CalculateNewScore(int totalCube, int cubeScore)
            {
                int extra = System.Math.Max(0, totalCube - 3);
                return cubeScore + (cubeScore * extra) / 2;
            }
        }

        private const int MAX_STREAK = 5;

        private static int streakCount;
        private static Dictionary<ComboData, List<GenericBoardTileData>> comboTiles = new Dictionary<ComboData, List<GenericBoardTileData>>();

        public static ComboScoreData ScoreData { get; private set; } = new ComboScoreData();

        public static void Init()
        {
            streakCount = 0;
            comboTiles.Clear();
        }

        public static void ResetStreakCount()
        {
            streakCount = 0;
        }

        /// <summary>
        /// Records this round's combos: one per bomb pattern and one per run no pattern holds.
        /// </summary>
        public static void InitComboDatas(List<CombinePatternData> bombPatternList, List<CombineCubeData> combineList)
        {
            comboTiles.Clear();
            if (streakCount < MAX_STREAK)
                streakCount++;
            List<CombineCubeData> inPattern = new List<CombineCubeData>();
            foreach (CombinePatternData pattern in bombPatternList)
            {
                addCombo(pattern.GetAllTileListInPattern());
                inPattern.AddRange(pattern.CombineList);
            }
            foreach (CombineCubeData combine in combineList)
            {
                if (!inPattern.Contains(combine))
                    addCombo(combine.TileList);
            }
        }

        /// <summary>
        /// The combo, not yet shown, whose tiles include every tile of tileList; null for none.
        /// </summary>
        public static ComboData GetComboDataFromTileList(List<GenericBoardTileData> tileList)
        {
            foreach (KeyValuePair<ComboData, List<GenericBoardTileData>> pair in comboTiles)
            {
                if (pair.Key.IsAlreadyShowText)
                    continue;
                bool isAllInside = tileList.Count > 0;
                foreach (GenericBoardTileData tile in tileList)
                {
                    if (tile != null && !pair.Value.Contains(tile))
                    {
                        isAllInside = false;
                        break;
                    }
                }
                if (isAllInside)
                    return pair.Key;
            }
            return null;
        }

        /// <summary>
        /// The streak multiplier: the rounds so far this move, one more for a combo of five or more.
        /// </summary>
        public static int GetStreakCountFromTotalCubeInCombo(int totalCube)
        {
            int streak = System.Math.Max(1, streakCount);
            if (totalCube >= 5)
                streak++;
            return streak;
        }

        private static void addCombo(List<GenericBoardTileData> tiles)
        {
            if (tiles.Count == 0)
                return;
            Vector3 sum = Vector3.zero;
            foreach (GenericBoardTileData tile in tiles)
                sum += tile.TileSceneObject != null ? tile.TileSceneObject.position : tile.GlobalPositionInScene;
            ComboData combo = new ComboData();
            combo.TextPosition = sum / tiles.Count;
            combo.IsAlreadyShowText = false;
            comboTiles.Add(combo, new List<GenericBoardTileData>(tiles));
        }
    }
}
