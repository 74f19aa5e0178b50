using System;
using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Makes and removes the board's cubes and walls with their scene objects (from the CubePool,
/// under this object), knows the rules of every cube type (cubeConfigList) and what kind of cube
/// a type is. Cubes go on the layer their type lives on: cages and ghosts on Top, mud and tar on
/// Bottom, tile bombs on TileBomb, the rest on Mid.
/// </summary>
public class CubeManager : MonoBehaviour
{
	public static CubeManager inst;

	public Transform CubePrefab;
	public Transform WallPrefab;

	// Moves a new time bomb counts down from; 0 when the level has no time bombs. The board sets
	// it after its file has spawned the cubes, so time bombs spawned before get it then.
	public int TimeBombCountDown
	{
		get { return timeBombCountDown; }
		set
		{
			timeBombCountDown = value;
			foreach (GenericCube cube in uncountedTimeBombs)
				cube.SetBombValue(value);
			uncountedTimeBombs.Clear();
		}
	}

	public Dictionary<CubeType, CubeConfig> cubeConfigList { get; private set; }

	private const string CUBE_POOL = "CubePool";
	private const string CUBE_LAYER = "3_Cubes";

	private int timeBombCountDown;
	private List<GenericCube> uncountedTimeBombs = new List<GenericCube>();
	private SpawnPool cubePool;
	private Dictionary<GenericWall, Transform> wallSceneObjects = new Dictionary<GenericWall, Transform>();

	private void Awake()
	{
		inst = this;
		cubeConfigList = createCubeConfigList();
	}

	private void OnDestroy()
	{
		if (inst == this)
			inst = null;
	}

	#region Type tests

	public static bool IsTimeBomb(CubeType cubeType)
	{
		return cubeType >= CubeType.TimeBombRuby && cubeType <= CubeType.TimeBombStar;
	}

	public static CubeType ConvertTimeBombTypeToNormalCubeType(CubeType cubeType)
	{
		if (!IsTimeBomb(cubeType))
			return cubeType;
		return (CubeType)((int)cubeType - (int)CubeType.TimeBombRuby);
	}

	// A plain cube of a colour, time bombs included.
	public static bool IsNormalCube(CubeType cubeType)
	{
		return (cubeType >= CubeType.Ruby && cubeType <= CubeType.Star) || IsTimeBomb(cubeType);
	}

	// Bombs made by patterns and combinations, and those handed out for moves left.
	public static bool IsTileBomb(CubeType cubeType)
	{
		return (cubeType >= CubeType.SurroundTileBomb && cubeType <= CubeType.CrossColor)
			|| cubeType == CubeType.Combo1 || cubeType == CubeType.CreateBombWithCube3;
	}

	// Cubes collected by bringing them down to an objective cell.
	public static bool IsObjectiveCube(CubeType cubeType)
	{
		return cubeType == CubeType.ObjectiveGem1 || cubeType == CubeType.Corn;
	}

	// The boss stands on indestructible blockers.
	public static bool IsBossCube(CubeType cubeType)
	{
		return cubeType == CubeType.StandardBlocker0;
	}

	public static bool IsStandardBlocker(CubeType cubeType)
	{
		return cubeType >= CubeType.StandardBlocker1 && cubeType <= CubeType.StandardBlocker5;
	}

	public static bool IsInCage(CubeType cubeType)
	{
		return cubeType == CubeType.StandardCage || cubeType == CubeType.RegrowthCage;
	}

	private static TileLayer layerOf(CubeType cubeType)
	{
		if (IsInCage(cubeType) || cubeType == CubeType.GhostBlocker)
			return TileLayer.Top;
		if (cubeType == CubeType.TargetTile1 || cubeType == CubeType.TargetTile2)
			return TileLayer.Bottom;
		if ((cubeType >= CubeType.SurroundTileBomb && cubeType <= CubeType.SuperTileBomb)
			|| cubeType == CubeType.Combo1 || cubeType == CubeType.CreateBombWithCube3)
			return TileLayer.TileBomb;
		return TileLayer.Mid;
	}

