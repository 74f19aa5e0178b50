/*
 * Pairs a scene object with a bonus value; the constructor writes "+value" into its TextMesh, and
 * callers fetch its Transition or recolour that text.
 */
using UnityEngine;

namespace GameScenes.Utils.Board
{
    /// <summary>
    /// The bonus-seconds pickup flying from a destroyed cube to the time gauge.
    /// </summary>
    public class CubeBonusObject
    {
        public Transform SceneObject { get; private set; }
        public int BonusValue { get; private set; }

        public CubeBonusObject(Transform sceneObject, int bonusValue)
        {
            SceneObject = sceneObject;
            BonusValue = bonusValue;
            // For a bonus of 5 the text reads "+5"; without a TextMesh only the value is kept.
            TextMesh text = sceneObject.GetComponent<TextMesh>();
            if (text != null)
                text.text = "+" + bonusValue;
        }

        public Transition GetTransition()
        {
            return SceneObject.GetComponent<Transition>();
        }

        public void SetUpColor(Color color)
        {
            TextMesh text = SceneObject.GetComponent<TextMesh>();
            if (text != null)
                text.color = color;
        }
    }
}
