namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// Where a level is: in play, or in the bonus time after its objective is met.
    /// </summary>
    public enum GameSceneState
    {
        Playing = 0,
        BonusTime
    }

    /// <summary>
    /// Notices the board sends to its own scene.
    /// </summary>
    public enum ScreenNotice
    {
        NoMove = 0
    }
}