	#endregion

	public int GetCubeScore(CubeType cubeType, bool isCombine)
	{
		CubeConfig config;
		if (!cubeConfigList.TryGetValue(cubeType, out config))
			return 0;
		return isCombine ? config.CombineScore : config.BlastScore;
	}

	#region Cubes

	/// <summary>
	/// Puts a new cube of cubeType on its layer of tile, replacing what that layer held, and
	/// returns the tile.
	/// </summary>
	public GenericBoardTileData SpawnCubeInTile(CubeType cubeType, GenericBoardTileData tile)
	{
		TileLayer layer = layerOf(cubeType);
		GenericCube old = tile.GetCubeData(layer);
		if (old != null)
			DeSpawnCube(old);
		GenericCube cube = createCube(cubeType, tile.PositionInBoard);
		spawnSceneObject(cube, cube.PositionInScene);
		tile.SetCubeData(layer, cube);
		return tile;
	}

	/// <summary>
	/// A cube that belongs to no tile yet (a ghost, or one flying off the board).
	/// </summary>
	public GenericCube SpawnCube(CubeType cubeType, Vector2 positionInBoard)
	{
		GenericCube cube = createCube(cubeType, positionInBoard);
		spawnSceneObject(cube, cube.PositionInScene);
		return cube;
	}

	/// <summary>
	/// A refill cube for the cell at positionInBoard, placed height above it to fall in.
	/// </summary>
	public GenericCube SpawnCubeForDropAtDropPoint(CubeType cubeType, Vector2 positionInBoard, float height)
	{
		GenericCube cube = createCube(cubeType, positionInBoard);
		Vector3 rest = cube.PositionInScene;
		cube.PositionInScene = new Vector3(rest.x, rest.y + height, rest.z);
		spawnSceneObject(cube, cube.PositionInScene);
		return cube;
	}

	/// <summary>
	/// A cube coming out of a portal: on the tile, its scene object offset above the cell to slide
	/// down into it.
	/// </summary>
	public GenericBoardTileData SpawnCubeInTileForPortal(CubeType cubeType, GenericBoardTileData tile, float offset)
	{
		SpawnCubeInTile(cubeType, tile);
		GenericCube cube = tile.GetCubeData(layerOf(cubeType));
		if (cube.SceneObject != null)
		{
			Vector3 rest = cube.PositionInScene;
			cube.SceneObject.localPosition = new Vector3(rest.x, rest.y + offset, rest.z);
		}
		return tile;
	}

	public void DeSpawnCube(GenericCube cube)
	{
		if (cube == null)
			return;
		uncountedTimeBombs.Remove(cube);
		if (cube.SceneObject == null)
			return;
		Transform sceneObject = cube.SceneObject;
		cube.SceneObject = null;
		if (cubePool != null && sceneObject != null)
			cubePool.Despawn(sceneObject);
	}

	#endregion

	#region Walls

	// The scene object of a wall new to the grid; WallManager calls this as it builds walls.
	public void SpawnWall(GenericWall wall, Vector2 positionInBoard, WallManager.WallSide side)
	{
		if (WallPrefab == null || wallSceneObjects.ContainsKey(wall))
			return;
		Vector3 cell = GenericBoardTileData.ScenePositionOf(positionInBoard);
		Vector3 position = cell;
		switch (side)
		{
			case WallManager.WallSide.Left:
				position.x -= GenericBoardTileData.TILE_WIDTH / 2f;
				break;
			case WallManager.WallSide.Right:
				position.x += GenericBoardTileData.TILE_WIDTH / 2f;
				break;
			case WallManager.WallSide.Top:
				position.y += GenericBoardTileData.TILE_HEIGHT / 2f;
				break;
			default:
				position.y -= GenericBoardTileData.TILE_HEIGHT / 2f;
				break;
		}
		Transform sceneObject = getPool().Spawn(WallPrefab, position, Quaternion.identity);
		sceneObject.localPosition = position;
		sceneObject.name = wall.Type.ToString();
		wallSceneObjects.Add(wall, sceneObject);
		UpdateWallSceneObject(wall);
	}

