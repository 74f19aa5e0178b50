namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// Combination sound ids for AudioManager.PlaySound.
    /// </summary>
    public static class GameSoundList
    {
        public const int Combo_Destroy = 5201;
        public const int CC_Explode = 5202;
    }
}
