/// <summary>
/// Effect kinds SFXManager plays; each value is also the index of its prefab in SFXManager's
/// prefab array of that kind.
/// </summary>
public enum PARTICLE_FX_TYPE
{
	MUD_PARTICLE = 0,
	TAR_PARTICLE,
	SHATTERED_GEM,
	COLLECTED_GEM
}

public enum TEXT_FX_TYPE
{
	// The score text that pops over a cleared tile.
	WHAT = 0
}

public enum STREAK_FX_TYPE
{
	SURROUND = 0,
	HORISONTAL,
	COLOR,
	VERTICAL,
	GRANDCROSS,
	MULTICOLORCHILD,
	THUNDER
}

public enum BOOSTER_FX_TYPE
{
	SHUFFLE_WARPOUT = 0,
	SHUFFLE_WARPIN,
	DESTROY_OBJECT,
	REMOVE_COLOR_CUBE
}

public enum BOSS_FX_TYPE
{
	REPLACETILE_WITH_OBSTACLE = 0
}
