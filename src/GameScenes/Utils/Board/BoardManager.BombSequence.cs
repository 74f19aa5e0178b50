/*
 * Resolves bomb blasts on the board one step per call and scores what they destroy.
 * ProcessBombSequence walks ProcessBombList and sends BombSequenceData entries to
 * ProcessSequencedBomb, which handles BombStep tiles per call, and all other entries to
 * ProcessNonSequencedBomb, which handles the whole tile list at once. Both paths run each tile
 * through preDestroyTile, then tryDestroyCube layer by layer, then processRadiusTiles and
 * processWallSequence, and add to Score. Bombs hit during a blast move out of BombSequencePool and
 * are appended to ProcessBombList after the pass, while _destroyTileList stops a tile-bomb layer
 * from being destroyed twice until every sequence has finished. The file also holds a board
 * shuffle coroutine and the drawing of the selection path line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameScenes.Data;
using GameScenes.Data.Board;
using GameScenes;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Cubes;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;


namespace GameScenes.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        #region SFX

        /// <summary>
        /// Expects a Mid-layer cube, which it dereferences without a check. Type values at or below
        /// Corn get the fruit effect indexed by that value. Among higher values only
        /// RandomCubeBlocker gets a visual effect. The combo destroy sound plays in every case.
        /// </summary>
        private void playCubeBreakEffectWithNoFlyingCheck(GenericBoardTileData tile)
        {
            GenericCube _cubeData = tile.GetCubeData(TileLayer.Mid);
            int cubeType = (int)_cubeData.Type;
            Transform effectTransform = tile.TileSceneObject.transform;

            if (cubeType > (int)CubeType.Corn)
            {
                switch (cubeType)
                {
                    case (int)CubeType.RandomCubeBlocker:
                        SFXManager.inst.PlayBlockBlastFX(effectTransform.position.x, effectTransform.position.y);
                        break;
                }
            }
            else
            {
                SFXManager.inst.PlayFruitFX(cubeType, effectTransform.position.x, effectTransform.position.y);
            }
			AudioManager.inst.PlaySound(GameSoundList.Combo_Destroy);
        }

        /// <summary>
        /// Only the three streak bombs and SuperTileBomb produce an effect; any other type plays
        /// nothing.
        /// </summary>
        private void playBombEffect(GenericBoardTileData tile, TileLayer layer, List<IBombSequence> newTileSequence)
        {
            Transform effectTransform = tile.TileSceneObject.transform;
            switch (tile.GetCubeData(layer).Type)
            {
                case CubeType.SurroundTileBomb:
                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.SURROUND, effectTransform.position.x, effectTransform.position.y);
                    break;
                case CubeType.HorizontalTilebomb:
                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, effectTransform.position.x, effectTransform.position.y);
                    break;
                case CubeType.VerticalTilebomb:
                    SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, effectTransform.position.x, effectTransform.position.y);
                    break;
                case CubeType.SuperTileBomb:
					// The colour streak depends on the sequence most recently added by
					// preDestroyTile, so with nothing queued yet it returns silently.
					if(newTileSequence.Count == 0)
						return;

					var _sequence = newTileSequence[newTileSequence.Count - 1];
					// The found tile only acts as a check that the queued sequence has at least
					// one tile with a Mid cube; the effect itself plays at this tile's position.
					var _firstTile = _sequence.TileList.FirstOrDefault(t => t.GetCubeData(TileLayer.Mid) != null);
					if(_firstTile != null)
					{
						SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.COLOR, effectTransform.position.x, effectTransform.position.y, MAXRESET_COUNT);
					}
                    break;
            }
        }

        /// <summary>
        /// Handles the extra tiles hit around a blast step. Each entry is cast to NormalBoardTile,
        /// so the list must hold only that type.
        /// </summary>
        private void processRadiusTiles(List<GenericBoardTileData> tileRadiusList, bool isCombineSequence)
        {
            for (int i = 0; i < tileRadiusList.Count; i++)
            {
                NormalBoardTile b = (NormalBoardTile)tileRadiusList[i];
                Transform effectTransform = b.TileSceneObject.transform;
                if (b.GetCubeData(TileLayer.Mid) != null) { playCubeBreakEffect(b); }


                // Only the first layer holding a cube is processed, because of the break at the
                // end; the TileBomb layer is never touched here. A tile with both a Top and a Mid
                // cube therefore loses only the Top one in this call.
                foreach (var layer in allTileLayers)
                {
                    if (layer != TileLayer.TileBomb)
                    {
                        GenericCube currentCube = b.GetCubeData(layer);
                        if (currentCube == null) continue;

                        //Play Cube Effect
                        if (layer == TileLayer.Top && b.GetCubeData(layer).Type == CubeType.StandardCage)
                        {
                            SFXManager.inst.PlayWebBreak(effectTransform.position.x, effectTransform.position.y);
                        }

                        CubeType cubeType = currentCube.Type;
                        // Time bombs count toward the goal of their plain cube type, but the score
                        // below still uses the original time bomb type.
                        if (CubeManager.IsTimeBomb(cubeType))
                        {
                            cubeType = CubeManager.ConvertTimeBombTypeToNormalCubeType(cubeType);
                        }

                        //Check Goal
                        int goalIndex = getObjectiveGoalIndexInLevel(cubeType);
                        // A goal cube is flown to the objective panel instead of being destroyed
                        // in place. Both branches show and add the same score.
                        if (goalIndex != -1)
                        {
                            var score = CubeManager.inst.GetCubeScore(currentCube.Type, isCombineSequence);
                            SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, b.TileSceneObject.position.x, b.TileSceneObject.position.y, score.ToString());
                            Score += score;
                            SetupFlyingToObjectivePanel(b, currentCube, goalIndex, layer);
                        }
                        else
                        {
                            currentCube.InDirectDestroy();
                            var score = CubeManager.inst.GetCubeScore(currentCube.Type, isCombineSequence);
                            SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, b.TileSceneObject.position.x, b.TileSceneObject.position.y, score.ToString());
                            Score += score;
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walls at a null index are skipped. Every other wall adds its BlastScore, even in a
        /// combine sequence and even when it is not destroyed.
        /// </summary>
        private void processWallSequence(List<GenericWall> wallList, Vector2 bombOrigin, bool isCombineSequence)
        {
            for (int i = 0; i < wallList.Count; i++)
            {
                GenericWall _wall = wallList[i];
                if (_wall == null)
                    continue;

                CubeConfig _wallConfig = CubeManager.inst.cubeConfigList[_wall.Type];
                bool isWallDestroyed = false;
                // Whether the wall breaks depends on its config flag for the current kind of
                // blast: the combine flag for combine sequences and the blast flag otherwise.
                if (isCombineSequence && _wallConfig.IsDesCombineRd)
                {
                    isWallDestroyed = true;
                }
                else if (!isCombineSequence && _wallConfig.IsDesBlast)
                {
                    isWallDestroyed = true;
                }

                if (isWallDestroyed)
                {
                    // If WallManager refuses the wall, for example because it is already queued,
                    // the loop moves on and the wall's score is not added again.
                    if (!WallManager.AddWallDataToDestroyList(_wall, bombOrigin))
                        continue;
                }
                Score += _wallConfig.BlastScore;
            }
        }

        /// <summary>
        /// Runs once per tile before its layers are destroyed. Effects play only when both the
        /// scene object and the Mid cube exist, and objective gems get no break effect.
        /// </summary>
        private void preDestroyTile(GenericBoardTileData tile, IBombSequence currentSequence, List<IBombSequence> newTileSequence)
        {
            //play effect
            var currentCubeData = tile.GetCubeData(TileLayer.Mid);
            if (tile.TileSceneObject != null && currentCubeData != null)
            {
                if (!currentCubeData.IsObjectiveGem())
                {
                    playCubeBreakEffect(tile);
                }

                if (CubeManager.IsTileBomb(currentSequence.Type))
                {
                    Transform effectTransform = tile.TileSceneObject.transform;
                    SFXManager.inst.PlayBombBlastFX(currentSequence.Type, effectTransform.position.x, effectTransform.position.y);
                }
            }
            // A bomb waiting in the pool at this position is triggered by moving it into
            // newTileSequence. Removing it from the pool makes sure it fires only once.
            if (BombSequencePool != null && BombSequencePool.ContainsKey(tile.PositionInBoard))
            {
                newTileSequence.Add(BombSequencePool[tile.PositionInBoard]);
                BombSequencePool.Remove(tile.PositionInBoard);
            }
        }

        /// <summary>
        /// Destroys or protects the cube on one layer and adds its score to blastScore. A true
        /// return lets the caller go on to the next layer, and false makes it stop, which shields
        /// the layers below. The caller must make sure the layer holds a cube.
        /// </summary>
        private bool tryDestroyCube(GenericBoardTileData tile, TileLayer layer, IBombSequence currentSequence, List<IBombSequence> newTileSequence, ref int blastScore, bool sequenced)
        {
            var currentCube = tile.GetCubeData(layer);
            bool isTileHasScenObject = tile.TileSceneObject != null;
            // A tile-bomb layer goes off at most once per bomb list, because _destroyTileList is
            // cleared only when every sequence has finished.
            if (layer == TileLayer.TileBomb)
            {
                if (_destroyTileList.Contains(tile))
                    return true;

                int bombCubeType = (int)tile.GetCubeData(TileLayer.TileBomb).Type;

                // A covered tile bomb is left intact, but the caller still goes on to the lower
                // layers.
                if (tile.GetCubeData(TileLayer.Top) != null)
                {
                    return true;
                }
                if (bombCubeType > (int)CubeType.Corn)
                {
                    if (isTileHasScenObject)
                    {
                        playBombEffect(tile, layer, newTileSequence);
                    }
                    else if (tile.GetCubeData(layer).Type == CubeType.SuperTileBomb)
                    {
                        playBombEffect(currentSequence.OriginateTile, layer, newTileSequence);
                    }
                }
                else if (bombCubeType <= (int)CubeType.Corn)
                {
                    Transform effectTransform = tile.TileSceneObject.transform;
                    SFXManager.inst.PlayFruitFX(bombCubeType, effectTransform.position.x, effectTransform.position.y);
                }

                // When a Mid cube is present, the scores of both the Mid cube and the bomb are
                // added, using combine scores inside a combine sequence.
                if (tile.GetCubeData(TileLayer.Mid) != null)
                {
                    if (!currentSequence.IsThisCombineSequence)
                    {
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.Mid).Type].BlastScore;
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.TileBomb).Type].BlastScore;
                    } else
                    {
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.Mid).Type].CombineScore;
                        blastScore += CubeManager.inst.cubeConfigList[tile.GetCubeData(TileLayer.TileBomb).Type].CombineScore;
                    }
                }
                //Destroy
                currentCube.InDirectDestroy();

                currentCube.ResetGameObjectStateToIdle();


                _destroyTileList.Add(tile);

                return true;
            }

            //Skip destruction
            if (!sequenced && tile.GetCubeData(TileLayer.Mid) != null && tile.GetCubeData(TileLayer.Mid).Type >= CubeType.StandardBlocker4 && tile.GetCubeData(TileLayer.Mid).Type <= CubeType.StandardBlocker5)
            {
                return true;
            }

            if (sequenced && tile.GetCubeData(TileLayer.Mid) != null && tile.GetCubeData(TileLayer.Mid).Type == CubeType.CreepingBlocker)
            {
                return true;
            }

            //Get cubecinfig
            var cubeType = tile.GetCubeData(layer).Type;
            var cubeConfig = CubeManager.inst.cubeConfigList[cubeType];
            // A cage on the Top layer absorbs the hit: it is destroyed and scored, then false
            // stops the cube below from being hit in the same pass.
            if (layer == TileLayer.Top && CubeManager.IsInCage(cubeType))
            {
                //Check already destroyed
                if (!currentCube.IsCubeMarkAsDestroyed())
                {

                    if (isTileHasScenObject)
                    {
                        Transform effectTransform = tile.TileSceneObject.transform;
                        if (cubeType == CubeType.StandardCage)
                        {
                            SFXManager.inst.PlayWebBreak(effectTransform.position.x, effectTransform.position.y);
                        }
                    }

                    // A regrown cage that is not active returns true without being scored or
                    // destroyed, so the caller moves on to the next layer.
                    if (RegrowCageManager.GetInstance().IsTopLayerIsRegrownCage(currentCube.PositionInBoard) && !RegrowCageManager.GetInstance().IsRegrowCageIsActive(currentCube.PositionInBoard))
                    {
                        return true;
                    }

                    if (!currentSequence.IsThisCombineSequence)
                    {
                        blastScore += cubeConfig.BlastScore;
                    } else
                    {
                        blastScore += cubeConfig.CombineScore;
                    }
                    currentCube.InDirectDestroy();
                    //Destroy
                    return false;
                }
                // A cage already marked as destroyed no longer shields anything, so processing
                // goes on to the lower layers.
                return true;
            }


            // Standard blockers on Mid also stop the pass after one hit. Unlike the other
            // branches, this one always adds BlastScore, even in a combine sequence.
            if (layer == TileLayer.Mid && CubeManager.IsStandardBlocker(cubeType))
            {
                //Check already destroyed
                if (!currentCube.IsCubeMarkAsDestroyed())
                {
                    blastScore += cubeConfig.BlastScore;
                    //Destroy
                    currentCube.InDirectDestroy();
                    return false;
                }
                return true;
            }

            // Ordinary cubes are scored, destroyed and reset to idle, and processing goes on to
            // the next layer.
            if (!currentSequence.IsThisCombineSequence)
            {
                blastScore += cubeConfig.BlastScore;
            } else
            {
                blastScore += cubeConfig.CombineScore;
            }
            //Set animate
            currentCube.InDirectDestroy();
            currentCube.ResetGameObjectStateToIdle();
            return true;
        }

        #endregion

        /// <summary>
        /// Advances a stepped sequence by at most BombStep tiles per call and removes them from the
        /// front of its three parallel lists. TileList, TileRaduisList and WallList must stay the
        /// same length, because index i is shared across them.
        /// </summary>
        private void ProcessSequencedBomb(IBombSequence currentSequence, List<IBombSequence> newTileSequence)
        {
            if (!currentSequence.IsPlayOriginTileEffectDone)
            {
                //tính sát thương kết hợp
                processWallSequence(currentSequence.WallAtOriginalTile, currentSequence.OriginateTile.PositionInBoard, currentSequence.IsThisCombineSequence);
                currentSequence.WallAtOriginalTile.Clear();

                //Play effect
                switch (currentSequence.Type)
                {
                    // Cross bombs play both streaks and never wait for the origin delay.
                    // GrandCross, Surround and Super set the flag first, so after an early delay
                    // return the next call goes straight to the tiles.
                    case CubeType.CrossTilebomb:
                        playStreakEffect(STREAK_FX_TYPE.HORISONTAL, currentSequence.OriginateTile);
                        playStreakEffect(STREAK_FX_TYPE.VERTICAL, currentSequence.OriginateTile);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        break;
                    case CubeType.GrandCross:
                        playStreakEffect(STREAK_FX_TYPE.GRANDCROSS, currentSequence.OriginateTile);
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence))
                            return;
                        break;
                    case CubeType.SurroundTileBomb: //Play Effect at original -tile
                    case CubeType.SuperTileBomb:
                        currentSequence.IsPlayOriginTileEffectDone = true;
                        if (checkDelayForOriginalTile(currentSequence))
                            return;
                        break;
                }
            }

            //Play Swap Effect
            if (!currentSequence.IsPlayEffectTileDone)
            {
                currentSequence.IsPlayEffectTileDone = true;
                if (currentSequence.Type == CubeType.CrossColor)
                {
					AudioManager.inst.PlaySound (GameSoundList.CC_Explode);
                }
            }

            //Process Tile
            for (int i = 0; i < currentSequence.TileList.Count; i++)
            {
                var _blastScore = 0;
                // Tiles that are not NormalBoardTile skip destruction, but their radius and wall
                // entries at the same index are still processed.
                if (currentSequence.TileList[i] is NormalBoardTile)
                {
                    GenericBoardTileData tile = (GenericBoardTileData)currentSequence.TileList[i];

                    preDestroyTile(tile, currentSequence, newTileSequence);

                    foreach (var layer in allTileLayers)
                    {
                        if (tile.GetCubeData(layer) != null)
                        {
                            if (!tryDestroyCube(tile, layer, currentSequence, newTileSequence, ref _blastScore, true))
                            {
                                break;
                            }
                        }
                    }
                    if (_blastScore != 0)
                    {
                        // The flag is still false here only for types that the switch above did
                        // not handle. This way a SurroundTileBombChild plays its origin streak
                        // once, on the first tile that scores.
                        if (currentSequence.Type == CubeType.SurroundTileBombChild && !currentSequence.IsPlayOriginTileEffectDone)
                        {
                            playStreakEffect(STREAK_FX_TYPE.MULTICOLORCHILD, currentSequence.OriginateTile);
                            currentSequence.IsPlayOriginTileEffectDone = true;
                        }
                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, tile.TileSceneObject.transform.position.x, tile.TileSceneObject.transform.position.y, _blastScore.ToString());

                        Score += _blastScore;
                    }
                }
                if (currentSequence.TileRaduisList[i] != null)
                {
                    processRadiusTiles(currentSequence.TileRaduisList[i], currentSequence.IsThisCombineSequence);
                }

                if (currentSequence.WallList[i] != null)
                {
                    processWallSequence(currentSequence.WallList[i], currentSequence.OriginateTile.PositionInBoard, currentSequence.IsThisCombineSequence);
                }

                // Stops after BombStep tiles. With BombStep 2 and three tiles, indices 0 and 1 are
                // processed here and one tile is left for the next call. If BombStep is zero or
                // less, the whole list is processed and nothing is removed below.
                if (i == currentSequence.BombStep - 1)
                {
                    break;
                }
            }

            //Remove BombStep in tileList, TileRadiusList ,WallList
            for (int i = 1; i <= currentSequence.BombStep; i++)
            {
                // The guard stops RemoveAt from running on an empty list when BombStep is larger
                // than the number of tiles left. The three lists are trimmed together so that
                // their indices stay aligned.
                if (currentSequence.TileList.Count == 0)
                    continue;

                this.currentBombSequenceCount = 0;
                this.currentDelayCount = 0;
                currentSequence.TileList.RemoveAt(0);
                currentSequence.TileRaduisList.RemoveAt(0);
                currentSequence.WallList.RemoveAt(0);
            }

            currentSequence.UpdateModifierStep();
        }

        /// <summary>
        /// Resolves a whole non-stepped sequence in one call, then empties its lists to mark it
        /// finished. The origin flag is set before any possible delay return, so on the next call
        /// the origin block is skipped and the tiles are processed.
        /// </summary>
        private void ProcessNonSequencedBomb(IBombSequence currentSequence, List<IBombSequence> newTileSequence)
        {
            if (!currentSequence.IsPlayOriginTileEffectDone)
            {
                currentSequence.IsPlayOriginTileEffectDone = true;

                //Calculate combined wall
                processWallSequence(currentSequence.WallAtOriginalTile, currentSequence.OriginateTile.PositionInBoard, currentSequence.IsThisCombineSequence);
                currentSequence.WallAtOriginalTile.Clear();

                NormalBoardTile _originTile = (NormalBoardTile)currentSequence.OriginateTile;
                Transform effectTransform = _originTile.TileSceneObject.transform;

                switch (currentSequence.Type)
                {
                    case CubeType.CrossTilebomb:
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, effectTransform.position.x, effectTransform.position.y);
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, effectTransform.position.x, effectTransform.position.y);
                        if (checkDelayForOriginalTile(currentSequence))
                            return;
                        break;
                    case CubeType.GrandCross:
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.HORISONTAL, effectTransform.position.x, effectTransform.position.y);
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.VERTICAL, effectTransform.position.x, effectTransform.position.y);
                        SFXManager.inst.PlayStreakFX(STREAK_FX_TYPE.SURROUND, effectTransform.position.x, effectTransform.position.y);
                        if (checkDelayForOriginalTile(currentSequence))
                            return;
                        break;
                    // The super bomb draws a thunder line from the origin to every target and then
                    // always returns. Its tiles are therefore destroyed on the next call, once the
                    // flag is set.
                    case CubeType.SuperTileBomb:
                        float _src_x = currentSequence.OriginateTile.TileSceneObject.position.x, _src_y = currentSequence.OriginateTile.TileSceneObject.position.y;
                        Vector2 _src_index = currentSequence.OriginateTile.PositionInBoard;
                        foreach (GenericBoardTileData tile in currentSequence.TileList)
                        {
                            float _dest_x = tile.TileSceneObject.position.x, _dest_y = tile.TileSceneObject.position.y;
                            Vector2 _dest_index = tile.PositionInBoard;
                            SFXManager.inst.PlayThunderEffect(currentSequence.Type, _src_x, _src_y, _dest_x, _dest_y, _src_index, _dest_index);
                        }
                        playStreakEffect(STREAK_FX_TYPE.COLOR, currentSequence.OriginateTile);

                        if (checkDelayForOriginalTile(currentSequence))
                            return;

                        return;
                }
            }

            //Process Sequence Tile Effect
            if (!currentSequence.IsPlayEffectTileDone)
            {
                currentSequence.IsPlayEffectTileDone = true;
            }

            //combo line score
            ComboData _combo = null;
            // Combo scoring applies only to combine sequences for which ComboManager finds combo
            // data. Without it, each tile's blast score is shown and added separately.
            bool isAddComboData = currentSequence.IsThisCombineSequence;
            int _mainScore = 0, _tileBombScore = 0, _radaraScore = 0;
            var _tempTileList = currentSequence.TileList.Count;
            if (isAddComboData)
            {
                _combo = ComboManager.GetComboDataFromTileList(currentSequence.TileList);
                isAddComboData = (_combo != null);
            }

            //Process Tile
            for (int i = 0; i < currentSequence.TileList.Count; i++)
            {
                var _blastScore = 0;
                if (currentSequence.TileList[i] is NormalBoardTile)
                {
                    GenericBoardTileData _tile = (GenericBoardTileData)currentSequence.TileList[i];

                    preDestroyTile(_tile, currentSequence, newTileSequence);

                    foreach (var layer in allTileLayers)
                    {
                        GenericCube _tileData = _tile.GetCubeData(layer);
                        if (_tileData == null)
                            continue;

                        if (layer == TileLayer.Mid)
                        {
                            // Assigned rather than summed, so after the loop this holds the score
                            // of the last Mid cube visited. Scores of the other layers build up in
                            // _radaraScore.
                            _mainScore = CubeManager.inst.GetCubeScore(_tileData.Type, currentSequence.IsThisCombineSequence);
                        }
                        else
                        {
                            _radaraScore += CubeManager.inst.GetCubeScore(_tileData.Type, currentSequence.IsThisCombineSequence);
                        }

                        // The scores above are taken before tryDestroyCube runs, so a layer counts
                        // toward the combo score even if that call protects it.
                        if (!tryDestroyCube(_tile, layer, currentSequence, newTileSequence, ref _blastScore, false))
                        {
                            break;
                        }
                    }
                    if (_blastScore != 0 && !isAddComboData)
                    {
                        SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, _tile.TileSceneObject.transform.position.x, _tile.TileSceneObject.transform.position.y, _blastScore.ToString());
                        Score += _blastScore;
                    }
                }
                // Radius and wall lists are indexed only within the tile count taken before the
                // loop started.
                if (i < _tempTileList)
                {
                    if (currentSequence.TileRaduisList[i] != null)
                    {
                        processRadiusTiles(currentSequence.TileRaduisList[i], currentSequence.IsThisCombineSequence);
                    }

                    if (currentSequence.WallList[i] != null)
                    {
                        processWallSequence(currentSequence.WallList[i], currentSequence.OriginateTile.PositionInBoard, currentSequence.IsThisCombineSequence);
                    }
                }
            }

            // The combo score is the new score for the tile count, multiplied by the count and by
            // the streak factor, plus the other-layer scores. For example, with 4 tiles, a new
            // score of 10 and a factor of 2: 10 × 4 × 2 + 5 = 85 when _radaraScore is 5.
            if (isAddComboData)
            {
                //add combo score
                _tileBombScore += ComboManager.ScoreData.CalculateNewScore(currentSequence.TileList.Count, _mainScore);
                _tileBombScore *= currentSequence.TileList.Count;
                _tileBombScore *= ComboManager.GetStreakCountFromTotalCubeInCombo(currentSequence.TileList.Count);
                _tileBombScore += _radaraScore;
                Score += _tileBombScore;
                SFXManager.inst.PlayTextFX(TEXT_FX_TYPE.WHAT, _combo.TextPosition.x, _combo.TextPosition.y, _tileBombScore.ToString());
                // Marks the combo text as shown.
                _combo.IsAlreadyShowText = true;
            }

            // Emptying all three lists is what the finish check in ProcessBombSequence reads as a
            // completed sequence.
            currentSequence.TileList.Clear();
            currentSequence.TileRaduisList.Clear();
            currentSequence.WallList.Clear();
        }

        /// <summary>
        /// Runs one pass over every active sequence. Bombs triggered during the pass are collected
        /// separately and appended afterwards, because adding to ProcessBombList inside its foreach
        /// would throw. The appended bombs run from the next call.
        /// </summary>
        private void ProcessBombSequence()
        {
            List<IBombSequence> newTileSequence = new List<IBombSequence>();
            foreach (IBombSequence currentSequence in ProcessBombList)
            {
                if (currentSequence is BombSequenceData)
                {
                    ProcessSequencedBomb(currentSequence, newTileSequence);
                }
                else
                {
                    ProcessNonSequencedBomb(currentSequence, newTileSequence);
                }
            }

            if (newTileSequence.Count > 0)
            {
                ProcessBombList.AddRange(newTileSequence);
            }

            // The bomb list counts as finished only when every sequence, including any just
            // appended, has an empty TileList.
            bool isAllBombListFinish = true;
            foreach (var currentSequence in ProcessBombList)
            {
                if (currentSequence.TileList.Count > 0)
                {
                    isAllBombListFinish = false;
                }
            }

            if (!isAllBombListFinish)
            {
                currentBombSequenceCount = 0;
                currentDelayCount = 0;
            }
            else
            {
                currentDelayCount = 0;
                if (ProcessBombList.Count > 0)
                {
                    currentDelayCount = 0;
                    currentBombSequenceCount = 0;
                }

                // Clearing _destroyTileList together with the bomb list allows tile bombs at those
                // positions to go off again in a later blast.
                ProcessBombList.Clear();
                _destroyTileList.Clear();
            }
        }

        /// <summary>
        /// Destroys the four named PathologicalGames pools. Anything spawned from them becomes
        /// invalid afterwards.
        /// </summary>
        public void DestroyPool()
        {
            PoolManager.Pools.Destroy("CubePool");
            PoolManager.Pools.Destroy("TilePool");
            PoolManager.Pools.Destroy("LinePath");
            PoolManager.Pools.Destroy("ConsequencePool");
        }

        /// <summary>
        /// Coroutine that shuffles cube types across the board, then tells the game scene about the
        /// NoMove event. Only Mid cubes with a type value up to SuperTileBomb that are not time
        /// bombs take part.
        /// </summary>
        public IEnumerator ShuffleCubesInBoard()
        {
            if (boardData == null)
                yield break;

            Dictionary<Vector2, CubeType> reShuffleList = new Dictionary<Vector2, CubeType>();
            List<CubeType> tempCubes = new List<CubeType>();
            List<Vector2> tempPos = new List<Vector2>();
            foreach (var gameTile in gameBoard.AllTilesByRow())
            {
                if (!(gameTile.UserData is NormalBoardTile))
                    continue;
                NormalBoardTile tile = (NormalBoardTile)gameTile.UserData;
                GenericCube midLayerCube = tile.GetCubeData(TileLayer.Mid);
                if (midLayerCube == null)
                {
                    continue;
                }
                if ((int)midLayerCube.Type > (int)CubeType.SuperTileBomb || CubeManager.IsTimeBomb(midLayerCube.Type))
                    continue;
                // Uncovered cubes go into the pool that gets shuffled. Covered cubes keep their
                // type and are only recorded.
                if (tile.GetCubeData(TileLayer.Top) == null)
                {
                    tempPos.Add(tile.PositionInBoard);
                    tempCubes.Add(midLayerCube.Type);
                }
                else
                {
                    reShuffleList.Add(new Vector2(gameTile.X, gameTile.Y), midLayerCube.Type);
                }
            }
            // Each draw removes the type it picks, so the set of uncovered types is only
            // reordered, never changed. Three types A, B, C end up as some order of A, B, C. The
            // board is indexed row first (y, then x).
            System.Random rand = new System.Random();
            foreach (var pos in tempPos)
            {
                var randNumber = rand.Next(tempCubes.Count);
                boardData.TileList[(int)pos.y][(int)pos.x].GetCubeData(TileLayer.Mid).Type = tempCubes[randNumber];
                tempCubes.RemoveAt(randNumber);
            }


            // Reads back every eligible type after the shuffle, so that the respawn pass below
            // uses the new types, keyed by board position.
            foreach (var gameTile in gameBoard.AllTilesByRow())
            {
                if (!(gameTile.UserData is NormalBoardTile))
                    continue;
                NormalBoardTile tile = (NormalBoardTile)gameTile.UserData;
                GenericCube midLayerCube = tile.GetCubeData(TileLayer.Mid);
                if (midLayerCube == null)
                {
                    continue;
                }
                if ((int)midLayerCube.Type <= (int)CubeType.SuperTileBomb && !CubeManager.IsTimeBomb(midLayerCube.Type))
                {
                    reShuffleList[tile.PositionInBoard] = midLayerCube.Type;
                }
            }

            float delayTime = 0;
            // Despawns uncovered cubes column by column, one tile per frame. Covered cubes stay in
            // place and only have their type changed in the next loop.
            foreach (var gameTile in gameBoard.AllTilesByColumn())
            {
                if (!reShuffleList.ContainsKey(gameTile.UserData.PositionInBoard))
                    continue;
                NormalBoardTile tile = (NormalBoardTile)gameTile.UserData;
                GenericCube midLayerCube = tile.GetCubeData(TileLayer.Mid);
                if (tile.GetCubeData(TileLayer.Top) == null)
                {
                    CubeManager.inst.DeSpawnCube(midLayerCube);
                }
                delayTime += Time.deltaTime;
                yield return 0;
            }
            // Spawns fresh cubes with the shuffled types into uncovered tiles, and sets the type
            // in place for covered ones, again one tile per frame.
            foreach (var gameTile in gameBoard.AllTilesByColumn())
            {
                if (!reShuffleList.ContainsKey(gameTile.UserData.PositionInBoard))
                    continue;
                NormalBoardTile tile = (NormalBoardTile)gameTile.UserData;
                if (tile.GetCubeData(TileLayer.Top) == null)
                {
                    CubeManager.inst.SpawnCubeInTile(reShuffleList[tile.PositionInBoard], tile);
                }
                else
                {
                    tile.GetCubeData(TileLayer.Mid).Type = reShuffleList[tile.PositionInBoard];
                }
                delayTime += Time.deltaTime;
                yield return 0;
            }

            // delayTime holds the frame time already used. The wait is padded in 0.1 s steps until
            // it reaches 2 s, so if the loops took 0.5 s, about 15 more steps run before the
            // message is sent.
            while (delayTime < 2f)
            {
                delayTime += 0.1f;
                yield return new WaitForSeconds(0.1f);
            }
            MessageData msg = new MessageData() { To = Scene.GameScene, From = Scene.GameScene, EventType = (int)ScreenNotice.NoMove };
            SceneManager.inst.PushMessageData(msg);
        }

        /// <summary>
        /// Draws one line segment from each path tile to the next. Tiles that already hold a
        /// LineConnectObject are skipped, so repeated calls add only the new segments. The last
        /// tile never gets a segment.
        /// </summary>
        private void DrawConnectionLine()
        {
            Transform m_LinePath = UnityEngine.GameObject.Find("05_LinePath").transform;
            // The pool is looked up and put under the line container only on the first call; later
            // calls reuse the cached pathPool.
            if (pathPool == null)
            {
                pathPool = PoolManager.Pools["LinePath"];
                pathPool.transform.parent = m_LinePath;
                pathPool.transform.localScale = Vector3.one;
            }

            m_LinePath.localScale = new Vector3(shareScale, shareScale, 1);
            for (int i = 0; i < PathList.Count; i++)
            {
                if (PathList[i] is NormalBoardTile && PathList[i].LineConnectObject == null)
                {
                    if (i < PathList.Count - 1)
                    {
                        var posX = PathList[i].TileSceneObject.position.x;

                        var posY = PathList[i].TileSceneObject.position.y;
                        float zPossition = 6f;
                        Vector3 _createPos = new Vector3(posX, posY, zPossition);
                        Transform _pathLine = pathPool.Spawn(LinePrefab, _createPos, Quaternion.identity);
                        
                        _pathLine.parent = m_LinePath;
                        // The z of 6 used for spawning is replaced here by linePathZPos.
                        _pathLine.position = new Vector3(_pathLine.position.x, _pathLine.position.y, linePathZPos);
                        var pathAnim = _pathLine.GetComponent<tk2dAnimatedSprite>();
                        if (pathAnim != null)
                        {
                            // A result from 0 to 6 plays the clip named after that CubeType enum
                            // name, and -1 plays "Rainbow". Any other value leaves the default
                            // animation.
                            if (CheckCubeTypeInPathList() != -1 && CheckCubeTypeInPathList() <= 6)
                            {
                                pathAnim.Play(((CubeType)CheckCubeTypeInPathList()).ToString());
                            }
                            else if (CheckCubeTypeInPathList() == -1)
                            {
                                pathAnim.Play("Rainbow");
                            }
                        }
                        float rotX = 0f;
                        _pathLine.localScale = Vector3.one;
                        // Picks the angle from the direction to the next tile in board
                        // coordinates. For example, from (2,3) to (3,2), x grows and y shrinks,
                        // which gives 45. Left with no change in y gives 180, and two tiles at the
                        // same position keep 0.
                        if (PathList[i].PositionInBoard.x < PathList[i + 1].PositionInBoard.x)
                        {
                            if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
                            {
                                rotX = 45;
                            }
                            else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
                            {
                                rotX = 315;
                            }
                            else
                            {
                                rotX = 0f;
                            }
                        }
                        else if (PathList[i].PositionInBoard.x > PathList[i + 1].PositionInBoard.x)
                        {
                            if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
                            {
                                rotX = 135;
                            }
                            else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
                            {
                                rotX = 225;
                            }
                            else
                            {
                                rotX = 180;
                            }
                        }
                        else if (PathList[i].PositionInBoard.x == PathList[i + 1].PositionInBoard.x)
                        {
                            if (PathList[i].PositionInBoard.y > PathList[i + 1].PositionInBoard.y)
                            {
                                rotX = 90;
                            }
                            else if (PathList[i].PositionInBoard.y < PathList[i + 1].PositionInBoard.y)
                            {
                                rotX = 270;
                            }
                        }

                        if (rotX == 0f || rotX == 90f || rotX == 180f || rotX == 360f || rotX == 270f || rotX == 45f || rotX == 135f || rotX == 225f || rotX == 315f)
                            _pathLine.Rotate(new Vector3(0f, 0f, rotX));

                        // Storing the segment on the tile stops it from being drawn again and lets
                        // TrimTilePathGraphicAt despawn it later.
                        PathList[i].LineConnectObject = _pathLine;
                    }
                }
            }
        }

        /// <summary>
        /// The segment joining the last two path tiles is stored on the second-to-last tile. When
        /// that tile is passed in, the segment goes back to the pool and the field is cleared, so
        /// DrawConnectionLine can draw it again.
        /// </summary>
        private void TrimTilePathGraphicAt(GenericBoardTileData tile)
        {
            //Remove when before finis tile
            if (PathList == null || PathList.Count <= 0)
                return;
            if (tile == PathList[PathList.Count - 2])
            {
                if (PathList[PathList.Count - 2].LineConnectObject == null)
                    return;
                pathPool.Despawn(PathList[PathList.Count - 2].LineConnectObject);
                PathList[PathList.Count - 2].LineConnectObject = null;
            }
        }
    }
}
