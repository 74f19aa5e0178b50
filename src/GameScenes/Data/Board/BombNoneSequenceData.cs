using GameScenes.Data.Board.Interface;

namespace GameScenes.Data.Board
{
    /// <summary>
    /// A combination or a set-off tile bomb: all its tiles go at once, at the same pace.
    /// </summary>
    public class BombNoneSequenceData : BombSequenceData
    {
        public override void UpdateModifierStep()
        {
        }
    }
}
