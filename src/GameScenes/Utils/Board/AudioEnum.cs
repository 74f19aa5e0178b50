namespace GameScenes.Utils.Board
{
    /// <summary>
    /// Board sound ids for AudioManager.PlaySound; the sound table lists them with their clips.
    /// </summary>
    public enum AudioEnum
    {
        BLOCKER01_CLEARED_POP = 5001,
        COLLECT_TARGET_CUBE_POP = 5002,
        COMBO_BOMB_MOVE_TO_BOARD_CREATED_POP_SOUND_EVENT = 5003,
        TIME_OUT_PATH = 5004,
        TIME_OUT_PATH_BREAK = 5005,
        SUCCESSFUL_PATH_DESTORPATH = 5006
    }
}
