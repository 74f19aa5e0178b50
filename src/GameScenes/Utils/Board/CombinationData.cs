namespace GameScenes.Utils.Board
{
    /// <summary>
    /// A run found on the board: its first tile (x, y), its length and its direction, (1, 0) along
    /// a row or (0, 1) down a column.
    /// </summary>
    public struct CombinationData
    {
        public int x;
        public int y;
        public int count;
        public int xDir;
        public int yDir;
    }
}
