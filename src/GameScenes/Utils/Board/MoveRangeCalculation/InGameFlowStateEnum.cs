namespace GameScenes.Utils.Board.MoveRangeCalculation
{
    /// <summary>
    /// The board flow states in which a drag is live, by their Match3Flow state ids: waiting
    /// for the finger (a press and release in one frame) and processing the drag (ProcessInput
    /// carries ResolveCombination's number).
    /// </summary>
    public enum InGameFlowStateEnum
    {
        Saving = 1,
        Dragging = 5
    }
}
