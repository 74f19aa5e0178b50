namespace GameScenes.Data.GameObject
{
    /// <summary>
    /// The main animation state of a board object.
    /// </summary>
    public enum ObjectState
    {
        Idle = 0,
        ActiveIdle,
        Selection,
        Pick,
        Hold,
        Move,
        Switch,
        Drop
    }
}
