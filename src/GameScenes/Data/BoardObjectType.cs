namespace GameScenes.Data
{
    /// <summary>
    /// One entry of BoardSymbolReference.xml: the name of a board object, the symbol board files
    /// use for it and its kind.
    /// </summary>
    public class BoardObjectType
    {
        // 0 is left unnamed: an entry whose kind is not known is none of these.
        public enum ObjectType
        {
            Tile = 1,
            BoardTile = Tile,
            Cube,
            Obstacle,
            Portal,
            Wall
        }

        public ObjectType DataType { get; set; }
        public string Name { get; set; }
        public string Symbol { get; set; }
    }
}
