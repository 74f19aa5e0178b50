/*
 * Part of the game board covering goal counting, portal warps, end-of-level bonus bombs, dragged
 * and auto-walked cube paths, board teardown, goal reminders and cubes that fly to the objective
 * panel. Queued board messages are drained by ProcessBoardManagerMessage, which spawns cubes and
 * moves cubes between portal pairs. Path handling shares PathList, _currentHoldTileData,
 * _currentHoldCubeData, _currentGhostCubeData and _revertPathLine with the rest of the class:
 * auto-path steps extend PathList, and a failed or timed-out path is replayed backwards by a
 * coroutine while EnableRecieveTouchInput stays false. After play ends, ProcessMoveCompensation
 * turns leftover moves or time into random bombs, and ProcessBonusSequence queues the tile bombs
 * left on the board.
 */
namespace GameScenes.Utils.Board
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Game board.
    /// </summary>
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Counts one cleared cube toward the level goals and returns true if it matched a goal.
        /// Only the first goal entry whose type equals target is credited, and only DestroyCube and
        /// DefeatBoss levels count at all. The loop is bounded by targetNumber but also indexes
        /// targetType and GameTarget, so these three lists are read as parallel lists of equal
        /// length.
        /// </summary>
        private bool ProcessTargetCube(TALRORALevelData.TARGET_TYPE target)
        {
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DestroyCube && GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
            {
                return false;
            }
            
            for (int i = 0; i <  GameSceneManager.inst.CurrentLevelData.targetNumber.Count; i++)
            {
                if (GameSceneManager.inst.CurrentLevelData.targetType[i] != target)
                {
                    continue;
                }

                CubeType relateCubeType = convertTargetTypeToCubeType(target);
                // The met-requirement flag is keyed by cube type, so it is created lazily as false
                // the first time that cube type is counted.
                if (!targetCubeIsMetRequirement.ContainsKey(relateCubeType))
                {
                    targetCubeIsMetRequirement.Add(relateCubeType, false);
                }
                
                GameTarget[i]++;

                // The counter is clamped at the goal; e.g. goal 10 with GameTarget at 10 stays at
                // 10 and marks the type met. The collect sound plays only while the goal is still
                // unfinished.
                if (GameTarget[i] >= GameSceneManager.inst.CurrentLevelData.targetNumber[i])
                {
                    GameTarget[i] = GameSceneManager.inst.CurrentLevelData.targetNumber[i];
					targetCubeIsMetRequirement[relateCubeType] = true;
                }
                else
                {
                    playTargetCubeSound(target);
                }
                            
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Standard blocker 1 gets its own pop sound and all listed gem types share the collect
        /// pop; any other target type plays nothing.
        /// </summary>
        private void playTargetCubeSound(TALRORALevelData.TARGET_TYPE target)
        {
            switch (target)
            {
                case TALRORALevelData.TARGET_TYPE.StandardBlocker1:
                    AudioManager.inst.PlaySound((int)AudioEnum.BLOCKER01_CLEARED_POP);
                    break;

                case TALRORALevelData.TARGET_TYPE.Emerald:
                    AudioManager.inst.PlaySound((int)AudioEnum.COLLECT_TARGET_CUBE_POP);
                    break;
                
                case TALRORALevelData.TARGET_TYPE.Amethyst:
                    AudioManager.inst.PlaySound((int)AudioEnum.COLLECT_TARGET_CUBE_POP);
                    break;
                
                case TALRORALevelData.TARGET_TYPE.Heart:
                    AudioManager.inst.PlaySound((int)AudioEnum.COLLECT_TARGET_CUBE_POP);
                    break;
                
                case TALRORALevelData.TARGET_TYPE.Ruby:
                    AudioManager.inst.PlaySound((int)AudioEnum.COLLECT_TARGET_CUBE_POP);
                    break;
                
                case TALRORALevelData.TARGET_TYPE.Sapphire:
                    AudioManager.inst.PlaySound((int)AudioEnum.COLLECT_TARGET_CUBE_POP);
                    break;
                
                case TALRORALevelData.TARGET_TYPE.Star:
                    AudioManager.inst.PlaySound((int)AudioEnum.COLLECT_TARGET_CUBE_POP);
                    break;
                
                case TALRORALevelData.TARGET_TYPE.Topaz:
                    AudioManager.inst.PlaySound((int)AudioEnum.COLLECT_TARGET_CUBE_POP);
                    break;
            }
        }

		/// <summary>
		/// Spawns a cube of the given type into the tile at (posX, posY) and slides its sprite over
		/// 0.1 seconds to the scene position of the Mid cube in tile. When called from
		/// handlePortalWarpInMessage, tile is that same tile, so the cube just placed supplies the
		/// position. The cube is still returned without animation when it has no scene object or
		/// its transition is already moving.
		/// </summary>
		private Data.GameObject.Cubes.GenericCube SpawnCubeAtPortalOut(CubeType type, Data.Board.NormalBoardTile tile, int posX, int posY)
		{
		    var newTile = (Data.Board.NormalBoardTile) boardData.TileList[posY][posX];
		    // Spawn new tile
			CubeManager.inst.SpawnCubeInTileForPortal(type, newTile, 40f);
			Data.GameObject.Cubes.GenericCube newCube = newTile.GetCubeData(TileLayer.Mid);
		    
            if (newCube.SceneObject == null)
		    {
		        return newCube;
		    }

		    Vector3 originalPosition = tile.GetCubeData(TileLayer.Mid).PositionInScene;
		    Transition trasisionData = newCube.transition;

		    if (AnimationDriver.IsMoving(trasisionData))
		    {
		        return newCube;
		    }

		    AnimationDriver.SetupMovingSprite(trasisionData, originalPosition, 0.1f, Mathf.Lerp);
		    
		    // Only normal cubes and blast blockers play the portal-exit animation; other types
		    // just slide.
		    if (newCube.IsNormalCube() || newCube.Type == CubeType.BlastBlocker)
		    {
		        newCube.TriggerAnimationTransition("idle-portalExit");
		    }

		    return newCube;
		}

        /// <summary>
        /// Moves the cube standing on a portal-in tile to its paired portal-out tile. Data[0] holds
        /// the portal-out board position, Data[1] the cube type, Data[2] the warp id, Data[3] the
        /// cube status and Data[4] the time-bomb value. Returning true drops the message from the
        /// queue; returning false keeps it for a retry on a later call.
        /// </summary>
        private bool handlePortalWarpInMessage(MessageData message)
        {
            var from = (Vector2) message.Data[0];
            int warpId = Convert.ToInt32(message.Data[2]);
            int posX = (int)from.x;
            int posY = (int)from.y;

            var tileWarpFrom = (Data.Board.NormalBoardTile) boardData.TileList[posY][posX];
            var portalOut = tileWarpFrom.PortalData as Data.GameObject.Portal.PortalOut;
            // An occupied exit tile, a warp id without a portal-in, or an empty portal-in tile all
            // consume the message without moving anything.
            if (tileWarpFrom.GetCubeData(TileLayer.Mid) != null)
            {
                return true;
            }
           
            if (!Utils.GameObject.PortalManager.GetPortalInPosition(warpId).HasValue)
            {
                return true;
            }

            Vector2 inputPos = Utils.GameObject.PortalManager.GetPortalInPosition(warpId).Value;
            var tileWarpTo = (Data.Board.NormalBoardTile) boardData.TileList[(int)inputPos.y][(int)inputPos.x]; 
			Data.GameObject.Cubes.GenericCube cube = tileWarpTo.GetCubeData(TileLayer.Mid);

			if (cube == null)
			{
			    return true;
			}
		
			// A cube that has just started an animation, or one whose animation is not idle or
			// reset, makes the message wait. Cubes with no animator skip the type and state
			// checks.
			if (cube.JustTriggeredAnimationTransition)
            {
               return false;
            }
		
			var animator = cube.animator;
			if (animator != null)
			{
			    bool isPortableCube = cube.IsNormalCube() || cube.Type == CubeType.BlastBlocker
			        || CubeManager.IsObjectiveCube(cube.Type);
                if (!isPortableCube || (!cube.IsInIdleState() && !cube.IsInResetState()))
                {
                    return false;
                }
            }

            int bombValue = -1;
            portalOut.PlayExitAnimation();
            
		    // The bomb value is read from the message only when the cube leaving the portal-in is
		    // a time bomb; -1 means no value is applied to the new cube.
		    if (CubeManager.IsTimeBomb(cube.Type))
            {
                bombValue = (int) message.Data[4];
            }

			CubeType newType = (CubeType) (int) message.Data[1];
            Data.GameObject.Cubes.GenericCube.CubeStatus cubeStatus = (Data.GameObject.Cubes.GenericCube.CubeStatus) (int) message.Data[3];
            // The old cube is despawned and its tile cleared before the replacement is spawned at
            // the exit, so the cube itself is never shared between the two tiles.
            CubeManager.inst.DeSpawnCube(cube);
            tileWarpTo.SetCubeData(TileLayer.Mid, (BaseCube) null);

            Data.GameObject.Cubes.GenericCube newCube = SpawnCubeAtPortalOut(newType, tileWarpFrom, posX, posY);
			newCube.SetStatus(cubeStatus);
		   
			// Normal cubes recompute their possessed state after the status from the message is
			// applied.
			if (CubeManager.IsNormalCube(newCube.Type))
			{
				newCube.UpdatePossessedState();
			}

			if (bombValue != -1)
			{
				newCube.SetBombValue(bombValue);
			}

			return true;
        }

        /// <summary>
        /// Drains the board message queue unless a bomb-sequence delay is running. Handled messages
        /// are gathered in a second list and removed afterwards, because removing from
        /// boardMessageData inside its own foreach would throw. Spawn messages are always consumed,
        /// while portal moves stay queued until handlePortalWarpInMessage accepts them.
        /// </summary>
        private void ProcessBoardManagerMessage()
		{
		    if (isDelayForBombSequence == true)
                return;

		    var removeMessageList = new List<MessageData>();
		    foreach (MessageData message in boardMessageData)
		    {
                if (message.EventType == MessageEventType.SpawnCube)
		        {
					var position = (Vector2) message.Data[0];
                    var nextTileData = (Data.Board.NormalBoardTile) boardData.TileList[(int) position.y][(int) position.x];
                    CubeManager.inst.SpawnCubeInTile((CubeType) (int) message.Data[1], nextTileData);
                    removeMessageList.Add(message);
		        }

                if (message.From == MessageFrom.Portal && message.EventType == MessageEventType.Move)
                {
					if (handlePortalWarpInMessage(message))
					{
						removeMessageList.Add(message);
					}
                }
            }

            foreach (MessageData message in removeMessageList)
            {
                boardMessageData.Remove(message);
            }
		}

        /// <summary>
        /// Execute move compensation sequence.
        /// </summary>
        /// <returns>Is executing move compensation.</returns>
        public bool ProcessMoveCompensation()
        {
            // A negative delay means the per-bomb delay has not been worked out yet, so it is
            // computed once. With a move constraint, 20 moves left gives 20*0.35 = 7 > 5, so the
            // delay becomes 20/300, about 0.067 s; 10 moves gives 3.5, so the delay stays 0.35 s.
            if (moveCompensationDelayTime < 0)
            {
                if (GameSceneManager.inst.CurrentLevelData.constraint == TALRORALevelData.LEVEL_CONSTRAINT.Move)
                {
                    if (GameConstraint*0.35f > 5f)
                    {
                        moveCompensationDelayTime = GameConstraint/300f;
                    }
                    else
                    {
                        moveCompensationDelayTime = 0.35f;
                    }
                }
                else
                {
                    // With a time constraint the bomb count is the remaining time divided by
                    // MAXTIME_CALL_TO_ACTION, rounded up, and the same 5-second rule picks the
                    // delay from that count.
                    int resultMoveCompensation = (int) Math.Ceiling(GameConstraint/MAXTIME_CALL_TO_ACTION);
                    if (resultMoveCompensation*0.35f > 5f)
                    {
                        moveCompensationDelayTime = resultMoveCompensation/300f;
                    }
                    else
                    {
                        moveCompensationDelayTime = 0.35f;
                    }
                    
                }
            }
            // The coroutine is started only while no compensation run is active. It sets
            // isProcessMoveConsation before its first yield, so the returned value already shows
            // whether a run is under way; with no moves or time left it ends at once and false is
            // returned.
            if (!isProcessMoveConsation)
            {
                StartCoroutine(CreateBombMoveCompensation());
            }
            return isProcessMoveConsation;
        }

        /// <summary>
        /// Sequence creation of bomb from move compensation.
        /// </summary>
        private IEnumerator CreateBombMoveCompensation()
        {
            // Places one random bomb per remaining move, or per MAXTIME_CALL_TO_ACTION of
            // remaining time, until GameConstraint reaches zero, adding MOVE_COMPENSATION_SCORE
            // for each.
            bool isAlreadytriggerLastBomb = false;
            while (GameConstraint > 0)
            {
                hasMoveCompensationStarted = true;
                isProcessMoveConsation = true;
                currentBombSequenceCount = 0;
                currentDelayCount = 0;
                    
                // Random.Range with int bounds excludes the upper bound, so x is in 0–5 and y in
                // 0–6.
                int x = UnityEngine.Random.Range(0, 6);
                int y = UnityEngine.Random.Range(0, 7);

                // Try to prevent board freeze
                int maxAttempCount = 0;
                // Resamples until it finds a normal tile whose Mid cube is at most StandardCube6,
                // with nothing on the Top layer and no tile bomb. After more than 500 tries it
                // zeroes GameConstraint, which ends the outer loop once this pass is skipped.
                while (boardData.TileList[y][x] as Data.Board.NormalBoardTile == null || boardData.TileList[y][x].GetCubeData(TileLayer.Mid) == null || boardData.TileList[y][x].GetCubeData(TileLayer.Top) != null ||
                        boardData.TileList[y][x].GetCubeData(TileLayer.Mid).Type > CubeType.StandardCube6 || boardData.TileList[y][x].GetCubeData(TileLayer.TileBomb) != null)
                {
                    x = UnityEngine.Random.Range(0, 6);
                    y = UnityEngine.Random.Range(0, 7);
                    maxAttempCount++;
                    if (maxAttempCount > 500)
                    {
                        GameConstraint = 0;
                        break;
                    }
                }
                if(maxAttempCount >= 500)
                {
                    continue;
                }
                Data.Board.GenericBoardTileData tmpTile = boardData.TileList[y][x];

                AudioManager.inst.PlaySound((int)AudioEnum.COMBO_BOMB_MOVE_TO_BOARD_CREATED_POP_SOUND_EVENT);
                yield return new WaitForSeconds(moveCompensationDelayTime);

                Score += MOVE_COMPENSATION_SCORE;
                // The +1 makes CreateBombWithCube3 itself possible, so any enum value from Combo1
                // through CreateBombWithCube3 can be chosen; this depends on that range of the
                // enum being ordered.
                int bomb = UnityEngine.Random.Range((int) CubeType.Combo1, (int) CubeType.CreateBombWithCube3 + 1);
                CubeType newType = (CubeType) bomb;

                CubeManager.inst.SpawnCubeInTile(newType, tmpTile);

                if (GameSceneManager.inst.CurrentLevelData.constraint == TALRORALevelData.LEVEL_CONSTRAINT.Move)
                {
                    GameConstraint--;
                }
                else
                {
                    // Time is spent in whole MAXTIME_CALL_TO_ACTION steps. A remainder smaller
                    // than one step is set to 0.01 so one last bomb still appears, and the pass
                    // after that sets it to zero.
                    if (GameConstraint - MAXTIME_CALL_TO_ACTION >= 0)
                    {
                        GameConstraint -= MAXTIME_CALL_TO_ACTION;
                    }
                    else
                    {
                        if (!isAlreadytriggerLastBomb)
                        {
                            GameConstraint = 0.01f;
                            isAlreadytriggerLastBomb = true;
                        }
                        else
                        {
                            GameConstraint = 0;
                        }
                    }
                }
            }

            isProcessMoveConsation = false;
        }

        /// <summary>
        /// Places one bomb per requested type on positions able to take a tile bomb, pausing
        /// moveCompensationDelayTime before each spawn. The first entry of the random index list is
        /// used and then removed, so once the indices run out any further bomb types are skipped.
        /// </summary>
        public IEnumerator CreateBombForStartBooster(List<CubeType> bombTypes)
        {
            List<Vector2> avaliablePos = boardData.GetAllBoardPositionThatCanSpawnTileBomb();
            List<int> randdomIndex = RandomUtil.GenerateRandomIndexList(avaliablePos.Count);
            foreach (CubeType bombType in bombTypes)
            {
                if (randdomIndex.Count >= 1)
                {
                    Vector2 boardPos = avaliablePos[randdomIndex[0]];
                    int x = (int)boardPos.x;
                    int y = (int)boardPos.y;
                    Data.Board.GenericBoardTileData tmpTile = boardData.TileList[y][x];
                    AudioManager.inst.PlaySound((int) AudioEnum.COMBO_BOMB_MOVE_TO_BOARD_CREATED_POP_SOUND_EVENT);
                    yield return new WaitForSeconds(moveCompensationDelayTime);
                    CubeManager.inst.SpawnCubeInTile(bombType, tmpTile);

                    randdomIndex.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// Lists the normal tiles to the left and right of (x, y) that are still within reach.
        /// Under TileLimitation the reach shrinks as PathList grows, and under AreaLimitation it
        /// stays at currentMoveLimitation; any other setting keeps the tile-limitation formula. For
        /// example, a limit of 5, three path tiles and currentRange 1 give 5-3+1-1 = 2 steps each
        /// way. Tiles are added in the order left 1, right 1, left 2, right 2, and the right bound
        /// of 5 matches a six-column board.
        /// </summary>
        private List<Data.Board.GenericBoardTileData> GetHorizontalMoveRange(int x, int y, int currentRange)
		{
			int range = currentMoveLimitation - PathList.Count + 1;
			switch (GameSceneManager.inst.CurrentLevelData.moveLimitation)
			{
				case TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation:
					range = currentMoveLimitation - PathList.Count + 1;
					break;
				case TALRORALevelData.LIMITATION_CONSTRAINT.AreaLimitation:
					range = currentMoveLimitation;
					break;
			}

		    var result = new List<Data.Board.GenericBoardTileData>();

            for (int i = range - currentRange, j = 1; j <= i; j++)
		    {
				// Left
				if (x - j >= 0 && boardData.TileList[y][x - j] as Data.Board.NormalBoardTile != null)
				{
					var tmpLeft = (Data.Board.NormalBoardTile) boardData.TileList[y][x - j];
					result.Add(tmpLeft);
				}

				// Right
				if (x + j <= 5 && boardData.TileList[y][x + j] as Data.Board.NormalBoardTile != null)
				{
					var tmpRight = (Data.Board.NormalBoardTile) boardData.TileList[y][x + j];
					result.Add(tmpRight);
				}
			}

			return result;
		}

		/// <summary>
		/// Move counters are reset even when there is no board data to tear down.
		/// </summary>
		public void ClearAllBoardData()
		{
			hasMoveCompensationStarted = false;
            MoveUsed = 0;

			if (boardData == null)
				return;

			foreach (GameTile<Data.Board.GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				var currentTile = tile.UserData;
				if (currentTile as Data.Board.NormalBoardTile == null)
				{
					continue;
				}

			    foreach (TileLayer allTileLayer in allTileLayers)
			    {
			        if (currentTile.GetCubeData(allTileLayer) == null)
			        {
			            continue;
			        }

			        Data.GameObject.Cubes.GenericCube cubeData = currentTile.GetCubeData(allTileLayer);
			        // Normal Mid cubes have their bonus value set to 0 before they are despawned,
			        // so a reused pooled cube does not carry the old bonus.
			        if (allTileLayer == TileLayer.Mid &&
			            cubeData.IsNormalCube())
			        {
			            cubeData.SetBonusValue(0);
			        }

			        CubeManager.inst.DeSpawnCube(cubeData);
			        currentTile.SetCubeData(allTileLayer, null);
			    }

			}


			
			tilePool.DespawnAll();
			// Wall scene objects are despawned while the grid still lists them, and only then is
			// the wall grid data destroyed.
			foreach (GenericWall wall in WallManager.GetAllWallDataInGrid())
			{
				CubeManager.inst.ForceDeSpawnWall(wall);
			}
			WallManager.DestroyAllWallInGridData();

			foreach (CubeBonusObject c in cubeBonusObject)
			{
				bonusCubePool.Despawn(c.SceneObject);
			}

			cubeBonusObject.Clear();
			bonusCubePool.DespawnAll();
		}

        /// <summary>
        /// Rerolls cubes in combinations that already exist on the starting board. Each pass
        /// replaces every tile of each detected combination with a random type from the board's
        /// chance list and runs the combination check again. Passes stop when no combination is
        /// left or after RANDOMCUBEMAXATTEMP_COUNT + 1 passes, so a board may still start with a
        /// combination. The fall timers are set high during setup and reset to zero afterwards.
        /// </summary>
        private void SetupStartBoard()
        {
            timeSinceLastCubeFell = 5f;
            framesSinceLastCubeFell = 100;
            
			int maxAttempCount = 0;
            while (_combineListForDestroy.Count > 0 && maxAttempCount <= RANDOMCUBEMAXATTEMP_COUNT)
            {
                if (_combineListForDestroy == null)
                {
                    continue;
                }

				foreach (CombineCubeData combine in _combineListForDestroy)
                {
                    for (int i = 0; i < combine.TileList.Count; i++)
                    {
						CubeType tmpCubeType = BoardTileFactory.GenerateRandomCubeType(boardData.RandomCubeChanceList);
						CubeManager.inst.DeSpawnCube(combine.TileList[i].GetCubeData(TileLayer.Mid));
						CubeManager.inst.SpawnCubeInTile(tmpCubeType, combine.TileList[i]);
                    }
                }

				CheckIsCubeCombineInBoardExist();
                maxAttempCount++;
            }

            timeSinceLastCubeFell = 0;
			framesSinceLastCubeFell = 0;
        }
        
        /// <summary>
        /// Counts one player move: the constraint goes down by one, MoveUsed goes up, justSpentMove
        /// is set and time bombs tick down.
        /// </summary>
        private void SpendMove()
        {
            GameConstraint--;
            MoveUsed++;

            justSpentMove = true;

			DecrementTimeBombValues();
        }

        /// <summary>
        /// Resolves a finished path. A limitation of -1 turns the time check off. With combinations
        /// found within the time limit a move is spent and the path length is recorded; otherwise
        /// the path is copied, reversed and replayed backwards while touch input is disabled. The
        /// time-limitation counter is reset in every case.
        /// </summary>
        private void GenerateRevertPathLineToPreviousState()
        {
            bool isBeyondTimeLimitation = TimeLimitationCount >= currentMoveLimitation;

            if (currentMoveLimitation == -1)
            {
                isBeyondTimeLimitation = false;
            }

            if (_combineListForDestroy.Count > 0)
            {
                _revertPathLine.Clear();

                if (isBeyondTimeLimitation)
                {
                    AudioManager.inst.PlaySound((int) AudioEnum.TIME_OUT_PATH_BREAK);

                    _revertPathLine.AddRange(PathList);
                    _revertPathLine.Reverse();
                    EnableRecieveTouchInput = false;
                    StartCoroutine(ProcessRevertCubeInPathLine());
                }
                else
                {
                    SpendMove();
                    
                    AudioManager.inst.PlaySound((int) AudioEnum.SUCCESSFUL_PATH_DESTORPATH);
					LevelStatUtil.AddMoveRangeStat(PathList.Count);
				}
            }
            else
            {
                // With no combination, the TIME_OUT_PATH sound plays when the time limit was
                // reached and the break sound plays otherwise.
                if (isBeyondTimeLimitation)
                {
                    AudioManager.inst.PlaySound((int) AudioEnum.TIME_OUT_PATH);
                }
                else
                {
                    AudioManager.inst.PlaySound((int) AudioEnum.TIME_OUT_PATH_BREAK);
                }
                _revertPathLine.AddRange(PathList);
				_revertPathLine.Reverse();
				EnableRecieveTouchInput = false;
				StartCoroutine(ProcessRevertCubeInPathLine());
	            
            }
		
            EnableCountTimeForTimeLimitation = false;
            TimeLimitationCount = 0;
		   
        }

        /// <summary>
        /// Runs the queued auto-path only when it has tiles, resetting the delay counter first.
        /// </summary>
        private void ProcessAutoPath()
        {
            if (_newAutoPathLine.Count <= 0)
            {
                return;
            }

            currentDelayCount = 0;

			ProcessMovingCubeForAutoPathLine(_newAutoPathLine);
        }

	    /// <summary>
	    /// Walks the held cube tile by tile along the given path, starting at the held tile. Each
	    /// step swaps it with the next tile's cube, appends that tile to PathList and makes it the
	    /// new held tile. Walking stops at a tutorial-blocked tile, at a wall, or under
	    /// TileLimitation once PathList.Count exceeds currentMoveLimitation. Because the check
	    /// comes before the add, the path can hold up to currentMoveLimitation + 1 tiles. Input is
	    /// disabled during the walk, then re-enabled, and the queued path is cleared.
	    /// </summary>
	    private void ProcessMovingCubeForAutoPathLine(List<Data.Board.GenericBoardTileData> newAutoPathLine)
	    {
		    if (newAutoPathLine.Count <= 0)
		    {
		        return;
		    }

			Data.Board.GenericBoardTileData currentTileData = _currentHoldTileData;
			for (int i = 0; i < newAutoPathLine.Count; i++)
			{
				Data.Board.GenericBoardTileData nextTileData = newAutoPathLine[i];
                
                EnableRecieveTouchInput = false;

			    if (
			        !TutorialManager.inst.IsInputValid("Level" + GameSceneManager.inst.CurrentLevelData.id + "GamePlay",
			            nextTileData.TileName))
			    {
			        break;
			    }

			    GenericWall wallData = WallManager.GetWallInBetweenPosition(currentTileData.PositionInBoard,
			        nextTileData.PositionInBoard);

			    if (wallData == null)
			    {
			        if (GameSceneManager.inst.CurrentLevelData.moveLimitation ==
			            TALRORALevelData.LIMITATION_CONSTRAINT.TileLimitation)
			    	{
			            if (currentMoveLimitation < PathList.Count)
			            {
			                break;
			            }
			            PathList.Add(nextTileData);
			        }
			    	else
			    	{
			            PathList.Add(nextTileData);
			    	}

			        MoveSwapTileForReverse(currentTileData, nextTileData);

			        _previousSwaptileData = _currentHoldTileData;

			        _currentHoldTileData = nextTileData;
			        // The held cube is written to the new tile's Mid layer after the swap. When a
			        // ghost cube exists, MoveSwapTileForGhostCube then writes the ghost into that
			        // layer.
			        _currentHoldTileData.SetCubeData(TileLayer.Mid, _currentHoldCubeData);

			        if (_currentGhostCubeData != null)
			        {
			            MoveSwapTileForGhostCube(currentTileData, _currentHoldTileData);
			        }

			        currentTileData = nextTileData;
			    }
			    else
			    {
			        // Setting i to Count ends the loop at the first wall, the same way the break
			        // statements do.
			        i = newAutoPathLine.Count;
			    }
			}

			EnableRecieveTouchInput = true;
			_newAutoPathLine.Clear();
	    }

	    /// <summary>
	    /// Replays a path backwards one swap per frame, so the cube at the path's end returns to
	    /// its start and every displaced cube shifts back one tile. Fewer than two tiles means
	    /// nothing to replay. After the last swap it waits 0.3 seconds and plays the invalid
	    /// animation on the cube now in the first path tile. It then clears the ghost and the list
	    /// and re-enables input.
	    /// </summary>
	    private IEnumerator ProcessRevertCubeInPathLine()
	    {
			if (_revertPathLine.Count <= 1)
		    {
		        yield break;
		    }

		    Data.Board.GenericBoardTileData currentTile = _revertPathLine[0];

		    for (int i = 1; i < _revertPathLine.Count; i++)
			{
				Data.Board.GenericBoardTileData targetTile = _revertPathLine[i];

		        MoveSwapTileForReverse(currentTile, targetTile);

				currentTile = targetTile;
        
				yield return 0;

		        if (i == _revertPathLine.Count - 1)
		        {
		            yield return new WaitForSeconds(0.3f);

					if (targetTile.GetCubeData(TileLayer.Mid) != null)
					{
						currentTile.GetCubeData(TileLayer.Mid).TriggerAnimationTransition("idle-invalid");
					}
		        }
			}

			_currentGhostCubeData = null;
		    _revertPathLine.Clear();
			EnableRecieveTouchInput = true;
	    }

	    /// <summary>
	    /// Swaps the Mid cubes of two tiles in board data and animates each sprite toward the
	    /// other's position. Swap time comes from the straight-line board distance, e.g. a diagonal
	    /// step of (1,1) gives sqrt(2). Nothing changes when the target tile has no Mid cube, no
	    /// scene object, or pending output messages.
	    /// </summary>
	    private void MoveSwapTileForReverse(Data.Board.GenericBoardTileData currentTile, Data.Board.GenericBoardTileData newTile)
		{
			Vector3 originalPosition = currentTile.PositionInScene;
			Vector3 newPosition = newTile.PositionInScene;
			Data.GameObject.Cubes.GenericCube originalCube = currentTile.GetCubeData(TileLayer.Mid);

			int originalX = (int) currentTile.PositionInBoard.x;
			int originalY = (int) currentTile.PositionInBoard.y;

		    var nTile = (Data.Board.NormalBoardTile) newTile;
		    int newX = (int) nTile.PositionInBoard.x;
			int newY = (int) nTile.PositionInBoard.y;

			float distance = Mathf.Pow(currentTile.PositionInBoard.x - nTile.PositionInBoard.x, 2) +
					 Mathf.Pow(currentTile.PositionInBoard.y - nTile.PositionInBoard.y, 2);

			float totalTime = PhysicsUtil.GetTimeFromDistanceForSwap(Mathf.Sqrt(distance));
			if (nTile.GetCubeData(TileLayer.Mid) == null
			    || nTile.GetCubeData(TileLayer.Mid).SceneObject == null
			    || nTile.GetCubeData(TileLayer.Mid).OutputMessageList.Count != 0)
			    return;

			Transition newTransision = nTile.GetCubeData(TileLayer.Mid).transition;
			Transition originalTransition = currentTile.GetCubeData(TileLayer.Mid).transition;
			nTile.SetMainStateToAllObjectInTile(ObjectState.Switch, this);
			// The ghost cube is excluded from the Move state.
			if (originalCube != _currentGhostCubeData)
			{
				originalCube.SetGameobjectMainState(ObjectState.Move, this);
			}
			
			// Both target positions are shifted down by halfHeightOffset and 100 along z before
			// they become animation targets.
			originalPosition += new Vector3(0, -halfHeightOffset, 100f);
			newPosition += new Vector3(0, -halfHeightOffset, 100f);

			AnimationDriver.SetupMovingSprite(newTransision, originalPosition, totalTime, Mathf.Lerp);
			AnimationDriver.SetupMovingSprite(originalTransition, newPosition, totalTime, Mathf.Lerp);

			// Each cube's stored board position is updated to its new tile so later lookups by
			// position agree with the tile lists.
			boardData.TileList[originalY][originalX].SetCubeData(TileLayer.Mid, nTile.GetCubeData(TileLayer.Mid));
			boardData.TileList[originalY][originalX].GetCubeData(TileLayer.Mid).SetBoardPosition((int)originalX, (int)originalY);
			nTile.SetCubeData(TileLayer.Mid, (BaseCube) originalCube);
			nTile.GetCubeData(TileLayer.Mid).SetBoardPosition((int)newX, (int)newY);

			var newPositionCentre = new Vector2(newPosition.x, newPosition.y);
			SetDirectionForSurroundCube(newPositionCentre, nTile.PositionInBoard);
		}

	    /// <summary>
	    /// Moves the ghost cube's sprite to the new tile, sets its moving direction from the step,
	    /// and stores it as that tile's Mid cube. Without a ghost scene object it only writes the
	    /// held cube into the new tile when that tile's Mid layer is empty.
	    /// </summary>
	    private void MoveSwapTileForGhostCube(Data.Board.GenericBoardTileData currentTile, Data.Board.GenericBoardTileData newTile)
		{
		    Vector3 newPosition = newTile.PositionInScene;
			int newX = (int) newTile.PositionInBoard.x;
			int newY = (int) newTile.PositionInBoard.y;

		    var nTile = (Data.Board.NormalBoardTile) newTile;
		    float distance = Mathf.Pow(currentTile.PositionInBoard.x - nTile.PositionInBoard.x, 2) +
					 Mathf.Pow(currentTile.PositionInBoard.y - nTile.PositionInBoard.y, 2);

            float totalTime = PhysicsUtil.GetTimeFromDistanceForSwap(Mathf.Sqrt(distance));

			if (_currentGhostCubeData != null && _currentGhostCubeData.SceneObject != null)
			{
				Transition instanceTransition = _currentGhostCubeData.transition;

				var direction = PathFindingUtil.GetSingleDirectionFromCheckTileToTargetTile(currentTile, newTile);
				_currentGhostCubeData.SetMovingStateFromDirection(direction, this);

				newPosition += new Vector3(0, -halfHeightOffset, 100f);

				AnimationDriver.SetupMovingSprite(instanceTransition, newPosition, totalTime, Mathf.Lerp);

				boardData.TileList[newY][newX].SetCubeData(TileLayer.Mid, _currentGhostCubeData);
				boardData.TileList[newY][newX].GetCubeData(TileLayer.Mid).SetBoardPosition((int)newX, (int)newY);
			}
            else
            {
                if(nTile.GetCubeData(TileLayer.Mid) == null)
                {
                    boardData.TileList[newY][newX].SetCubeData(TileLayer.Mid, nTile.GetCubeData(TileLayer.Mid));
                    nTile.SetCubeData(TileLayer.Mid, (BaseCube) _currentHoldCubeData);
                }
                
            }
		}

		public Data.Board.BoardData GetCurrentBoardData()
	    {
			return boardData;
	    }

		/// <summary>
		/// Every MAXTIME_CALL_TO_ACTION of idle time, builds the list of unfinished goals and may
		/// show a goal reminder, then restarts the idle count. Goal types are turned into cube
		/// types by enum name, so Enum.Parse throws if a TARGET_TYPE name has no matching CubeType.
		/// </summary>
		public void TriggerCallToAction(float time)
		{
			if (boardData == null)
				return;

			if (time >= MAXTIME_CALL_TO_ACTION)
			{
				var goalObjectiveList = new List<GoalObjectiveData>();
				int maximumGoalType = 0;
				bool morethan10GoalLeft = true;

				for (int i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++)
				{
					if (GameSceneManager.inst.CurrentLevelData.targetNumber[i] <= GameTarget[i])
					{
						continue;
					}

					var currentCubeType =
						(CubeType)(int)Enum.Parse(typeof(CubeType), GameSceneManager.inst.CurrentLevelData.targetType[i].ToString());

					var goalObjectiveData = new GoalObjectiveData
					{
						ObjectiveType = GoalRemindingUtil.GetRelateCubeTypeForGoalReminding(currentCubeType),
						CurrentNumber = GameTarget[i],
						TargetNumber = GameSceneManager.inst.CurrentLevelData.targetNumber[i],
						RemainTarget = GameSceneManager.inst.CurrentLevelData.targetNumber[i] - GameTarget[i],
					};

					// maximumGoalType adds up the cube types across all reminder entries and is
					// passed to GoalRemindingUtil before a goal is picked.
					maximumGoalType += goalObjectiveData.ObjectiveType.Count;

					goalObjectiveList.Add(goalObjectiveData);
				}

				switch (GameSceneManager.inst.CurrentLevelData.objective)
				{
					case TALRORALevelData.OBJECTIVE.CollectJelly:
						{
							#region Create Mud and Tar

							var mudTarInBoardData = new GoalObjectiveData
							{
								ObjectiveType = new List<CubeType>()
								{
									CubeType.TargetTile1,
									CubeType.TargetTile2
								},
								CurrentNumber = JellyCount,
								TargetNumber = JellyMaxCount,
								RemainTarget = boardData.GetTotalMudAndTarInBoard()
							};

							maximumGoalType += mudTarInBoardData.ObjectiveType.Count;

							goalObjectiveList.Add(mudTarInBoardData);

							#endregion

							// On jelly levels the reminder is suppressed while at least
							// MINIMUM_MUD_TOSHOW_GOALREMINDER mud and tar tiles remain; other
							// objectives always show it.
							if (mudTarInBoardData.RemainTarget >= MINIMUM_MUD_TOSHOW_GOALREMINDER)
							{
							    morethan10GoalLeft = false;
							}

							break;
						}
					default:
						break;
				}

				GoalRemindingUtil.SetMaximumGoalObjectiveType(maximumGoalType);

				if (morethan10GoalLeft)
				{
					var goalSelectedResult =
						GoalRemindingUtil.ShowHighnestNumberOfGoalObjectiveInBoardData(goalObjectiveList, boardData);
					GUIManager.inst.ShowGoalReminder(goalSelectedResult);
				}

				_currentTimeCount = 0;
			}
		}

		public void StartPlayRandomActiveIdleSubState()
		{
			if (boardData != null)
			{
				boardData.StartPlayRandomActiveIdleSubState();
			}
		}

		public void StopRandomActiveIdleSubState()
		{
			if (boardData != null)
			{
				boardData.StopRandomActiveIdleSubState();
			}
		}

        public List<Data.Board.GenericBoardTileData> GetTileBombsInBoard()
        {
            if (boardData != null)
                return boardData.GetAllTileBombInBoard();
            return new List<Data.Board.GenericBoardTileData>();
        }

        /// <summary>
        /// Triggers the tile bombs left after play and returns true only when none remain. It
        /// returns false while move compensation is running. Before compensation has started only
        /// the first tile bomb is queued per call; after that all of them are queued in one call.
        /// </summary>
        public bool ProcessBonusSequence()
        {
            if (isProcessMoveConsation)
            {
                return false;
            }

            ResetPathTileList();

            List<Data.Board.GenericBoardTileData> tileBombs = GetTileBombsInBoard();
            if (tileBombs.Count <= 0)
            {
                return true;
            }

            foreach (Data.Board.GenericBoardTileData tile in tileBombs)
            {
                // An empty tile or an objective gem passes -1 as the cube type; any other Mid cube
                // passes its own type to the sequence check.
                if (tile.GetCubeData(TileLayer.Mid) == null)
                {
                    CheckTileBombSequence(tile as Data.Board.NormalBoardTile, -1, null);
                }
                else if (!tile.GetCubeData(TileLayer.Mid).IsObjectiveGem())
                {
                    CheckTileBombSequence(tile as Data.Board.NormalBoardTile, (int)tile.GetCubeData(TileLayer.Mid).Type, null);
                }
                else
                {
                    CheckTileBombSequence(tile as Data.Board.NormalBoardTile, -1, null);
                }

                BombSequencePool = TempBombSequencePool;

				Data.Board.Interface.IBombSequence bombNoneSequence = new Data.Board.BombNoneSequenceData();
				bombNoneSequence.OriginateTile = tile;
				// The tile, radius and wall lists are filled in parallel, so null entries keep
				// them the same length for a single-tile sequence.
				bombNoneSequence.TileList.Add(tile);
				bombNoneSequence.TileRaduisList.Add(null);
				bombNoneSequence.WallList.Add(null);

                ProcessBombList.Add(bombNoneSequence);

				if (!hasMoveCompensationStarted)
				{
					return false;
				}
            }

			return false;
        }

        public bool IsProcessingBombList()
        {
            return ProcessBombList.Count > 0 || isDelayForBombSequence;
        }

        /// <summary>
        /// Copies the world position and x-axis lossy scale of the scene object named 1_BoardTile
        /// into the board's tile data.
        /// </summary>
        public void SetparentGlobalPositionToBoardData()
        {
            if (boardData == null) 
                return;
            Transform boardTransform = GameObject.Find("1_BoardTile").transform;
            if (boardTransform != null) 
            {
                boardData.SetParentGlobalPositionAndScaleToTileData(boardTransform.position.x, boardTransform.position.y, boardTransform.transform.lossyScale.x);
            }
        }

        #region Flying Cube
        /// <summary>
        /// Scales a position by this board's x lossy scale and offsets it by the GUIManager
        /// object's world position. For example, (2, 3, 0) with scale 0.5 and panel position (10,
        /// 20, 0) gives (11, 21.5, 0).
        /// </summary>
        private Vector3 convertLocalPositionToGlobalPosition(Vector3 position)
        {
            Vector3 cubeGlobalPosition = position;
            Transform goalPanelManager = GameObject.Find("GUIManager").transform;
            if (goalPanelManager == null)
            {
                return cubeGlobalPosition;
            }

            float goalPanelScale = transform.lossyScale.x;
            float panelGlobalPosX = goalPanelManager.position.x;
            float panelGlobalPosY = goalPanelManager.position.y;
            float panelGlobalPosZ = goalPanelManager.position.z;

            cubeGlobalPosition = new Vector3((position.x * goalPanelScale) + panelGlobalPosX, (position.y * goalPanelScale) + panelGlobalPosY, position.z * goalPanelScale + panelGlobalPosZ);

            return cubeGlobalPosition;
        }

        /// <summary>
        /// Sends a copy of a collected cube from its tile to the goal slot at goalIndex. Time bombs
        /// count as their normal cube type. Once that type's goal is met, only the break effect
        /// plays and no cube flies.
        /// </summary>
        private void setupMovingCubeFromBoardToObjectivePanel(Data.Board.GenericBoardTileData currentTile, Data.GameObject.Cubes.GenericCube moveCube, int goalIndex)
        {
            CubeType cubeType = moveCube.Type;
            if (CubeManager.IsTimeBomb(cubeType))
            {
                cubeType = CubeManager.ConvertTimeBombTypeToNormalCubeType(cubeType);
            }
            
            if (checkIfTargetIsMetRequirement(cubeType))
            {
                playCubeBreakEffectWithNoFlyingCheck(currentTile);
                return;
            }

			Data.GameObject.Cubes.GenericCube newFlyingCube = CubeManager.inst.SpawnCube(cubeType, moveCube.PositionInBoard);
			Transition trasisionData = newFlyingCube.transition;

			Vector3? cubePosition = GUIManager.inst.GetObjectCubePositionInPanel(goalIndex);
			if (!cubePosition.HasValue) return;

			float scaleRatio = GUIManager.inst.GetScaleForCurrentTranstform();
			float distance = MathUtils.GetDistanceBetweenPosition(currentTile.GlobalPositionInScene, cubePosition.Value);

			float time = PhysicsUtil.GetTimeFromDistance(distance);

			// The flight ends 50 units lower on z than the panel slot and scales the cube to the
			// panel's scale ratio; its duration grows with the world-space distance.
			AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(trasisionData, new Vector3(cubePosition.Value.x, cubePosition.Value.y, cubePosition.Value.z - 50),
				new Vector3(scaleRatio, scaleRatio, 1), time, MathUtils.EaseOutSine, MathUtils.EaseInSine);

			flyingCubeList.Add(newFlyingCube);

		    // Standard blockers, including StandardBlocker0, get no collect effect.
		    if (!CubeManager.IsStandardBlocker(moveCube.Type) && moveCube.Type != CubeType.StandardBlocker0)
			{
				Transform cubeTransform = ((Component) currentTile.TileSceneObject).transform;
				SFXManager.inst.PlayCollectFX((int) cubeType, cubeTransform.position.x, cubeTransform.position.y);
			}
		}
		#endregion Flying Cube
	}
}
