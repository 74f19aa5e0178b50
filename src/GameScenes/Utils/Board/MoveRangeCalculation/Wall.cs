namespace GameScenes.Utils.Board.MoveRangeCalculation
{
    /// <summary>
    /// The move-range code names the board's walls as Wall.WallManager.
    /// </summary>
    public static class Wall
    {
        public class WallManager : GameScenes.Utils.Board.WallManager
        {
            private WallManager()
            {
            }
        }
    }
}
