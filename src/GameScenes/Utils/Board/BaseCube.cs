/*
 * A GenericCube whose constructor sets only its CubeType, with a nested four-way direction enum
 * (left, right, up, down).
 */
using GameScenes.Data.GameObject.Cubes;

namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The cube the managers spawn.
    /// </summary>
    public class BaseCube : GenericCube
    {
        public enum ObjectDirection
        {
            Left,
            Right,
            Up,
            Down
        }

        public BaseCube(CubeType type)
        {
            Type = type;
        }
    }
}
