using System;
using GameScenes.Data.Board.Interface;
using UnityEngine;

namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// Clears everything in the tapped tile: its effect plays there, and the board clears the tile
    /// when the effect reaches its middle. Done once the middle is reached, or at once for an empty
    /// tile.
    /// </summary>
    public class DestroyObjectBooster : BoosterFlow
    {
        // An effect that never reports its middle does not hold the board for longer than this.
        private const float MAX_WAIT_TIME = 3f;

        private Func<Vector2, BOOSTER_FX_TYPE, bool> isAnimationInMiddle;
        private Func<BOOSTER_FX_TYPE, Vector2, Vector2> playAnimation;
        private Vector2 targetPosition;
        private Vector2 effectPosition;
        private float startTime;
        private bool isDone;

        public DestroyObjectBooster(Func<Vector2, BOOSTER_FX_TYPE, bool> isAnimationInMiddle, Func<BOOSTER_FX_TYPE, Vector2, Vector2> playAnimation, Vector2 targetPosition)
        {
            this.isAnimationInMiddle = isAnimationInMiddle;
            this.playAnimation = playAnimation;
            this.targetPosition = targetPosition;
        }

        public override void Activate()
        {
            startTime = Time.time;
            effectPosition = playAnimation(BOOSTER_FX_TYPE.DESTROY_OBJECT, targetPosition);
            // (-1, -1): the tile was empty and no effect plays.
            isDone = effectPosition == new Vector2(-1, -1);
        }

        public override bool Update()
        {
            if (!isDone && (isAnimationInMiddle(effectPosition, BOOSTER_FX_TYPE.DESTROY_OBJECT) || Time.time - startTime > MAX_WAIT_TIME))
                isDone = true;
            return !isDone;
        }
    }
}
