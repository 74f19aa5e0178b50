namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// Scene ids as the board's messages carry them.
    /// </summary>
    public static class Scene
    {
        public static readonly int GameScene = (int)SceneManager.Scene.GameScene;
    }
}
