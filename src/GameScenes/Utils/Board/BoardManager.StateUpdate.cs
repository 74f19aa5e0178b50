/*
 * Runs the board's per-frame game flow: UpdateData advances timers, steps the state machine and
 * reports whether the board is settled. Each callback returns the next state, moving between
 * WaitForUserInput, ProcessInput, ResolveBooster, ResolveCombination and RefillBoard. HitTest
 * takes touches only in ResolveCombination or WaitForUserInput. It sets isReceivingInput, which
 * both of those callbacks check to enter ProcessInput; it also builds PathList under the level's
 * move limitation. Ghost possession moves between cubes through the shared justPossessed and
 * ghostTargets lists, and bomb sequences get blast-radius tiles computed against the pending
 * combine list.
 */
using GameFlow;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameScenes.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        // Ghost AI
        private void UpdateGhosts()
        {
            // justPossessed is reset once per pass so that a cube a ghost moved onto earlier in
            // this pass is skipped when the row scan reaches it; otherwise one ghost could hop
            // several times in one update.
            justPossessed.Clear();
            // for each cube except the newly possessed cubes
            foreach (var tile in gameBoard.AllTilesByRow())
            {
                if (justPossessed.Contains(tile))
                    continue;
                var tileData = tile.UserData;
                var cubeData = tileData.GetCubeData(TileLayer.Mid);
                // Only a possessed normal cube carries a ghost; empty tiles and special cube types
                // are passed over.
                if (cubeData == null || !CubeManager.IsNormalCube(cubeData.Type) || (cubeData.Status != GenericCube.CubeStatus.Possessed))
                    continue;
                // find target having objective cube in priority
                var target = FindNewTargetForGhost(true);
                // The target search runs while this cube is still Possessed, so the cube can never
                // be picked as its own target. With no objective cube free, any other eligible
                // cube is tried.
                if (target == null)
                {
                    target = FindNewTargetForGhost(false);
                }
                if (target == null)
                    continue;
                // possess new target, unpossess this tile
                cubeData.SetStatus(GenericCube.CubeStatus.Normal);
                var targetCube = target.UserData.GetCubeData(TileLayer.Mid);
                targetCube.SetStatus(GenericCube.CubeStatus.Possessed);
                // Recording the target keeps both the later row scan and later target searches
                // from touching it, so the number of possessed cubes stays the same across a pass.
                justPossessed.Add(target);
                // SFX
                SpawnGhostsFx(cubeData, targetCube);
            }
        }
        /// <summary>
        /// Collects every normal, non-time-bomb cube that is neither possessed nor just possessed,
        /// optionally only objective types, and returns one at random or null when there is none.
        /// </summary>
        private GameTile<GenericBoardTileData> FindNewTargetForGhost(bool findObjectiveCubesOnly)
        {
            ghostTargets.Clear();
            // randomly pick a non-special and not possessed tile
            foreach (var tile in gameBoard.AllTilesByRow())
            {
                if (justPossessed.Contains(tile))
                    continue;
                var tileData = tile.UserData;
                var cubeData = tileData.GetCubeData(TileLayer.Mid);
                if (cubeData == null || !CubeManager.IsNormalCube(cubeData.Type) || CubeManager.IsTimeBomb(cubeData.Type))
                    continue;
                if (cubeData.Status == GenericCube.CubeStatus.Possessed)
                    continue;
                if (findObjectiveCubesOnly && !IsTargetType(cubeData.Type))
                    continue;
                ghostTargets.Add(tile);
            }
            if (ghostTargets.Count < 1)
                return null;
            // The integer overload of Random.Range excludes its maximum, so with 4 candidates it
            // yields an index from 0 to 3 with equal chance.
            return ghostTargets[UnityEngine.Random.Range(0, ghostTargets.Count)];
        }

        #region -- UpdateData() --
        /// <summary>
        /// Idle-state step. The checks run in a fixed order, and the first one that applies chooses
        /// the next state: a trap wall toggle, a boss attack, a triggered booster, a cleared
        /// objective, then held input.
        /// </summary>
        private GameFlow.State updateWaitForUserInputCallback()
        {
            // The flag is consumed here, so one toggle causes exactly one extra ResolveCombination
            // pass.
            if (justToggleTrapWalls)
            {
                justToggleTrapWalls = false;
                return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
            }

            // The combo total from the last resolve is reported and zeroed before the boss check.
            // The reset therefore happens even while the boss keeps the board waiting.
            if (overAllCombo > 0)
            {
                Debug.Log("Total Combo: " + overAllCombo);
                if (!TutorialManager.inst.IsOn())
                {
                    SFXManager.inst.PlayTotalCombinationFX(overAllCombo);
                }
                overAllCombo = 0;
                ComboManager.ResetStreakCount();
            }

            // While the boss attacks, the fall timers, idle animations, booster, objective and
            // input checks below are all skipped until a later frame.
            if (boss != null && boss.IsBossAttacking())
            {
                return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
            }

            // These fall counters get fixed values each time the idle state gets past the boss
            // check; ResolveCombination advances them again once the objective is cleared.
            timeSinceLastCubeFell = 5f;
            framesSinceLastCubeFell = 100;
            foreach (var tile in gameBoard.AllTilesByRow())
            {
                GenericBoardTileData tileData = tile.UserData;
                if (!(tileData is NormalBoardTile))
                    continue;
                updateCubeIdleTransition(tileData);
            }

            if (IsBoosterTriggered())
            {
                return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
            }

            if (ObjectiveCleared())
            {
                return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
            }

            // Only reached when no booster or cleared objective took over. It gets the time since
            // the last path change, which CheckMovementLimitation resets to 0.
            TriggerCallToAction(_currentTimeCount);

            // isReceivingInput is set by HitTest, so a touch that hits the board moves the flow
            // into ProcessInput on the next update.
            if (isReceivingInput)
            {
                return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
            }

            return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
        }

        /// <summary>
        /// Stays in ProcessInput until the drag is released and canCheckForCombination allows it.
        /// The tile black masks are then cleared before the board resolves.
        /// </summary>
        private GameFlow.State updateProcessInputCallback()
        {
            if (!isReceivingInput && canCheckForCombination())
            {
                ClearTileBlackMasks();
                return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
            }
            return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
        }

        /// <summary>
        /// Runs once on entering ResolveBooster. It relies on currentBooster having been set before
        /// the state is entered.
        /// </summary>
        private void transitionToResolveBoosterCallback(GameFlow.State fromState)
        {
            currentBooster.Activate();
        }

        /// <summary>
        /// The booster's Update returns true while it is still running, which keeps the flow in
        /// ResolveBooster. When it returns false, the booster state is torn down and the board goes
        /// on to resolve the result.
        /// </summary>
        private GameFlow.State updateResolveBoosterCallback()
        {
            if (currentBooster.Update())
            {
                return gameFlow.GetState(Match3Flow.GameState.ResolveBooster);
            }

            // currentBooster is cleared here. A later entry into ResolveBooster therefore needs a
            // new booster to be assigned first.
            currentBooster = null;
            isBoosterTrigger = false;
            BoosterManager.inst.EnableAllBooster();

            // After the no-time-limit booster, touch input is turned back on, its icon is hidden
            // and any pending auto path is discarded.
            if (isNoTimeLimitBoosterUsed)
            {
                EnableRecieveTouchInput = true;
                GUIManager.inst.ForceHideBoosterIcon();
                _newAutoPathLine.Clear();
            }

            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        private void triggerSelectedBoosterCallBack(BoosterStatus selectedBooster)
        {
            Debug.Log("TriggerSelectedBoosterCallBack Type: " + selectedBooster.BoosterType);
            switch (selectedBooster.BoosterType)
            {
                case BoosterTypeDef.NoTimeLimitation:

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clears the trigger flag on deselection. The freeze time bar is hidden only when the
        /// no-time-limit booster has not been used.
        /// </summary>
        private void triggerDeSelectedBoosterCallBack()
        {
            Debug.Log("DeSelectedBoosterCallBack Type");
            if (!isNoTimeLimitBoosterUsed)
            {
                GUIManager.inst.ShowFreezeTimeBar(false);
            }

            isBoosterTrigger = false;
        }

        /// <summary>
        /// Main resolve step, which may run for many frames. It handles combines, messages, bombs
        /// and walls, then counts matches. Nothing refills while matches, a path-line delay or
        /// flying cubes remain. Refill happens only when no matches are found, and the flow returns
        /// to waiting only once nothing moved and the objective is still open.
        /// </summary>
        private GameFlow.State updateResolveCombinationCallback()
        {
            // A drag taken while the board resolves (HitTest takes touches here) is played as one
            // taken while waiting: nothing falls or clears under its ghost cube until the release.
            if (isReceivingInput)
                return gameFlow.GetState(Match3Flow.GameState.ProcessInput);
            // Evaluated before the drop-control data is reset, and used only to gate the combine
            // check.
            bool isConmbineable = canCheckForCombination();
            DropControlUtil.ResetDataForEachMove();
            DropControlUtil.ResetPositionListOfControlCube();
            //Combine Check
            if (EnableCubeCombine && isConmbineable)
            {
                CheckIsCubeCombineInBoardExist(false);
                if (_combineListForDestroy.Count > 0)
                {
                    // Each combine group found in this step adds one to the combo total that
                    // WaitForUserInput later reports and resets.
                    overAllCombo += _combineListForDestroy.Count;
                    deActivateNoTimeLimitBooster();
                    PlayReadyToCombineAnimation(_combineListForDestroy);
                    ComboManager.InitComboDatas(_bombPatternList, _combineListForDestroy);
                }
            }
            UpdateFlyingCubeList();

            foreach(var tile in gameBoard.AllTilesByRow())
            {
                GenericBoardTileData tileData = tile.UserData;
                if (!(tileData is NormalBoardTile))
                    continue;
                updateCubeMessage((NormalBoardTile)tileData);

                UpdateObjectiveGem(tileData);
            }
            // While a bomb sequence delay is running, neither queued bombs are processed nor new
            // bomb data is generated. Queued sequences are handled before any new one is built.
            if (!isDelayForBombSequence)
            {
                if(ProcessBombList.Count != 0 )
                {
                    ProcessBombSequence();
                }
                else
                {
                    GenerateBombTileData();
                }
            }

            WallManager.DestroyAllWallInDestroyList(CubeManager.inst.DeSpawnWall);


            // combinationCount is zeroed so the counting callbacks passed to the horizontal and
            // vertical scans start from nothing on this frame.
            combinationCount = 0;
            gameBoard.CalculateHorizontalMatches(
                getCubeTypeCallback,
                boardData.CanHoldCubeInTileCallback,
                boardData.IsEmptyTileCallback,
                boardData.IsCombinableCallback,
                countMatchCallback
                );
            gameBoard.CalculateVerticalMatches(
                getCubeTypeCallback,
                boardData.CanHoldCubeInTileCallback,
                boardData.IsEmptyTileCallback,
                boardData.IsCombinableCallback,
                countMatchCallback
                );
            // Any match found, a running path-line delay or a cube still flying keeps the flow
            // here. Filling and falling wait until the board has no pending clears.
            if (combinationCount > 0 || isDelayAfterDestroyPathLine || flyingCubeList.Count > 0)
            {
                return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
            }

            // cubeSpawnCount is zeroed for this fill, which is passed countCubeSpawnCallback;
            // RefillBoard fills again with spawnNewCubesCallback.
            cubeSpawnCount = 0;
            gameBoard.FillBoardWithNewCubes(
                countCubeSpawnCallback,
                boardData.CanHoldCubeInTileCallback,
                boardData.IsEmptyTileCallback,
                boardData.IsBlockedTileCallback,
                boardData.IsPassThroughTileCallback,
                getTileFeatureCallback);
            int fellCount = gameBoard.CalculateCubesFall(
                boardData.IsBlockedTileCallback,
                boardData.IsMovableTileCallback,
                boardData.IsEmptyTileCallback,
                boardData.IsPassThroughTileCallback,
                countMoveTileCallback,
                getTileFeatureCallback);
            // Sliding is tried only when no cube fell straight down this frame.
            if (fellCount == 0)
            {
                fellCount = gameBoard.CalculateCubesSlide(
                    boardData.IsBlockedTileCallback,
                    boardData.IsMovableTileCallback,
                    boardData.IsEmptyTileCallback,
                    boardData.IsPassThroughTileCallback,
                    countMoveTileCallback,
                    getTileFeatureCallback
                    );
            }
            // A leftover combine list also sends the flow to RefillBoard, even when nothing
            // matched, spawned or moved.
            if (combinationCount != 0 || cubeSpawnCount != 0 || fellCount != 0 || _combineListForDestroy.Count != 0)
            {
                return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
            }

            // A settled board with the objective still open hands control back to the player.
            if (!ObjectiveCleared())
            {
                return gameFlow.GetState(Match3Flow.GameState.WaitForUserInput);
            }
            // With the objective cleared and the board settled, the flow stays here every frame:
            // bonus time is flagged and the fall counters advance.
            GameSceneManager.inst.IsTriggerBonusTime = true;
            timeSinceLastCubeFell += Time.deltaTime;
            framesSinceLastCubeFell++;

            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        /// <summary>
        /// Animates falls, flying cubes and drops, optionally spawns cubes, and refreshes portal
        /// and visibility state per normal tile. It returns to ResolveCombination only once no cube
        /// is moving and no bomb or fall wait is pending.
        /// </summary>
        private GameFlow.State updateRefillBoardCallback()
        {
            UpdateCubeFall();
            UpdateFlyingCubeList();
            CheckCubeAnimDrop();
            DropControlUtil.ResetPositionListOfControlCube();
            if (canSpawnNewCubes())
            {
                gameBoard.FillBoardWithNewCubes(
                    spawnNewCubesCallback,
                    boardData.CanHoldCubeInTileCallback,
                    boardData.IsEmptyTileCallback,
                    boardData.IsBlockedTileCallback,
                    boardData.IsPassThroughTileCallback,
                    getTileFeatureCallback
                    );
            }

            foreach (var tile in gameBoard.AllTilesByRow())
            {
                GenericBoardTileData tileData = tile.UserData;
                if (!(tileData is NormalBoardTile))
                    continue;
                updatePortalMessage(tileData);
                updateCubeVisibility(tile);
            }

            if (CheckAllCubeIsMoving() || isDelayForBombSequence || IsWaitingForCubeFall())
            {
                return gameFlow.GetState(Match3Flow.GameState.RefillBoard);
            }

            return gameFlow.GetState(Match3Flow.GameState.ResolveCombination);
        }

        /// <summary>
        /// Per-frame entry point. It returns true before the cubes are initialised. Otherwise it
        /// returns false while combinations can't be checked or a booster is resolving, and true
        /// only when the bomb queue is empty.
        /// </summary>
        public bool UpdateData()
        {
            if (!isInitCube)
                return true;
            _currentTimeCount += Time.deltaTime;
            updateAnimationTransitionInfo();
            // Runs the current state's callback. Column scan and portal data are refreshed after
            // it, so they see this frame's state change.
            gameFlow.Update();
            ScanBoardColumn();
            updatePortalData();
            bool isBoardMoving = CheckAllCubeIsMoving();

            // The time-attack countdown stops once GameConstraint is not above 0 and never runs in
            // a tutorial. HitTest also refuses touches when GameConstraint is not above 0.
            if (!TutorialManager.inst.IsOn() && GameSceneManager.inst.CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack && GameConstraint > 0f)
            {
                GameConstraint -= Time.deltaTime;
                TimeSpent += Time.deltaTime;
                // Remaining time as a percentage of objConfig; for example 45 seconds left of 60
                // gives 100 * 45 / 60 = 75.
                float percent = 100 * GameConstraint / GameSceneManager.inst.CurrentLevelData.objConfig;
                GUIManager.inst.PlayHourGlassBehaviorWithRemainTime(percent);
            }

            UpdateTimeLimitationCount();

            if (GameSceneManager.inst.CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack)
            {
                GUIManager.inst.SwitchIceBlender = true;
            }
            ProcessBoardManagerMessage();

            // ResolveBooster counts as busy even if combinations could otherwise be checked.
            if (!canCheckForCombination() || gameFlow.CurrentState.Id == (int)Match3Flow.GameState.ResolveBooster)
            {
                return false;
            }

            return (ProcessBombList.Count == 0);
        }

        #endregion

        /// <summary>
        /// Advances the per-move timer on TimeLimitation levels outside tutorials while counting is
        /// enabled. When the timer reaches currentMoveLimitation, the drag is released and further
        /// input is forced off.
        /// </summary>
        public void UpdateTimeLimitationCount()
        {
            bool isBoardMoving = CheckAllCubeIsMoving();
            // The timer only runs while something is in motion: a bomb, path-line or beach-ball
            // delay, a moving board, or a non-empty path. A fully idle board pauses it.
            if (GameSceneManager.inst.OnTutorial ||
                GameSceneManager.inst.CurrentLevelData.moveLimitation != TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation || !EnableCountTimeForTimeLimitation ||
                (!isDelayForBombSequence && !isDelayAfterDestroyPathLine && !isDelayBeachBallDrop && !isBoardMoving && PathList.Count <= 0)
            )
                return;

            // The count is clamped so it never passes the limit; with a limit of 3, a count of
            // 2.98 and a frame of 0.05 it becomes exactly 3.
            if (TimeLimitationCount + Time.deltaTime >= currentMoveLimitation)
            {
                TimeLimitationCount = currentMoveLimitation;
            }
            else
            {
                TimeLimitationCount += Time.deltaTime;
            }

            // Counting is disabled here, so the timeout actions run once per limited move and not
            // every frame after it.
            if (TimeLimitationCount >= currentMoveLimitation)
            {
                ReleaseDragMouse(true);

                EnableCountTimeForTimeLimitation = false;

                EnableForceReleaseInput = true;
                GUIManager.inst.PlayGuageTimeout();
            }
        }

        /// <summary>
        /// Adds a touched tile to the drag path according to the level's limitation type and swaps
        /// the held cube into it. It also resets the idle time and goal reminders. If
        /// GameSceneManager.inst is null, or the type is none of the three below, it does nothing
        /// more, and for those other types the resets still happen.
        /// </summary>
        private void CheckMovementLimitation(GenericBoardTileData tile)
        {
            if (GameSceneManager.inst == null)
                return;

            _currentTimeCount = 0;
            GoalRemindingUtil.ResetShowGoalRemindingTypeCount();
            switch (GameSceneManager.inst.CurrentLevelData.moveLimitation)
            {
                case TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation:
                    // For a new tile, the limit is compared with the path length before adding.
                    // With currentMoveLimitation 3, tiles are added at lengths 0 to 3, so the path
                    // can hold 4 entries.
                    if (!PathList.Contains(tile))
                    {
                        if (currentMoveLimitation >= PathList.Count)
                        {
                            PathList.Add(tile);
                            SwapDragTile(_currentHoldTileData, tile);
                            RenderMovementRange(tile);
                        }
                    }
                    else if (_previousSwaptileData != null && _previousSwaptileData == tile)
                    {
                        // Re-entering the previous swap tile calls SwapDragTile with false and
                        // adds nothing to the path.
                        SwapDragTile(_currentHoldTileData, tile, false);
                        RenderMovementRange(tile);
                    }
                    else if (currentMoveLimitation >= PathList.Count)
                    {
                        PathList.Add(tile);
                        SwapDragTile(_currentHoldTileData, tile);
                        RenderMovementRange(tile);
                    }
                    EnableRecieveTouchInput = true;
                    lastPathtilePosition = tile.PositionInBoard;
                    break;
                // Time-limited paths have no length cap; the move timer handles the limit instead.
                case TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation:
                    if (!PathList.Contains(tile))
                    {
                        // The timer starts with the second tile, once the path already has one,
                        // and never when the limit is -1.
                        if (PathList.Count > 0 && currentMoveLimitation != -1)
                            EnableCountTimeForTimeLimitation = true;
                        PathList.Add(tile);
                        startSpinningHourGlass();
                        SwapDragTile(_currentHoldTileData, tile);
                        RenderTimeRange(tile);
                    }
                    else if (_previousSwaptileData != null && _previousSwaptileData == tile)
                    {
                        SwapDragTile(_currentHoldTileData, tile, false);
                        RenderTimeRange(tile);
                    }
                    else
                    {
                        PathList.Add(tile);
                        startSpinningHourGlass();
                        SwapDragTile(_currentHoldTileData, tile);
                        RenderTimeRange(tile);
                    }
                    EnableRecieveTouchInput = true;
                    lastPathtilePosition = tile.PositionInBoard;
                    break;
                case TALRORALevelData.LIMITATION_CONSTRAINT.AreaLimitation:
                    // The allowed area is redrawn on every touch, before checking whether the tile
                    // may join the path.
                    RenderAreaRange(tile);
                    if (!PathList.Contains(tile))
                    {
                        // A tile outside the available move list is still redrawn but never added,
                        // and nothing is added when CurrentMoveRange is null.
                        if (CurrentMoveRange != null && CurrentMoveRange.IsTileExistinAvaliableMoveList(tile))
                        {
                            PathList.Add(tile);
                            SwapDragTile(_currentHoldTileData, tile);
                        }
                    }
                    else if (_previousSwaptileData != null && _previousSwaptileData == tile)
                    {
                        SwapDragTile(_currentHoldTileData, tile, false);
                    }
                    else if (CurrentMoveRange != null && CurrentMoveRange.IsTileExistinAvaliableMoveList(tile))
                    {
                        PathList.Add(tile);
                        SwapDragTile(_currentHoldTileData, tile);
                    }
                    EnableRecieveTouchInput = true;
                    lastPathtilePosition = tile.PositionInBoard;
                    break;
            }
        }

        public Match3Flow.GameState GetCurrentGameState()
        {
            return (Match3Flow.GameState)gameFlow.CurrentState.Id;
        }

        /// <summary>
        /// Handles one touch ray and returns true when the ray hit any tile other than the held
        /// one, or when a booster was applied. Touches count only in ResolveCombination or
        /// WaitForUserInput with time left, touch input enabled, no forced release and no time bomb
        /// exploding.
        /// </summary>
        public bool HitTest(Vector2 touch, Ray ray)
        {
            bool isTouchValid = false;
            bool isBlock = false;
            bool canAcceptInput = (gameFlow.CurrentState.Id == (int)Match3Flow.GameState.ResolveCombination || gameFlow.CurrentState.Id == (int)Match3Flow.GameState.WaitForUserInput);
            if (boardData != null && GameConstraint > 0 && EnableRecieveTouchInput && !EnableForceReleaseInput && canAcceptInput && !IsTimeBombExploding())
            {
                // Setting this flag is what moves WaitForUserInput and ResolveCombination into
                // ProcessInput, so a drag during resolution pauses the board.
                isReceivingInput = true;
                RenderHoldingCube(touch, ray);

                foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
                {
                    GenericBoardTileData bTileData = tile.UserData;
                    if (bTileData.TileSceneObject != null)
                    {
                        Bounds bound = bTileData.TileSceneObject.GetComponent<Collider>().bounds;
                        // Hits are tested against each tile collider's bounding box. Several tiles
                        // can react to one ray, and the held tile is ignored.
                        if (bound.IntersectRay(ray) && _currentHoldTileData != bTileData)
                        {
                            isTouchValid = true;
                            // A booster applied to the touched tile ends the hit test at once. If
                            // a booster is triggered but not applied there, the touch is rejected.
                            if (activateBoosterToBoard(bTileData.PositionInBoard))
                            {
                                return true;
                            }
                            else if (isBoosterTrigger)
                            {
                                return false;
                            }

                            if (isRemoveingCubeBooster || isSwapingCubeBooster || isDestroyObstacleBooster || isShuffleBoardBooster)
                            {
                                ResetPathTileList();
                            }

                            // The tutorial can block this tile; a blocked tile still takes part in
                            // the auto-path branch below but is never added through
                            // CheckMovementLimitation.
                            if (!TutorialManager.inst.IsInputValid("Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay", bTileData.TileName))
                            {
                                isBlock = true;
                            }

                            // The obstacle booster collects target tiles into PathList instead of
                            // building a drag path.
                            if (!PathList.Contains(bTileData) && isDestroyObstacleBooster)
                            {
                                GenericCube cubeDataMid = bTileData.GetCubeData(TileLayer.Mid);
                                GenericCube cubeDataTop = bTileData.GetCubeData(TileLayer.Top);

                                if (cubeDataMid != null || cubeDataTop != null)
                                {
                                    // For the obstacle booster, a Mid cube from StandardBlocker0 to
                                    // StandardBlocker5, or any Top cube, is added as a target.
                                    if ((cubeDataMid != null && cubeDataMid.Type >= CubeType.StandardBlocker0 && cubeDataMid.Type <= CubeType.StandardBlocker5) || cubeDataTop != null)
                                    {
                                        PathList.Add(bTileData);
                                        lastPathtilePosition = bTileData.PositionInBoard;
                                    }
                                }
                            }
                            else if (CheckAddTileDataToTilePath(bTileData) && !isBlock && !isBoosterTrigger)
                            {
                                // The branches below run only when this tile can't be added
                                // directly.
                                CheckMovementLimitation(bTileData);
                            }
                            else if (PathList.Count > 0)
                            {
                                // Only the last path tile or a tile outside the path can start the
                                // auto path; it must hold a Mid cube.
                                if (lastPathtilePosition == bTileData.PositionInBoard || (!PathList.Contains(bTileData)))
                                {
                                    if (bTileData.HasCubeData() && bTileData.GetCubeData(TileLayer.Mid) != null)
                                    {
                                        // The first qualifying touch only computes the auto path;
                                        // a later one, once the path exists, runs it and turns
                                        // touch input off.
                                        if (_newAutoPathLine.Count == 0)
                                        {
                                            _newAutoPathLine = PathFindingUtil.GetCalculateNewPath(PathList, bTileData, boardData);
                                        }
                                        else
                                        {

                                            if (GameSceneManager.inst.CurrentLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation && currentMoveLimitation != -1)
                                            {
                                                EnableCountTimeForTimeLimitation = true;
                                            }
                                            EnableRecieveTouchInput = false;
                                            ProcessAutoPath();
                                            startSpinningHourGlass();

                                        }
                                    }

                                }
                            }

                            // The connection line is drawn only outside the four booster modes and
                            // only when the move limitation's underlying value is 0.
                            if (!isRemoveingCubeBooster && !isSwapingCubeBooster && !isDestroyObstacleBooster && !isShuffleBoardBooster && GameSceneManager.inst != null && (int)(GameSceneManager.inst.CurrentLevelData.moveLimitation) == 0)
                            {
                                DrawConnectionLine();
                            }

                            //Rotate Surround Cube
                            SetDirectionForSurroundCube(touch, bTileData.PositionInBoard);
                        }
                    }
                }
                // Every accepted touch with a non-empty path also uses the two-step auto path,
                // here built from the touch position instead of a tile.
                if (PathList.Count > 0)
                {
                    if (_newAutoPathLine.Count == 0)
                    {
                        _newAutoPathLine = PathFindingUtil.GetCalculateNewPathFromInput(PathList, touch, boardData);
                    }
                    else
                    {
                        if (GameSceneManager.inst.CurrentLevelData.moveLimitation == TALRORALevelData.LIMITATION_CONSTRAINT.TimeLimitation && currentMoveLimitation != -1)
                        {
                            EnableCountTimeForTimeLimitation = true;
                        }
                        EnableRecieveTouchInput = false;
                        ProcessAutoPath();
                        startSpinningHourGlass();
                    }
                }
            }
            return isTouchValid;
        }

        /// <summary>
        /// Once the finger has moved more than the cube's pickup threshold from where it was picked
        /// up, the held cube follows the touch inside a box around its tile. The combination
        /// indicator is refreshed even when nothing is held.
        /// </summary>
        public void RenderHoldingCube(Vector2 touch, Ray ray, bool isHolding = true)
        {
            if (_currentHoldCubeData != null && EnableRecieveTouchInput)
            {
                if (_origianlCubePickupPoint != null)
                {
                    float distance = MathUtils.DistanceVector2d(_origianlCubePickupPoint.Value, touch);
                    CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[_currentHoldCubeData.Type];
                    // The cube switches to Pick from idle or either select transition, and a
                    // moving cube switches to Hold. Both happen only past the threshold.
                    if (cubeConfig != null && distance > cubeConfig.ThresholdOffsetForPickup)
                    {
                        if (_currentHoldCubeData.IsInIdleState() ||
                            _currentHoldCubeData.LastTriggeredAnimationTransition == "select-idle" ||
                            _currentHoldCubeData.LastTriggeredAnimationTransition == "idle-select")
                        {
                            _currentHoldCubeData.SetGameobjectMainState(ObjectState.Pick, this);
                        }
                        if (_currentHoldCubeData.MainState == ObjectState.Move)
                        {
                            _currentHoldCubeData.SetGameobjectMainState(ObjectState.Hold,this);
                        }



                        // The box is centred half a tile below the tile's position and is one tile
                        // wide and one tile high. With a tile width of 1, the cube's x stays
                        // within 0.5 of the tile centre.
                        Vector2 tileCenter = _currentHoldTileData.TileSceneObject.position;
                        tileCenter.y -= AbstractGameObject.TILE_HEIGHT / 2;
                        Vector2 positionInWorld = new Vector2(touch.x, touch.y - AbstractGameObject.TILE_HEIGHT / 2);
                        Vector2 boxBound = new Vector2(AbstractGameObject.TILE_WIDTH / 2, AbstractGameObject.TILE_HEIGHT / 2);
                        float minY = tileCenter.y - boxBound.y;
                        float maxY = tileCenter.y + boxBound.y;
                        positionInWorld.x = Mathf.Clamp(positionInWorld.x, tileCenter.x - boxBound.x, tileCenter.x + boxBound.x);
                        positionInWorld.y = Mathf.Clamp(positionInWorld.y, minY, maxY);
                        _currentHoldCubeData.SceneObject.position = positionInWorld;
                        SpriteRenderer sr = _currentHoldCubeData.SceneObject.FindChild("Anim").FindChild("Sprite").GetComponent<SpriteRenderer>();
                        Color tmpColor = sr.color;
                        // The dragged cube is drawn at 0.9 alpha.
                        tmpColor.a = 0.9f;
                        sr.color = tmpColor;
                        fingerIndicator.SetPosition(touch);
                    }
                }
            }
            ShowCombinationIndicator();
        }

        /// <summary>
        /// Turns the held cube and the normal cubes around the touched tile left or right to face
        /// the drag.
        /// </summary>
        public void SetDirectionForSurroundCube(Vector2 touch, Vector2 positionInBoard)
        {
            if (_currentHoldTileData != null && _currentHoldCubeData != null)
            {
                if (PathList.Count > 0)
                {
                    // The held cube faces Right when the touch is at or right of the last path
                    // tile's scene x, otherwise Left.
                    GenericBoardTileData prevTile = PathList[PathList.Count - 1];
                    if (touch.x >= prevTile.PositionInScene.x)
                    {
                        _currentHoldCubeData.SetObjectDirection(BaseCube.ObjectDirection.Right,this);
                    }
                    else
                    {
                        _currentHoldCubeData.SetObjectDirection(BaseCube.ObjectDirection.Left,this);
                    }
                }
            }

            foreach (GameTile<GenericBoardTileData> tile in gameBoard.AdjacentTiles((int)positionInBoard.x, (int)positionInBoard.y))
            {
                if (tile.UserData is NormalBoardTile)
                {
                    NormalBoardTile tileData = (NormalBoardTile)tile.UserData;
                    GenericCube tileCube = tileData.GetCubeData(TileLayer.Mid);
                    if (tileCube != null)
                    {
                        if (CubeManager.IsNormalCube(tileCube.Type))
                        {
                            float tileCenterx = tileData.TileSceneObject.position.x;
                            float tileCentery = tileData.PositionInScene.y - GenericBoardTileData.TILE_HEIGHT / 2;
                            BaseCube.ObjectDirection direction;
                            // Neighbours in another row face the touch's x. Neighbours in the same
                            // row face the touched tile: a neighbour to its right faces Left.
                            if (tileData.PositionInBoard.y != positionInBoard.y)
                            {
                                direction = (touch.x >= tileCenterx) ? BaseCube.ObjectDirection.Right : BaseCube.ObjectDirection.Left;
                            }
                            else
                            {
                                direction = tileData.PositionInBoard.x > positionInBoard.x ? BaseCube.ObjectDirection.Left : BaseCube.ObjectDirection.Right;
                            }
                            tileCube.SetObjectDirection(direction,this);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the adjacent normal tiles holding a Mid cube where any layer's cube config has
        /// IsDesCombineRd set. Each tile is added at most once because the layer loop breaks on the
        /// first match.
        /// </summary>
        public List<GenericBoardTileData> GetSurroundTileListForCombineRadius(Vector2 positionInBoard)
        {
            List<GenericBoardTileData> tileList = new List<GenericBoardTileData>();
            foreach (GameTile<GenericBoardTileData> tile in gameBoard.AdjacentTiles((int)positionInBoard.x, (int)positionInBoard.y))
            {
                if (tile.UserData is NormalBoardTile)
                {
                    NormalBoardTile tileData = (NormalBoardTile)tile.UserData;
                    if (tileData.GetCubeData(TileLayer.Mid) == null)
                        continue;
                    foreach (TileLayer allTileLayer in allTileLayers)
                    {
                        if (tileData.GetCubeData(allTileLayer) != null)
                        {
                            GenericCube cubeData = tileData.GetCubeData(allTileLayer);
                            // The cube's own Type is reassigned here, not only the key used for
                            // the config lookup.
                            if (cubeData.Type == CubeType.SurroundTileBombChild) {
                                cubeData.Type = CubeType.SurroundTileBomb;
                            }
                            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[cubeData.Type];
                            if (cubeConfig.IsDesCombineRd)
                            {
                                tileList.Add(tileData);
                                break;
                            }
                        }
                    }
                }
            }

            return tileList;
        }


        /// <summary>
        /// Fills each bomb sequence's missing radius lists, kept at the same index as TileList, for
        /// tiles whose Mid cube emits a blast radius. Tiles already in the given combine groups are
        /// left out.
        /// </summary>
        private void GenerateCombineRadiusForProcessBombList(List<CombineCubeData> combineList)
        {
            List<GenericBoardTileData> radiusTileInCombineList = new List<GenericBoardTileData>();
            List<GenericBoardTileData> foundList = new List<GenericBoardTileData>();

            foreach (CombineCubeData comData in combineList)
            {
                radiusTileInCombineList.AddRange(comData.TileList);
            }
            // Remove exits radius tile
            foreach (IBombSequence bombSequence in ProcessBombList)
            {

                for (int i = 0; i < bombSequence.TileList.Count; i++)
                {
                    GenericBoardTileData tile = bombSequence.TileList[i];
                    List<GenericBoardTileData> tileRaduisList = bombSequence.TileRaduisList[i];
                    // Only null entries are filled; a radius list already set, even an empty one,
                    // is kept.
                    if (tileRaduisList != null)
                        continue;
                    if (tile.GetCubeData(TileLayer.Mid) == null)
                        continue;
                    CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.Mid).Type];
                    if (!cubeConfig.IsEmitBlastRd)
                    {
                        continue;
                    }
                    List<GenericBoardTileData> radiusTileList = GetSurroundTileListForCombineRadius(tile.PositionInBoard);

                    List<GenericBoardTileData> tmpRadiusTileList = new List<GenericBoardTileData>();
                    foreach (GenericBoardTileData tmpTile in radiusTileList)
                    {
                        if (radiusTileInCombineList.Exists(t => t == tmpTile) || foundList.Exists(t => t == tmpTile))
                        {
                            continue;
                        }
                        tmpRadiusTileList.Add(tmpTile);
                    }
                    // The filtered list replaces the null entry at the same index, so this tile is
                    // skipped on later calls.
                    bombSequence.TileRaduisList[i] = tmpRadiusTileList;
                }
            }
        }


    }
}
