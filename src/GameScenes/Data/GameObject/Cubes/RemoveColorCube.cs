using System;
using System.Collections;
using System.Collections.Generic;
using GameScenes.Data.Board.Interface;
using UnityEngine;

namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// Clears every cube of the tapped cube's colour: an effect plays on each in turn and the board
    /// removes each cube as its effect reaches the middle. Done once no cube of the colour is left,
    /// or shortly after the last effect started.
    /// </summary>
    public class RemoveColorCube : BoosterFlow
    {
        private const float MAX_WAIT_TIME = 1f;

        private Action clearExternalData;
        private Func<CubeType, List<Vector2>> getPositionsOfCubeType;
        private Func<BOOSTER_FX_TYPE, Vector2, IEnumerator> playAnimation;
        private Vector2 targetPosition;
        private CubeType cubeType;
        private MonoBehaviour owner;

        private bool isAnimationPlayed;
        private float playedTime;
        private bool isDone;

        public RemoveColorCube(Action clearExternalData, Func<CubeType, List<Vector2>> getPositionsOfCubeType,
            Func<BOOSTER_FX_TYPE, Vector2, IEnumerator> playAnimation, Vector2 targetPosition, CubeType cubeType, MonoBehaviour owner)
        {
            this.clearExternalData = clearExternalData;
            this.getPositionsOfCubeType = getPositionsOfCubeType;
            this.playAnimation = playAnimation;
            this.targetPosition = targetPosition;
            this.cubeType = cubeType;
            this.owner = owner;
        }

        public override void Activate()
        {
            isAnimationPlayed = false;
            isDone = false;
            owner.StartCoroutine(play());
        }

        public override bool Update()
        {
            if (isDone)
                return false;
            if (isAnimationPlayed && (getPositionsOfCubeType(cubeType).Count == 0 || Time.time - playedTime > MAX_WAIT_TIME))
            {
                clearExternalData();
                isDone = true;
            }
            return !isDone;
        }

        private IEnumerator play()
        {
            yield return owner.StartCoroutine(playAnimation(BOOSTER_FX_TYPE.REMOVE_COLOR_CUBE, targetPosition));
            playedTime = Time.time;
            isAnimationPlayed = true;
        }
    }
}