	// Shows a trap wall open or closed.
	public void UpdateWallSceneObject(GenericWall wall)
	{
		Transform sceneObject;
		if (!wallSceneObjects.TryGetValue(wall, out sceneObject) || sceneObject == null)
			return;
		Animator animator = sceneObject.GetComponentInChildren<Animator>();
		if (animator != null)
			animator.SetBool("IsClosed", !wall.IsWallPassable());
	}

	// A wall broken by a blast: it plays its break before it goes.
	public void DeSpawnWall(GenericWall wall)
	{
		Transform sceneObject;
		if (wallSceneObjects.TryGetValue(wall, out sceneObject) && sceneObject != null)
		{
			Animator animator = sceneObject.GetComponentInChildren<Animator>();
			if (animator != null)
				animator.SetTrigger("destroy");
		}
		ForceDeSpawnWall(wall);
	}

	public void ForceDeSpawnWall(GenericWall wall)
	{
		Transform sceneObject;
		if (!wallSceneObjects.TryGetValue(wall, out sceneObject))
			return;
		wallSceneObjects.Remove(wall);
		if (sceneObject != null)
			getPool().Despawn(sceneObject);
	}

	#endregion

	private GenericCube createCube(CubeType cubeType, Vector2 positionInBoard)
	{
		GenericCube cube = new BaseCube(cubeType);
		cube.SetBoardPosition((int)positionInBoard.x, (int)positionInBoard.y);
		if (IsTimeBomb(cubeType))
		{
			cube.SetBombValue(timeBombCountDown);
			if (timeBombCountDown == 0)
				uncountedTimeBombs.Add(cube);
		}
		return cube;
	}

	private void spawnSceneObject(GenericCube cube, Vector3 position)
	{
		if (CubePrefab == null)
			return;
		Transform sceneObject = getPool().Spawn(CubePrefab, position, Quaternion.identity);
		sceneObject.localPosition = position;
		sceneObject.name = cube.Type.ToString();
		cube.SceneObject = sceneObject;
		Animator animator = cube.animator;
		if (animator != null)
		{
			animator.SetInteger("CubeType", (int)cube.Type);
			animator.Play("idle");
		}
		if (IsTimeBomb(cube.Type))
			cube.UpdateTimeBombText();
	}

	private SpawnPool getPool()
	{
		if (cubePool == null)
		{
			// The scene's cube pool, or one of this manager's own.
			try
			{
				cubePool = PoolManager.Pools[CUBE_POOL];
			}
			catch (KeyNotFoundException)
			{
				cubePool = PoolManager.Pools.Create(CUBE_POOL);
			}
			// Cubes sit in the board's cube layer, which the board places and scales.
			UnityEngine.GameObject cubeLayer = UnityEngine.GameObject.Find(CUBE_LAYER);
			cubePool.transform.parent = cubeLayer != null ? cubeLayer.transform : transform;
			cubePool.transform.localPosition = Vector3.zero;
			cubePool.transform.localScale = Vector3.one;
		}
		return cubePool;
	}

