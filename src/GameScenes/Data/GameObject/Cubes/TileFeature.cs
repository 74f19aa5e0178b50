using System;

namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// What a tile holds that changes how cubes fall through it; one tile may have several.
    /// </summary>
    [Flags]
    public enum TileFeature
    {
        None = 0,
        PortalIn = 1,
        PortalOut = 2,
        Cage = 4,
        WallLeft = 8,
        WallRight = 16,
        WallTop = 32,
        WallBottom = 64
    }
}
