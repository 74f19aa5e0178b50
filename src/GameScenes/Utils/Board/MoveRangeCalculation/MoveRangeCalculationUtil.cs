using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using UnityEngine;

namespace GameScenes.Utils.Board.MoveRangeCalculation
{
    /// <summary>
    /// Which tiles a held cube can be dragged to.
    /// </summary>
    public static class MoveRangeCalculationUtil
    {
        /// <summary>
        /// A tile a drag cannot enter: no cell, something on top (a cage), no cube, or a cube that
        /// does not move.
        /// </summary>
        public static bool IsObstacle(GenericBoardTileData tile)
        {
            if (!(tile is NormalBoardTile))
                return true;
            if (tile.GetCubeData(TileLayer.Top) != null)
                return true;
            GenericCube cube = tile.GetCubeData(TileLayer.Mid);
            if (cube == null)
                return true;
            if (cube.IsNormalCube())
                return false;
            CubeConfig config;
            if (CubeManager.inst == null || !CubeManager.inst.cubeConfigList.TryGetValue(cube.Type, out config))
                return true;
            return !config.IsMovable;
        }

        /// <summary>
        /// The tiles of currentPathRange that a walk of at most range steps from originalTile
        /// reaches, one side-by-side step at a time, never through a closed wall. The origin
        /// itself is left out.
        /// </summary>
        public static List<GenericBoardTileData> GetTrimMoveRange(GenericBoardTileData originalTile, int range, MoveRangeData currentPathRange)
        {
            List<GenericBoardTileData> result = new List<GenericBoardTileData>();
            if (originalTile == null || currentPathRange == null || range <= 0)
                return result;

            Dictionary<Vector2, GenericBoardTileData> candidates = new Dictionary<Vector2, GenericBoardTileData>();
            foreach (GenericBoardTileData tile in currentPathRange.AvaliableMoveTileList)
                candidates[tile.PositionInBoard] = tile;

            Dictionary<Vector2, int> steps = new Dictionary<Vector2, int>();
            Queue<GenericBoardTileData> queue = new Queue<GenericBoardTileData>();
            steps[originalTile.PositionInBoard] = 0;
            queue.Enqueue(originalTile);
            Vector2[] sides = new Vector2[] { new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, -1), new Vector2(0, 1) };
            while (queue.Count > 0)
            {
                GenericBoardTileData current = queue.Dequeue();
                int currentStep = steps[current.PositionInBoard];
                if (currentStep >= range)
                    continue;
                foreach (Vector2 side in sides)
                {
                    Vector2 next = current.PositionInBoard + side;
                    GenericBoardTileData nextTile;
                    if (steps.ContainsKey(next) || !candidates.TryGetValue(next, out nextTile))
                        continue;
                    if (IsBlockedByWall(current.PositionInBoard, next))
                        continue;
                    steps[next] = currentStep + 1;
                    result.Add(nextTile);
                    queue.Enqueue(nextTile);
                }
            }
            return result;
        }

        // A wall stops a drag unless it is an open trap or already broken.
        public static bool IsBlockedByWall(Vector2 fromPosition, Vector2 toPosition)
        {
            GenericWall wall = WallManager.GetWallInBetweenPosition(fromPosition, toPosition);
            return wall != null && !wall.IsWallPassable() && !wall.IsForceDrop();
        }
    }
}
