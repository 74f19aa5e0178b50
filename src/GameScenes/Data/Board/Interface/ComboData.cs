using UnityEngine;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// A combo's score label: where it shows and whether it has shown.
    /// </summary>
    public class ComboData
    {
        public Vector3 TextPosition { get; set; }
        public bool IsAlreadyShowText { get; set; }
    }
}
