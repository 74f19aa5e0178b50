using System.Collections.Generic;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Data.Board
{
    /// <summary>
    /// One board cell: its place, a cube slot per layer, an optional portal and its scene objects.
    /// Board place (x, y) counts columns from the left and rows from the top; the scene is laid out
    /// for a 9 x 9 reference board, row 0 at the top.
    /// </summary>
    public abstract class GenericBoardTileData
    {
        public const float TILE_WIDTH = 80f;
        public const float TILE_HEIGHT = 80f;
        // Scene place of cell (0, 0).
        private const float START_X = 40f;
        private const float START_Y = 680f;

        private Vector2 positionInBoard;
        private GenericCube[] cubes = new GenericCube[4];

        public Vector2 PositionInBoard
        {
            get { return positionInBoard; }
            set
            {
                positionInBoard = value;
                PositionInScene = ScenePositionOf(value);
                GlobalPositionInScene = PositionInScene;
            }
        }

        public Vector3 PositionInScene { get; private set; }
        // Place in the world, once the board's parent is known.
        public Vector3 GlobalPositionInScene { get; set; }
        // Name tutorials use for this cell: "x_y".
        public string TileName
        {
            get { return (int)positionInBoard.x + "_" + (int)positionInBoard.y; }
        }

        public GenericPortal PortalData { get; set; }
        public Transform TileSceneObject { get; set; }
        public Transform TileMaskSceneObject { get; set; }
        public Transform LineConnectObject { get; set; }

        public static Vector3 ScenePositionOf(Vector2 positionInBoard)
        {
            return new Vector3(START_X + positionInBoard.x * TILE_WIDTH, START_Y - positionInBoard.y * TILE_HEIGHT, 0f);
        }

        public GenericCube GetCubeData(TileLayer layer)
        {
            return cubes[(int)layer];
        }

        public void SetCubeData(TileLayer layer, GenericCube cube)
        {
            cubes[(int)layer] = cube;
        }

        public bool HasCubeData()
        {
            foreach (GenericCube cube in cubes)
                if (cube != null)
                    return true;
            return false;
        }

        // Every layer in TileLayer order, empty layers as null.
        public IEnumerable<GenericCube> CubesData()
        {
            return cubes;
        }

        public void SetMainStateToAllObjectInTile(GameScenes.Data.GameObject.ObjectState state, MonoBehaviour owner)
        {
            foreach (GenericCube cube in cubes)
                if (cube != null)
                    cube.SetGameobjectMainState(state, owner);
        }

        public void ShowTileBlackMask(bool show)
        {
            if (TileMaskSceneObject == null)
                return;
            Renderer mask = TileMaskSceneObject.GetComponent<Renderer>();
            if (mask != null)
                mask.enabled = show;
        }

        /// <summary>
        /// Brings the board place of each cube in the cell in line with the cell.
        /// </summary>
        public void Update()
        {
            foreach (GenericCube cube in cubes)
                if (cube != null && cube.PositionInBoard != positionInBoard)
                    cube.SetBoardPosition((int)positionInBoard.x, (int)positionInBoard.y);
        }
    }

    // A cell that holds cubes.
    public class NormalBoardTile : GenericBoardTileData
    {
    }

    // A cell where objective cubes are collected.
    public class ObjectiveBoardTile : NormalBoardTile
    {
    }

    // No cell: cubes fall through the gap.
    public class EmptyBoardTile : GenericBoardTileData
    {
    }

    // No cell, and nothing passes.
    public class EmptyBlockBoardTile : GenericBoardTileData
    {
    }
}
