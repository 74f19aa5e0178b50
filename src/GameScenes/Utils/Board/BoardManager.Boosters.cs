/*
 * Runs the board-side parts of time-bomb cubes, match counting, in-game boosters and ghost
 * blockers for the partial BoardManager. activateBoosterToBoard checks the tapped tile and calls
 * BoosterManager.UseBooster with a purchase callback. On success, that callback builds a booster
 * object from delegates defined here: animation coroutines, checks on effect state and FX
 * callbacks. The FX callbacks are bound through SFXManager.SetupMiddleStateBoosterCallBack and run
 * when an effect reaches its middle state; they destroy or spawn cubes and add to Score. The
 * time-bomb helpers each scan every tile by row and act only on time bombs in the Mid layer of a
 * NormalBoardTile. The flags isBoosterTrigger and isNoTimeLimitBoosterUsed are shared with the
 * rest of BoardManager and gate further booster use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Data.Board;

namespace GameScenes.Utils.Board
{
	public partial class BoardManager : MonoBehaviour
	{
		/// <summary>
		/// Gives the Mid cube's type as an int, mapping a time bomb to its normal cube type so that
		/// a bomb matches like its plain colour. The tile must hold a Mid cube, since reading .Type
		/// on a null cube throws.
		/// </summary>
		private int getCubeTypeCallback(GameTile<GenericBoardTileData> tile)
		{
			CubeType cubeType = tile.UserData.GetCubeData(TileLayer.Mid).Type;
			
			if (CubeManager.IsTimeBomb(cubeType))
				cubeType = CubeManager.ConvertTimeBombTypeToNormalCubeType(cubeType);	
			
			return (int)cubeType;
		}

		
		#region Business Logic For Time Bomb

		/// <summary>
		/// Returns false at once when TimeBombCountDown is 0. Otherwise it returns true at the
		/// first Mid-layer time bomb whose BombValue has reached 0. It sends one achievement event
		/// per call and stops scanning there, so later bombs at 0 add no extra events.
		/// </summary>
		public bool IsTimeBombExploding()
		{
			if (CubeManager.inst.TimeBombCountDown == 0)
				return false;
			
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tile.UserData;
				if (!(tileData is NormalBoardTile))
					continue;
				
				GenericCube cube1 = tileData.GetCubeData(TileLayer.Mid);
				
				if (cube1==null || !CubeManager.IsTimeBomb(cube1.Type))
					continue;
				
				if (cube1.BombValue == 0)
				{
					AchievementManager.SendEventMessage(AchievementEventDefinition.EventDataType.TimeBombTrigger, "1");
					
					return true;
				}
			}
			
			return false; //The time bomb is still not exploded
		}
		
		/// <summary>
		/// Lowers the value of every time bomb on the board by calling DecrementBombValue;
		/// updateText is passed to each cube unchanged.
		/// </summary>
		private void DecrementTimeBombValues(bool updateText=true)
		{
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tile.UserData;
				if (!(tileData is NormalBoardTile))
					continue;
				
				GenericCube cube1 = tileData.GetCubeData(TileLayer.Mid);
				
				if (cube1==null || !CubeManager.IsTimeBomb(cube1.Type))
					continue;
				
				cube1.DecrementBombValue(updateText);
			}
		}
		
		/// <summary>
		/// Only refreshes the shown countdown text; the bomb values themselves are not changed.
		/// </summary>
		private void UpdateTimeBombText()
		{
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tile.UserData;
				if (!(tileData is NormalBoardTile))
					continue;

				GenericCube cube1 = tileData.GetCubeData(TileLayer.Mid);

				if (cube1==null || !CubeManager.IsTimeBomb(cube1.Type))
					continue;
				
				cube1.UpdateTimeBombText();
			}
		}

		/// <summary>
		/// Adds toAdd to every time bomb on the board; for example, 3 raises a bomb showing 2 to 5.
		/// </summary>
		public void AddTimeBombValues(int toAdd)
		{
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tile.UserData;
				if (!(tileData is NormalBoardTile))
					continue;
				
				GenericCube cube1 = tileData.GetCubeData(TileLayer.Mid);
				
				if (cube1==null || !CubeManager.IsTimeBomb(cube1.Type))
					continue;
				
				cube1.AddBombValue(toAdd);
			}
		}

		#endregion
		
		/// <summary>
		/// Records each run of three or more as a CombinationData entry in combinationList; shorter
		/// runs are ignored. For example, startTile (2,5), matchCount 4, xDir 1 and yDir 0 appends
		/// x=2, y=5, xDir=1, yDir=0, count=4.
		/// </summary>
		private void processMatchCallback(GameTile<GenericBoardTileData> startTile, int matchCount, int xDir, int yDir)
		{
			if (matchCount < 3)
				return;
			
			// CombinationData is used without new, so it is a value type: the list holds a copy,
			// and every field must be assigned before the Add compiles.
			CombinationData data;
			
			data.x = (int) startTile.X;
			data.y = (int) startTile.Y;
			data.xDir = xDir;
			data.yDir = yDir;
			data.count = matchCount;
			
			combinationList.Add(data);
		}
		
		/// <summary>
		/// Uses the same three-or-more threshold as processMatchCallback, but only counts runs
		/// instead of storing them.
		/// </summary>
		private void countMatchCallback(GameTile<GenericBoardTileData> startTile, int matchCount, int xDir, int yDir)
		{
			if (matchCount < 3)
				return;
				
			combinationCount++;
		}
		
		/// <summary>
		/// Visits every cube on every layer of tiles that hold cubes, and refreshes animation info
		/// only for normal cubes and BlastBlocker cubes.
		/// </summary>
		private void updateAnimationTransitionInfo()
		{	
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tile.UserData;
				
				if (!tileData.HasCubeData())
					continue;
				
				foreach(GenericCube cube in tileData.CubesData())
				{
					if (cube==null || !(cube.IsNormalCube() || cube.Type == CubeType.BlastBlocker))
						continue;
					
					cube.UpdateAnimationTransitionInfo();
				}
			}
		}

		/// <summary>
		/// Ticks the portal data on each tile that has one; tiles without a portal are skipped.
		/// </summary>
		private void updatePortalData()
		{
			foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tile.UserData;
				if(tileData.PortalData == null)
					continue;
				
				tileData.PortalData.Update();
			}
		}
		
		/// <summary>
		/// New cubes are held back while either the destroy-path-line delay or the beach-ball-drop
		/// delay is active.
		/// </summary>
		private bool canSpawnNewCubes() 
		{
			return !isDelayAfterDestroyPathLine && !isDelayBeachBallDrop;
		}
		
		/// <summary>
		/// All four conditions must hold. Short-circuiting means CheckAllCubeIsMoving runs only
		/// after the cheaper flag and list checks pass.
		/// </summary>
		private bool canCheckForCombination()
		{
			return !isDelayForBombSequence && cubeAnimList.Count == 0 && canSpawnNewCubes() && !CheckAllCubeIsMoving();
		}

		public bool IsBoosterTriggered()
		{
			return isBoosterTrigger;
		}
		
		/// <summary>
		/// returnResult is set only inside the UseBooster callbacks, which capture this local. So
		/// it can be true on return only if UseBooster runs the callback before returning; every
		/// rejected tile returns false.
		/// </summary>
		private bool activateBoosterToBoard(Vector2 positionInBoard)
		{
			bool returnResult = false;
			if (BoosterManager.inst.CurrentActiveIngameBooster != null)
			{
				// Taps are ignored while a booster is already in progress or the time-freeze
				// booster is active.
				if (!isBoosterTrigger && !isNoTimeLimitBoosterUsed)
				{
					// The target position is stored before the tile checks below, so it is stored
					// even when the tap is rejected.
					BoosterManager.inst.SetTargetForInGameBooster(positionInBoard);
					
					// TileList is indexed row first: [y][x].
					var tile = boardData.TileList[(int)positionInBoard.y][(int)positionInBoard.x];
					// No booster can be used on a tile whose Mid cube is a boss cube.
					if (tile.GetCubeData(TileLayer.Mid) != null && CubeManager.IsBossCube(tile.GetCubeData(TileLayer.Mid).Type))
					{
						return returnResult;
					}
					
					switch (BoosterManager.inst.CurrentActiveIngameBooster.BoosterType)
					{
						// Shuffle needs a Mid cube with nothing on the Top layer. The Mid cube
						// must be movable, not a BlastBlocker and not an objective cube.
						case BoosterTypeDef.ShuffleBoard:
							AnalyticsHelper.getInstance().SelectItem(AnalyticsHelper.ItemType.Shuffle);
							if (tile.GetCubeData(TileLayer.Mid) != null &&
							    tile.GetCubeData(TileLayer.Top) == null)
							{
								if ((tile.GetCubeData(TileLayer.Mid) != null &&
								     (!CubeManager.inst.cubeConfigList[(tile.GetCubeData(TileLayer.Mid).Type)].IsMovable ||
								      tile.GetCubeData(TileLayer.Mid).Type == CubeType.BlastBlocker ||
								      CubeManager.IsObjectiveCube(tile.GetCubeData(TileLayer.Mid).Type))))
								{
									return returnResult;
								}

								BoosterManager.inst.UseBooster(BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (purchaseSuccessful) =>
								{
									if (purchaseSuccessful)
									{
										AnalyticsHelper.getInstance().GetItem(AnalyticsHelper.ItemType.Shuffle);
										// The movable cube types are captured at purchase time and
										// given to ShuffleBooster, along with the warp-out,
										// warp-in and rebinding delegates defined later in this
										// file.
										List<CubeType> cubeList = boardData.GetAllMoveableCubeInBoard()
											.Select(m => m.Type).ToList();
										currentBooster = new ShuffleBooster(
											boardData.GetTotalMoveableCubeInBoard,
											clearAllExternalDataForRemoveColorCubeBoosterCallBack, 
											BoosterManager.inst.BoosterTargetBoardPosition,
											playShuffleCubeWarpOutCubeBoosterAnimation,
											cubeList,
											playWarpinSpawnCubeForShuffleBoardBooster, 
											bindWarpInSpawnCubeCallBack, 
											isBoosterFXStillInPlayList,
											this);
										isBoosterTrigger = true;
										AudioManager.inst.PlaySound(4012, 0.0f);
										returnResult = true;
									}
									else
									{
										// When the purchase fails, all booster buttons are
										// re-enabled and any pending auto path line is cleared;
										// this handling repeats in each case below.
										BoosterManager.inst.EnableAllBooster();
										_newAutoPathLine.Clear();
									}
								}, Analytics.ScreenType.GameScreen);
							}
							break;
						// Destroy-object accepts any tile with a Mid or Top cube, unless the Mid
						// cube is an objective cube; a rejected tile falls through to the final
						// return.
						case BoosterTypeDef.DestroyObject:
							AnalyticsHelper.getInstance().SelectItem(AnalyticsHelper.ItemType.RemoveObj);
							if (tile.GetCubeData(TileLayer.Mid) != null || tile.GetCubeData(TileLayer.Top) != null)
							{
								if (tile.GetCubeData(TileLayer.Mid) == null || !CubeManager.IsObjectiveCube(tile.GetCubeData(TileLayer.Mid).Type))
								{
									BoosterManager.inst.UseBooster(BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (purchaseSuccessful) =>
									{
										if (purchaseSuccessful)
										{
											currentBooster = new DestroyObjectBooster(
												checkIsBoosterAnimationIsDone,
												playDestroyObjectBoosterAnimation,
												BoosterManager.inst.BoosterTargetBoardPosition);
											isBoosterTrigger = true;
											AnalyticsHelper.getInstance().GetItem(AnalyticsHelper.ItemType.RemoveObj);
											AudioManager.inst.PlaySound(4011, 0.0f);
											returnResult = true;
										}
										else
										{
											BoosterManager.inst.EnableAllBooster();
											_newAutoPathLine.Clear();
										}
									}, Analytics.ScreenType.GameScreen);
								}
							}
							break;
						// Remove-colour uses the same Mid checks as shuffle, but allows a
						// Top-layer cube; only a Top cube with no Mid cube is refused.
						case BoosterTypeDef.RemoveColorCube:
							AnalyticsHelper.getInstance().SelectItem(AnalyticsHelper.ItemType.RemoveObjType);
							if (tile.GetCubeData(TileLayer.Mid) != null || tile.GetCubeData(TileLayer.Top) != null)
							{
								if (tile.GetCubeData(TileLayer.Mid) == null ||
								    !CubeManager.inst.cubeConfigList[(tile.GetCubeData(TileLayer.Mid).Type)].IsMovable ||
								    tile.GetCubeData(TileLayer.Mid).Type == CubeType.BlastBlocker ||
								    CubeManager.IsObjectiveCube(tile.GetCubeData(TileLayer.Mid).Type))
								{
									return returnResult;
								}
								
								BoosterManager.inst.UseBooster(BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (purchaseSuccessful) =>
								{
									if (purchaseSuccessful)
									{
										// The colour to remove is read from the tile's Mid cube
										// when the purchase callback runs.
										currentBooster = new RemoveColorCube(
											clearAllExternalDataForRemoveColorCubeBoosterCallBack,
											boardData.GetAllPositionInBoardForCubeType,
											playRemoveColorCubeBoosterAnimation,
											BoosterManager.inst.BoosterTargetBoardPosition,
											tile.GetCubeData(TileLayer.Mid).Type,
											this);
										isBoosterTrigger = true;
										AnalyticsHelper.getInstance().GetItem(AnalyticsHelper.ItemType.RemoveObjType);
										AudioManager.inst.PlaySound(4014, 0.0f);
										returnResult = true;
									}
									else
									{
										BoosterManager.inst.EnableAllBooster();
										_newAutoPathLine.Clear();
									}
								}, Analytics.ScreenType.GameScreen);
							}
							break;
						// Time-freeze needs no valid tile. isBoosterTrigger is set and then
						// cleared in the same callback, so other taps are not blocked. The freeze
						// itself is tracked by isNoTimeLimitBoosterUsed, which
						// activateNoTimeLimitBooster sets.
						case BoosterTypeDef.NoTimeLimitation:
							AnalyticsHelper.getInstance().SelectItem(AnalyticsHelper.ItemType.TimeStop);
							BoosterManager.inst.UseBooster(BoosterManager.inst.CurrentActiveIngameBooster.BoosterType, (purchaseSuccessful =>
							{
								if (purchaseSuccessful)
								{
									currentBooster = new NoTimeLimitation();
									isBoosterTrigger = true;
									GUIManager.inst.ShowFreezeTimeBar(true);
									activateNoTimeLimitBooster();
									AnalyticsHelper.getInstance().GetItem(AnalyticsHelper.ItemType.TimeStop);
									AudioManager.inst.PlaySound(4013, 0.0f);
									returnResult = true;
									isBoosterTrigger = false;
									Input.ResetInputAxes();
									_newAutoPathLine.Clear();
									GUIManager.inst.ForceStopHourGlass();
								}
								else
								{
									BoosterManager.inst.EnableAllBooster();
									_newAutoPathLine.Clear();
								}
							}), Analytics.ScreenType.GameScreen);
							break;
					}
				}
			}
			return returnResult;
		}
		
		/// <summary>
		/// Sets currentMoveLimitation to -1 and hides the booster icon. They stay so until
		/// deActivateNoTimeLimitBooster restores defaultLevelMoveLimitation.
		/// </summary>
		private void activateNoTimeLimitBooster()
		{
			currentMoveLimitation = -1;
			isNoTimeLimitBoosterUsed = true;
			GUIManager.inst.ForceHideBoosterIcon();
		}
		
		/// <summary>
		/// Restores the move limit, the freeze bar and the booster buttons only while the freeze is
		/// active. The flag is cleared in every case, so a repeated call changes nothing else.
		/// </summary>
		private void deActivateNoTimeLimitBooster()
		{
			if(isNoTimeLimitBoosterUsed)
			{
				GUIManager.inst.ForceShowBoosterIcon();
				currentMoveLimitation = defaultLevelMoveLimitation;				
				GUIManager.inst.ShowFreezeTimeBar(false);
				isBoosterTrigger = false;
				GUIManager.inst.ForceShowBoosterIcon();
				BoosterManager.inst.EnableAllBooster();
			}
			isNoTimeLimitBoosterUsed = false;
		}
		
		/// <summary>
		/// Asks SFXManager whether the booster effect at this scene position is in its middle
		/// state.
		/// </summary>
		private bool checkIsBoosterAnimationIsDone(Vector2 positionInScene, BOOSTER_FX_TYPE boosterType)
		{
			return SFXManager.inst.IsBoosterEffectIsPlayingInMiddleState(boosterType, positionInScene.x, positionInScene.y);
		}
		
		/// <summary>
		/// Returns (-1,-1) when the tile has neither a Mid nor a Top cube; otherwise it returns the
		/// tile's scene position. The callback is bound before the effect plays, so the tile is
		/// cleared when the effect reaches its middle state.
		/// </summary>
		private Vector2 playDestroyObjectBoosterAnimation(BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard)
		{
			int x = (int) positionInBoard.x;
			int y = (int) positionInBoard.y;
			var tile = boardData.TileList[y][x];
			if (tile.GetCubeData(TileLayer.Mid) == null && tile.GetCubeData(TileLayer.Top) == null)
			{
				return new Vector2(-1,-1);
			}
			//play animation
			Transform tileTransform = tile.TileSceneObject.transform;
			SFXManager.inst.SetupMiddleStateBoosterCallBack(destroyObjBoosterFXCallBack);
			SFXManager.inst.PlayBoosterFX(boosterType, tileTransform.position.x, tileTransform.position.y, 
				positionInBoard, 1, CubeType.None);
			return tileTransform.position;
		}

		/// <summary>
		/// Unbinds every SFX callback before clearing the tile, so a later effect won't fire this
		/// destroy again.
		/// </summary>
		private void destroyObjBoosterFXCallBack(BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard,CubeType cubeType)
		{
			SFXManager.inst.UnbindAllCallBack();
			destroyAllObjectInsideTile(targetPositionInBoard);
		}

		/// <summary>
		/// Binds the remove-colour callback, then plays effects on every tile that holds the tapped
		/// cube's type, in a random order, 0.1 s apart. Tiles whose Mid cube is already gone are
		/// skipped without a wait. With 5 matching cubes, the last effect starts about 0.4 s after
		/// the first. The callback stays bound even on the early exit.
		/// </summary>
		private IEnumerator playRemoveColorCubeBoosterAnimation(BOOSTER_FX_TYPE boosterType, Vector2 positionInBoard)
		{
			int x = (int) positionInBoard.x; 
			int y = (int) positionInBoard.y;
			List<Vector2> result = new List<Vector2>();
			GenericBoardTileData tile = boardData.TileList[y][x];
			SFXManager.inst.SetupMiddleStateBoosterCallBack(removeColorCubeBoosterFXCallBack);
			if (tile.GetCubeData(TileLayer.Mid) == null && tile.GetCubeData(TileLayer.Top) == null)
			{
				yield break;
			}
			result = boardData.GetAllPositionInBoardForCubeType(tile.GetCubeData(TileLayer.Mid).Type);
			List<int> randdomIndex = RandomUtil.GenerateRandomIndexList(result.Count);
			foreach (var index in randdomIndex)
			{
				GenericCube cubeLayer = boardData.TileList[(int) result[index].y][(int) result[index].x].GetCubeData(TileLayer.Mid);
				if (cubeLayer != null)
				{
				   SFXManager.inst.PlayBoosterFX(boosterType, cubeLayer.SceneObject.position.x, cubeLayer.SceneObject.position.y, 
					   result[index], 1, CubeType.None);
				   yield return new WaitForSeconds(0.1f);
				}
			}
		}
		
		/// <summary>
		/// Plays warp-out effects on movable cubes that have no Top-layer cube, 0.01 s apart. They
		/// are taken in the order of their hash codes.
		/// </summary>
		private IEnumerator playShuffleCubeWarpOutCubeBoosterAnimation(BOOSTER_FX_TYPE boosterType)
		{
			SFXManager.inst.SetupMiddleStateBoosterCallBack(warpOutCubeBoosterFXCallBack);
			List<Vector2> allMovablePos =  (boardData.GetAllMoveableCubeInBoard().OrderBy(b=>b.GetHashCode()).Select(m => m.PositionInBoard)).ToList();
			foreach (Vector2 pos in allMovablePos)
			{
				GenericCube cubeLayer = boardData.TileList[(int) pos.y][(int) pos.x].GetCubeData(TileLayer.Mid);
				if (cubeLayer != null && boardData.TileList[(int) pos.y][(int) pos.x].GetCubeData(TileLayer.Top) == null)
				{
					SFXManager.inst.PlayBoosterFX(boosterType, cubeLayer.SceneObject.position.x, cubeLayer.SceneObject.position.y, 
						pos, 1, CubeType.None);
					yield return new WaitForSeconds(0.01f);
				}
			}
		}

		/// <summary>
		/// Runs at the middle state of each remove-colour effect. It clears the Mid and Top cubes
		/// of that one tile, adds their BlastScore to Score and shows the sum as floating text.
		/// </summary>
		private void removeColorCubeBoosterFXCallBack(BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard,CubeType cubeType)
		{
			int x = (int) targetPositionInBoard.x;
			int y = (int) targetPositionInBoard.y;
			GenericBoardTileData selectedTile = boardData.TileList[y][x];
			GenericCube cube = selectedTile.GetCubeData(TileLayer.Mid);
			GenericCube topCube = selectedTile.GetCubeData(TileLayer.Top);
			GenericCube cubeBomb = selectedTile.GetCubeData(TileLayer.TileBomb);
			NormalBoardTile boardTile = ((NormalBoardTile) selectedTile);
			int scoreToAdd = 0;
			bool anyCubeRemoved = false;
			// The tile-bomb sequence is set up before the Mid cube is destroyed, because
			// CheckTileBombSequence reads the Mid cube's type.
			if (cubeBomb != null && cube != null)
			{
				CubeConfig cubeConfig =  CubeManager.inst.cubeConfigList[cubeBomb.Type];
				CheckTileBombSequence((NormalBoardTile) selectedTile, (int) selectedTile.GetCubeData(TileLayer.Mid).Type, null);
				BombSequencePool = TempBombSequencePool;
				// A one-tile sequence is queued; its radius and wall lists get null entries so
				// they stay the same length as TileList.
				GameScenes.Data.Board.Interface.IBombSequence newBombSequence = new GameScenes.Data.Board.BombNoneSequenceData();
				newBombSequence.OriginateTile = selectedTile;
				newBombSequence.TileList.Add(selectedTile);
				newBombSequence.TileRaduisList.Add(null);
				newBombSequence.WallList.Add(null);
				ProcessBombList.Add(newBombSequence);
			}
			if (cube != null)
			{
				CubeConfig cubeConfig =  CubeManager.inst.cubeConfigList[cube.Type];
				var indexOfObjective = getObjectiveGoalIndexInLevel(cube.Type);
				if (indexOfObjective != -1)
				{
					GUIManager.inst.PlayTargetCubeRunnintText(indexOfObjective);
				}
				destroyCubeInBoardTile(ref cube, ref boardTile, TileLayer.Mid);
				// For example, a Mid cube scoring 10 and a Top cube scoring 20 show 30. A regrowth
				// cage on Top is deactivated instead of destroyed and adds no score.
				scoreToAdd += cubeConfig.BlastScore;
				anyCubeRemoved = true;
			}
			if (topCube != null)
			{
				CubeConfig cubeConfig =  CubeManager.inst.cubeConfigList[topCube.Type];
				if (RegrowCageManager.GetInstance().IsTopLayerIsRegrownCage(selectedTile.PositionInBoard))
				{
					RegrowCageManager.GetInstance().DeactivateRegrowCage(selectedTile.PositionInBoard);
				}
				else
				{
					destroyCubeInBoardTile(ref topCube, ref boardTile, TileLayer.Top);
					scoreToAdd += cubeConfig.BlastScore;
				}
				anyCubeRemoved = true;
			}
			if (anyCubeRemoved)
			{
				SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, selectedTile.TileSceneObject.transform.position.x, selectedTile.TileSceneObject.transform.position.y, scoreToAdd.ToString());
				Score += scoreToAdd;
			}
		}


		/// <summary>
		/// Removes the Mid cube with destroyCubeInBoardTileWithoutProcessTargetCube, not
		/// destroyCubeInBoardTile, and adds no score.
		/// </summary>
		private void warpOutCubeBoosterFXCallBack(BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard,CubeType cubeType)
		{
			int x = (int) targetPositionInBoard.x;
			int y = (int) targetPositionInBoard.y;
			GenericBoardTileData selectedTile = boardData.TileList[y][x];
			GenericCube cube = selectedTile.GetCubeData(TileLayer.Mid);
			NormalBoardTile boardTile = ((NormalBoardTile) selectedTile);

			if (cube != null)
			{
				CubeConfig cubeConfig =  CubeManager.inst.cubeConfigList[cube.Type];
				destroyCubeInBoardTileWithoutProcessTargetCube(ref cube, ref boardTile, TileLayer.Mid);
			}
		}

		/// <summary>
		/// Switches the middle-state callback to the warp-in handler, so later shuffle effects
		/// spawn cubes instead of removing them.
		/// </summary>
		private void bindWarpInSpawnCubeCallBack()
		{
			SFXManager.inst.SetupMiddleStateBoosterCallBack(warpInCubeBoosterFXCallBack);
		}
		
		private bool isBoosterFXStillInPlayList(BOOSTER_FX_TYPE boosterType)
		{
			return SFXManager.inst.IsAnyBoosterFXStillExistInPlayList(boosterType);
		}
		
		/// <summary>
		/// Walks the positions GetSurroundPositionAtRadius gives for this radius. At each one it
		/// plays a warp-in effect carrying the front type of the list and removes that type. It
		/// returns the types left over; for example, 10 types and 6 positions return 4. The list is
		/// copied first, so the caller's list is not changed.
		/// </summary>
		private List<CubeType> playWarpinSpawnCubeForShuffleBoardBooster(BOOSTER_FX_TYPE boosterType, 
			Vector2 targetBoardPosition, 
			List<CubeType> cubeTypeList, int radius)
		{
			List<Vector2> totalPlayFx = boardData.GetSurroundPositionAtRadius(targetBoardPosition, radius);
			cubeTypeList = cubeTypeList.ToList();
			foreach (var pos in totalPlayFx)
			{
				int x = (int) pos.x;
				int y = (int) pos.y;
				GenericBoardTileData selectedTile = boardData.TileList[y][x];
				if (cubeTypeList.Count > 0)
				{
					SFXManager.inst.PlayBoosterFX(boosterType, selectedTile.TileSceneObject.position.x, selectedTile.TileSceneObject.position.y, 
						pos, 1, cubeTypeList[0]);
					cubeTypeList.RemoveAt(0);
				}
				else
				{
					break;
				}
			}
			return cubeTypeList;
		}

		/// <summary>
		/// Spawns the cube type carried by the effect into the target tile.
		/// </summary>
		private void warpInCubeBoosterFXCallBack(BOOSTER_FX_TYPE boosterType, Vector2 targetPositionInBoard,CubeType cubeType)
		{
			int x = (int) targetPositionInBoard.x; 
			int y = (int) targetPositionInBoard.y;
			GenericBoardTileData selectedTile = boardData.TileList[y][x];
			CubeManager.inst.SpawnCubeInTile(cubeType, selectedTile);
		}
		
		private void clearAllExternalDataForRemoveColorCubeBoosterCallBack()
		{
			SFXManager.inst.UnbindAllCallBack();
		}
		
		/// <summary>
		/// Clears every layer of one tile in TileLayer enum order, adding each cube's BlastScore. A
		/// tile with neither a Mid nor a Top cube is left as is and scores nothing.
		/// </summary>
		private void destroyAllObjectInsideTile(Vector2 positionInBoard)
		{
			int x = (int) positionInBoard.x;
			int y = (int) positionInBoard.y;
			NormalBoardTile tile = (NormalBoardTile) boardData.TileList[y][x];
			if (tile.GetCubeData(TileLayer.Mid) == null && tile.GetCubeData(TileLayer.Top) == null)
			{
				return;
			}
			int scoreToAdd = 0;
			Transform tileTransform = tile.TileSceneObject.transform;
			bool boosterDestroyCubeOnBoard = false;
			
			foreach (TileLayer layer in System.Enum.GetValues(typeof(TileLayer))) 
			{
				
				GenericCube cube = tile.GetCubeData(layer);
				if (cube != null)
				{
					CubeConfig config =  CubeManager.inst.cubeConfigList[cube.Type];
					if (config != null)
					{
						scoreToAdd += config.BlastScore;
						//clear board
						if (layer == TileLayer.Mid)
						{
							playCubeBreakEffect(tile);
						}
						else if (layer == TileLayer.Top && cube.Type == CubeType.StandardCage)
						{
							Transform tileSceneObject = cube.SceneObject;
							SFXManager.inst.PlayWebBreak(tileSceneObject.position.x, tileSceneObject.position.y);
						}
						else if (layer == TileLayer.TileBomb)
						{
							// A tile bomb starts a sequence from this tile, the same way as in
							// removeColorCubeBoosterFXCallBack.
							CheckTileBombSequence(tile, (int) tile.GetCubeData(TileLayer.Mid).Type, null);
							BombSequencePool = TempBombSequencePool;
							GameScenes.Data.Board.Interface.IBombSequence newBombSequence = new GameScenes.Data.Board.BombNoneSequenceData();
							newBombSequence.OriginateTile = tile;
							newBombSequence.TileList.Add(tile);
							newBombSequence.TileRaduisList.Add(null);
							newBombSequence.WallList.Add(null);
							ProcessBombList.Add(newBombSequence);
						}
						
						if (layer != TileLayer.TileBomb)
						{
							// A StandardBlocker1 also removes the tile's Mid cube through the
							// variant that skips target processing.
							if (cube.Type == CubeType.StandardBlocker1)
							{
								GenericCube cubeLayer = tile.GetCubeData(TileLayer.Mid);
								destroyCubeInBoardTileWithoutProcessTargetCube(ref cubeLayer, ref tile, TileLayer.Mid);
							}
							// A regrowth cage is removed with InDirectDestroy; every other cube
							// goes through destroyCubeInBoardTile.
							if (cube.Type == CubeType.RegrowthCage)
							{
								cube.InDirectDestroy();
								boosterDestroyCubeOnBoard = true;
							}
							else
							{
								destroyCubeInBoardTile(ref cube, ref tile, layer);
								boosterDestroyCubeOnBoard = true;
							}
						}

						// DestroySwap names the cube that replaces a destroyed one. The loop
						// destroys each replacement in turn and adds its score until the name is
						// empty or no config exists. For example, A→B→"" scores A plus B.
						while (config != null && config.DestroySwap != String.Empty)
						{
							CubeType type = (CubeType) System.Enum.Parse(typeof(CubeType), config.DestroySwap);
							config = CubeManager.inst.cubeConfigList[type];
							if (config != null)
							{
								if (layer == TileLayer.Mid)
								{
									playCubeBreakEffect(tile);
								}
								cube = tile.GetCubeData(layer);
								scoreToAdd += config.BlastScore;
								destroyCubeInBoardTile(ref cube, ref tile, layer);
							}
						}
					}
				}
				
			}

			if(boosterDestroyCubeOnBoard)
			{
				// On clear-board levels, bonus time starts only once no target tile remains. On
				// other levels any destruction by the booster starts it.
				if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.ClearBoard)
				{
					int targetOnBoard = boardData.CountTotalCubeTypeInboard(CubeType.TargetTile1);
					int targetUnderCage = boardData.CountTotalCubeTypeInboard(CubeType.TargetTile2);
					if (targetOnBoard + targetUnderCage == 0)
					{
						GameSceneManager.inst.IsTriggerBonusTime = true;
					}
				}
				else
				{
					GameSceneManager.inst.IsTriggerBonusTime = true;
				}
			}
			
			// The score text is shown even when the total is 0.
			SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, scoreToAdd.ToString());
			Score += scoreToAdd;
		}
		
		
		private void transitionToWaitForUserInputCallback(GameFlow.State fromState)
		{
			// Per-move board updates (toggle traps, regrowth cages, bomb text, ghosts) run only
			// when a move was spent and play comes back from ResolveCombination's state id.
			if (justSpentMove && fromState.Id == (int)Data.Board.Interface.Match3Flow.GameState.ResolveCombination)
			{
				WallManager.UpdateToggleTraps();
				
				RegrowCageManager.GetInstance().UpdateRegrowCage();
				
				justToggleTrapWalls = true;
				
				UpdateTimeBombText();
				UpdateGhosts();
			}
			
			// Cleared on every entry, so the per-move updates above need a new move before they
			// run again.
			justSpentMove = false;
		}
		
		/// <summary>
		/// On clear-board levels only the two target tile types count, and on reach-score levels
		/// nothing counts. Otherwise a type counts if it matches any of the level's targetType
		/// entries after conversion.
		/// </summary>
		public bool IsTargetType(CubeType cubeType)
		{
			if (GameSceneManager.inst.CurrentLevelData.objective ==TALRORALevelData.OBJECTIVE.ClearBoard)
			{
                return cubeType == CubeType.TargetTile1 || cubeType == CubeType.TargetTile2;
			}
			if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore)
			{
				return false;
			}
			foreach (var targetType in GameSceneManager.inst.CurrentLevelData.targetType)
			{
				if (cubeType == convertTargetTypeToCubeType(targetType))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Turns each GhostBlocker on a Top layer into a Possessed state on that tile's Mid cube,
		/// then removes the ghost cube and despawns it. A ghost tile must hold a Mid cube, because
		/// SetStatus is called on it without a null check.
		/// </summary>
		void InitGhosts()
		{
			foreach(GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
			{
				GenericBoardTileData tileData = tile.UserData;

				GenericCube cube1 = tileData.GetCubeData(TileLayer.Top);
			
				if (cube1!=null && cube1.Type == CubeType.GhostBlocker)
				{
					GenericCube cubeMid = tileData.GetCubeData(TileLayer.Mid);
					cubeMid.SetStatus(GenericCube.CubeStatus.Possessed);
					tileData.SetCubeData(TileLayer.Top, null);
					
					CubeManager.inst.DeSpawnCube(cube1);
					
					cubeMid.UpdatePossessedState();
				}
			}
		}

		/// <summary>
		/// Passed to GhostEffect.Play as its on-arrival callback; it does nothing.
		/// </summary>
		void OnGhostReachedTarget(Transform startCube, Transform endCube)
		{
		}

		/// <summary>
		/// Creates the ghost effect from its prefab, scaled by APP_SCALE on x and y, and plays it
		/// from the start cube's scene object to the end cube's.
		/// </summary>
		void SpawnGhostsFx(GenericCube startCube, GenericCube endCube)
		{
			Transform ghosFx = (Transform)UnityEngine.GameObject.Instantiate(SFXManager.inst.GhostFxPrefab);
			ghosFx.localScale = new Vector3(Main.APP_SCALE, 
				Main.APP_SCALE, 1);

			GhostEffect effect = ghosFx.GetComponent<GhostEffect>();
			effect.Play(startCube.SceneObject, endCube.SceneObject, OnGhostReachedTarget);
		}
	}
	
}
