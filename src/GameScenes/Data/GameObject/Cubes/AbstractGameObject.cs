namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// Size of one board cell in scene units.
    /// </summary>
    public abstract class AbstractGameObject
    {
        public const float TILE_WIDTH = 80f;
        public const float TILE_HEIGHT = 80f;
    }
}
