namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The board code names GameScenes.Data.GameObject.ObjectState both with and without that
    /// namespace imported; these are the same values under the short name.
    /// </summary>
    public static class ObjectState
    {
        public const GameScenes.Data.GameObject.ObjectState ActiveIdle = GameScenes.Data.GameObject.ObjectState.ActiveIdle;
        public const GameScenes.Data.GameObject.ObjectState Pick = GameScenes.Data.GameObject.ObjectState.Pick;
        public const GameScenes.Data.GameObject.ObjectState Hold = GameScenes.Data.GameObject.ObjectState.Hold;
        public const GameScenes.Data.GameObject.ObjectState Move = GameScenes.Data.GameObject.ObjectState.Move;
        public const GameScenes.Data.GameObject.ObjectState Switch = GameScenes.Data.GameObject.ObjectState.Switch;
    }
}
