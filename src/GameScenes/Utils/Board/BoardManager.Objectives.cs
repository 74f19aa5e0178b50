/*
 * Handles board objectives: destroying cubes, counting them toward the level's targets, and
 * reporting progress. destroyCubeInBoardTile plays break effects and records the destruction with
 * DropControlUtil. It then passes the cube through ProcessObjectiveCubeBeforeDestroy to update
 * target counters, boss collection and bonus time, despawns it, and may spawn a DestroySwap
 * replacement. Level target types are matched to CubeType by enum member name, so every
 * TARGET_TYPE used in a level must have a same-named CubeType. GetPercentageOfCompletion and
 * ObjectiveCleared read GameTarget, the jelly counts, GameConstraint, the boss or the board,
 * depending on the level's objective. Setup helpers configure drop control, permanent idol
 * boosters, the hourglass and flying bonus-time objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameScenes.Data;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using PathologicalGames;
using UnityEngine;

namespace GameScenes.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        /// <summary>
        /// Returns false for any objective other than DestroyCube or DefeatBoss, and for a type
        /// that is not a key in targetCubeIsMetRequirement. For DestroyCube it returns this type's
        /// own flag. For DefeatBoss it ignores the type's flag and returns true only when every
        /// tracked requirement is met.
        /// </summary>
        private bool checkIfTargetIsMetRequirement(CubeType type)
        {
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DestroyCube &&
                GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
                return false;
            if (!targetCubeIsMetRequirement.ContainsKey(type))
                return false;
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
            {
                // Counts the met flags and compares them with the number of target slots. For
                // example, with three targets and two flags true, 2 differs from 3 and control
                // falls through to return false.
                int countForCubeIsMet = targetCubeIsMetRequirement.Where(x => x.Value).ToList().Count;
                if (countForCubeIsMet == GameSceneManager.inst.CurrentLevelData.targetNumber.Count)
                    return true;
            }
            else
            {
                return targetCubeIsMetRequirement[type];
            }
            return false;
        }

        /// <summary>
        /// Finds a target slot whose type maps to StandardBlocker1 and still needs more
        /// (targetNumber greater than GameTarget). For that slot it spawns a StandardBlocker0 in
        /// the tile, flies that spawned cube to the panel using the passed goalIndex, and destroys
        /// it, returning early so moveCube itself is not destroyed here.
        /// </summary>
        private void setupFlyingGoldNuggetToObjectivePanel(GenericBoardTileData currentTile, GenericCube moveCube,
            int goalIndex, TileLayer layer)
        {
            if (moveCube.Type == CubeType.StandardBlocker1)
            {
                for (int i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++)
                {
                    CubeType check =
                        convertTargetTypeToCubeType(GameSceneManager.inst.CurrentLevelData.targetType[i]);
                    if (check == CubeType.StandardBlocker1)
                    {
                        if (GameSceneManager.inst.CurrentLevelData.targetNumber[i] > GameTarget[i])
                        {
                            // The flying cube is the one read back from the tile at the given
                            // layer after the spawn, not moveCube.
                            GenericBoardTileData fakeTile = CubeManager.inst.SpawnCubeInTile(
                                CubeType.StandardBlocker0, currentTile);
                            GenericCube fakeCube = fakeTile.GetCubeData(layer);
                            setupMovingCubeFromBoardToObjectivePanel(currentTile, fakeCube, goalIndex);
                            // The flight is set up while the cube is still StandardBlocker0. The
                            // type is switched to StandardBlocker1 only before the indirect
                            // destroy.
                            fakeCube.Type = CubeType.StandardBlocker1;
                            fakeCube.InDirectDestroy();
                            return;
                        }
                    }
                }
            }
            // Reached when moveCube is not StandardBlocker1, when no slot targets
            // StandardBlocker1, or when every such slot is already full.
            moveCube.InDirectDestroy();
        }

        /// <summary>
        /// Does nothing while a StandardCage sits on the tile's top layer. Otherwise
        /// StandardBlocker1 cubes go through the gold-nugget path and every other type flies
        /// straight to the objective panel.
        /// </summary>
        private void SetupFlyingToObjectivePanel(GenericBoardTileData currentTile, GenericCube moveCube, int goalIndex,
            TileLayer layer)
        {
            GenericCube topCube = currentTile.GetCubeData(TileLayer.Top);
            if (topCube != null && topCube.Type == CubeType.StandardCage)
                return;
            if (moveCube.Type != CubeType.StandardBlocker1)
            {
                setupMovingCubeFromBoardToObjectivePanel(currentTile, moveCube, goalIndex);
            }
            else
            {
                setupFlyingGoldNuggetToObjectivePanel(currentTile, moveCube, goalIndex, layer);
            }
        }

        /// <summary>
        /// Both cube and tile are passed by ref so that the caller's cube variable is nulled along
        /// with the tile slot. The config and goal index are read first because they depend on
        /// targetCube.Type, which is gone after the despawn.
        /// </summary>
        private void destroyCubeInBoardTile(ref GenericCube targetCube, ref NormalBoardTile tile, TileLayer layer)
        {
            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[targetCube.Type];
            // StandardBlocker0 is looked up as StandardBlocker1, so it counts toward a
            // StandardBlocker1 target.
            int objectiveGoalIndex = getObjectiveGoalIndexInLevel(targetCube.Type);
            targetCube.ResetGameObjectStateToIdle();
            Vector3 tilePosition = tile.TileSceneObject.transform.position;
            // StandardBlocker1 to StandardBlocker5 play break effect indices 0 to 4, TargetTile1
            // and TargetTile2 play the mud and tar effects, and other types play no effect.
            switch (targetCube.Type)
            {
                case CubeType.StandardBlocker1:
                    SFXManager.inst.PlayBlockerBreakFX(0, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker2:
                    SFXManager.inst.PlayBlockerBreakFX(1, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker3:
                    SFXManager.inst.PlayBlockerBreakFX(2, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker4:
                    SFXManager.inst.PlayBlockerBreakFX(3, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker5:
                    SFXManager.inst.PlayBlockerBreakFX(4, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.TargetTile1:
                    SFXManager.inst.PlayMudFX(tilePosition.x, tilePosition.y);
                    break;
                case CubeType.TargetTile2:
                    SFXManager.inst.PlayTarFX(tilePosition.x, tilePosition.y);
                    break;
            }
            // Recorded for every type before branching, even when the objective branch returns
            // early because the cube is still moving.
            DropControlUtil.AddDestroyCube(targetCube.Type);
            if (objectiveGoalIndex != -1)
            {
                Transition transition = targetCube.transition;
                // A cube that is mid-transition is left in its tile untouched: it is not counted,
                // despawned or cleared.
                if (AnimationDriver.IsMoving(transition))
                    return;
                // Must run before DeSpawnCube because it reads the cube's type and bonus values.
                ProcessObjectiveCubeBeforeDestroy(targetCube);
                // A cage breaks in place rather than flying to the goal panel, so the panel
                // counts it now.
                if (layer == TileLayer.Top)
                    GUIManager.inst.PlayTargetCubeRunnintText(objectiveGoalIndex);
                targetCube.ResetGameObjectStateToIdle();
                CubeManager.inst.DeSpawnCube(targetCube);
                targetCube = null;
                // Writes the now-null reference into the tile, emptying that layer.
                tile.SetCubeData(layer, targetCube);
            }
            else
            {
                // Non-objective cubes still go through objective processing, so boss collection
                // and bonus time also apply to them.
                ProcessObjectiveCubeBeforeDestroy(targetCube);
                CubeManager.inst.DeSpawnCube(targetCube);
                AudioManager.inst.PlaySound(3039);
                targetCube = null;
                tile.SetCubeData(layer, targetCube);
                // An empty DestroySwap means the tile stays empty; any other value must be a
                // CubeType member name, or Enum.Parse throws.
                if (cubeConfig.DestroySwap == string.Empty)
                    return;
                CubeType swapType =
                    (CubeType)(int)Enum.Parse(typeof(CubeType), cubeConfig.DestroySwap);
                CubeManager.inst.SpawnCubeInTile(swapType, tile);
                // The extra sound plays only when the replacement is a standard blocker.
                if (CubeManager.IsStandardBlocker(swapType))
                {
                    AudioManager.inst.PlaySound(3041);
                }
                // Shakes whatever now occupies the Mid layer, which is the swap cube if it was
                // spawned there.
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                if (cube != null)
                {
                    cube.PlayCubeShakeAnimation();
                }
            }
        }

        /// <summary>
        /// A time-bomb cube is converted to its normal cube type first, so it counts toward the
        /// normal type's target and boss objective. Target counting runs only for DestroyCube and
        /// DefeatBoss levels. The boss collects one cube when it exists and accepts the type. A
        /// positive BonusValue launches a bonus-time object.
        /// </summary>
        private void ProcessObjectiveCubeBeforeDestroy(GenericCube targetCube)
        {
            CubeType targetType = targetCube.Type;
            if (CubeManager.IsTimeBomb(targetType))
            {
                targetType = CubeManager.ConvertTimeBombTypeToNormalCubeType(targetType);
            }
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DestroyCube ||
                GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
            {
                ProcessTargetCube(targetType);
            }
            if (boss != null && boss.IsObjectiveType(targetType))
            {
                boss.CollectCube(targetType, 1);
            }
            if (targetCube.BonusValue > 0)
            {
                initBonusTimePrefabAndSetupMovement(targetCube.BonusPrefab, targetCube.BonusValue);
            }
        }

        /// <summary>
        /// Follows the same removal path as destroyCubeInBoardTile, but with fewer side effects. It
        /// skips DropControlUtil, ProcessObjectiveCubeBeforeDestroy, the mud and tar effects, the
        /// sounds and the panel text, so nothing is counted toward objectives.
        /// </summary>
        private void destroyCubeInBoardTileWithoutProcessTargetCube(ref GenericCube targetCube,
            ref NormalBoardTile tile,
            TileLayer layer)
        {
            CubeConfig cubeConfig = CubeManager.inst.cubeConfigList[targetCube.Type];
            int objectiveGoalIndex = getObjectiveGoalIndexInLevel(targetCube.Type);
            targetCube.ResetGameObjectStateToIdle();
            Vector3 tilePosition = tile.TileSceneObject.transform.position;
            switch (targetCube.Type)
            {
                case CubeType.StandardBlocker1:
                    SFXManager.inst.PlayBlockerBreakFX(0, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker2:
                    SFXManager.inst.PlayBlockerBreakFX(1, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker3:
                    SFXManager.inst.PlayBlockerBreakFX(2, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker4:
                    SFXManager.inst.PlayBlockerBreakFX(3, tilePosition.x, tilePosition.y);
                    break;
                case CubeType.StandardBlocker5:
                    SFXManager.inst.PlayBlockerBreakFX(4, tilePosition.x, tilePosition.y);
                    break;
            }
            if (objectiveGoalIndex != -1)
            {
                Transition transition = targetCube.transition;
                // As above, a moving objective cube is left in place and the method returns.
                if (AnimationDriver.IsMoving(transition))
                    return;
                targetCube.ResetGameObjectStateToIdle();
                CubeManager.inst.DeSpawnCube(targetCube);
                targetCube = null;
                tile.SetCubeData(layer, targetCube);
            }
            else
            {
                CubeManager.inst.DeSpawnCube(targetCube);
                targetCube = null;
                tile.SetCubeData(layer, targetCube);
                // Same DestroySwap rule as above: empty means no replacement, and any other value
                // must parse as a CubeType.
                if (cubeConfig.DestroySwap == string.Empty)
                    return;
                CubeType swapType =
                    (CubeType)(int)Enum.Parse(typeof(CubeType), cubeConfig.DestroySwap);
                CubeManager.inst.SpawnCubeInTile(swapType, tile);
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                if (cube != null)
                {
                    cube.PlayCubeShakeAnimation();
                }
            }
        }

        /// <summary>
        /// Converts by enum member name, not by numeric value; Enum.Parse throws if CubeType has no
        /// member of that name.
        /// </summary>
        private CubeType convertTargetTypeToCubeType(TALRORALevelData.TARGET_TYPE targetType)
        {
            return (CubeType)(int)Enum.Parse(typeof(CubeType), targetType.ToString());
        }

        /// <summary>
        /// Returns the index of the last matching target slot, because the loop does not break, or
        /// -1 when none matches. For example, with targetType [X, StandardBlocker1], a
        /// StandardBlocker0 cube maps to StandardBlocker1 and gets index 1.
        /// </summary>
        private int getObjectiveGoalIndexInLevel(CubeType type)
        {
            int result = -1;
            if (type == CubeType.StandardBlocker0)
                type = CubeType.StandardBlocker1;
            for (int i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++)
            {
                CubeType check =
                    convertTargetTypeToCubeType(GameSceneManager.inst.CurrentLevelData.targetType[i]);
                if (check == type)
                {
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Plays the combo reminder on mid-layer normal cubes that are in the idle state. It does
        /// this for each combine pattern that no bomb pattern already contains. It returns
        /// immediately if either list is null, and with isShow false it triggers nothing.
        /// </summary>
        private void ShowCombinationIndicator(bool isShow = true)
        {
            if (_combineListForDestroy == null || _bombPatternList == null)
                return;
            foreach (CombineCubeData combinePattern in _combineListForDestroy)
            {
                bool isShowCrossPattern = false;
                foreach (CombinePatternData bombPattern in _bombPatternList)
                {
                    if (bombPattern.IsCombineIsAlreadyInside(combinePattern))
                    {
                        isShowCrossPattern = true;
                    }
                }
                // Patterns already covered by a bomb pattern get no reminder.
                if (isShowCrossPattern)
                    continue;
                foreach (GenericBoardTileData genericBoardTileData in combinePattern.TileList)
                {
                    GenericCube cube = genericBoardTileData.GetCubeData(TileLayer.Mid);
                    if (cube == null)
                        continue;
                    if (isShow && cube.IsNormalCube() && cube.IsPlayInStateName("idle", 1))
                    {
                        cube.TriggerReminderAnimation("idle-remindCombo");
                    }
                }
            }
        }

        /// <summary>
        /// Each GoldIdol or DiamondIdol permanent booster shows its icon and adds one move to
        /// currentMoveLimitation. For example, a limit of 20 with both idols becomes 22. A limit of
        /// -1 is left unchanged and no idol icon is shown.
        /// </summary>
        private void checkAndSetupPermanantBooster()
        {
            List<string> permanantBooster =
                UserProgressHandler.GetInstance().Controller.GetPermanentBoosters().ToList();
            int tempBufRound = currentMoveLimitation;
            // Icons are hidden first so that icons from an earlier call do not remain for boosters
            // the player no longer has.
            GUIManager.inst.HideAllIdolBoosterIcon();
            foreach (string boosterName in permanantBooster)
            {
                // First throws InvalidOperationException if a booster name is not among
                // PermanentBoosterDict's values.
                BoosterTypeDef key = BoosterData.PermanentBoosterDict.First(v => v.Value == boosterName).Key;
                switch (key)
                {
                    case BoosterTypeDef.GoldIdol:
                        // Inside the switch, continue moves on to the next booster in the foreach.
                        if (tempBufRound == -1)
                            continue;
                        GUIManager.inst.ShowGoldIdolBoosterIcon();
                        tempBufRound++;
                        break;
                    case BoosterTypeDef.DiamondIdol:
                        if (tempBufRound == -1)
                            continue;
                        GUIManager.inst.ShowDiamondIdolBoosterIcon();
                        tempBufRound++;
                        break;
                }
            }
            currentMoveLimitation = tempBufRound;
        }

        /// <summary>
        /// Returns progress as a fraction for the current objective. Float division means a zero
        /// denominator gives NaN or Infinity rather than an exception.
        /// </summary>
        public float GetPercentageOfCompletion()
        {
            switch (GameSceneManager.inst.CurrentLevelData.objective)
            {
                case TALRORALevelData.OBJECTIVE.ReachScore:
                    // Only the first scoreTarget entry is used.
                    return (float)Score / (float)GameSceneManager.inst.CurrentLevelData.scoreTarget[0];
                case TALRORALevelData.OBJECTIVE.DestroyCube:
                    int totalCubeCollected = 0;
                    int totalCubeRequirement = 0;
                    for (int i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++)
                    {
                        totalCubeCollected += GameTarget[i];
                        totalCubeRequirement += GameSceneManager.inst.CurrentLevelData.targetNumber[i];
                    }
                    // Sums over all slots. For example, targets 10 and 5 with 4 and 5 collected
                    // give 9 / 15 = 0.6.
                    return (float)totalCubeCollected / (float)totalCubeRequirement;
                case TALRORALevelData.OBJECTIVE.DestroyGel:
                    // For example, JellyMaxCount 12 with 3 jellies left gives 9 / 12 = 0.75.
                    return (float)(JellyMaxCount - JellyCount) / (float)JellyMaxCount;
                case TALRORALevelData.OBJECTIVE.DropToBottom:
                    return 0.0f;
                case TALRORALevelData.OBJECTIVE.DefeatBoss:
                    return boss.PercentComplete;
                default:
                    return 0.0f;
            }
        }

        /// <summary>
        /// Answers whether the current level's objective is met.
        /// </summary>
        public bool ObjectiveCleared()
        {
            switch (GameSceneManager.inst.CurrentLevelData.objective)
            {
                case TALRORALevelData.OBJECTIVE.ReachScore:
                    return GameConstraint == 0.0f;
                case TALRORALevelData.OBJECTIVE.DestroyGel:
                    return JellyCount == 0;
                case TALRORALevelData.OBJECTIVE.DropToBottom:
                // DropToBottom and DestroyCube share this check: every GameTarget slot must reach
                // its targetNumber, so targetNumber needs at least GameTarget.Count entries.
                case TALRORALevelData.OBJECTIVE.DestroyCube:
                    bool result = true;
                    for (int i = 0; i < GameTarget.Count; i++)
                    {
                        if (GameTarget[i] < GameSceneManager.inst.CurrentLevelData.targetNumber[i])
                        {
                            result = false;
                        }
                    }
                    return result;
                case TALRORALevelData.OBJECTIVE.DefeatBoss:
                    return boss.PercentComplete >= 1.0f;
                case TALRORALevelData.OBJECTIVE.ClearBoard:
                    // ClearBoard is met once no mud or tar remains on the board.
                    return boardData.GetTotalMudAndTarInBoard() == 0;
                default:
                    return false;
            }
        }

        private void startSpinningHourGlass()
        {
            // Skipped when PathList has fewer than two entries.
            if (PathList.Count < 2)
                return;
            GUIManager.inst.PlaySpingingHourGlass(currentMoveLimitation);
        }

        /// <summary>
        /// Registers the level's target cube types with DropControlUtil. It does this for
        /// DropToBottom levels and for DefeatBoss levels that have objective cubes. Init receives
        /// the types, the drop rate, the board's cube total, targetNumber and the type values from
        /// DropCubeChanceList. Then each cube of those types already on the board is registered by
        /// its column.
        /// </summary>
        private void setupObjectiveCubeDropControl()
        {
            if (GameSceneManager.inst.CurrentLevelData.objective ==
                TALRORALevelData.OBJECTIVE.DropToBottom)
            {
                List<CubeType> targetCube = new List<CubeType>();
                foreach (TALRORALevelData.TARGET_TYPE targetType in GameSceneManager.inst.CurrentLevelData
                    .targetType)
                {
                    CubeType cube = (CubeType)(int)Enum.Parse(typeof(CubeType), targetType.ToString());
                    targetCube.Add(cube);
                }
                List<int> cubeRange =
                    boardData.DropCubeChanceList.Select(x => x.Type).ToList();
                DropControlUtil.Init(targetCube, GameSceneManager.inst.CurrentLevelData.ControlCubeDroprate,
                    boardData.TotalCubeInBoard, GameSceneManager.inst.CurrentLevelData.targetNumber,
                    cubeRange);
                foreach (CubeType cubeType in targetCube)
                {
                    List<Vector2> cubePosition = boardData.GetAllPositionInBoardForCubeType(cubeType);
                    foreach (Vector2 position in cubePosition)
                    {
                        // The board position's x is passed as an int column for the spawn-control
                        // entry.
                        DropControlUtil.AddSpawnControlCube(cubeType, (int)position.x);
                    }
                }
            }
            else if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
            {
                // For DefeatBoss only the target types that IsObjectiveCube accepts are
                // registered, and nothing is initialised if there are none.
                bool hasObjectiveCube = false;
                List<CubeType> objectiveTypes = new List<CubeType>();
                foreach (TALRORALevelData.TARGET_TYPE targetType in GameSceneManager.inst.CurrentLevelData.targetType)
                {
                    CubeType type = (CubeType)(int)Enum.Parse(typeof(CubeType), targetType.ToString());
                    if (CubeManager.IsObjectiveCube(type))
                    {
                        hasObjectiveCube = true;
                        objectiveTypes.Add(type);
                    }
                }
                if (hasObjectiveCube)
                {
                    List<int> cubeRange = boardData.DropCubeChanceList.Select(x => x.Type).ToList();
                    DropControlUtil.Init(objectiveTypes, GameSceneManager.inst.CurrentLevelData.ControlCubeDroprate,
                        boardData.TotalCubeInBoard, GameSceneManager.inst.CurrentLevelData.targetNumber, cubeRange);
                    foreach (CubeType cubeType in objectiveTypes)
                    {
                        List<Vector2> cubePosition = boardData.GetAllPositionInBoardForCubeType(cubeType);
                        foreach (Vector2 position in cubePosition)
                        {
                            DropControlUtil.AddSpawnControlCube(cubeType, (int)position.x);
                        }
                    }
                }
            }
        }

        private void setupHourGlass()
        {
            // The hourglass shows only when the level's default move limit is not -1.
            GUIManager.inst.DisplayHourGlass(defaultLevelMoveLimitation != -1);
        }

        private bool isTileContainNormalCube(Vector2 positionInboard)
        {
            // TileList is indexed by row (y) and then by column (x). A null tile or an empty Mid
            // layer yields false.
            GenericBoardTileData tileData = boardData.TileList[(int)positionInboard.y][(int)positionInboard.x];
            if (tileData == null) return false;
            if (tileData.GetCubeData(TileLayer.Mid) == null) return false;
            return CubeManager.IsNormalCube(tileData.GetCubeData(TileLayer.Mid).Type);
        }

        /// <summary>
        /// Spawns a bonus object from the pool at the source prefab's position, copying its scale
        /// and its TextMesh colour, so the source must carry a TextMesh. It is added to
        /// cubeBonusObject before its flight to the gauge is set up.
        /// </summary>
        private void initBonusTimePrefabAndSetupMovement(Transform basePrefab, int bonusValue)
        {
            Transform bonusCube = bonusCubePool.Spawn(BonusCubePrefab, basePrefab.position, Quaternion.identity)
                .transform;
            bonusCube.localScale = basePrefab.localScale;
            CubeBonusObject bonusObject = new CubeBonusObject(bonusCube, bonusValue);
            bonusObject.SetUpColor(basePrefab.GetComponent<TextMesh>().color);
            cubeBonusObject.Add(bonusObject);
            setupMovementForBonusObj(bonusObject);
        }

        /// <summary>
        /// Flies the bonus object to the gauge position with z reduced by 50 and scales it to the
        /// GUI's current scale. The duration comes from the straight-line distance to the gauge.
        /// </summary>
        private void setupMovementForBonusObj(CubeBonusObject bonusPrefab)
        {
            Vector3 goalPosition = GUIManager.inst.GetGaugePosition();
            Vector3 predictedGoalPosition = new Vector3(goalPosition.x, goalPosition.y + 1.0f, goalPosition.z + 1.0f);
            Transition currentTransition = bonusPrefab.GetTransition();
            float destinationScale = GUIManager.inst.GetScaleForCurrentTranstform();
            float distance = MathUtils.GetDistanceBetweenPosition(bonusPrefab.SceneObject.position, goalPosition);
            float estimateTime = PhysicsUtil.GetTimeFromDistance(distance);
            AnimationDriver.SetupMovingAndScalingSpriteEaseXYZ(currentTransition,
                new Vector3(goalPosition.x, goalPosition.y, goalPosition.z - 50),
                new Vector3(destinationScale, destinationScale, 1), estimateTime,
                new MathUtils.EaseEquation(MathUtils.EaseOutSine), new MathUtils.EaseEquation(MathUtils.EaseInSine),
                null);
        }

        public enum BoardEventType
        {
            CreateCube,
        }

        public enum PortalPrefabIndex
        {
            PortalIn,
            PortalOut,
        }

        public enum TilePrefabIndex
        {
            Normal,
            Objective,
            BlackMask,
            Blank,
        }
    }
}