	/// <summary>
	/// The rules of every cube type. Scores: 20 a plain cube cleared by a blast, 30 in a
	/// combination; blockers, cages, mud and walls score more as they take more to clear.
	/// </summary>
	private static Dictionary<CubeType, CubeConfig> createCubeConfigList()
	{
		Dictionary<CubeType, CubeConfig> configs = new Dictionary<CubeType, CubeConfig>();
		foreach (CubeType cubeType in Enum.GetValues(typeof(CubeType)))
		{
			if (cubeType == CubeType.None || configs.ContainsKey(cubeType))
				continue;
			configs.Add(cubeType, new CubeConfig() { BlastScore = 0, CombineScore = 0 });
		}
		foreach (CubeType cubeType in Enum.GetValues(typeof(CubeType)))
		{
			if (IsNormalCube(cubeType))
				configs[cubeType] = config(20, 30, "", true, true, false, true, false);
		}
		configs[CubeType.ObjectiveGem1] = config(0, 0, "", true, false, false, false, false);
		configs[CubeType.Corn] = config(0, 0, "", true, false, false, false, false);
		configs[CubeType.Combo1] = config(50, 50, "", true, true, false, true, false);
		configs[CubeType.CreateBombWithCube3] = config(50, 50, "", true, true, false, true, false);
		for (CubeType bomb = CubeType.SurroundTileBomb; bomb <= CubeType.CrossColor; bomb++)
			configs[bomb] = config(50, 50, "", true, true, false, false, false);

		configs[CubeType.StandardBlocker0] = config(0, 0, "", false, false, false, false, true);
		configs[CubeType.StandardBlocker1] = config(100, 100, "", false, true, true, false, true);
		configs[CubeType.StandardBlocker2] = config(100, 100, "StandardBlocker1", false, true, true, false, true);
		configs[CubeType.StandardBlocker3] = config(100, 100, "StandardBlocker2", false, true, true, false, true);
		// The two hardest give way to bombs only.
		configs[CubeType.StandardBlocker4] = config(150, 150, "StandardBlocker3", false, true, false, false, true);
		configs[CubeType.StandardBlocker5] = config(150, 150, "StandardBlocker4", false, true, false, false, true);
		configs[CubeType.BlastBlocker] = config(100, 100, "", true, true, false, false, false);
		configs[CubeType.RandomCubeBlocker] = config(100, 100, "", false, true, true, false, true);
		configs[CubeType.CreepingBlocker] = config(100, 100, "", false, true, true, false, true);
		configs[CubeType.GhostBlocker] = config(50, 50, "", false, true, false, false, false);
		configs[CubeType.StandardCage] = config(100, 100, "", false, true, true, false, false);
		configs[CubeType.RegrowthCage] = config(100, 100, "", false, true, true, false, false);
		configs[CubeType.TargetTile1] = config(100, 100, "", false, true, true, false, false);
		configs[CubeType.TargetTile2] = config(100, 100, "TargetTile1", false, true, true, false, false);

		configs[CubeType.WallHorizontal1] = config(100, 100, "", false, true, true, false, true);
		configs[CubeType.WallVertical1] = config(100, 100, "", false, true, true, false, true);
		configs[CubeType.WallHorizontal2] = config(100, 100, "WallHorizontal1", false, true, true, false, true);
		configs[CubeType.WallVertical2] = config(100, 100, "WallVertical1", false, true, true, false, true);
		configs[CubeType.IndesWallHorizontal] = config(0, 0, "", false, false, false, false, true);
		configs[CubeType.IndesWallVertical] = config(0, 0, "", false, false, false, false, true);
		configs[CubeType.TrapWallHorizontal] = config(0, 0, "", false, false, false, false, true);
		configs[CubeType.TrapWallVertical] = config(0, 0, "", false, false, false, false, true);
		return configs;
	}

	private static CubeConfig config(int blastScore, int combineScore, string destroySwap, bool isMovable, bool isDesBlast, bool isDesCombineRd, bool isEmitBlastRd, bool isBlockBlast)
	{
		CubeConfig cubeConfig = new CubeConfig();
		cubeConfig.BlastScore = blastScore;
		cubeConfig.CombineScore = combineScore;
		cubeConfig.DestroySwap = destroySwap;
		cubeConfig.ThresholdOffsetForPickup = 10f;
		cubeConfig.IsMovable = isMovable;
		cubeConfig.IsDesBlast = isDesBlast;
		cubeConfig.IsDesCombineRd = isDesCombineRd;
		cubeConfig.IsEmitBlastRd = isEmitBlastRd;
		cubeConfig.IsBlockBlast = isBlockBlast;
		return cubeConfig;
	}
}
