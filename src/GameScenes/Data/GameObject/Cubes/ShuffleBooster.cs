/*
 * Runs the shuffle booster as a step machine that Update advances once a frame, returning true
 * until it reaches Done. Activate starts the warp-out coroutine, which only sets a flag when its
 * effect chain ends. Update then waits for that flag and for no warp-out effect to remain listed,
 * shuffles its own copy of the cubes, and hands them to playWarpIn one ring a frame; each call
 * returns the cubes still unplaced. Once no warp-in effect remains, external data is cleared and
 * the step becomes Done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameScenes.Data.Board.Interface;
using UnityEngine;

namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// Shuffles the board: every movable cube warps out, then the same cubes, in a new random
    /// order, warp back in ring by ring around the tapped tile. The board removes and spawns the
    /// cubes as each effect reaches its middle.
    /// </summary>
    public class ShuffleBooster : BoosterFlow
    {
        private enum Step
        {
            WarpOut,
            WarpIn,
            WaitWarpIn,
            Done
        }

        // Rings beyond this hold no tile of any board.
        private const int MAX_RADIUS = 16;

        private Func<int> getTotalMoveableCube;
        private Action clearExternalData;
        private Vector2 targetPosition;
        private Func<BOOSTER_FX_TYPE, IEnumerator> playWarpOut;
        private List<CubeType> cubeList;
        private Func<BOOSTER_FX_TYPE, Vector2, List<CubeType>, int, List<CubeType>> playWarpIn;
        private Action bindWarpInCallBack;
        private Func<BOOSTER_FX_TYPE, bool> isFxStillInPlayList;
        private MonoBehaviour owner;

        private Step step;
        private bool isWarpOutPlayed;
        private int radius;

        public ShuffleBooster(Func<int> getTotalMoveableCube, Action clearExternalData, Vector2 targetPosition,
            Func<BOOSTER_FX_TYPE, IEnumerator> playWarpOut, List<CubeType> cubeList,
            Func<BOOSTER_FX_TYPE, Vector2, List<CubeType>, int, List<CubeType>> playWarpIn,
            Action bindWarpInCallBack, Func<BOOSTER_FX_TYPE, bool> isFxStillInPlayList, MonoBehaviour owner)
        {
            this.getTotalMoveableCube = getTotalMoveableCube;
            this.clearExternalData = clearExternalData;
            this.targetPosition = targetPosition;
            this.playWarpOut = playWarpOut;
            // Copied, so the in-place shuffle and the shrinking remainder never touch the caller's
            // list.
            this.cubeList = new List<CubeType>(cubeList);
            this.playWarpIn = playWarpIn;
            this.bindWarpInCallBack = bindWarpInCallBack;
            this.isFxStillInPlayList = isFxStillInPlayList;
            this.owner = owner;
        }

        public override void Activate()
        {
            // Resetting both fields lets a second Activate restart the flow from warp-out.
            step = Step.WarpOut;
            isWarpOutPlayed = false;
            owner.StartCoroutine(warpOut());
        }

        public override bool Update()
        {
            switch (step)
            {
                case Step.WarpOut:
                    if (isWarpOutPlayed && !isFxStillInPlayList(BOOSTER_FX_TYPE.SHUFFLE_WARPOUT))
                    {
                        shuffle(cubeList);
                        // Runs before the first playWarpIn call, so the callback is in place
                        // before any ring is played.
                        bindWarpInCallBack();
                        radius = 0;
                        step = Step.WarpIn;
                    }
                    break;
                case Step.WarpIn:
                    // One ring a frame, so the cubes land from the tapped tile outward.
                    cubeList = playWarpIn(BOOSTER_FX_TYPE.SHUFFLE_WARPIN, targetPosition, cubeList, radius);
                    radius++;
                    // Ring 0 is the tapped tile; after ring 16 radius becomes 17, so there are at
                    // most 17 calls even if cubes remain in the list.
                    if (cubeList.Count == 0 || radius > MAX_RADIUS)
                        step = Step.WaitWarpIn;
                    break;
                case Step.WaitWarpIn:
                    // Runs every frame in this step, even if the last ring placed nothing.
                    if (!isFxStillInPlayList(BOOSTER_FX_TYPE.SHUFFLE_WARPIN))
                    {
                        clearExternalData();
                        Debug.Log("ShuffleBooster: " + getTotalMoveableCube() + " movable cubes after the shuffle");
                        step = Step.Done;
                    }
                    break;
            }
            // Done is the only step that reports the booster as finished.
            return step != Step.Done;
        }

        private IEnumerator warpOut()
        {
            yield return owner.StartCoroutine(playWarpOut(BOOSTER_FX_TYPE.SHUFFLE_WARPOUT));
            isWarpOutPlayed = true;
        }

        private static void shuffle(List<CubeType> cubes)
        {
            // A Fisher–Yates shuffle: the integer Range excludes its max, so j runs 0..i. With 3
            // cubes, i=2 swaps with any of 0..2, then i=1 with 0..1. A list of 0 or 1 cube is left
            // as is.
            for (int i = cubes.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                CubeType swap = cubes[i];
                cubes[i] = cubes[j];
                cubes[j] = swap;
            }
        }
    }
}
