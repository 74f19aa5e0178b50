/*
 * Two fixed lookup tables map BoosterTypeDef to a name; no type appears in both.
 */
using System.Collections.Generic;

/// <summary>
/// The names boosters go by outside the game: permanent ones in the player's progress, bought ones
/// in the SDK's store.
/// </summary>
public class BoosterData
{
	/// <summary>
	/// Covers only the four permanent boosters; reading any other type with the indexer throws
	/// KeyNotFoundException, so TryGetValue or ContainsKey is needed when the type may be of
	/// another kind.
	/// </summary>
	public static readonly Dictionary<BoosterTypeDef, string> PermanentBoosterDict = new Dictionary<BoosterTypeDef, string>()
	{
		{ BoosterTypeDef.PlusMaxHeart, "PlusMaxHeart" },
		{ BoosterTypeDef.GoldIdol, "GoldIdol" },
		{ BoosterTypeDef.DiamondIdol, "DiamondIdol" },
		{ BoosterTypeDef.FastHeartCooldown, "FastHeartCooldown" }
	};

	/// <summary>
	/// The nine start-game and in-game boosters, named in lower case with a booster_ prefix.
	/// </summary>
	public static readonly Dictionary<BoosterTypeDef, string> BoosterDict = new Dictionary<BoosterTypeDef, string>()
	{
		{ BoosterTypeDef.Random_Color_Tilebombs, "booster_random_color_tilebombs" },
		{ BoosterTypeDef.Random_Surround_Tilebombs, "booster_random_surround_tilebombs" },
		{ BoosterTypeDef.Random_Line_Tilebombs, "booster_random_line_tilebombs" },
		{ BoosterTypeDef.FiveMoreMove, "booster_five_more_move" },
		{ BoosterTypeDef.AddMoreTime, "booster_add_more_time" },
		{ BoosterTypeDef.ShuffleBoard, "booster_shuffle_board" },
		{ BoosterTypeDef.DestroyObject, "booster_destroy_object" },
		{ BoosterTypeDef.RemoveColorCube, "booster_remove_color_cube" },
		{ BoosterTypeDef.NoTimeLimitation, "booster_no_time_limitation" }
	};
}
