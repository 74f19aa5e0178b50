// The game's sound ids. AudioManager keys every effect by its int value, so the ids of all the
// lists are distinct; the numbers the code plays as literals (1001, 3037, 4011 ...) are left free.

/// <summary>
/// Music tracks, by their index in AudioManager.bgm; NONE is no track.
/// </summary>
public enum BGM
{
	NONE = -1,
	WELCOME_SCENE = 0,
	WIN = 1,
	LOSE = 2
}

public enum GAMEPLAY_SOUNDS
{
	CubeCombineVar01 = 3101,
	CubeCombineVar02 = 3102,
	CubeCombineVar03 = 3103,
	CubeCombineVar04 = 3104,
	EscalationStep01 = 3111,
	EscalationStep02 = 3112,
	EscalationStep03 = 3113,
	EscalationStep04 = 3114,
	EscalationStep05 = 3115,
	GoalAppear = 3121
}

/// <summary>
/// The map's effects, as the level select plays them.
/// </summary>
public class AudioDef
{
	public class Sfx
	{
		public const int page_movement = (int)com.oblelin.MiniGames.ADVENTURE_SOUNDS.PageMovement;
		public const int winscreen_star_1 = (int)com.oblelin.MiniGames.ADVENTURE_SOUNDS.WinscreenStar1;
		public const int level_select_teeter = (int)com.oblelin.MiniGames.ADVENTURE_SOUNDS.LevelSelectTeeter;
		public const int level_select_reveal = (int)com.oblelin.MiniGames.ADVENTURE_SOUNDS.LevelSelectReveal;
		public const int level_select_chapter_unlock = (int)com.oblelin.MiniGames.ADVENTURE_SOUNDS.LevelSelectChapterUnlock;
	}
}

namespace com.oblelin.MiniGames
{
	public enum COMMON_SOUNDS
	{
		ButtonPress = 1101,
		PopupOpen = 1102,
		PopupClose = 1103,
		QuestComplete = 1104,
		TakeItem = 1105,
		LoseLevel = 1106,
		InfoOpen = 1107,
		InfoClose = 1108
	}

	public enum ADVENTURE_SOUNDS
	{
		PageMovement = 2101,
		WinscreenStar1 = 2102,
		LevelSelectTeeter = 2103,
		LevelSelectReveal = 2104,
		LevelSelectChapterUnlock = 2105
	}

	// The booster, boss and combo effects are played by the literal ids and the board's own
	// sound lists; these lists name none of their own yet.
	public enum BOOSTER_SOUNDS
	{
	}

	public enum BOSS_SOUNDS
	{
	}

	public enum COMBO_STREAK
	{
	}
}

namespace GameScenes
{
	public enum AudioTable
	{
		ButtonPress = com.oblelin.MiniGames.COMMON_SOUNDS.ButtonPress,
		PopupClose = com.oblelin.MiniGames.COMMON_SOUNDS.PopupClose,
		QuestComplete = com.oblelin.MiniGames.COMMON_SOUNDS.QuestComplete,
		TakeItem = com.oblelin.MiniGames.COMMON_SOUNDS.TakeItem,
		LoseLevel = com.oblelin.MiniGames.COMMON_SOUNDS.LoseLevel
	}

	public class SEType
	{
		public const int OPEN_INFO = (int)com.oblelin.MiniGames.COMMON_SOUNDS.InfoOpen;
		public const int CLOSE_INFO = (int)com.oblelin.MiniGames.COMMON_SOUNDS.InfoClose;
	}
}
