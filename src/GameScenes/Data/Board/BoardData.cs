/*
 * Holds one loaded board as rows of cell data and answers GameBoard's questions about cells
 * through tile-check delegates set in the constructor. Those rules look at a cell's kind (normal,
 * empty or blocking) and its Mid and Top cubes, and ask CubeManager's cube configs about
 * movability and RegrowCageManager about regrowth cages. The queries and look methods walk every
 * non-null cell row by row. Drops come from a queue kept for each column and filled from
 * DropCubeChanceList. MoveTile changes the cell data at once and lets AnimationDriver bring the
 * scene object after it.
 */
using System.Collections.Generic;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Data.Board
{
    /// <summary>
    /// A loaded board: its cells by [row][column], the cube chances of its file and the rules the
    /// GameBoard asks about cells through the *Callback properties.
    /// </summary>
    public class BoardData
    {
        /// <summary>
        /// One entry of a chance list: a cube type number and its GenerateChance, which
        /// BoardTileFactory.GenerateRandomCubeType draws from.
        /// </summary>
        public class CubeChance
        {
            // A CubeType, as a number.
            public int Type { get; set; }
            public int GenerateChance { get; set; }
        }

        /// <summary>
        /// These are animator transition names. StopRandomActiveIdleSubState finds the cubes it has
        /// to reset by comparing their LastTriggeredAnimationTransition with
        /// ACTIVE_IDLE_TRANSITION.
        /// </summary>
        private const string ACTIVE_IDLE_TRANSITION = "idle-activeIdle";
        private const string REMINDER_TRANSITION = "idle-remindGoal";

        /// <summary>
        /// bonusPercent is the chance out of 100 that a cube of a drop type carries bonusValue
        /// seconds. A value of 0 or less turns the bonus off.
        /// </summary>
        private int bonusPercent;
        private int bonusValue;
        // Cubes waiting to drop into each column.
        private Dictionary<int, Queue<CubeType>> cubePool = new Dictionary<int, Queue<CubeType>>();

        /// <summary>
        /// Indexed [row][column]. A cell may be null, and allTiles skips null cells.
        /// </summary>
        public List<List<GenericBoardTileData>> TileList { get; private set; }
        public List<CubeChance> RandomCubeChanceList { get; private set; }
        public List<CubeChance> DropCubeChanceList { get; private set; }
        public int TimeBombCountDown { get; private set; }
        public int TotalCubeInBoard { get; set; }

        /// <summary>
        /// These are set once, in the constructor. The slide check reuses isBlocked, so a cell
        /// stops falling and sliding alike. Movability for sliding also requires that the cube has
        /// finished its move.
        /// </summary>
        public GameBoard<GenericBoardTileData>.TileCheckCallback CanHoldCubeInTileCallback { get; private set; }
        public GameBoard<GenericBoardTileData>.TileCheckCallback IsEmptyTileCallback { get; private set; }
        public GameBoard<GenericBoardTileData>.TileCheckCallback IsCombinableCallback { get; private set; }
        public GameBoard<GenericBoardTileData>.TileCheckCallback IsBlockedTileCallback { get; private set; }
        public GameBoard<GenericBoardTileData>.TileCheckCallback IsPassThroughTileCallback { get; private set; }
        public GameBoard<GenericBoardTileData>.TileCheckCallback IsMovableTileCallback { get; private set; }
        public GameBoard<GenericBoardTileData>.TileCheckCallback IsBlockedTileSlideCallback { get; private set; }
        public GameBoard<GenericBoardTileData>.TileCheckCallback IsMovableTileForSlideCallback { get; private set; }

        /// <summary>
        /// The lists are kept as passed, not copied. GetBonusValue calls Exists on
        /// DropCubeChanceList, so that list must be present, even if it is empty.
        /// </summary>
        public BoardData(List<List<GenericBoardTileData>> tileList, List<CubeChance> randomCubeChanceList, List<CubeChance> dropCubeChanceList, int timeBombCountDown, int bonusPercent, int bonusValue)
        {
            TileList = tileList;
            RandomCubeChanceList = randomCubeChanceList;
            DropCubeChanceList = dropCubeChanceList;
            TimeBombCountDown = timeBombCountDown;
            this.bonusPercent = bonusPercent;
            this.bonusValue = bonusValue;

            CanHoldCubeInTileCallback = canHoldCube;
            IsEmptyTileCallback = isEmpty;
            IsCombinableCallback = isCombinable;
            IsBlockedTileCallback = isBlocked;
            IsPassThroughTileCallback = isPassThrough;
            IsMovableTileCallback = isMovable;
            IsBlockedTileSlideCallback = isBlocked;
            IsMovableTileForSlideCallback = isMovableForSlide;
        }

        #region Tile rules

        /// <summary>
        /// Only normal cells hold cubes. Empty and blocking cells answer false whatever their
        /// layers contain.
        /// </summary>
        private static bool canHoldCube(GameTile<GenericBoardTileData> tile)
        {
            return tile.UserData is NormalBoardTile;
        }

        private static bool isEmpty(GameTile<GenericBoardTileData> tile)
        {
            // Only the Mid layer is checked, so cubes on other layers do not make a normal cell
            // count as taken.
            return tile.UserData is NormalBoardTile && tile.UserData.GetCubeData(TileLayer.Mid) == null;
        }

        // A plain cube (or time bomb) not already on its way out; a cage over it does not stop it.
        private static bool isCombinable(GameTile<GenericBoardTileData> tile)
        {
            GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);
            return cube != null && cube.IsNormalCube() && !cube.IsCubeMarkAsDestroyed();
        }

        private static bool isPassThrough(GameTile<GenericBoardTileData> tile)
        {
            // Empty cells are gaps that cubes fall through. Blocking cells are handled by
            // isBlocked instead.
            return tile.UserData is EmptyBoardTile;
        }

        // Nothing falls into or through it: a blocking cell, a cage, or a cube that cannot move.
        private static bool isBlocked(GameTile<GenericBoardTileData> tile)
        {
            // The checks run from cell kind to cage to cube. A blocking cell is blocked. Any other
            // non-normal cell is not, so cubes can pass it. A normal cell with no Mid cube is
            // open.
            GenericBoardTileData data = tile.UserData;
            if (data is EmptyBlockBoardTile)
                return true;
            if (!(data is NormalBoardTile))
                return false;
            if (isCaged(data))
                return true;
            GenericCube cube = data.GetCubeData(TileLayer.Mid);
            return cube != null && !isMovableType(cube.Type);
        }

        private static bool isMovable(GameTile<GenericBoardTileData> tile)
        {
            GenericBoardTileData data = tile.UserData;
            // This follows isBlocked but also needs a Mid cube that is not marked as destroyed. So
            // a marked movable cube is neither movable nor blocked.
            if (!(data is NormalBoardTile) || isCaged(data))
                return false;
            GenericCube cube = data.GetCubeData(TileLayer.Mid);
            return cube != null && !cube.IsCubeMarkAsDestroyed() && isMovableType(cube.Type);
        }

        // A cube slides sideways only once it has stopped falling.
        private static bool isMovableForSlide(GameTile<GenericBoardTileData> tile)
        {
            if (!isMovable(tile))
                return false;
            // isMovable only returns true when a Mid cube is present, so GetCubeData does not
            // return null here.
            Transition transition = tile.UserData.GetCubeData(TileLayer.Mid).transition;
            return transition == null || !AnimationDriver.IsMoving(transition);
        }

        // A regrowth cage broken and not grown back holds nothing: cubes fall in and out of its cell.
        private static bool isCaged(GenericBoardTileData data)
        {
            // Any Top cube other than a regrowth cage counts as a cage, whatever its type. A
            // regrowth cage counts only while RegrowCageManager reports it active at this
            // position.
            if (data.GetCubeData(TileLayer.Top) == null)
                return false;
            RegrowCageManager cages = RegrowCageManager.GetInstance();
            return !cages.IsTopLayerIsRegrownCage(data.PositionInBoard) || cages.IsRegrowCageIsActive(data.PositionInBoard);
        }

        private static bool isMovableType(CubeType type)
        {
            CubeConfig config;
            // A type with no entry, or a null entry, in cubeConfigList counts as immovable, so
            // isBlocked treats its cell as blocked.
            return CubeManager.inst.cubeConfigList.TryGetValue(type, out config) && config != null && config.IsMovable;
        }

        #endregion

        /// <summary>
        /// Moves the Mid cube of from into the empty to, data at once, scene object by animation.
        /// False when there is nothing to move or to is taken.
        /// </summary>
        public bool MoveTile(GenericBoardTileData from, GenericBoardTileData to)
        {
            // The data changes before the animation starts, so board queries see the cube in its
            // new cell at once. If the cube has no scene object or no transition, only the data
            // moves.
            GenericCube cube = from.GetCubeData(TileLayer.Mid);
            if (cube == null || to.GetCubeData(TileLayer.Mid) != null)
                return false;
            from.SetCubeData(TileLayer.Mid, null);
            to.SetCubeData(TileLayer.Mid, cube);
            cube.SetBoardPosition((int)to.PositionInBoard.x, (int)to.PositionInBoard.y);
            if (cube.SceneObject != null && cube.transition != null)
            {
                // The move time comes from the distance left between the sprite's current place
                // and its new scene position. A cube already part of the way there therefore
                // arrives sooner.
                float distance = Vector3.Distance(cube.SceneObject.localPosition, cube.PositionInScene);
                AnimationDriver.SetupMovingSprite(cube.transition, cube.PositionInScene, PhysicsUtil.GetTimeFromDistanceForCubeMove(distance), Mathf.Lerp);
            }
            return true;
        }

        #region Queries

        /// <summary>
        /// Only the Mid layer is searched. Positions come in allTiles order, row by row.
        /// </summary>
        public List<Vector2> GetAllPositionInBoardForCubeType(CubeType type)
        {
            List<Vector2> positions = new List<Vector2>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                if (cube != null && cube.Type == type)
                    positions.Add(tile.PositionInBoard);
            }
            return positions;
        }

        public List<GenericCube> GetAllMoveableCubeInBoard()
        {
            List<GenericCube> result = new List<GenericCube>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                // Unlike isMovable, this ignores IsCubeMarkAsDestroyed, and it excludes any cell
                // with a Top cube, including a broken regrowth cage.
                if (tile is NormalBoardTile && cube != null && tile.GetCubeData(TileLayer.Top) == null && isMovableType(cube.Type))
                    result.Add(cube);
            }
            return result;
        }

        public int GetTotalMoveableCubeInBoard()
        {
            return GetAllMoveableCubeInBoard().Count;
        }

        /// <summary>
        /// The cube-holding cells exactly radius steps (counting diagonals as one) from center,
        /// row by row.
        /// </summary>
        public List<Vector2> GetSurroundPositionAtRadius(Vector2 center, int radius)
        {
            List<Vector2> positions = new List<Vector2>();
            int cx = (int)center.x;
            int cy = (int)center.y;
            foreach (GenericBoardTileData tile in allTiles())
            {
                int x = (int)tile.PositionInBoard.x;
                int y = (int)tile.PositionInBoard.y;
                // This is Chebyshev distance. With center (3,3) and radius 1 the eight neighbours
                // match, while (5,4) lies at radius 2. Radius 0 gives the center itself if it is a
                // normal cell. Cells off the board are simply absent.
                if (tile is NormalBoardTile && Mathf.Max(Mathf.Abs(x - cx), Mathf.Abs(y - cy)) == radius)
                    positions.Add(tile.PositionInBoard);
            }
            return positions;
        }

        // Cubes of this type on any layer.
        public int CountTotalCubeTypeInboard(CubeType type)
        {
            // Each matching layer counts on its own, so one cell with matching cubes on two layers
            // adds two.
            int count = 0;
            foreach (GenericBoardTileData tile in allTiles())
                foreach (GenericCube cube in tile.CubesData())
                    if (cube != null && cube.Type == type)
                        count++;
            return count;
        }

        public int GetTotalMudAndTarInBoard()
        {
            // Mud and tar lie on the Bottom layer, so the count over all layers picks them up.
            return CountTotalCubeTypeInboard(CubeType.TargetTile1) + CountTotalCubeTypeInboard(CubeType.TargetTile2);
        }

        // Free plain cubes with no tile bomb under them yet.
        public List<Vector2> GetAllBoardPositionThatCanSpawnTileBomb()
        {
            List<Vector2> positions = new List<Vector2>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                if (tile is NormalBoardTile && cube != null && cube.IsNormalCube() && tile.GetCubeData(TileLayer.Top) == null && tile.GetCubeData(TileLayer.TileBomb) == null)
                    positions.Add(tile.PositionInBoard);
            }
            return positions;
        }

        public List<GenericBoardTileData> GetAllTileBombInBoard()
        {
            List<GenericBoardTileData> tiles = new List<GenericBoardTileData>();
            foreach (GenericBoardTileData tile in allTiles())
                if (tile.GetCubeData(TileLayer.TileBomb) != null)
                    tiles.Add(tile);
            return tiles;
        }

        public bool IsBossCube(GameTile<GenericBoardTileData> tile)
        {
            GenericCube cube = tile.UserData.GetCubeData(TileLayer.Mid);
            // Only the Mid cube is checked. CubeManager decides which types are boss types.
            return cube != null && CubeManager.IsBossCube(cube.Type);
        }

        private IEnumerable<GenericBoardTileData> allTiles()
        {
            // This is a lazy iterator, so each query reads TileList at the time it is enumerated.
            // Null cells are skipped here, and no caller has to check for them.
            foreach (List<GenericBoardTileData> row in TileList)
                foreach (GenericBoardTileData tile in row)
                    if (tile != null)
                        yield return tile;
        }

        #endregion

        #region Drops

        /// <summary>
        /// The next count cubes to drop into column x, drawn by DropCubeChanceList.
        /// </summary>
        public List<CubeType> PopCubesFromCubePool(int x, int count)
        {
            // The column's queue is created on first use and only topped up to count. Cubes left
            // from earlier calls come out first, in queue order. For example, with 2 queued and a
            // count of 3, one new draw is added, all three are taken and the queue is left empty.
            // A count of 0 or less draws nothing and returns an empty list.
            Queue<CubeType> pool;
            if (!cubePool.TryGetValue(x, out pool))
            {
                pool = new Queue<CubeType>();
                cubePool.Add(x, pool);
            }
            while (pool.Count < count)
                pool.Enqueue(BoardTileFactory.GenerateRandomCubeType(DropCubeChanceList));
            List<CubeType> result = new List<CubeType>();
            for (int i = 0; i < count; i++)
                result.Add(pool.Dequeue());
            return result;
        }

        /// <summary>
        /// Bonus seconds for a new cube: the file's share of dropped cubes carries them.
        /// </summary>
        public int GetBonusValue(CubeType type)
        {
            // Only types listed in DropCubeChanceList qualify. Random.Range(0, 100) gives 0 to 99,
            // so with bonusPercent 30 the values 0 to 29 pass: about 30 in 100 cubes get
            // bonusValue and the rest get 0. A bonusPercent of 100 or more always passes.
            bool isDropType = DropCubeChanceList.Exists(c => c.Type == (int)type);
            if (!isDropType || bonusPercent <= 0 || Random.Range(0, 100) >= bonusPercent)
                return 0;
            return bonusValue;
        }

        #endregion

        #region Looks

        public void SetParentGlobalPositionAndScaleToTileData(float parentX, float parentY, float scale)
        {
            // Each cell's position becomes parent plus local position times scale, for x and y. z
            // is kept unscaled. For example, parent (100, 50), scale 2 and local (10, -5) give
            // (120, 40, z).
            foreach (GenericBoardTileData tile in allTiles())
                tile.GlobalPositionInScene = new Vector3(parentX + tile.PositionInScene.x * scale, parentY + tile.PositionInScene.y * scale, tile.PositionInScene.z);
        }

        /// <summary>
        /// One idle plain cube, picked at random, plays its lively idle.
        /// </summary>
        public void StartPlayRandomActiveIdleSubState()
        {
            // Only cubes idle on every animation layer are candidates, so a cube busy with another
            // animation is never picked. When there are none, nothing plays.
            List<GenericCube> idleCubes = new List<GenericCube>();
            foreach (GenericBoardTileData tile in allTiles())
            {
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                if (cube != null && cube.IsNormalCube() && cube.IsInIdleStateForAll())
                    idleCubes.Add(cube);
            }
            if (idleCubes.Count > 0)
                idleCubes[Random.Range(0, idleCubes.Count)].TriggerAnimationTransition(ACTIVE_IDLE_TRANSITION);
        }

        public void StopRandomActiveIdleSubState()
        {
            foreach (GenericBoardTileData tile in allTiles())
            {
                GenericCube cube = tile.GetCubeData(TileLayer.Mid);
                // This resets every Mid cube whose last transition was the active idle, not just
                // the one picked last.
                if (cube != null && cube.LastTriggeredAnimationTransition == ACTIVE_IDLE_TRANSITION)
                    cube.ResetGameObjectStateToIdle();
            }
        }

        // Idle cubes of this type, on any layer, wave at the player.
        public void ShowReminderForCubeType(CubeType type)
        {
            // This uses IsInIdleState, not the all-layers idle check that the active idle relies
            // on.
            foreach (GenericBoardTileData tile in allTiles())
                foreach (GenericCube cube in tile.CubesData())
                    if (cube != null && cube.Type == type && cube.IsInIdleState())
                        cube.TriggerReminderAnimation(REMINDER_TRANSITION);
        }

        #endregion
    }
}
