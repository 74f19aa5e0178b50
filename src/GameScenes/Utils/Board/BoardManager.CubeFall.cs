/*
 * Runs the per-frame cube falling, sliding and portal warping on the board, and builds the scene
 * objects for tiles and cubes. UpdateCubeFall asks gameBoard to work out falls and, only when
 * nothing fell, slides. It passes callbacks that move tile data, warp cubes through portals and
 * report tile features. Each cube moved this way is queued in cubeAnimList until CheckCubeAnimDrop
 * sees its transition stop and plays a drop sound. Per-column drop rows in cubeDropPointDictionary
 * drive cube visibility and objective spawning. Other helpers handle portal and cube messages,
 * idle transitions, objective collection and flying cubes, updating targets and GameConstraint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using PathologicalGames;

using GameScenes.Data;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Utils.GameObject;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Decides whether a tile may be appended to the path being dragged; with no PathList every
		/// tile is accepted.
		/// </summary>
		private bool CheckAddTileDataToTilePath(GenericBoardTileData tile)
		{
			if (PathList == null)
				return true;

			NormalBoardTile nBTile = (NormalBoardTile)tile;

			if (_currentHoldTileData != null)
			{
                // When a tile is already held, the new tile must be its neighbour; the
                // straight-line distance between the two board positions is measured first.
                float distance = Mathf.Sqrt(Mathf.Pow((float)(_currentHoldTileData.PositionInBoard.x - nBTile.PositionInBoard.x), 2f) + Mathf.Pow(_currentHoldTileData.PositionInBoard.y - (float)nBTile.PositionInBoard.y, 2f));
				
				// Distance 2 or more rejects tiles two steps away; diagonals (distance about 1.41)
				// still pass here and are caught by the angle test below.
				if (distance >= 2)
					return false;

				// Angle of the step in degrees, for example held (2,3) and new (3,4) gives
				// atan(1/1) = 45, which the next test rejects, so only horizontal or vertical
				// steps survive.
				double gradient = Math.Atan((double)((_currentHoldTileData.PositionInBoard.y - nBTile.PositionInBoard.y) / (_currentHoldTileData.PositionInBoard.x - nBTile.PositionInBoard.x))) * (180d / Math.PI);

				if (gradient != 0 && gradient != 90 && gradient != -90 && gradient != 180)
					return false;

				// check wall
				if (_currentHoldTileData != null)
				{
					// A wall between the two tiles blocks the step unless it is passable or set to
					// force-drop.
					GenericWall wall = WallManager.GetWallInBetweenPosition(_currentHoldTileData.PositionInBoard, nBTile.PositionInBoard);
					if (wall != null && !wall.IsWallPassable() && !wall.IsForceDrop())
						return false;
				}
			}

			// Anything on the top layer, such as a cage, keeps the tile out of the path.
			if (tile.GetCubeData(TileLayer.Top) != null)
				return false;

			// A tile with no mid-layer cube has nothing to drag.
			if (tile.GetCubeData(TileLayer.Mid) == null)
				return false;

			GenericCube cube = tile.GetCubeData(TileLayer.Mid);

			if (cube.IsNormalCube())
			{
				// A normal cube may start a path only when it is not Possessed; once the path has
				// tiles, any normal cube is accepted.
				if (PathList.Count == 0)
					return cube.Status != GenericCube.CubeStatus.Possessed;
				else
					return true;
			}
			else
			{
				// Blast blockers and objectives can't start a path, other cubes only need to be movable
				if (PathList.Count == 0)
				{
					// Blast blockers and objective cubes are refused only as the first tile; later
					// in the path they fall through to the movability check.
					if (cube.Type == CubeType.BlastBlocker || CubeManager.IsObjectiveCube(cube.Type))
						return false;
				}

				// check if movable
				CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[cube.Type];
				// Whether a non-normal cube can join the path comes from its CubeConfig entry.
				return cubeConfig.IsMovable;
			}
		}
		
		/// <summary>
		/// Finds the tile at the exit of the portal pair on this tile; TileList is indexed row
		/// first, so the exit's y selects the row and its x the column.
		/// </summary>
		private GenericBoardTileData getPortalOutTile(GenericBoardTileData tile)
		{
			GenericPortal portal = tile.PortalData;
			int pId = portal.PortalPairId;
			Vector2? newCubePos = PortalManager.GetPortalOutPosition(pId);
			int newX = (int)newCubePos.Value.x;
			int newY = (int)newCubePos.Value.y;
			GenericBoardTileData newTile = boardData.TileList[newY][newX];
			
			return newTile;
		}

        /// <summary>
        /// Move callback used by gameBoard's fall and slide calculations; it returns whether the
        /// cube counts as moved.
        /// </summary>
        private bool moveTileCallback(GameTile<GenericBoardTileData> tile, bool portalWarp) {
            // On a warp, a cube still animating or an occupied exit tile returns false, so the
            // board does not treat the cube as moved.
            if (portalWarp)
            {
                GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);
                Transition transition = cube.transition;
                if (AnimationDriver.IsMoving(transition))
                    return false;

                GenericBoardTileData newTile = getPortalOutTile(tile.UserData);
                if (newTile.GetCubeData(TileLayer.Mid) != null)
                    return false;

                // A cube that already started its portal entry, which updatePortalMessage marks
                // with this transition, reports true without executing the portal again.
                if (cube.LastTriggeredAnimationTransition == "idle-portalEntry")
                    return true;

                Animator anim = cube.animator;
                // The portal is executed only for cubes without an animator, idle normal cubes,
                // blast blockers and objective cubes; any other cube still reports true.
                if (anim == null || (cube.IsNormalCube() && cube.IsInIdleState()) || cube.Type == CubeType.BlastBlocker || CubeManager.IsObjectiveCube(cube.Type))
                    ((PortalIn)tile.UserData.PortalData).ExecutePortal(tile.UserData.PositionInBoard, cube);

				return true;
            }
            else
            {
                // The cube is read from the source tile before MoveTile runs, so it is the cube
                // that gets queued.
                GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);

                // The target tile comes from the board tile's TargetX and TargetY; only a
                // successful MoveTile queues the cube for CheckCubeAnimDrop and returns true.
                if (boardData.MoveTile(tile.UserData, boardData.TileList[(int)tile.TargetY][(int)tile.TargetX])) {
                    cubeAnimList.Add(cube);
                    return true;
                }
                return false;
            }
        }
		
		/// <summary>
		/// Repeats the warp checks of moveTileCallback without executing a portal or moving data.
		/// Any non-warp move is accepted as is.
		/// </summary>
		private bool countMoveTileCallback(GameTile<GenericBoardTileData> tile, bool portalWarp)
		{
			if(!portalWarp)
				return true;
			
			GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);
			Transition transition = cube.transition;
			
			if (AnimationDriver.IsMoving(transition))
				return false;
			
			GenericBoardTileData newTile = getPortalOutTile(tile.UserData);
			
			if (newTile.GetCubeData(TileLayer.Mid) != null)
				return false;

			return true;
		}
        /// <summary>
        /// Builds the feature flags of a tile for gameBoard, for example a PortalIn tile with a
        /// wall on its left yields PortalIn | WallLeft.
        /// </summary>
        private TileFeature getTileFeatureCallback(GameTile<GenericBoardTileData> tile) {
            GenericBoardTileData tileData = tile.UserData;
            TileFeature feature = TileFeature.None;

            // Portal flags are set only for NormalBoardTile, while the cage check below applies to
            // any tile type.
            if(tileData is NormalBoardTile) {
                if(hasPortalIn((NormalBoardTile)tileData))
                    feature |= TileFeature.PortalIn;
                if(hasPortalOut((NormalBoardTile)tileData))
                    feature |= TileFeature.PortalOut;
            }
            
            if(hasCage(tileData))
                feature |= TileFeature.Cage;

            // Each direction in directionFromBoardPositions that has a wall at this position adds
            // its matching wall flag; directions without a wall add nothing.
            for(int n = 0; n < directionFromBoardPositions.Count; n++) {
                GenericWall w = WallManager.GetWallAtDirection(tileData.PositionInBoard, directionFromBoardPositions[n]);

                if(w == null)
                    continue;

                switch(directionFromBoardPositions[n]) {
                    case WallManager.DirectionFromBoardPosition.Left:
                        feature |= TileFeature.WallLeft;
                        break;
                    case WallManager.DirectionFromBoardPosition.Right:
                        feature |= TileFeature.WallRight;
                        break;
                    case WallManager.DirectionFromBoardPosition.Top:
                        feature |= TileFeature.WallTop;
                        break;
                    case WallManager.DirectionFromBoardPosition.Buttom:
                        feature |= TileFeature.WallBottom;
                        break;
                }
            }
            return feature;
        }

		/// <summary>
		/// Reports waiting until at least 0.25 seconds and 3 frames have both passed since a cube
		/// last moved.
		/// </summary>
		public bool IsWaitingForCubeFall()
		{
			return timeSinceLastCubeFell < 0.25f			// Time delay on cube fall with wait time
				|| framesSinceLastCubeFell < 3;	// Frame count because the game is very fast, it need some frames to clear and delay to fall cube
		}

		/// <summary>
		/// Counters are reset whenever a fall or a slide moved at least one cube, and advance only
		/// on frames where neither did.
		/// </summary>
		private void UpdateCubeFall()
		{
            int movetile = gameBoard.CalculateCubesFall(boardData.IsBlockedTileCallback,
                boardData.IsMovableTileCallback,
                boardData.IsEmptyTileCallback,
                boardData.IsPassThroughTileCallback,
                moveTileCallback,
                getTileFeatureCallback);

            // Slides are calculated only when no cube fell this frame, so falling always takes
            // priority over sliding.
            if(movetile == 0) {
			    int movetileforslide = gameBoard.CalculateCubesSlide(
                    boardData.IsBlockedTileSlideCallback,
                    boardData.IsMovableTileForSlideCallback,
                    boardData.IsEmptyTileCallback,
                    boardData.IsPassThroughTileCallback,
				    moveTileCallback,
                    getTileFeatureCallback);

                if(movetileforslide == 0) {
			        timeSinceLastCubeFell += Time.deltaTime;
			        framesSinceLastCubeFell++;
				    return;
                }
            }
            timeSinceLastCubeFell = 0;
            framesSinceLastCubeFell = 0;


		}

		/// <summary>
		/// Despawns flying cubes and bonus objects whose transitions have finished; removal is
		/// deferred to a second loop so the collections are not changed while being enumerated.
		/// </summary>
		private void UpdateFlyingCubeList()
		{		
			foreach (GenericCube cube in flyingCubeList)
			{
				Transition transition = cube.transition;
				if (!AnimationDriver.IsMoving(transition))
				{
					toDeleteFlyingCube.Add(cube);
					
					CubeType type = cube.Type;
					
					// A time bomb is mapped to its normal cube type so it finds the same objective
					// goal index in the GUI.
					if(CubeManager.IsTimeBomb(type))
						type = CubeManager.ConvertTimeBombTypeToNormalCubeType(type);
					
					int targetCubeIndex = getObjectiveGoalIndexInLevel(type);
					
					GUIManager.inst.PlayTargetCubeRunnintText(targetCubeIndex);
					GUIManager.inst.PlayTargetCubeCollectAnim(targetCubeIndex);
				}
			}	

			foreach (GenericCube target in toDeleteFlyingCube)
			{
				CubeManager.inst.DeSpawnCube(target);
				flyingCubeList.Remove(target);
			}
	
			foreach (CubeBonusObject co in cubeBonusObject)
			{
				Transition transition = co.GetTransition();
				if (!AnimationDriver.IsMoving(transition))
				{
					toDeleteFlyingBonus.Add(co);
					// Each finished bonus object adds its BonusValue to GameConstraint exactly
					// once, because it is removed in the next loop.
					GameConstraint += co.BonusValue;
				}
			}
			
			foreach (CubeBonusObject target in toDeleteFlyingBonus)
			{
				bonusCubePool.Despawn(target.SceneObject);
				cubeBonusObject.Remove(target);
			}
			
			// The shared removal lists are cleared so they start empty on the next call.
			toDeleteFlyingCube.Clear();
			toDeleteFlyingBonus.Clear();
		}

		/// <summary>
		/// Removes landed or vanished cubes from cubeAnimList and plays one drop sound for the
		/// cubes that landed this call.
		/// </summary>
		private void CheckCubeAnimDrop()
		{
			List<GenericCube> toDeleteList = new List<GenericCube>();
            bool playedDropSound = false;
            int numOfSoundCount = 0;

			// remove cubes that are inactive or have stopped moving
			foreach (GenericCube cube in cubeAnimList)
			{
				// Null or inactive cubes are dropped from the list without counting toward the
				// sound.
				if (cube == null || cube.SceneObject == null || !cube.SceneObject.gameObject.activeInHierarchy || !cube.SceneObject.gameObject.activeSelf)
				{
					toDeleteList.Add(cube);
					continue;
				}

				Transition transition = cube.transition;

				if (AnimationDriver.IsMoving(transition))
					continue;

				toDeleteList.Add(cube);

                playedDropSound = true;
                numOfSoundCount++;
			}

            if(playedDropSound) {
                // More than three landings play the multiple-drop sound, for example 4 cubes
                // landing together; 1 to 3 play the single drop sound.
                if(numOfSoundCount > 3)
                    AudioManager.inst.PlaySound(AudioLibrary.SFX_General.Cube_Drop_Multiple, 0);
                else
                    AudioManager.inst.PlaySound(AudioLibrary.SFX_General.Cube_Drop, 0);
            }

			// Except also yields distinct elements, so a cube queued twice remains only once.
			cubeAnimList = cubeAnimList.Except(toDeleteList).ToList();
		}
		
		/// <summary>
		/// Records for each column the row where new cubes enter, or -1 when the column has no
		/// entry point. The first qualifying tile in AllTilesByRow order decides it.
		/// </summary>
		private void InitialiseCubeDropPoint()
		{
			// Skip if no data
			if (boardData == null)
				return;
			
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow()) {
				GenericBoardTileData tileData = tile.UserData;
				int column = (int)tile.X;
				int row = (int)tile.Y;
				
				if (tileData is NormalBoardTile)
				{
					// A column keeps its first entry; later tiles in the same column are ignored.
					if (cubeDropPointDictionary.ContainsKey(column))
						continue;
					
					GenericPortal portalData = tileData.PortalData;
					
					// A plain tile or a PortalIn tile becomes the entry row, while a PortalOut
					// tile marks the column with -1.
					if (portalData == null)
					{
						cubeDropPointDictionary.Add(column, row);
						continue;
					}
					else if (portalData is PortalIn)
						cubeDropPointDictionary.Add(column, row);
					else if (portalData is PortalOut)
						cubeDropPointDictionary.Add(column, -1);
				}
				else if (tileData is EmptyBlockBoardTile)
				{
					// An empty block seen before any normal tile in its column marks that column
					// with -1.
					if (!cubeDropPointDictionary.ContainsKey(column))
						cubeDropPointDictionary.Add(column, -1);
				}
			}
		}

		/// <summary>
		/// In DropToBottom levels, places an ObjectiveGem1 on the drop-point tile of a randomly
		/// chosen column among keys 0 to 5.
		/// </summary>
		private void ReplaceBeachBall()
		{
			// Get current beach ball count
			int currentBeachBallCount = 0;
			// Counts tiles whose mid cube is an objective cube, looking only at normal tiles.
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tile = gameTile.UserData;
				
				if (!(tile is NormalBoardTile))
					continue;
				
				if (tile.GetCubeData(TileLayer.Mid) == null || !CubeManager.IsObjectiveCube(tile.GetCubeData(TileLayer.Mid).Type))
					continue;
				
				currentBeachBallCount++;
			}

			// Only add when the goal is dropping to the bottom
			if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DropToBottom)
				return;

			GenericBoardTileData replaceTile = new EmptyBlockBoardTile();	// dummy tile

			// Nothing is placed when none of the columns 0 to 5 has a drop point with a free top layer.
			if (!Enumerable.Range(0, 6).Any(c => cubeDropPointDictionary.ContainsKey(c) && cubeDropPointDictionary[c] != -1 && boardData.TileList[cubeDropPointDictionary[c]][c].GetCubeData(TileLayer.Top) == null))
				return;
			
			// Random.Range with int bounds returns 0 to 5; row is used as the dictionary key and
			// column as the stored drop row, and TileList is indexed [column][row]. The check
			// above guarantees a key that ends the loop exists.
			while(true) {
				int row = UnityEngine.Random.Range(0,6);
				
				if(!cubeDropPointDictionary.ContainsKey(row) || cubeDropPointDictionary[row] == -1)
					continue;
				
				int column = cubeDropPointDictionary[row];
				replaceTile = boardData.TileList[column][row];
				
				if (replaceTile.GetCubeData(TileLayer.Top) == null)
					break;
			}
			
			// An existing mid cube on the chosen tile is despawned before the gem is spawned
			// there.
			if (replaceTile.GetCubeData(TileLayer.Mid) != null)
				CubeManager.inst.DeSpawnCube(replaceTile.GetCubeData(TileLayer.Mid));

			CubeManager.inst.SpawnCubeInTile(CubeType.ObjectiveGem1, replaceTile);
            // The new gem is registered with DropControlUtil under its column, the tile's x.
            DropControlUtil.AddSpawnControlCube(CubeType.ObjectiveGem1, (int)replaceTile.PositionInBoard.x);
		}
		
		/// <summary>
		/// Records for each column the row of the first NormalBoardTile met when scanning rows from
		/// the bottom; later tiles in that column are skipped.
		/// </summary>
		private void InitialiseCubeButtomPoint()
		{
			// Skip if no data
			if (boardData == null)
				return;
			
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRowFromBottom()) {
				GenericBoardTileData tileData = tile.UserData;
				
				if (!(tileData is NormalBoardTile))
					continue;
				
				if (cubeButtomPointDictionary.ContainsKey((int)tile.X))
					continue;
				
				cubeButtomPointDictionary.Add((int)tile.X, (int)tile.Y);
			}
		}
		
		/// <summary>
		/// Collects an objective cube that sits on an ObjectiveBoardTile without a portal; any
		/// other tile or cube returns with no change.
		/// </summary>
		private void UpdateObjectiveGem(GenericBoardTileData tile)
		{
			GenericCube cube = tile.GetCubeData(TileLayer.Mid);

			if (cube == null || !CubeManager.IsObjectiveCube(cube.Type) || tile.PortalData != null || !(tile is ObjectiveBoardTile))
				return;
			
			Transition transition = cube.transition;
			
			// Special case for Defeat Boss
			if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
				ProcessTargetCube(cube.Type);
			
			if (boss != null && boss.IsObjectiveType(cube.Type))
				boss.CollectCube(cube.Type, 1);

			// The cube slides to y -60 in front of its tile over 0.5 seconds, the same delay
			// ReachButtomObject waits before despawning it.
			Vector3 finalPos = new Vector3(tile.PositionInScene.x, -60f, tile.PositionInScene.z + 5);
			AnimationDriver.SetupMovingSprite(transition, finalPos, 0.5f, MathUtils.EaseInSine);
			// The lower-cased type name is matched against TARGET_TYPE names in ReachButtomObject.
			StartCoroutine(ReachButtomObject(cube, cube.Type.ToString().ToLowerInvariant()));
			// The mid layer is cleared at once, so the board treats the tile as empty while the
			// cube still animates out.
			tile.SetCubeData(TileLayer.Mid, null);

			currentBeachballCount = 0;
		}
		
		/// <summary>
		/// Returns a settled cube to its idle state after updating the tile.
		/// </summary>
		private void updateCubeIdleTransition(GenericBoardTileData tile)
		{
			GenericCube cube = tile.GetCubeData(TileLayer.Mid);
			
			if (cube == null || cube.SceneObject == null)
				return;
			
			tile.Update();
			
			Transition transition = cube.transition;
			
			if (AnimationDriver.IsMoving(transition))
				return;
			
			// The held cube, cubes in portal entry or a move transition, and normal cubes that
			// cannot go idle keep their state; a cube already idle is not reset.
			if (cube != _currentHoldCubeData && cube.LastTriggeredAnimationTransition != "idle-portalEntry" && cube.LastTriggeredAnimationTransition != "move"
				&& (!cube.IsNormalCube() || cube.CanTransitionToIdle()) && !cube.IsInIdleStateForAll())
					cube.SetGameobjectMainState(ObjectState.ActiveIdle, this);
		}
		
		/// <summary>
		/// Handles Move messages from a tile's portal; data[1] of each is the portal pair id.
		/// </summary>
		private void updatePortalMessage(GenericBoardTileData tile)
		{
			if (tile.PortalData == null)
				return;
			
			GenericCube cube = tile.GetCubeData(TileLayer.Mid);

			List<MessageData> messages = tile.PortalData.OutputMessageList;

			foreach (MessageData messageData in messages)
			{
				// Only move messages are handled. data[1] holds the portal pair id.
				if (messageData.EventType != MessageEventType.Move)
					continue;
				
				List<object> data = messageData.Data;
				int pId = Convert.ToInt32(data[1]);

				// Only when the pair has an exit and WarpCubeOut succeeds is the cube warped. The
				// portal manager's messages are then forwarded to boardMessageData and the entry
				// animation plays.
				if (PortalManager.GetPortalOutPosition(pId) != null && PortalManager.WarpCubeOut(boardData.TileList, pId, messageData))
				{
					// If Portal Out is abled to warp cube out, send message data to clear cube message data
					boardMessageData.AddRange(PortalManager.OutputMessageList);
					// Portal In play animation
					((PortalIn)tile.PortalData).PlayEntryAnimation();
					cube.ResetGameObjectStateToIdle(0);
					// The "idle-portalEntry" trigger is what moveTileCallback and
					// updateCubeIdleTransition check to leave this cube alone while it enters the
					// portal.
					if (cube.IsNormalCube() || cube.Type == CubeType.BlastBlocker)
						cube.TriggerAnimationTransition("idle-portalEntry");
				}

				// The portal manager's messages are cleared after every message, so each warp
				// forwards only its own output.
				PortalManager.ClearMessageData();
			}

			// The tile's portal messages are cleared so the same moves are not handled again on
			// the next call.
			tile.PortalData.OutputMessageList.Clear();
		}
		
		/// <summary>
		/// Applies type-0 events queued on the cubes of each layer of the tile; other event types
		/// are ignored.
		/// </summary>
		private void updateCubeMessage(NormalBoardTile tile)
		{
			// Destroy cube above board tile
			foreach (TileLayer layer in allTileLayers)
			{
				GenericCube cube = tile.GetCubeData(layer);
				
				if (cube == null)
					continue;

				List<MessageData> messages = cube.OutputMessageList;
			
				if (messages == null)
					continue;

				bool regrownCage = false;

				foreach (MessageData message in messages)
				{
					// The cube is re-read for every message, and the loop stops once the layer is
					// empty, for example after a destroy.
					cube = tile.GetCubeData(layer);
					
					if (cube == null)
						break;
					
					int eventType = message.EventType;

					switch (eventType)
					{
						case 0:
						{
							// On the top layer, a regrown cage is deactivated through
							// RegrowCageManager instead of being destroyed; anything else reports
							// a destroy event and is destroyed.
							if (layer == TileLayer.Top && RegrowCageManager.GetInstance().IsTopLayerIsRegrownCage(tile.PositionInBoard))
							{
								RegrowCageManager.GetInstance().DeactivateRegrowCage(tile.PositionInBoard);
								regrownCage = true;
							}
							else
							{
								AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.DestroyCubes, cube.Type.ToString());
								destroyCubeInBoardTile(ref cube, ref tile, layer);
							}
							break;
						}
					}
				}

				// After a regrown cage was deactivated, its message list is reset so the event is
				// not applied again.
				if (regrownCage)
					cube.ResetOutputMessageList();
			}
		}
		
		/// <summary>
		/// Enables a mid cube's sprite renderer once the cube has dropped to or below its column's
		/// entry height; it never disables it.
		/// </summary>
		private void updateCubeVisibility(GameTile<GenericBoardTileData> gameTile)
		{
			GenericBoardTileData tile = gameTile.UserData;
			
			if (tile.GetCubeData(TileLayer.Mid) != null && tile.GetCubeData(TileLayer.Mid).SceneObject != null)
			{
				int column = (int)gameTile.X;
				// 742 is the threshold for columns marked -1; other columns use the drop tile's
				// scene y plus 0.88 of a tile height, both truncated, for example y 300 and a tile
				// height of 100 give 388.
				float cubeDropPointYPos = 742;
				
				if (cubeDropPointDictionary[column] != -1)
				{
					int row = cubeDropPointDictionary[column];
					cubeDropPointYPos = (int)boardData.TileList[row][column].PositionInScene.y + (int)(AbstractGameObject.TILE_HEIGHT * .88f);
				}
				
				// On a portal tile the threshold is the tile's own y plus 40, replacing the column
				// value.
				if (tile.PortalData != null)
					cubeDropPointYPos = tile.PositionInScene.y + 40f;
				
				if (tile.GetCubeData(TileLayer.Mid).SceneObject.localPosition.y <= cubeDropPointYPos && tile.GetCubeData(TileLayer.Mid).CubeSprite != null)
					tile.GetCubeData(TileLayer.Mid).CubeSprite.GetComponent<Renderer>().enabled = true;
			}
		}
		
		/// <summary>
		/// Counts bottom-layer TargetTile1 and TargetTile2 cubes on normal tiles and, in
		/// ClearJellies levels, stores the count and its highest value so far.
		/// </summary>
		private void ScanBoardColumn()
		{
			// Skip if no data
			if (boardData == null)
				return;

			int jellyCount = 0;
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByColumnFromBottom()) {
				GenericBoardTileData tileData = tile.UserData;
				
				if(!(tileData is NormalBoardTile))
					continue;
				
				NormalBoardTile nBTile = (NormalBoardTile)tileData;
				
				if(nBTile.GetCubeData(TileLayer.Bottom) == null)
					continue;
				
				if(nBTile.GetCubeData(TileLayer.Bottom).Type == CubeType.TargetTile2 || nBTile.GetCubeData(TileLayer.Bottom).Type == CubeType.TargetTile1)
					jellyCount++;
			}
			
			// Store the most jelly count here
			if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.ClearJellies)
			{
				JellyCount = jellyCount;
				// JellyMaxCount only grows, for example counts of 10 then 7 leave JellyCount 7 and
				// JellyMaxCount 10.
				if (JellyCount > JellyMaxCount)
					JellyMaxCount = jellyCount;
			}
		}
		
		private void generateBoardFingerIndicator()
		{
			// The finger pool is fetched and parented to the indicator object once; each call
			// spawns a new indicator at the prefab's own z.
			Transform fingerIndicatorParentTransform = UnityEngine.GameObject.Find("7_FingerIndicator").transform;
			
			// Create a pool if not already done so
			if (fingerPool == null)
			{
				fingerPool = PoolManager.Pools["FingerPool"];
				fingerPool.transform.parent = fingerIndicatorParentTransform;
				fingerPool.transform.localScale = Vector3.one;
			}
			
			Vector3 position = new Vector3(0, 0, FingerIndicator.position.z);
			fingerIndicator.SetupSceneObject(fingerPool.Spawn(FingerIndicator, position, Quaternion.identity).transform);
		}
		
		/// <summary>
		/// Spawns the scene sprites for every tile, then centres and scales the tile parent.
		/// </summary>
		private void GenerateBoardTranformInScene()
		{
			Vector3 localScale = new Vector3(.625f, .625f, 1f);
			Transform tileParentTransform = UnityEngine.GameObject.Find("1_BoardTile").transform;

			// Create a pool if not already done so
			if(tilePool == null) {
				tilePool = PoolManager.Pools["TilePool"];
				tilePool.transform.parent = tileParentTransform;
				tilePool.transform.localScale = Vector3.one;
			}

			// TotalCubeInBoard is rebuilt from zero and counts only normal tiles.
			boardData.TotalCubeInBoard = 0;

			Vector3 position;
			Transform instance;
			foreach (GameTile<GenericBoardTileData> gameTile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tile = gameTile.UserData;

				position = new Vector3(tile.PositionInScene.x, tile.PositionInScene.y, -75f);
				// Every tile, normal or not, gets a hidden black mask at z -75.
				instance = tilePool.Spawn(TilePrefab[(int)TilePrefabIndex.BlackMask], position, Quaternion.identity);
				// localPosition overwrites the spawn position so the coordinates are relative to
				// the parent transform.
				instance.localPosition = position;
				instance.localScale = new Vector3(localScale.x, localScale.y, 1);
				instance.GetComponent<Renderer>().enabled = false;
				tile.TileMaskSceneObject = instance;

				if (!(tile is NormalBoardTile))
                    continue;
				else
					boardData.TotalCubeInBoard++;
				
				// Only normal tiles feed the boundaries that CenterBoard uses after the loop.
				ScanBoardBoundary((int)gameTile.X, (int)gameTile.Y);
				
                position = new Vector3(tile.PositionInScene.x, tile.PositionInScene.y, 0f);
				
				if(tile is ObjectiveBoardTile) {
					instance = tilePool.Spawn(TilePrefab[(int)TilePrefabIndex.Objective], position, Quaternion.identity);
					instance.localScale = localScale;
                    position = new Vector3(tile.PositionInScene.x, tile.PositionInScene.y, 20f);
					instance.localPosition = position;
					tile.TileSceneObject = instance;

					// checkerboard shading
					if ((tile.PositionInBoard.x + tile.PositionInBoard.y) % 2f == 0f)
						instance.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.1f);
					else
						instance.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
				}
				else {
					instance = tilePool.Spawn(TilePrefab[(int)TilePrefabIndex.Normal], position, Quaternion.identity);
					instance.localScale = localScale;
                    position = new Vector3(tile.PositionInScene.x, tile.PositionInScene.y, 20f);
					instance.localPosition = position;
					tile.TileSceneObject = instance;

					// checkerboard shading
					if ((tile.PositionInBoard.x + tile.PositionInBoard.y) % 2f == 0f)
						instance.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.1f);
					else
						instance.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
				}

				if (tile.PortalData == null)
					continue;

                // Portal sprites sit at z -55, in front of the tile sprite at z 20 and behind the
                // mask at z -75.
                position = new Vector3(tile.PositionInScene.x, tile.PositionInScene.y, -55f);
				if(tile.PortalData is PortalIn) {
                    instance = tilePool.Spawn(PortalPrefab[(int)PortalPrefabIndex.PortalIn], position, Quaternion.identity);
				}
				else {
                    instance = tilePool.Spawn(PortalPrefab[(int)PortalPrefabIndex.PortalOut], position, Quaternion.identity);
                }
					
				instance.localScale = localScale;
				instance.localPosition = position;
				tile.PortalData.SceneObject = instance;
			}
			
			// CenterBoard runs with the collected boundaries before the parent is set from
			// shareScale, offsetX and offsetY.
			CenterBoard(topBoundary, bottomBoundary, leftBoundary, rightBoundary);
			isInitTile = true;

			tileParentTransform.localScale = new Vector3(shareScale, shareScale, 1f);
			tileParentTransform.localPosition = new Vector3(offsetX, offsetY, 20f);
			// The world z is then forced to boardTileZPos, replacing the local z of 20 set above.
			tileParentTransform.position = new Vector3(tileParentTransform.position.x, tileParentTransform.position.y, boardTileZPos);
		}
		
		private bool hasPortalOut(NormalBoardTile tile)
		{
			return tile.PortalData is PortalOut;
		}
		
		private bool hasPortalIn(NormalBoardTile tile)
		{
			return tile.PortalData is PortalIn;
		}
		
		private bool hasCage(GenericBoardTileData tile)
		{
			return tile.HasCubeData() && tile.GetCubeData(TileLayer.Top) != null && tile.GetCubeData(TileLayer.Top).Type == CubeType.StandardCage;
		}
		
		/// <summary>
		/// Applies the shared board scale, offsets and z depths to the cube, bomb and consequence
		/// parents; the bomb parent gets only the scale.
		/// </summary>
		private void GenerateAllCubeTranformInScene()
		{
			Debug.Log("GenerateAllCubeTranformInScene");
			Transform cubeParentTransform = UnityEngine.GameObject.Find("3_Cubes").transform;
			Transform bombParentTransform = UnityEngine.GameObject.Find("4_Bombs").transform;
			Transform consequenceParentTransform = UnityEngine.GameObject.Find("6_Consequence").transform;
			
			isInitCube = true;
			bombParentTransform.localScale = new Vector3(shareScale, shareScale, 1f);
			
			cubeParentTransform.localScale = new Vector3(shareScale, shareScale, 1f);
			cubeParentTransform.localPosition = new Vector3(offsetX, offsetY, 20f);
			cubeParentTransform.position = new Vector3(cubeParentTransform.position.x, cubeParentTransform.position.y, cubeZPos);
			
			consequenceParentTransform.localScale = new Vector3(shareScale, shareScale, 1f);
			consequenceParentTransform.localPosition = new Vector3(offsetX, offsetY, -10f);
			consequenceParentTransform.position = new Vector3(consequenceParentTransform.position.x, consequenceParentTransform.position.y, consequenceZPos);
		}
		
		/// <summary>
		/// Waits out the 0.5 second move from UpdateObjectiveGem, then despawns the cube and
		/// removes it from DropControlUtil.
		/// </summary>
		private IEnumerator ReachButtomObject(GenericCube cube, string typeName)
		{
			yield return new WaitForSeconds(0.5f);
			CubeManager.inst.DeSpawnCube(cube);
            DropControlUtil.DestroyControlCube(cube.Type);
			
			// Each TARGET_TYPE whose lower-cased name equals typeName and which appears in the
			// level's targets adds one to GameTarget at that index.
			foreach (TALRORALevelData.TARGET_TYPE target in Enum.GetValues(typeof(TALRORALevelData.TARGET_TYPE)))
			{
				if (target.ToString().ToLower() != typeName)
					continue;
				
				int index = GameSceneManager.inst.CurrentLevelData.targetType.IndexOf(target);
				
				if (index >= 0)
					GameTarget[index]++;
			}
		}
		
		/// <summary>
		/// Maps a cube type to a level target type and passes it to the TARGET_TYPE overload; types
		/// with no mapping return false.
		/// </summary>
		private bool ProcessTargetCube(CubeType type)
		{
			if (CubeManager.IsNormalCube(type))
			{	
				if (CubeManager.IsTimeBomb(type))
					type = CubeManager.ConvertTimeBombTypeToNormalCubeType(type);
				
				// Normal types, with time bombs first mapped to their normal type, are parsed by
				// name, and Enum.Parse throws when no TARGET_TYPE has that name.
				TALRORALevelData.TARGET_TYPE target = (TALRORALevelData.TARGET_TYPE)Enum.Parse(typeof(TALRORALevelData.TARGET_TYPE), type.ToString());
				return ProcessTargetCube(target);
			}
			else
			{
				switch (type)
				{
					case CubeType.SuperTileBomb:
						return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.ColorBomb);
					case CubeType.SurroundTileBomb:
						return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.SurroundBomb);
					case CubeType.CrossTilebomb:
						return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.CrossBomb);
					case CubeType.HorizontalTilebomb:
					// Horizontal and vertical tile bombs both count toward VHBomb.
					case CubeType.VerticalTilebomb:
						return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.VHBomb);
					case CubeType.StandardBlocker1:
						return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.StandardBlocker1);
					case CubeType.StandardCage:
						return ProcessTargetCube(TALRORALevelData.TARGET_TYPE.StandardCage);
				}
				return false;
			}
		}
	}
}
