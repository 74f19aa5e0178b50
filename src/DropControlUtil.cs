/*
 * Limits how often designated "control" cube types can appear in newly dropped cube columns. All
 * counters are kept in static fields shared by every caller. Init must run first: it records the
 * control types, their spawn targets and a destroy threshold, and most methods return early until
 * it has run. The board reports non-control destructions through AddDestroyCube and control-cube
 * removals through DestroyControlCube. GetCubeList rewrites each column of cubes about to drop,
 * keeping a control cube only when isControlCubeCanDrop allows it and otherwise swapping in a
 * random type from the allowed drop set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DropControlUtil {
  /// <summary>
  /// Upper limit on how many cubes of one control type may be on the board at the same time.
  /// </summary>
  private const int MAXCUBE_FOREACHTYPE = 3;
  private static List<CubeType> possibleDropCubeType;
  private static List<CubeType> controlType;
  private static int dropCubePercentage;
  /// <summary>
  /// Per control type, the number of non-control cubes destroyed since that type last spawned; this
  /// is compared against the percentage threshold.
  /// </summary>
  private static Dictionary<CubeType, int> currentTotalDestroyCube;
  private static Dictionary<CubeType, int> controlCubeTargetDic;
  /// <summary>
  /// Per control type, the count currently on the board; raised on spawn and lowered by
  /// DestroyControlCube.
  /// </summary>
  private static Dictionary<CubeType, int> controlCubeTotalExistInBoard;
  /// <summary>
  /// Per control type, the total spawned so far, checked against controlCubeTargetDic.
  /// </summary>
  private static Dictionary<CubeType, int> controlCubeTotalSpawn;
  private static int totalCubeInBoard;
  /// <summary>
  /// Columns that already received a control cube; a column listed here cannot get another until
  /// ResetPositionListOfControlCube clears it.
  /// </summary>
  private static List<int> xPositionThatControlCubeExist;
  private static List<int> shouldSpawnControlCubePosition;
  private static bool isAlreadyInit;

  /// <summary>
  /// controlCubeTarget is read at the same index as targetCubeType, so it must hold at least as
  /// many entries. Every counter dictionary is rebuilt, so calling Init again restarts all counts
  /// from zero. A duplicate entry in targetCubeType makes Dictionary.Add throw.
  /// </summary>
  public static void Init (List<CubeType> targetCubeType, int dropPercentage, int maxCubeInBoard, List<int> controlCubeTarget, List<int> dropCubeTypes) {

    controlType = targetCubeType;
    
    if (controlType != null || controlType.Count > 0) {
      isAlreadyInit = true;
    }

    dropCubePercentage = dropPercentage;
    totalCubeInBoard = maxCubeInBoard;
    controlCubeTargetDic = new Dictionary<CubeType, int> ();
    currentTotalDestroyCube = new Dictionary<CubeType, int> ();
    controlCubeTotalExistInBoard = new Dictionary<CubeType, int> ();
    controlCubeTotalSpawn = new Dictionary<CubeType, int> ();
    xPositionThatControlCubeExist = new List<int> ();
    shouldSpawnControlCubePosition = new List<int> ();
    // The random replacement pool is the given drop types minus the control types, so a
    // replacement is never itself a control cube.
    possibleDropCubeType = convertIntToCubeType (dropCubeTypes, targetCubeType);

    for (int i = 0; i < targetCubeType.Count; i++) {
      controlCubeTargetDic.Add (targetCubeType[i], controlCubeTarget[i]);
      currentTotalDestroyCube.Add (targetCubeType[i], 0);
      controlCubeTotalExistInBoard.Add (targetCubeType[i], 0);
      controlCubeTotalSpawn.Add (targetCubeType[i], 0);
    }

  }

  public static bool IsControlCube (CubeType type) {
    if (!isAlreadyInit) return false;

    if (controlType.Contains (type)) {
      return true;
    }

    return false;
  }

  /// <summary>
  /// A destroyed non-control cube counts toward every control type at once; destroying a control
  /// cube adds nothing.
  /// </summary>
  public static void AddDestroyCube (CubeType type) {
    if (!isAlreadyInit) return;

    if (!IsControlCube (type)) {

      foreach (var cubeType in controlType) {
        currentTotalDestroyCube[cubeType]++;
      }
    }
  }

  public static void AddSpawnControlCube (CubeType type, int posX) {
    if (!isAlreadyInit) return;

    if (IsControlCube (type)) {
      controlCubeTotalSpawn[type]++;
      controlCubeTotalExistInBoard[type]++;
      AddPositionXThatControlCubeExist (posX);
      // Restarting the destroy count means the next cube of this type must wait for another full
      // threshold of destructions.
      ResetDestroyCubeCount (type);

    }
  }

  public static void DestroyControlCube (CubeType type) {
    if (IsControlCube (type)) {
      controlCubeTotalExistInBoard[type]--;
    }
  }

  public static void ResetDestroyCubeCount (CubeType controlCubeType) {
    if (!isAlreadyInit) return;

    if (currentTotalDestroyCube.ContainsKey (controlCubeType)) {
      currentTotalDestroyCube[controlCubeType] = 0;
    }
  }

  public static void AddPositionXThatControlCubeExist (int xPosition) {
    if (!xPositionThatControlCubeExist.Contains (xPosition)) {
      xPositionThatControlCubeExist.Add (xPosition);
    }
  }

  public static void ResetPositionListOfControlCube () {
    if (xPositionThatControlCubeExist != null) {
      xPositionThatControlCubeExist.Clear ();
    }
  }

  /// <summary>
  /// Mutates currentCubeFromPool in place and also returns a copy. A control cube in the first slot
  /// is always replaced with a random type; if it was allowed to drop, its type is carried to the
  /// last slot and checked again there. Control cubes in middle slots are kept or replaced on their
  /// own. Example with four cubes and a first-slot control cube that passes: the first becomes
  /// random, the last becomes that control type, and the spawn is recorded for posX.
  /// </summary>
  public static List<CubeType> GetCubeList (List<CubeType> currentCubeFromPool, int posX) {

    List<CubeType> returnCubeList = new List<CubeType> ();
    int controlCubeKey = -1;
    bool isChangeKey = false;
    for (int i = 0; i < currentCubeFromPool.Count; i++) {
      if (i == 0) {
        if (IsControlCube (currentCubeFromPool[i])) {
          if (isControlCubeCanDrop (currentCubeFromPool[i], posX)) {
            controlCubeKey = (int) currentCubeFromPool[i];
            addShouldSpawnControlCubeAtPosition (posX);
            isChangeKey = true;
          }

          currentCubeFromPool[i] = getRandomCubeDropType ();
        }

      }

      if (i != 0 && i != (currentCubeFromPool.Count - 1)) {
        //mid key when size is greter than 2
        if (IsControlCube (currentCubeFromPool[i])) {
          if (isControlCubeCanDrop (currentCubeFromPool[i], posX)) {
            addControlCubePosition (posX);
            AddSpawnControlCube (currentCubeFromPool[i], posX);
          } else {
            currentCubeFromPool[i] = getRandomCubeDropType ();
          }
        }
      } else if (i == (currentCubeFromPool.Count - 1)) {
        if (isChangeKey) {
          // The carried type is re-checked before it overwrites the last cube, whatever that cube
          // was; if the check fails, the last slot is swapped only when it holds a control cube.
          if (isControlCubeCanDrop ((CubeType) controlCubeKey, posX)) {
            currentCubeFromPool[i] = (CubeType) controlCubeKey;
            addControlCubePosition (posX);
            AddSpawnControlCube (currentCubeFromPool[i], posX);
          } else if (IsControlCube (currentCubeFromPool[i])) {
            currentCubeFromPool[i] = getRandomCubeDropType ();
          }
        } else {
          if (IsControlCube (currentCubeFromPool[i])) {
            if (isControlCubeCanDrop (currentCubeFromPool[i], posX)) {
              addControlCubePosition (posX);
              AddSpawnControlCube (currentCubeFromPool[i], posX);
            } else {
              currentCubeFromPool[i] = getRandomCubeDropType ();
            }
          }
        }

      }

      returnCubeList.Add (currentCubeFromPool[i]);
    }
    return returnCubeList;

  }

  /// <summary>
  /// Clears the columns recorded for first-slot control cubes in GetCubeList. The column list used
  /// by the drop check is cleared separately by ResetPositionListOfControlCube.
  /// </summary>
  public static void ResetDataForEachMove () {
    if (shouldSpawnControlCubePosition != null) {
      shouldSpawnControlCubePosition.Clear ();
    }
  }

  /// <summary>
  /// Allows a drop only when all of these hold: fewer than three of the type on the board, fewer
  /// spawned than the target, no control cube recorded in column posX, and at least limitCube
  /// non-control destructions since its last spawn. Example: 64 board cubes at 20% gives 64*20/100
  /// = 12 by integer division, so the 12th destruction unlocks it.
  /// </summary>
  private static bool isControlCubeCanDrop (CubeType controlCubeType, int posX) {

    //Calculate from percentage
    int limitCube = (totalCubeInBoard * dropCubePercentage) / 100;

    // Types not passed to Init have no counters and are never allowed.
    if (!currentTotalDestroyCube.ContainsKey (controlCubeType)) {
      return false;
    }

    int total = currentTotalDestroyCube[controlCubeType];
    int totalInBoard = controlCubeTotalExistInBoard[controlCubeType];

    if (totalInBoard >= MAXCUBE_FOREACHTYPE) {
      return false;
    }

    int currentSpawned = controlCubeTotalSpawn[controlCubeType];
    int targetSpawn = controlCubeTargetDic[controlCubeType];
    if (currentSpawned >= targetSpawn) {
      return false;
    }

    if (xPositionThatControlCubeExist.Contains (posX)) {
      return false;
    }

    if (total >= limitCube) {
      return true;
    }

    return false;
  }

  private static List<CubeType> convertIntToCubeType (List<int> types, List<CubeType> excludeTypes) {

    List<CubeType> resultList = new List<CubeType> ();
    foreach (var item in types) {
      CubeType currentCubeType = (CubeType) item;
      if (!excludeTypes.Contains (currentCubeType)) {
        resultList.Add (currentCubeType);
      }
    }

    return resultList;
  }

  private static CubeType getRandomCubeDropType () {
    // The int overload of Random.Range excludes the upper bound, so the index stays within the
    // list when the list is non-empty.
    int randomIndex = UnityEngine.Random.Range (0, possibleDropCubeType.Count);
    return possibleDropCubeType[randomIndex];
  }

  private static void addControlCubePosition (int posX) {
    if (!xPositionThatControlCubeExist.Contains (posX)) {
      xPositionThatControlCubeExist.Add (posX);
    }
  }

  private static void addShouldSpawnControlCubeAtPosition (int posX) {
    if (!shouldSpawnControlCubePosition.Contains (posX)) {
      shouldSpawnControlCubePosition.Add (posX);
    }
  }
}
