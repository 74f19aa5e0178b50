public enum BoosterTypeDef
{
	NONE,
	// Chosen before a level starts.
	Random_Color_Tilebombs,
	Random_Surround_Tilebombs,
	Random_Line_Tilebombs,
	// Used during a level.
	FiveMoreMove,
	AddMoreTime,
	ShuffleBoard,
	DestroyObject,
	RemoveColorCube,
	NoTimeLimitation,
	// Bought once, kept for good.
	PlusMaxHeart,
	GoldIdol,
	DiamondIdol,
	FastHeartCooldown,
	None = NONE
}
