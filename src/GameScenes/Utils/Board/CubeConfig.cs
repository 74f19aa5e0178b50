namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The rules of one cube (or wall) type: the score it gives, what destroys it, what it turns
    /// into when destroyed (DestroySwap names a CubeType, empty for nothing) and whether it moves.
    /// </summary>
    public class CubeConfig
    {
        public int BlastScore { get; set; }
        public int CombineScore { get; set; }
        public string DestroySwap { get; set; }
        // Drag distance, in scene units, before a picked cube follows the finger.
        public float ThresholdOffsetForPickup { get; set; }
        public bool IsMovable { get; set; }
        // Destroyed by a bomb's blast.
        public bool IsDesBlast { get; set; }
        // Destroyed when a combination next to it clears.
        public bool IsDesCombineRd { get; set; }
        // Destroyed by the blast that spreads from a cube next to it.
        public bool IsDesBlastRd { get; set; }
        // Clearing it in a combination also hits the tiles around it.
        public bool IsEmitBlastRd { get; set; }
        // Stops a blast from going past it.
        public bool IsBlockBlast { get; set; }

        public CubeConfig()
        {
            DestroySwap = string.Empty;
        }
    }
}
