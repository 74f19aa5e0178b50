using GameScenes.Data.Board.Interface;

namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// Freezes the move timer. The board applies it the moment it is bought, so there is nothing
    /// left to resolve: it is done as soon as it runs.
    /// </summary>
    public class NoTimeLimitation : BoosterFlow
    {
        public override void Activate()
        {
        }

        public override bool Update()
        {
            return false;
        }
    }
}
