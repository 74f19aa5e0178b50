using System.Collections.Generic;
using UnityEngine;

namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The walls of the board. A wall lies on the edge between two cells, so the right side of
    /// (x, y) is the left side of (x + 1, y), and the bottom side of (x, y) the top side of
    /// (x, y + 1) (rows count downward). An open trap wall is no wall to a look-up by direction.
    /// Blasts queue the walls they break; the board removes them once a frame.
    /// </summary>
    public class WallManager
    {
        public enum WallSide
        {
            Left,
            Right,
            Top,
            Buttom
        }

        // The order the board walks a cell's sides in.
        public enum DirectionFromBoardPosition
        {
            Left,
            Right,
            Top,
            Buttom
        }

        public delegate void SpawnWallCallback(GenericWall wall, Vector2 positionInBoard, WallSide side);
        public delegate void DeSpawnWallCallback(GenericWall wall);

        private struct Edge
        {
            public int X;
            public int Y;
            // A vertical edge is the right side of (X, Y); a horizontal one its bottom side.
            public bool IsVertical;
        }

        private class WallPlace
        {
            public Vector2 PositionInBoard;
            public WallSide Side;
        }

        private static Dictionary<Edge, GenericWall> wallGrid = new Dictionary<Edge, GenericWall>();
        private static Dictionary<GenericWall, WallPlace> wallPlaces = new Dictionary<GenericWall, WallPlace>();
        private static List<GenericWall> destroyList = new List<GenericWall>();

        protected WallManager()
        {
        }

        public static void Init()
        {
            wallGrid.Clear();
            wallPlaces.Clear();
            destroyList.Clear();
        }

        /// <summary>
        /// Builds a wall of type wallType on one side of a cell and has spawnWall make its scene
        /// object. isTrap is 1 for a trap wall; isClosed is where a trap wall starts.
        /// </summary>
        public static GenericWall SpawnWallInGrid(SpawnWallCallback spawnWall, Vector2 positionInBoard, WallSide side, int wallType, int isTrap, bool isClosed)
        {
            GenericWall wall = new GenericWall((CubeType)wallType, isTrap == 1, isClosed);
            Edge edge = edgeOf(positionInBoard, side);
            GenericWall old;
            if (wallGrid.TryGetValue(edge, out old))
            {
                // The same edge named from both cells holds one wall.
                return old;
            }
            wallGrid.Add(edge, wall);
            wallPlaces.Add(wall, new WallPlace() { PositionInBoard = positionInBoard, Side = side });
            if (spawnWall != null)
                spawnWall(wall, positionInBoard, side);
            return wall;
        }

        public static GenericWall GetWallAtDirection(Vector2 positionInBoard, DirectionFromBoardPosition direction)
        {
            GenericWall wall;
            if (!wallGrid.TryGetValue(edgeOf(positionInBoard, (WallSide)(int)direction), out wall))
                return null;
            if (wall.IsWallPassable())
                return null;
            return wall;
        }

        /// <summary>
        /// The wall on the edge two side-by-side cells share, open or closed; null for cells that
        /// share no edge.
        /// </summary>
        public static GenericWall GetWallInBetweenPosition(Vector2 fromPosition, Vector2 toPosition)
        {
            int dx = Mathf.RoundToInt(toPosition.x - fromPosition.x);
            int dy = Mathf.RoundToInt(toPosition.y - fromPosition.y);
            if (Mathf.Abs(dx) + Mathf.Abs(dy) != 1)
                return null;
            WallSide side;
            if (dx == 1)
                side = WallSide.Right;
            else if (dx == -1)
                side = WallSide.Left;
            else if (dy == 1)
                side = WallSide.Buttom;
            else
                side = WallSide.Top;
            GenericWall wall;
            wallGrid.TryGetValue(edgeOf(fromPosition, side), out wall);
            return wall;
        }

        /// <summary>
        /// The closed walls of startPosition on the sides that face endPosition: one for a
        /// neighbour in line, two for a diagonal one.
        /// </summary>
        public static IEnumerable<GenericWall> GetWallFromStartPositionTowardEndPosition(Vector2 startPosition, Vector2 endPosition)
        {
            List<GenericWall> walls = new List<GenericWall>();
            float dx = endPosition.x - startPosition.x;
            float dy = endPosition.y - startPosition.y;
            if (dx > 0)
                addWall(walls, GetWallAtDirection(startPosition, DirectionFromBoardPosition.Right));
            else if (dx < 0)
                addWall(walls, GetWallAtDirection(startPosition, DirectionFromBoardPosition.Left));
            if (dy > 0)
                addWall(walls, GetWallAtDirection(startPosition, DirectionFromBoardPosition.Buttom));
            else if (dy < 0)
                addWall(walls, GetWallAtDirection(startPosition, DirectionFromBoardPosition.Top));
            return walls;
        }

        public static List<GenericWall> GetSurroundWallsAtBoardPosition(Vector2 positionInBoard)
        {
            List<GenericWall> walls = new List<GenericWall>();
            foreach (DirectionFromBoardPosition direction in System.Enum.GetValues(typeof(DirectionFromBoardPosition)))
                addWall(walls, GetWallAtDirection(positionInBoard, direction));
            return walls;
        }

        public static int CountSurroundWallsAtBoardPosition(Vector2 positionInBoard)
        {
            return GetSurroundWallsAtBoardPosition(positionInBoard).Count;
        }

        /// <summary>
        /// Queues a wall a blast breaks. False when it is queued already, so it is neither broken
        /// nor scored twice.
        /// </summary>
        public static bool AddWallDataToDestroyList(GenericWall wall, Vector2 bombOrigin)
        {
            if (wall == null || destroyList.Contains(wall) || !wallPlaces.ContainsKey(wall))
                return false;
            wall.MarkDestroyed();
            destroyList.Add(wall);
            return true;
        }

        /// <summary>
        /// Takes the queued walls off the board; a wall whose config names a DestroySwap leaves a
        /// wall of that type in its place.
        /// </summary>
        public static void DestroyAllWallInDestroyList(DeSpawnWallCallback deSpawnWall)
        {
            if (destroyList.Count == 0)
                return;
            List<GenericWall> walls = new List<GenericWall>(destroyList);
            destroyList.Clear();
            foreach (GenericWall wall in walls)
            {
                WallPlace place = wallPlaces[wall];
                removeWall(wall);
                if (deSpawnWall != null)
                    deSpawnWall(wall);
                CubeType swapType = destroySwapOf(wall.Type);
                if (swapType != CubeType.None)
                {
                    SpawnWallInGrid(CubeManager.inst.SpawnWall, place.PositionInBoard, place.Side, (int)swapType, wall.IsTrap ? 1 : 0, wall.IsClosed);
                }
            }
        }

        public static void UpdateToggleTraps()
        {
            foreach (GenericWall wall in wallPlaces.Keys)
            {
                if (!wall.IsTrap)
                    continue;
                wall.Toggle();
                if (CubeManager.inst != null)
                    CubeManager.inst.UpdateWallSceneObject(wall);
            }
        }

        public static List<GenericWall> GetAllWallDataInGrid()
        {
            return new List<GenericWall>(wallPlaces.Keys);
        }

        public static void DestroyAllWallInGridData()
        {
            Init();
        }

        private static CubeType destroySwapOf(CubeType wallType)
        {
            if (CubeManager.inst == null)
                return CubeType.None;
            CubeConfig config;
            if (!CubeManager.inst.cubeConfigList.TryGetValue(wallType, out config) || string.IsNullOrEmpty(config.DestroySwap))
                return CubeType.None;
            return (CubeType)System.Enum.Parse(typeof(CubeType), config.DestroySwap);
        }

        private static void removeWall(GenericWall wall)
        {
            wallPlaces.Remove(wall);
            Edge found = new Edge();
            bool isFound = false;
            foreach (KeyValuePair<Edge, GenericWall> pair in wallGrid)
            {
                if (pair.Value == wall)
                {
                    found = pair.Key;
                    isFound = true;
                    break;
                }
            }
            if (isFound)
                wallGrid.Remove(found);
        }

        private static void addWall(List<GenericWall> walls, GenericWall wall)
        {
            if (wall != null && !walls.Contains(wall))
                walls.Add(wall);
        }

        private static Edge edgeOf(Vector2 positionInBoard, WallSide side)
        {
            int x = Mathf.RoundToInt(positionInBoard.x);
            int y = Mathf.RoundToInt(positionInBoard.y);
            switch (side)
            {
                case WallSide.Left:
                    return new Edge() { X = x - 1, Y = y, IsVertical = true };
                case WallSide.Right:
                    return new Edge() { X = x, Y = y, IsVertical = true };
                case WallSide.Top:
                    return new Edge() { X = x, Y = y - 1, IsVertical = false };
                default:
                    return new Edge() { X = x, Y = y, IsVertical = false };
            }
        }
    }
}
