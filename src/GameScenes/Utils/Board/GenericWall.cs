namespace GameScenes.Utils.Board
{
    /// <summary>
    /// A wall on one side of a tile. A trap wall opens and closes; the others stay. A path may
    /// cross an open trap wall, or a wall already marked for destruction.
    /// </summary>
    public class GenericWall
    {
        public CubeType Type { get; private set; }
        public bool IsTrap { get; private set; }
        public bool IsClosed { get; private set; }
        public bool IsDestroyed { get; private set; }

        public GenericWall(CubeType type, bool isTrap, bool isClosed)
        {
            Type = type;
            IsTrap = isTrap;
            IsClosed = isClosed;
        }

        public bool IsWallPassable()
        {
            return IsTrap && !IsClosed;
        }

        public bool IsForceDrop()
        {
            return IsDestroyed;
        }

        public void Toggle()
        {
            if (IsTrap)
                IsClosed = !IsClosed;
        }

        public void MarkDestroyed()
        {
            IsDestroyed = true;
        }
    }
}
