namespace GameScenes.Utils.Board
{
    /// <summary>
    /// One cell of a GameBoard: its column (X) and row (Y), the game's data for it, and the cell a
    /// fall or slide is sending its cube to (TargetX, TargetY).
    /// </summary>
    public class GameTile<T>
    {
        public uint X { get; private set; }
        public uint Y { get; private set; }
        public uint TargetX { get; set; }
        public uint TargetY { get; set; }
        public T UserData { get; set; }

        public GameTile(uint x, uint y)
        {
            X = x;
            Y = y;
            TargetX = x;
            TargetY = y;
        }
    }
}
