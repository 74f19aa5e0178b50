namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// An in-game booster at work on the board. The board calls Activate once when it starts
    /// resolving the booster, then Update every frame until Update returns false.
    /// </summary>
    public abstract class BoosterFlow
    {
        public abstract void Activate();

        // True while the booster is still at work.
        public abstract bool Update();
    }
}
