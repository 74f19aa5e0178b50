/// <summary>
/// Every kind of board object. The numbers matter: the board code compares ranges (plain cubes up
/// to StandardCube6, specials above Corn, shuffled pieces up to SuperTileBomb, StandardBlocker0 to
/// 5 at 20 to 25, walls at 40 to 48 as the wall builder passes them), and the level data names
/// drop types by number. A plain cube's name is also its TALRORALevelData.TARGET_TYPE name.
/// </summary>
public enum CubeType
{
    None = -1,

    // Plain cubes, one a colour.
    Ruby = 0,
    Sapphire = 1,
    Emerald = 2,
    Topaz = 3,
    Amethyst = 4,
    Heart = 5,
    Star = 6,
    // Upper bound of the plain cubes in comparisons.
    StandardCube6 = 7,

    // Collected by dropping them to the bottom row.
    ObjectiveGem1 = 8,
    Corn = 9,

    // Bombs made by patterns; SurroundTileBombChild is a surround bomb still to be set off.
    SurroundTileBomb = 10,
    SurroundTileBombChild = 11,
    HorizontalTilebomb = 12,
    VerticalTilebomb = 13,
    CrossTilebomb = 14,
    SuperTileBomb = 15,
    // Sequences made by combining two bombs.
    GrandCross = 16,
    CrossColor = 17,

    // Obstacles on the Mid layer.
    StandardBlocker0 = 20,
    StandardBlocker1 = 21,
    StandardBlocker2 = 22,
    StandardBlocker3 = 23,
    StandardBlocker4 = 24,
    StandardBlocker5 = 25,
    BlastBlocker = 26,
    RandomCubeBlocker = 27,
    CreepingBlocker = 28,
    // Top layer: a ghost possesses the cube under it, cages hold it.
    GhostBlocker = 29,
    StandardCage = 30,
    RegrowthCage = 31,
    // Bottom layer: mud and tar under the cubes.
    TargetTile1 = 32,
    TargetTile2 = 33,

    // Bombs handed out for unused moves, picked from Combo1 to CreateBombWithCube3.
    Combo1 = 34,
    CreateBombWithCube3 = 35,

    // Walls: the horizontal ones lie on a tile's top or bottom side, the vertical ones on its
    // left or right side.
    WallHorizontal1 = 40,
    WallVertical1 = 41,
    WallHorizontal2 = 42,
    WallVertical2 = 43,
    IndesWallHorizontal = 45,
    IndesWallVertical = 46,
    TrapWallHorizontal = 47,
    TrapWallVertical = 48,

    // Time bombs: plain cube type + 50, counting down once a move.
    TimeBombRuby = 50,
    TimeBombSapphire = 51,
    TimeBombEmerald = 52,
    TimeBombTopaz = 53,
    TimeBombAmethyst = 54,
    TimeBombHeart = 55,
    TimeBombStar = 56,

    // Goals that count bombs of a kind set off: ColorBomb the super bombs, VHBomb the horizontal
    // and vertical ones. Never on the board.
    ColorBomb = 60,
    SurroundBomb = 61,
    CrossBomb = 62,
    VHBomb = 63
}
