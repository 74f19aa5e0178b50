/*
 * Handles a single drag gesture on the board and the match and bomb work that follows it. Move
 * ranges are computed from the touched tile and shown by hiding black masks on reachable tiles.
 * SwapDragTile picks up a cube and leaves a ghost copy on the start tile, then walks the held cube
 * forward or back along PathList. ReleaseDragMouse either commits the move or queues a revert of
 * the path. CheckIsCubeCombineInBoardExist turns matches into combine data, bomb patterns and bomb
 * sequences. GenerateBombTileData and ProcessConsequence later read the state that the check
 * leaves in _bombPatternList and TempBombSequencePool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameScenes.Utils.Board.MoveRangeCalculation;
using GameScenes.Utils.TileBombCalculation;
using PathologicalGames;

namespace GameScenes.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Hides the black mask on every tile that has a mask object, whatever boundaries are set.
        /// Tiles with no mask object are skipped.
        /// </summary>
        private void ClearTileBlackMasks()
        {
            foreach (var gameTile in gameBoard.AllTilesByRow())
            {
                Data.Board.GenericBoardTileData tileData = gameTile.UserData;

                if (tileData.TileMaskSceneObject == null)
                {
                    continue;
                }

                tileData.ShowTileBlackMask(false);
            }
        }

        /// <summary>
        /// Only tiles inside the left/right/top/bottom boundaries change here; tiles outside keep
        /// their earlier mask state. A tile is masked when it is absent from the available list, so
        /// the reachable tiles stay lit. Each check is a linear Contains over that list.
        /// </summary>
        private void UpdateTileBlackMasks()
        {
            foreach (var gameTile in gameBoard.AllTilesByRow())
            {
                Data.Board.GenericBoardTileData tileData = gameTile.UserData;

                if (tileData.TileMaskSceneObject == null || gameTile.X < leftBoundary || gameTile.X > rightBoundary || gameTile.Y < topBoundary || gameTile.Y > bottomBoundary)
                {
                    continue;
                }

                // Because the mask shows for every tile missing from the available list, an empty
                // range masks every tile inside the boundaries.
                tileData.ShowTileBlackMask(!CurrentMoveRange.AvaliableMoveTileList.Contains(tileData));
            }
        }

        /// <summary>
        /// A null CurrentMoveRange turns the whole method off. Otherwise the old masks are cleared
        /// and the range is reset to empty before the null-tile check, so passing null removes the
        /// display and leaves an empty range. That empty range is what RenderAreaRange and
        /// RenderTimeRange require before they will draw.
        /// </summary>
        public void RenderMovementRange(Data.Board.GenericBoardTileData tile)
        {
            if (CurrentMoveRange == null)
            {
                return;
            }

            if (CurrentMoveRange.AvaliableMoveTileList.Count > 0)
            {
                ClearTileBlackMasks();
            }

            CurrentMoveRange = new MoveRangeData();

            if (tile == null)
            {
                return;
            }

            CurrentMoveRange = CalculatePathMovementRange(tile);

            // The trimmed range is a new MoveRangeData filled only with the available tiles that
            // GetTrimMoveRange returns. Tiles marked unavailable by the raw calculation are not
            // carried over.
            CurrentMoveRange = TrimPathMovementRange(tile, CurrentMoveRange);

            // The origin tile is added after trimming, so it stays unmasked even when the
            // calculated range is empty.
            CurrentMoveRange.AddTileToAvaliableMoveRange(tile);

            UpdateTileBlackMasks();
        }

        /// <summary>
        /// Draws only when the current range is empty. A range that is already shown is never
        /// overwritten, so callers must clear it first, for example with RenderMovementRange(null).
        /// </summary>
        private void RenderAreaRange(Data.Board.GenericBoardTileData tile)
        {
            if (CurrentMoveRange == null || tile == null || CurrentMoveRange.AvaliableMoveTileList.Count != 0)
            {
                return;
            }

            // Unlike the path range, this uses the full move limit and does no trimming.
            CurrentMoveRange = CalculateAreaMovementRange(tile);

            CurrentMoveRange.AddTileToAvaliableMoveRange(tile);

            UpdateTileBlackMasks();
        }

        /// <summary>
        /// Follows the same empty-range rule as RenderAreaRange. The tile only gates the call and
        /// is added as the origin; the range itself comes from a scan of the whole board.
        /// </summary>
        private void RenderTimeRange(Data.Board.GenericBoardTileData tile)
        {
            if (CurrentMoveRange == null || tile == null || CurrentMoveRange.AvaliableMoveTileList.Count != 0)
            {
                return;
            }

            CurrentMoveRange = CalculateTimeMovementRange(tile);

            CurrentMoveRange.AddTileToAvaliableMoveRange(tile);

            UpdateTileBlackMasks();
        }

        /// <summary>
        /// Sorts a tile into one of the range's two lists by whether MoveRangeCalculationUtil
        /// counts it as an obstacle.
        /// </summary>
        private void addTileToMoveRage(MoveRangeData moveRange, Data.Board.GenericBoardTileData tile)
        {
            // Obstacle tiles go to the unavailable range
            if (MoveRangeCalculationUtil.IsObstacle(tile))
            {
                moveRange.AddTileToUnavaliableMoveRange(tile);
            }
            else
            {
                moveRange.AddTileToAvaliableMoveRange(tile);
            }
        }

        /// <summary>
        /// Every tile that GetHorizontalMoveRange returns for row y is sorted through
        /// addTileToMoveRage.
        /// </summary>
        private void addHorizontalMoveRange(MoveRangeData moveRange, int x, int y)
        {
            List<Data.Board.GenericBoardTileData> horizontalTiles = GetHorizontalMoveRange(x, y, 0);

            foreach (Data.Board.GenericBoardTileData tileData in horizontalTiles)
            {
                addTileToMoveRage(moveRange, tileData);
            }
        }

        /// <summary>
        /// For each distance i from 1 to range, this adds the column tile i rows up and i rows
        /// down, each with that row's horizontal band, plus single tiles i columns left and right
        /// on row y. Example: x=2, y=3, range=2 visits rows 2, 1, 4 and 5 with their bands, and
        /// tiles (1,3), (0,3), (3,3) and (4,3). A range of zero or less adds nothing.
        /// </summary>
        private void calculateMoveRange(MoveRangeData moveRange, int x, int y, int range)
        {
            for (var i = 1; i <= range; i++)
            {
                if (y - i >= 0)
                {
                    addTileToMoveRage(moveRange, boardData.TileList[y - i][x]);
                    addHorizontalMoveRange(moveRange, x, y - i);
                }

                // The board is taken as 7 rows (indices 0–6). TileList is indexed [row][column].
                if (y + i <= 6) // Row count
                {
                    addTileToMoveRage(moveRange, boardData.TileList[y + i][x]);
                    addHorizontalMoveRange(moveRange, x, y + i);
                }

                if (x - i >= 0)
                {
                    addTileToMoveRage(moveRange, boardData.TileList[y][x - i]);
                }

                // The board is taken as 6 columns (indices 0–5).
                if (x + i <= 5) // Line count
                {
                    addTileToMoveRage(moveRange, boardData.TileList[y][x + i]);
                }
            }
        }

        /// <summary>
        /// An empty range comes back for a non-normal tile or when no level data is loaded.
        /// </summary>
        private MoveRangeData CalculateAreaMovementRange(Data.Board.GenericBoardTileData tile)
        {
            MoveRangeData moveRange = new MoveRangeData();

            if (!(tile is Data.Board.NormalBoardTile) || GameSceneManager.inst == null || GameSceneManager.inst.CurrentLevelData == null)
            {
                return moveRange;
            }

            int x = (int)tile.PositionInBoard.x;
            int y = (int)tile.PositionInBoard.y;
            int range = currentMoveLimitation;

            calculateMoveRange(moveRange, x, y, range);

            return moveRange;
        }

        private MoveRangeData CalculatePathMovementRange(Data.Board.GenericBoardTileData tile)
        {
            MoveRangeData moveRange = new MoveRangeData();

            if (!(tile is Data.Board.NormalBoardTile) || GameSceneManager.inst == null || GameSceneManager.inst.CurrentLevelData == null)
            {
                return moveRange;
            }

            int x = (int)tile.PositionInBoard.x;
            int y = (int)tile.PositionInBoard.y;
            // The allowance shrinks as the path grows. Example: limit 5 with 3 path tiles gives
            // range 3. An empty path gives limit+1, and a path longer than limit+1 gives a range
            // of zero or less, which adds nothing.
            int range = currentMoveLimitation - PathList.Count + 1;

            calculateMoveRange(moveRange, x, y, range);

            return moveRange;
        }

        /// <summary>
        /// Ignores the tile's position. It collects every tile on the board whose top layer is
        /// empty and whose mid-layer cube is marked movable in its CubeConfig.
        /// </summary>
        private MoveRangeData CalculateTimeMovementRange(Data.Board.GenericBoardTileData tile)
        {
            MoveRangeData moveRange = new MoveRangeData();

            if (!(tile is Data.Board.NormalBoardTile) || GameSceneManager.inst == null || GameSceneManager.inst.CurrentLevelData == null)
            {
                return moveRange;
            }

            foreach (var gameTile in gameBoard.AllTilesByRow())
            {
                Data.Board.GenericBoardTileData tileData = gameTile.UserData;

                // The top-layer check makes any tile with something on the top layer drop out,
                // even if the cube in its mid layer could move.
                if (!tileData.HasCubeData() || tileData.GetCubeData(TileLayer.Top) != null || tileData.GetCubeData(TileLayer.Mid) == null)
                {
                    continue;
                }

                Data.GameObject.Cubes.GenericCube cube = tileData.GetCubeData(TileLayer.Mid);
                // cubeConfigList is indexed by the cube type, so it must hold an entry for every
                // type that can sit in the mid layer.
                CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[cube.Type];

                if (cubeConfig.IsMovable)
                {
                    moveRange.AddTileToAvaliableMoveRange(tileData);
                }
            }

            return moveRange;
        }

        /// <summary>
        /// Uses the same allowance formula as CalculatePathMovementRange so the trim matches the
        /// range that was calculated. Without a GameSceneManager or level data it returns an empty
        /// range, and RenderMovementRange then lights only the origin tile.
        /// </summary>
        private MoveRangeData TrimPathMovementRange(Data.Board.GenericBoardTileData originalTile, MoveRangeData currentPathRange)
        {
            MoveRangeData trimMoveRange = new MoveRangeData();

            if (GameSceneManager.inst != null && GameSceneManager.inst.CurrentLevelData != null)
            {
                int range = currentMoveLimitation - PathList.Count + 1;
                trimMoveRange.AddTilesToAvaliableMoveRange(MoveRangeCalculationUtil.GetTrimMoveRange(originalTile, range, currentPathRange));
            }

            return trimMoveRange;
        }

        /// <summary>
        /// Runs in two modes, chosen by whether a cube is already held. The first call picks up the
        /// tile's mid-layer cube. Later calls step the held cube forward (isAddNewTile) or back one
        /// tile along PathList, then refresh the combination preview.
        /// </summary>
        public void SwapDragTile(Data.Board.GenericBoardTileData currentTile, Data.Board.GenericBoardTileData newBoardTile, bool isAddNewTile = true)
        {
            // Cleared on every call, so the bomb-origin preference in
            // CreateBombTileFromCombineList only applies between a release and the next swap.
            _lastHoldTileData = null;

            if (_currentHoldCubeData == null)
            {
                _previousPathList.Clear();

                // If the touched tile has no mid-layer cube, nothing is picked up and the next
                // call takes this branch again.
                if (newBoardTile.GetCubeData(TileLayer.Mid) == null)
                {
                    return;
                }

                _currentHoldCubeData = newBoardTile.GetCubeData(TileLayer.Mid);
                _currentHoldCubeData.SetGameobjectMainState(Data.GameObject.ObjectState.Selection, this);

                // Stores the scene x/y of the pickup tile. ReleaseDragMouse sets it back to null.
                _origianlCubePickupPoint = new Vector2(newBoardTile.TileSceneObject.position.x, newBoardTile.TileSceneObject.position.y);

                // The real cube leaves the tile's mid layer while it is held; the ghost cube fills
                // that slot below.
                newBoardTile.SetCubeData(TileLayer.Mid, null);

                _previousSwaptileData = _currentHoldTileData;
                _currentHoldTileData = newBoardTile;

                // When a ghost already exists it is kept, and this tile's mid layer stays empty.
                if (_currentGhostCubeData != null)
                {
                    return;
                }

                _currentGhostCubeData = CubeManager.inst.SpawnCube(_currentHoldCubeData.Type, _currentHoldCubeData.PositionInBoard);

                // Keep the time bomb value on the ghost cube
                if (_currentGhostCubeData != null)
                {
                    if (CubeManager.IsTimeBomb(_currentHoldCubeData.Type))
                    {
                        // Time-bomb cubes pass on their bomb value, so the ghost shows the same
                        // value as the held cube.
                        _currentGhostCubeData.SetBombValue(_currentHoldCubeData.BombValue);
                    }

                    Animator anim = _currentGhostCubeData.animator;
                    anim.SetTrigger("startghost");
                }

                newBoardTile.SetCubeData(TileLayer.Mid, _currentGhostCubeData);

                if (_currentGhostCubeData != null)
                {
                    _currentGhostCubeData.ResetGameObjectStateToIdle();
                }
            }
            else
            {
                if (isAddNewTile)
                {
                    // Stepping forward: the cube on the target tile moves back into the current
                    // hold tile, then the target becomes the hold tile. The tile just left becomes
                    // _previousSwaptileData.
                    MoveSwapCube(_currentHoldTileData, newBoardTile);
                    _previousSwaptileData = _currentHoldTileData;
                    _currentHoldTileData = newBoardTile;
                    _currentHoldTileData.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
                }
                else
                {
                    if (PathList.Count > 1)
                    {
                        // Stepping back is only honoured when the target is the tile just left.
                        // Example: with PathList [A,B,C] held at C, stepping to B leaves [A,B],
                        // holds at B, and sets previous to A.
                        if (_previousSwaptileData != null && _previousSwaptileData == newBoardTile)
                        {
                            TrimTilePathGraphicAt(_previousSwaptileData);
                            MoveSwapCube(_currentHoldTileData, newBoardTile);
                            PathList.RemoveAt(PathList.Count - 1);
                            _currentHoldTileData = _previousSwaptileData;
                            _currentHoldTileData.SetCubeData(TileLayer.Mid, _currentHoldCubeData);

                            if (PathList.Count > 1)
                            {
                                _previousSwaptileData = PathList[PathList.Count - 2];
                            }
                            else
                            {
                                // With one entry left, previous points at that same entry, which
                                // is also the hold tile.
                                _previousSwaptileData = PathList[PathList.Count - 1];
                            }
                        }
                    }
                    // Path was empty (nothing to move with, basically)
                    else if (PathList.Count == 0)
                    {
                        _currentHoldCubeData = null;
                        _currentHoldTileData = null;
                    }

                    if (_currentGhostCubeData == null)
                    {
                        // SpawnCubeInTile returns a tile, and the ghost is read back from that
                        // tile's mid layer.
                        _currentGhostCubeData = CubeManager.inst.SpawnCubeInTile(_currentHoldCubeData.Type, _currentHoldTileData).GetCubeData(TileLayer.Mid);
                        Animator anim = _currentGhostCubeData.animator;
                        anim.SetTrigger("startghost");
                    }
                }

                if (_currentGhostCubeData != null)
                {
                    MoveSwapTileForGhostCube(currentTile, _currentHoldTileData);
                }

                // After every step while holding, combinations are recomputed in preview mode. The
                // indicator and the consequence markers are then redrawn from that preview.
                CheckIsCubeCombineInBoardExist(true);
                ShowCombinationIndicator(true);
                ProcessConsequence();
            }
        }

        public bool IsHoldingCubeExist()
        {
            return _currentHoldCubeData != null;
        }

        /// <summary>
        /// The cast requires newTile to be a NormalBoardTile; any other tile type throws
        /// InvalidCastException. There are three outcomes: an animated swap, a plain move into an
        /// empty tile, or no change when the target cube has no scene object or has pending output
        /// messages.
        /// </summary>
        public void MoveSwapCube(Data.Board.GenericBoardTileData currentTile, Data.Board.GenericBoardTileData newTile)
        {
            Data.Board.NormalBoardTile newBoardTile = (Data.Board.NormalBoardTile)newTile;
            int xTile = (int)currentTile.PositionInBoard.x;
            int yTile = (int)currentTile.PositionInBoard.y;
            Data.GameObject.Cubes.GenericCube newCube = newBoardTile.GetCubeData(TileLayer.Mid);

            // Move the cube if the cube in the tile is not null
            if (newCube != null && newCube.SceneObject != null && newCube.OutputMessageList.Count == 0)
            {
                newCube.SetGameobjectMainState(Data.GameObject.ObjectState.Switch, this);
                _currentHoldCubeData.SetGameobjectMainState(Data.GameObject.ObjectState.Move, this);

                Vector3 target = currentTile.PositionInScene;
                // The target is the vacated tile's scene position, shifted down by
                // halfHeightOffset and pushed 100 along z.
                target += new Vector3(0, -halfHeightOffset, 100);
                Transition transition = newCube.transition;

                // The duration comes from board-space distance, so adjacent tiles (distance 1)
                // always get the same swap time.
                float time = PhysicsUtil.GetTimeFromDistanceForSwap(Vector3.Distance(currentTile.PositionInBoard, newBoardTile.PositionInBoard));
                AnimationDriver.SetupMovingSprite(transition, target, time, Mathf.Lerp);

                boardData.TileList[yTile][xTile].SetCubeData(TileLayer.Mid, newCube);
                // The displaced cube's board position is updated to match its new tile, because
                // the animation only moves its sprite.
                boardData.TileList[yTile][xTile].GetCubeData(TileLayer.Mid).SetBoardPosition(xTile, yTile);

                newBoardTile.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
            }
            else if (newCube == null)
            {
                boardData.TileList[yTile][xTile].SetCubeData(TileLayer.Mid, newCube);
                newBoardTile.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
            }
        }

        /// <summary>
        /// Only works during the Saving or Dragging flow states. Input is switched off before the
        /// held-cube check, so releasing with nothing held still stops input.
        /// </summary>
        public void ReleaseDragMouse(bool isReleaseBecauseTimeUp)
        {
            bool isPlayingState = (gameFlow.CurrentState.Id == (int)InGameFlowStateEnum.Saving || gameFlow.CurrentState.Id == (int)InGameFlowStateEnum.Dragging);

            if (!isPlayingState)
            {
                return;
            }

            isReceivingInput = false;

            if (_currentHoldCubeData == null || _currentHoldTileData == null)
            {
                return;
            }

            int xTile = (int)_currentHoldTileData.PositionInBoard.x;
            int yTile = (int)_currentHoldTileData.PositionInBoard.y;

            if (_currentGhostCubeData != null)
            {
                Animator anim = _currentGhostCubeData.animator;
                anim.SetTrigger("stopghost");
            }

            // The held cube is snapped back to its hold tile's scene position and written into
            // that tile's mid layer. This places the real cube where the ghost was shown.
            _currentHoldCubeData.SetGameobjectMainState(Data.GameObject.ObjectState.Drop, this);
            _currentHoldCubeData.PositionInBoard = new Vector2(xTile, yTile);
            _currentHoldCubeData.SceneObject.localPosition = _currentHoldCubeData.PositionInScene;
            _currentHoldTileData.SetCubeData(TileLayer.Mid, _currentHoldCubeData);
            _currentHoldTileData.SetMainStateToAllObjectInTile(Data.GameObject.ObjectState.Drop, this);

            // This tile is kept so that CreateBombTileFromCombineList can place a bomb where the
            // drag ended.
            _lastHoldTileData = _currentHoldTileData;
            _currentHoldCubeData = null;
            _currentHoldTileData = null;

            // Resetting this makes the escalation sounds in PlayReadyToCombineAnimation start
            // again from the first entry after each drag.
            combineEscalation = 0;

            if (PathList.Count > 1)
            {
                // A path of two or more tiles is committed only when the release was not caused by
                // time running out and the tutorial accepts the last tile. Otherwise the move is
                // undone by the revert branch.
                if (!isReleaseBecauseTimeUp && TutorialManager.inst.PushEvent("Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay", PathList.Last().TileName))
                {
                    if (!GameConfig.inst.IsForceCombine)
                    {
                        SpendMove();
                        EnableCountTimeForTimeLimitation = false;
                        TimeLimitationCount = 0;
                        _bombPatternList.Clear();
                    }
                    else
                    {
                        CheckIsCubeCombineInBoardExist(true);
                        // In force-combine mode no move is spent; the combination preview is
                        // refreshed and a revert path is built.
                        GenerateRevertPathLineToPreviousState();
                    }

                    // The float literal makes the division floating-point. Example: GameConstraint
                    // 3 and objConfig 50 give 100×3/50 = 6.
                    float time = 100f * GameConstraint / GameSceneManager.inst.CurrentLevelData.objConfig;
                    GUIManager.inst.StopHourGlass(time);
                }
                else
                {
                    _revertPathLine.AddRange(PathList);
                    // Reversing the whole list makes the revert coroutine walk from the last path
                    // tile back to the first. Any entries already in _revertPathLine are reversed
                    // too.
                    _revertPathLine.Reverse(0, _revertPathLine.Count);
                    StartCoroutine(ProcessRevertCubeInPathLine());
                }
                
                EnableRecieveTouchInput = false;
            }
            else
            {
                // A one-tile path still reports that tile to the tutorial, but no move is spent.
                if (PathList.Count > 0)
                {
                    TutorialManager.inst.PushEvent("Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay", PathList.Last().TileName);
                }

                AudioManager.inst.PlaySound(3005);
            }

            // The finished path is copied into _previousPathList before PathList is cleared. The
            // next pickup in SwapDragTile clears it again.
            _previousPathList.AddRange(PathList);
            ResetPathTileList();
            PathList.Clear();
            _origianlCubePickupPoint = null;
            _combineListForDestroy.Clear();
            _currentTimeCount = 0;
            currentDelayCount = 0;
            _newAutoPathLine.Clear();
            EnableCountTimeForTimeLimitation = false;
            TimeLimitationCount = 0;

            GoalRemindingUtil.ResetShowGoalRemindingTypeCount();

            if (fingerIndicator != null)
            {
                fingerIndicator.ResetIndicator();
            }
        }

        /// <summary>
        /// With isIgnoreResult true this is a preview: bomb lists built along the way are cleared
        /// at the end, and input and achievements are left alone. With false, matching is skipped
        /// while cubes are still falling, so the method returns false.
        /// </summary>
        public bool CheckIsCubeCombineInBoardExist(bool isIgnoreResult = true)
        {
            List<CombineCubeData> combineList = new List<CombineCubeData>();
            bool isHasCombineCube = false;

            if (combinationList == null)
            {
                combinationList = new List<CombinationData>();
            }

            // The list is cleared before matching, so only entries present after the match passes
            // below are turned into combine data.
            combinationList.Clear();

            if (isIgnoreResult || !IsWaitingForCubeFall())
            {
                gameBoard.CalculateHorizontalMatches(getCubeTypeCallback, boardData.CanHoldCubeInTileCallback, boardData.IsEmptyTileCallback, boardData.IsCombinableCallback, processMatchCallback);
                gameBoard.CalculateVerticalMatches(getCubeTypeCallback, boardData.CanHoldCubeInTileCallback, boardData.IsEmptyTileCallback, boardData.IsCombinableCallback, processMatchCallback);
            }

            foreach (CombinationData combination in combinationList)
            {
                // Generate combine Cube Data
                Data.Board.GenericBoardTileData firstTileOnCombine = boardData.TileList[combination.y][combination.x];
                List<Data.Board.GenericBoardTileData> tileListForCombine = new List<Data.Board.GenericBoardTileData>();
                int currentCombinationCount = 0;
                int currentXPosition = combination.x;
                int currentYPosition = combination.y;

                // Walks count tiles from the start cell along the direction. Example: x=1, y=2,
                // count=3, xDir=1, yDir=0 gives (1,2), (2,2), (3,2).
                while (currentCombinationCount < combination.count)
                {
                    Data.Board.GenericBoardTileData tile = boardData.TileList[currentYPosition][currentXPosition];
                    tileListForCombine.Add(tile);
                    currentCombinationCount++;
                    currentXPosition += combination.xDir;
                    currentYPosition += combination.yDir;
                }

                isHasCombineCube = true;

                // Any yDir of zero or less is treated as horizontal.
                CombineCubeData combineCubeData = new CombineCubeData(tileListForCombine, (CombineCubeData.Axis)(((combination.yDir) > 0) ? 1 : 0)); // 0 is horizontal , 1 is vertical
                combineCubeData.SetupCombinationData(combination);
                combineList.Add(combineCubeData);
            }

            if (isHasCombineCube)
            {
                currentDelayCount = 0;
                // The destroy list shares this list object. The copy made below gives bomb-pattern
                // building a separate list object.
                _combineListForDestroy = combineList;

                List<CombineCubeData> combineListClone = combineList.ToList();
                CreateBombTileFromCombineList(combineListClone);

                addPatternAndCombineToBombProcess(_bombPatternList, combineListClone);
                // TempBombSequencePool is published as the live pool here. When there are no
                // matches it is nulled instead, which makes ProcessConsequence remove every
                // marker.
                BombSequencePool = TempBombSequencePool;
            }
            else
            {
                TempBombSequencePool = null;
                combineList.Clear();
                _combineListForDestroy.Clear();
            }

            if (!isIgnoreResult)
            {
                // Touch input comes back only when this full check finds no combinations.
                EnableRecieveTouchInput = !isHasCombineCube;
                GenerateCombineRadiusForProcessBombList(combineList);
                sendCombinationNumberToAchievement(combinationList.Count);
            }
            else
            {
                // In preview mode the queued sequences and patterns are discarded, so previews
                // never create bombs.
                ProcessBombList.Clear();
                _bombPatternList.Clear();
            }

            return isHasCombineCube;
        }

        private void sendCombinationNumberToAchievement(int combinationNum)
        {
            // Counts of three or more are all reported as "3"; zero is sent as "0".
            if (combinationNum >= 3)
            {
                combinationNum = 3;
            }

            AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.CreateCombingPerMove, combinationNum.ToString());
        }

        /// <summary>
        /// Each combination passed in gets its own sequence. Each bomb pattern then gets one
        /// sequence covering all of its combinations.
        /// </summary>
        private void addPatternAndCombineToBombProcess(List<CombinePatternData> bombPattern, List<CombineCubeData> combineWithNoPattern)
        {
            foreach (CombineCubeData data in combineWithNoPattern)
            {
                ProcessBombList.Add(generateBombSequenceFromCombineCubeDatas(new List<CombineCubeData> { data }));
            }

            foreach (CombinePatternData data in bombPattern)
            {
                ProcessBombList.Add(generateBombSequenceFromCombineCubeDatas(data.CombineList));
            }
        }

        /// <summary>
        /// Builds a single sequence from all the given combinations. The scalar fields are
        /// rewritten on each loop pass, so the last combination's start tile sets the origin and
        /// type. That start tile must hold a mid-layer cube.
        /// </summary>
        private Data.Board.Interface.IBombSequence generateBombSequenceFromCombineCubeDatas(List<CombineCubeData> combineCubeDatas)
        {
            Data.Board.Interface.IBombSequence bombNoneSequence = new Data.Board.BombNoneSequenceData();

            List<CombinationData> combinationList = combineCubeDatas.Select(c => c.CombinationData).ToList();

            foreach (CombineCubeData data in combineCubeDatas)
            {
                Data.Board.GenericBoardTileData originTile = boardData.TileList[data.CombinationData.y][data.CombinationData.x];

                bombNoneSequence.BombStep = 8;
                bombNoneSequence.OriginateTile = originTile;
                bombNoneSequence.Type = originTile.GetCubeData(TileLayer.Mid).Type;
                bombNoneSequence.IsDelayForOriginalTile = true;
                bombNoneSequence.IsPlayOriginTileEffectDone = false;

                List<Data.Board.GenericBoardTileData> tileListPassByWall = new List<Data.Board.GenericBoardTileData>();

                for (int i = 0; i < data.TileList.Count; i++)
                {
                    Data.Board.GenericBoardTileData tile = data.TileList[i];
                    tileListPassByWall.Add(tile);

                    // Tiles are deduplicated by board position. Each new tile adds one entry to
                    // TileList, TileRaduisList and WallList, which keeps the three lists aligned
                    // by index.
                    if (!bombNoneSequence.TileList.Exists(t => t.PositionInBoard == tile.PositionInBoard))
                    {
                        bombNoneSequence.TileList.Add(tile);
                        bombNoneSequence.TileRaduisList.Add(null);
                        bombNoneSequence.IsThisCombineSequence = true;

                        if (i != 0)
                        {
                            Vector2 previousTilePosition = data.TileList[i - 1].PositionInBoard;
                            Vector2 currentTilePosition = data.TileList[i].PositionInBoard;
                            // The wall looked up is the one between this tile and the previous
                            // tile in the same combination, even when that previous tile was a
                            // duplicate that was skipped.
                            GenericWall currentWall = Wall.WallManager.GetWallInBetweenPosition(previousTilePosition, currentTilePosition);

                            bombNoneSequence.WallList.Add(new List<GenericWall> { currentWall });
                        }
                        else
                        {
                            bombNoneSequence.WallList.Add(new List<GenericWall> { null });
                        }

                        // A tile bomb under a combining tile starts its own sequence check, using
                        // the mid-layer cube type and every combination in this call.
                        if (tile.GetCubeData(TileLayer.TileBomb) != null)
                        {
                            CheckTileBombSequence((Data.Board.NormalBoardTile)tile, (int)tile.GetCubeData(TileLayer.Mid).Type, combinationList);
                        }
                    }
                }
            }

            return bombNoneSequence;
        }

        /// <summary>
        /// Produces one tile list per pattern, in the same order as the patterns.
        /// </summary>
        private List<List<Data.Board.GenericBoardTileData>> convertPatternToTileLis(List<CombinePatternData> bombPattern)
        {
            List<List<Data.Board.GenericBoardTileData>> tileListList = new List<List<Data.Board.GenericBoardTileData>>();

            foreach (CombinePatternData combinationPattern in bombPattern)
            {
                tileListList.Add(combinationPattern.GetAllTileListInPattern());
            }

            return tileListList;
        }

        /// <summary>
        /// Groups combinations into patterns and gives each pattern a bomb type and an origin tile.
        /// Every pattern ends up in _bombPatternList.
        /// </summary>
        private void CreateBombTileFromCombineList(List<CombineCubeData> combineList)
        {
            List<CombinePatternData> combinePatternList = TilebombPatternUtil.CreateCombinePatternFromCombineList(combineList);
            combinePatternList = TileBombPatternFactory.DefineBombTypeFromPattern(combinePatternList);

            List<CombineCubeData> combineWithPattern = new List<CombineCubeData>();

            foreach (CombinePatternData combinePattern in combinePatternList)
            {
                // Combinations covered by this pattern are removed from the local list only; the
                // reassignment does not affect the caller's variable.
                combineList = TilebombPatternUtil.DeleteCombineDataThatAlreadyExistInBombPattern(combinePattern, combineList);

                if (_lastHoldTileData != null)
                {
                    int x = (int)_lastHoldTileData.PositionInBoard.x;
                    int y = (int)_lastHoldTileData.PositionInBoard.y;

                    // The bomb goes where the drag ended if that tile is in the pattern. Otherwise
                    // it goes on a random joint, and failing that on a random tile of the first
                    // combination. Example: two joints give Random.Range(0,2), which is 0 or 1,
                    // because the integer upper bound is exclusive.
                    if (combinePattern.IsPositionIsExistinPattern(x, y))
                    {
                        combinePattern.TileBombOrigin = _lastHoldTileData;
                        _bombPatternList.Add(combinePattern);
                    }
                    else if (combinePattern.Joints.Count > 0)
                    {
                        int randomJointIndex = Random.Range(0, combinePattern.Joints.Count);
                        combinePattern.TileBombOrigin = combinePattern.Joints[randomJointIndex];
                        _bombPatternList.Add(combinePattern);
                    }
                    else
                    {
                        int randomRowIndex = Random.Range(0, combinePattern.CombineList[0].TileList.Count);
                        combinePattern.TileBombOrigin = combinePattern.CombineList[0].TileList[randomRowIndex];
                        _bombPatternList.Add(combinePattern);
                    }
                }
                else if (combinePattern.Joints.Count > 0)
                {
                    int randomJointIndex = Random.Range(0, combinePattern.Joints.Count);
                    combinePattern.TileBombOrigin = combinePattern.Joints[randomJointIndex];
                    _bombPatternList.Add(combinePattern);
                }
                else
                {
                    int randomRowIndex = Random.Range(0, combinePattern.CombineList[0].TileList.Count);
                    combinePattern.TileBombOrigin = combinePattern.CombineList[0].TileList[randomRowIndex];
                    _bombPatternList.Add(combinePattern);
                }
            }
        }

        /// <summary>
        /// Plays the combine sound plus one escalation sound per call, then the ready-to-combine
        /// effect on every cube in the combinations.
        /// </summary>
        private void PlayReadyToCombineAnimation(List<CombineCubeData> combineList)
        {
            if (combineList.Count <= 0)
            {
                return;
            }

            currentBombSequenceCount = -0.5f;
            currentDelayCount = 0;

            if (combineList.Count > 0)
            {
                AudioManager.inst.PlayCubeCombineSound();

                // The index is clamped to the last sound before use. Example: with 4 sounds, every
                // call from the fourth on plays index 3.
                if (combineEscalation >= cubeCombineEscalationSounds.Length)
                {
                    combineEscalation = cubeCombineEscalationSounds.Length - 1;
                }

                AudioManager.inst.PlaySound((int)cubeCombineEscalationSounds[combineEscalation]);
                combineEscalation++;
            }

            // Play Cube Ready to combine effect
            foreach (CombineCubeData combine in combineList)
            {
                foreach (Data.Board.GenericBoardTileData tile in combine.TileList)
                {
                    if (tile.GetCubeData(TileLayer.Mid) != null)
                    {
                        tile.GetCubeData(TileLayer.Mid).ForcePlayReadyToCombine();
                    }

                    currentBombSequenceCount = -0.5f;
                    currentDelayCount = 0;
                }
            }

            // Clearing this ends the drag-end preference for bomb origins.
            _lastHoldTileData = null;
        }

        /// <summary>
        /// Skips creation, and replaces the list with a new empty one, when there is no list, when
        /// touch input is enabled, or when the level disables bombs.
        /// </summary>
        private void GenerateBombTileData()
        {
            if (_bombPatternList == null || EnableRecieveTouchInput || GameSceneManager.inst.CurrentLevelData.DisableBombCreation)
            {
                _bombPatternList = new List<CombinePatternData>();
                return;
            }

            foreach (CombinePatternData combinePatternData in _bombPatternList)
            {
                // Each pattern spawns its bomb-type cube on its origin tile and is counted in
                // level stats under the numeric bomb type. Analytics and feed posts are sent only
                // for the five listed types.
                CubeManager.inst.SpawnCubeInTile(combinePatternData.BombType, combinePatternData.TileBombOrigin);
                AudioManager.inst.PlaySound(3024);
                LevelStatUtil.AddCount((int)combinePatternData.BombType);

                switch (combinePatternData.BombType)
                {
                    case CubeType.VerticalTilebomb:
                        AnalyticsHelper.getInstance().GameBoardAction(AnalyticsHelper.BoardActionType.VerBombCreated);
                        FacebookFeedHelper.PostCreateBomb(FacebookFeedHelper.BombName.vertical);
                        break;
                    case CubeType.HorizontalTilebomb:
                        AnalyticsHelper.getInstance().GameBoardAction(AnalyticsHelper.BoardActionType.HorBombCreated);
                        FacebookFeedHelper.PostCreateBomb(FacebookFeedHelper.BombName.horizontal);
                        break;
                    case CubeType.SuperTileBomb:
                        AnalyticsHelper.getInstance().GameBoardAction(AnalyticsHelper.BoardActionType.SuperBombCreated);
                        FacebookFeedHelper.PostCreateBomb(FacebookFeedHelper.BombName.super);
                        break;
                    case CubeType.CrossTilebomb:
                        AnalyticsHelper.getInstance().GameBoardAction(AnalyticsHelper.BoardActionType.CrossBombCreated);
                        FacebookFeedHelper.PostCreateBomb(FacebookFeedHelper.BombName.cross);
                        break;
                    case CubeType.SurroundTileBomb:
                        AnalyticsHelper.getInstance().GameBoardAction(AnalyticsHelper.BoardActionType.SurBombCreated);
                        FacebookFeedHelper.PostCreateBomb(FacebookFeedHelper.BombName.surround);
                        break;
                }
            }

            // Cleared after spawning, so each pattern yields one bomb.
            _bombPatternList.Clear();
        }

        private void ProcessConsequence()
        {
            if (consequencePool == null)
            {
                // The pool is looked up by name once and then cached in the field.
                consequencePool = PathologicalGames.PoolManager.Pools["ConsequencePool"];
            }

            // A null pool means no pending combination, so all markers are despawned and the
            // position map is emptied.
            if (TempBombSequencePool == null)
            {
                consequencePool.DespawnAll();
                ConsequenceList.Clear();
                return;
            }

            foreach (KeyValuePair<Vector2, Data.Board.Interface.IBombSequence> bombSequence in TempBombSequencePool)
            {
                foreach (Data.Board.GenericBoardTileData tile in bombSequence.Value.TileList)
                {
                    if (!(tile is Data.Board.NormalBoardTile))
                    {
                        continue;
                    }

                    // One marker is kept per board position. Markers from earlier calls stay where
                    // they are and are removed only when TempBombSequencePool is null.
                    if (ConsequenceList.ContainsKey(tile.PositionInBoard))
                    {
                        continue;
                    }

                    Transform consequenceTransform = consequencePool.Spawn(ConsequencePrefab, tile.PositionInScene, Quaternion.identity);
                    // The z value of 20 sets the marker's depth; it is applied with the board
                    // object scale.
                    Vector3 position = new Vector3(tile.PositionInScene.x, tile.PositionInScene.y, 20);

                    consequenceTransform.localScale = new Vector3(Main.BOARD_OBJECTSCALE, Main.BOARD_OBJECTSCALE, 1f);
                    consequenceTransform.localPosition = position;

                    ConsequenceList.Add(tile.PositionInBoard, consequenceTransform);
                }
            }
        }

        /// <summary>
        /// Returns true at the first normal tile whose TileBomb layer holds a tile-bomb type, and
        /// false only after the whole board is checked.
        /// </summary>
        public bool HasUnprocessedTileBombs()
        {
            foreach (var gameTile in gameBoard.AllTilesByRow())
            {
                Data.Board.GenericBoardTileData tileData = gameTile.UserData;

                if (!(tileData is Data.Board.NormalBoardTile))
                {
                    continue;
                }

                Data.GameObject.Cubes.GenericCube cube = tileData.GetCubeData(TileLayer.TileBomb);

                if (cube == null || !CubeManager.IsTileBomb(cube.Type))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the type of the first normal cube found on a neighbouring normal tile, in
        /// AdjacentTiles order. With none found it returns a random value from 0 to 6, since the
        /// integer upper bound is exclusive.
        /// </summary>
        private int GetSurroundCubeType(Vector2 position)
        {
            foreach (var adjacentTile in gameBoard.AdjacentTiles((int)position.x, (int)position.y))
            {
                Data.Board.GenericBoardTileData tileData = adjacentTile.UserData;

                if (!(tileData is Data.Board.NormalBoardTile))
                {
                    continue;
                }

                Data.GameObject.Cubes.GenericCube cube = tileData.GetCubeData(TileLayer.Mid);

                if (cube != null && cube.IsNormalCube())
                {
                    return (int)cube.Type;
                }
            }

            int randomSerial = Random.Range(0, 7);
            return randomSerial;
        }

        /// <summary>
        /// Returns the type of the first normal cube along the path, in path order, or -1 when none
        /// is found.
        /// </summary>
        private int CheckCubeTypeInPathList()
        {
            foreach (Data.Board.GenericBoardTileData tile in PathList)
            {
                Data.GameObject.Cubes.GenericCube cube = tile.GetCubeData(TileLayer.Mid);

                if (cube == null)
                {
                    continue;
                }

                if (cube.IsNormalCube())
                {
                    return (int)cube.Type;
                }
            }

            return -1;
        }

        /// <summary>
        /// Checks one tile in the same way HasUnprocessedTileBombs checks the board: a cube must be
        /// in the TileBomb layer and be of a tile-bomb type.
        /// </summary>
        private bool CheckIsTileBombInside(Data.Board.NormalBoardTile tile)
        {
            if (tile.GetCubeData(TileLayer.TileBomb) == null)
            {
                return false;
            }

            Data.GameObject.Cubes.GenericCube bombCube = tile.GetCubeData(TileLayer.TileBomb);

            return CubeManager.IsTileBomb(bombCube.Type);
        }
    }
}
