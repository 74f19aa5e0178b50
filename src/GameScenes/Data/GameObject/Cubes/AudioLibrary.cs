namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// Cube sound ids for AudioManager.PlaySound.
    /// </summary>
    public static class AudioLibrary
    {
        public static class SFX_General
        {
            public const int Cube_Drop = 5101;
            public const int Cube_Drop_Multiple = 5102;
        }
    }
}
