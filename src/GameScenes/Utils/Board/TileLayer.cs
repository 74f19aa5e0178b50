namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The layers of a tile. Code that clears a tile walks them in this order, so the tile bomb is
    /// set off while the Mid cube that gives it its colour is still there.
    /// </summary>
    public enum TileLayer
    {
        TileBomb = 0,
        Top = 1,
        Mid = 2,
        Bottom = 3
    }
}
