/*
 * Runs a match-3 board scene. LoadBoardData reads a board file, builds the tile grid, connects
 * state callbacks to a Match3Flow state machine and resets the per-level state. Update optionally
 * relays out the layer roots, finishes cube generation and advances the delay timers each frame.
 * Grid lookups go through boardData.TileList, indexed [row][column], that is [y][x]. Refill
 * callbacks spawn cubes above empty tiles and animate them down, and boss helpers place the boss
 * at the centre of its cubes and can swap a random plain cube for an obstacle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using GameScenes.Utils.GameObject;
using PathologicalGames;
using Debug = UnityEngine.Debug;
using GameScenes.Data.Board;
using GameScenes.Data.Board.Interface;
using GameScenes.Data.GameObject;
using GameScenes.Data.GameObject.Cubes;

namespace GameScenes.Utils.Board
{
    public partial class BoardManager : MonoBehaviour
    {
        #region "Config"

        public const float MAXTIME_CALL_TO_ACTION = 10f;
        public const int MINIMUM_MUD_TOSHOW_GOALREMINDER = 10;

        /// <summary>
        /// The three delay caps below are in seconds. Update adds Time.deltaTime to the matching
        /// counter until it reaches its cap, and the isDelay properties read true until then.
        /// </summary>
        private const float MAXRESET_COUNT = 0.4f;
        private const float MAXRESET_BEACHBALLDROP = 1f;
        private const float MAX_MOVECOMPENSATION_TIME = 5f;
        private const float MAXRESET_BOMBSEQUENCECOUNT = 0.05f;

        private const int MOVE_COMPENSATION_SCORE = 3000;
        private const int RANDOMCUBEMAXATTEMP_COUNT = 30;
        private const int TIMECONSTRAIN_TO_TILEBOMB_CONVERSIONRATE = 10;

        /// <summary>
        /// These counters start at zero, so every delay is active when the component is created and
        /// stays active until enough frames pass.
        /// </summary>
        private float currentDelayCount = 0;
        private float currentBeachballCount = 0;
        private float currentBombSequenceCount = 0;

        private bool isFallToLeftSide;
        private BoardData boardData;
        private GameBoard<GenericBoardTileData> gameBoard;
        private Match3Flow gameFlow;
        private BossManager boss;
        private bool isInitTile;
        private bool isInitCube;
        private bool isInitObstacle;
        /// <summary>
        /// These maps are keyed by int. LoadBoardData recreates them empty just before
        /// InitialiseCubeDropPoint and InitialiseCubeButtomPoint fill them.
        /// </summary>
        private Dictionary<int, int> cubeDropPointDictionary;
        private Dictionary<int, int> cubeButtomPointDictionary;
        private List<int> totalDropForEachColumn;

        private Vector2 lastPathtilePosition = Vector2.zero;

        /// <summary>
        /// -1 marks an unscanned bound. ScanBoardBoundary widens these bounds, in grid indices, to
        /// the bounding box of the tiles it is given.
        /// </summary>
        private int leftBoundary = -1;
        private int rightBoundary = -1;
        private int topBoundary = -1;
        private int bottomBoundary = -1;
        /// <summary>
        /// Half of a board object's scaled image size, computed once from Main's constants when the
        /// field is initialised.
        /// </summary>
        private float halfHeightOffset = Main.BOARD_OBJECTIMAGESIZE * 0.5f * Main.BOARD_OBJECTSCALE;

        /// <summary>
        /// Fixed world z depths for the layer roots. UpdateLayout writes them over each root's
        /// world z, so the layers stack in this order.
        /// </summary>
        private int boardTileZPos = 850;
        private int cubeZPos = 700;
        private int linePathZPos = 775;
        private int consequenceZPos = 830;

        public Transform[] TilePrefab;
        public Transform[] TileMaskPrefab;
        public Transform[] CubePrefab;
        public Transform[] ObstaclePrefab;
        public Transform[] PortalPrefab;
        public Transform LinePrefab;
        public Transform LineAnchorPrefab;
        public Transform ConsequencePrefab;
        public Transform FingerIndicator;
        public Transform BonusCubePrefab;

        /// <summary>
        /// CenterBoard sets these, and UpdateLayout applies them to the board, cube and consequence
        /// roots; the bomb root takes only the scale.
        /// </summary>
        private float shareScale;
        private float offsetX;
        private float offsetY;

        private SpawnPool tilePool;

        private SpawnPool fingerPool;
        private SpawnPool pathPool;
        private SpawnPool consequencePool;
        private SpawnPool bonusCubePool;

        #endregion

        #region Character

        public int Score = 0;
        public float GameConstraint = 0f;
        public int JellyCount = 0;
        public int JellyMaxCount = 0;

        private List<List<NormalBoardTile>> hintList;

        private bool isProcessMoveConsation;
        private bool hasMoveCompensationStarted;

        private bool isRemoveingCubeBooster;
        private bool isSwapingCubeBooster;
        private bool isShuffleBoardBooster;
        private bool isDestroyObstacleBooster;

        private bool isDestroyBombLastTurn;

        public float TimeSpent;
        public int MoveUsed;

        public int resetBoardCount = 0;


        #region Cube animation list

        private List<GenericCube> cubeAnimList;
        #endregion

        #region Flying cube

        private List<GenericCube> flyingCubeList;
        private List<GenericCube> toDeleteFlyingCube = new List<GenericCube>();

        private List<CubeBonusObject> cubeBonusObject;
        private List<CubeBonusObject> toDeleteFlyingBonus = new List<CubeBonusObject>();

        #endregion

        #region Hint system

        Dictionary<Vector2, CubeType> ChangingCubeTypeList;

        #endregion
        #region BlastTile

        public List<GenericBoardTileData> PathList { get; private set; }
        public List<GenericBoardTileData> TileDrawRadiantList { get; private set; }
        public List<GenericBoardTileData> TilePathBombSequenceList { get; private set; }
        public List<GenericBoardTileData> TileBlastList { get; private set; }
        public List<GenericBoardTileData> TilePathBombNoneSequenceList { get; private set; }

        public IBombSequence TempStartTileBlast { get; private set; }

        public List<GenericBoardTileData> AllBlastListForCheck { get; private set; }

        #endregion

        private List<GameTile<GenericBoardTileData>> justPossessed = new List<GameTile<GenericBoardTileData>>();
        private List<GameTile<GenericBoardTileData>> ghostTargets = new List<GameTile<GenericBoardTileData>>();

        #region Bomb

        //ESCALATION SOUNDS FX
        private static readonly GAMEPLAY_SOUNDS[] cubeCombineEscalationSounds = new[]
        {
            GAMEPLAY_SOUNDS.EscalationStep01,
            GAMEPLAY_SOUNDS.EscalationStep02,
            GAMEPLAY_SOUNDS.EscalationStep03,
            GAMEPLAY_SOUNDS.EscalationStep04,
            GAMEPLAY_SOUNDS.EscalationStep05
        };

        private List<MessageData> boardMessageData = new List<MessageData>();

        /// <summary>
        /// Each property is true while its counter is still below its cap, so a delay turns on
        /// again as soon as its counter is set back to zero.
        /// </summary>
        private bool isDelayAfterDestroyPathLine { get { return currentDelayCount < MAXRESET_COUNT; } }
        private bool isDelayBeachBallDrop { get { return currentBeachballCount < MAXRESET_BEACHBALLDROP; } }
        private bool isDelayForBombSequence { get { return currentBombSequenceCount < MAXRESET_BOMBSEQUENCECOUNT; } }

        //BooleanValue
        public bool EnableRecieveTouchInput { get; private set; }
        public bool EnableForceReleaseInput { get; set; }
        /// <summary>
        /// Static, so every instance shares it; Awake and LoadBoardData set it back to false.
        /// </summary>
        public static bool EnableCountTimeForTimeLimitation { get; private set; }
        public bool EnableCubeCombine { get; set; }
   
        /// <summary>
        /// Static and publicly settable; Awake and LoadBoardData reset it to zero.
        /// </summary>
        public static float TimeLimitationCount { get; set; }

        private List<CombinePatternData> _bombPatternList;
        private List<CombineCubeData> _combineListForDestroy = new List<CombineCubeData>();

        //Bomb
        public Dictionary<Vector2, IBombSequence> BombSequencePool;

        public Dictionary<Vector2, IBombSequence> TempBombSequencePool;
        public List<IBombSequence> ProcessBombList;

        public Dictionary<Vector2, Transform> ConsequenceList;

        private List<GenericBoardTileData> _destroyTileList;

        #endregion Bomb

        #region MoveCounter

        private int defaultLevelMoveLimitation = 0;
        /// <summary>
        /// Static, so GetCurrentMoveLimitation can read it without an instance; each load sets it
        /// from the level config.
        /// </summary>
        private static int currentMoveLimitation = 0;

        #endregion

        //REVERSE MODE
        private List<GenericBoardTileData> _revertPathLine = new List<GenericBoardTileData>();

        #region Objective

        private bool isNoTimeLimitBoosterUsed = false;
        private Dictionary<CubeType, bool> targetCubeIsMetRequirement = new Dictionary<CubeType, bool>();

        #endregion

        private FingerIndicator fingerIndicator;

        /// <summary>
        /// Every value of the direction enum, built once per instance so it can be iterated.
        /// </summary>
        List<WallManager.DirectionFromBoardPosition> directionFromBoardPositions = Enum.GetValues(typeof(WallManager.DirectionFromBoardPosition)).Cast<WallManager.DirectionFromBoardPosition>().ToList();

        private int overAllCombo = 0;
        private int cubeSpawnCount = 0;

        private List<CombinationData> combinationList;
        public MoveRangeData CurrentMoveRange { get; set; }
        private int combinationCount = 0;
        private bool justSpentMove = false;
        public List<int> GameTarget = new List<int>();


        private BoosterFlow currentBooster;

        private bool justToggleTrapWalls = false;
        private bool isReceivingInput = false;
        private GenericBoardTileData _previousSwaptileData;
        private GenericBoardTileData _currentHoldTileData;
        private GenericBoardTileData _lastHoldTileData;

        private GenericCube _currentHoldCubeData;
        private Vector2? _origianlCubePickupPoint;
        private float _currentTimeCount;
        private float moveCompensationDelayTime = -1;


        private GenericCube _currentGhostCubeData = null;

        private List<GenericBoardTileData> _previousPathList = new List<GenericBoardTileData>();
        private List<GenericBoardTileData> _newAutoPathLine = new List<GenericBoardTileData>();

        private int combineEscalation = 0;

        bool isBoosterTrigger = false;
        private RegrowCageManager regrowCageManager;

        private float timeSinceLastCubeFell;
        private int framesSinceLastCubeFell;

        #endregion Character

        #region Unity Hook

        /// <summary>
        /// Creates every collection so that the public lists and pools are non-null before a board
        /// is loaded; LoadBoardData recreates most of them again. The by-name lookup of
        /// BonusCubePool needs that pool to be registered with PoolManager by this point.
        /// </summary>
        private void Awake()
        {
            PortalManager.InitPortalManager();
            PathList = new List<GenericBoardTileData>();
            TileDrawRadiantList = new List<GenericBoardTileData>();
            TilePathBombSequenceList = new List<GenericBoardTileData>();
            TilePathBombNoneSequenceList = new List<GenericBoardTileData>();
            cubeDropPointDictionary = new Dictionary<int, int>();
            cubeButtomPointDictionary = new Dictionary<int, int>();

            TileBlastList = new List<GenericBoardTileData>();

            cubeAnimList = new List<GenericCube>();

            flyingCubeList = new List<GenericCube>();

            BombSequencePool = new Dictionary<Vector2, IBombSequence>();
            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
            ConsequenceList = new Dictionary<Vector2, Transform>();
            ProcessBombList = new List<IBombSequence>();

            AllBlastListForCheck = new List<GenericBoardTileData>();
            _destroyTileList = new List<GenericBoardTileData>();

            EnableRecieveTouchInput = true;
            EnableForceReleaseInput = false;
            EnableCountTimeForTimeLimitation = false;
            TimeLimitationCount = 0;
            _bombPatternList = new List<CombinePatternData>();
            CurrentMoveRange = new MoveRangeData();
            _combineListForDestroy = new List<CombineCubeData>();

            _currentTimeCount = 0;

            _currentGhostCubeData = null;

            _previousPathList = new List<GenericBoardTileData>();
            _newAutoPathLine = new List<GenericBoardTileData>();
            EnableCubeCombine = true;

            isBoosterTrigger = false;
            isNoTimeLimitBoosterUsed = false;

            bonusCubePool = PoolManager.Pools["BonusCubePool"];
        }

        #endregion

        #region Board Manager singleton

        #region Move boundary

        /// <summary>
        /// Grows the bounding box to include (x, y). Left and top treat -1 as unset and take the
        /// first value; right and bottom start at -1, so any non-negative index replaces them.
        /// Example: scanning (3,2) and then (1,5) gives left 1, right 3, top 2 and bottom 5.
        /// </summary>
        private void ScanBoardBoundary(int x, int y)
        {
            if (x < leftBoundary || leftBoundary == -1) leftBoundary = x;

            if (topBoundary == -1) topBoundary = y;
            else if (topBoundary >= y) topBoundary = y;

            if (x > rightBoundary) rightBoundary = x;

            if (y > bottomBoundary) bottomBoundary = y;
            else if (bottomBoundary <= y) bottomBoundary = y;
        }

        /// <summary>
        /// Computes the layer offset in unscaled app units. It first finds the position that
        /// centres a nine-tile span (4.5 tiles either side) on screen, then shifts it by how far
        /// the bounding box midpoint sits from grid index 4. Example: left 2 and right 8 give
        /// actualX 5, which moves offsetX one scaled tile to the left. Y uses the opposite sign, so
        /// a larger row midpoint raises the board.
        /// </summary>
        private void CenterBoard(int topBoundary, int bottomBoundary, int leftBoundary, int rightBoundary)
        {
            shareScale = Main.IsLandscape() ? Main.BOARD_SCALE_LANDSCAPE : Main.BOARD_SCALE;
            float actualX = ((leftBoundary + rightBoundary) / 2f);
            float actualY = ((topBoundary + bottomBoundary) / 2f);

            //centre in screen
            offsetX = (-Main.BOARD_TILESIZE * 4.5f * shareScale) + (Screen.width / (2f * Main.APP_SCALE));

            offsetY = (-Main.BOARD_TILESIZE * 4.5f * shareScale) + (Screen.height / (2f * Main.APP_SCALE));

            offsetX += (4f - actualX) * (Main.BOARD_TILESIZE * shareScale);
            offsetY += (actualY - 4f) * (Main.BOARD_TILESIZE * shareScale);

            // Landscape adds a fixed extra shift on top of the centring.
            if (Main.IsLandscape())
            {
                offsetX += 182.3f;
                offsetY += -55.6f;
            }
        }

        /// <summary>
        /// Returns the world position halfway between the tiles at the floored and ceiled box
        /// midpoints, which gives the true middle when a midpoint falls between two indices.
        /// Example: left 1, right 6, top 0 and bottom 4 give (3.5, 2), so it averages tiles [2][3]
        /// and [2][4]. Returns Vector3.zero before a board is loaded.
        /// </summary>
        public Vector3 GetCenterBoardPosition()
        {
            if (boardData == null) {
                return Vector3.zero;
            }

            float actualX = ((leftBoundary + rightBoundary) / 2f);
            float actualY = ((topBoundary + bottomBoundary) / 2f);
            Vector3 floorTilePosition = boardData.TileList[Mathf.FloorToInt(actualY)][Mathf.FloorToInt(actualX)].GlobalPositionInScene;
            Vector3 ceilTilePosition = boardData.TileList[Mathf.CeilToInt(actualY)][Mathf.CeilToInt(actualX)].GlobalPositionInScene;
            
            Vector3 centre = (floorTilePosition + ceilTilePosition) / 2f;
            
            return centre;
        }

        #endregion

        public static bool GetTimeLimitationEnableStatus()
        {
            return EnableCountTimeForTimeLimitation;
        }

        //Object movement tracker

        public static int GetCurrentMoveLimitation()
        {
            return currentMoveLimitation;
        }

        public bool IsBoardReady()
        {
            return boardData != null;
        }

        #endregion

        #region BoardTile

        /// <summary>
        /// Labels a tile for the board log: its board position when user data is attached,
        /// otherwise its raw grid coordinates as "x,y".
        /// </summary>
        private string printTileDataCallback(GameTile<GenericBoardTileData> tile)
        {
            if (tile.UserData != null)
            {
                return tile.UserData.PositionInBoard.ToString();
            }
            return tile.X + "," + tile.Y;
        }

        /// <summary>
        /// Supplies user data for cell (x, y) by reading row y, column x of TileList, so boardData
        /// must already be assigned.
        /// </summary>
        private GenericBoardTileData getTileUserDataCallback(uint x, uint y)
        {
            return boardData.TileList[(int) y][(int) x];
        }

        #endregion

        #region Check

        /// <summary>
        /// Needs gameFlow, which exists only after LoadBoardData.
        /// </summary>
        public float GetElapsedTimeForGameState(Match3Flow.GameState gameState)
        {
            return gameFlow.GetState(gameState).GetAverageElapsedTime();
        }

        #endregion

        public  bool CheckNoTimeLimitationBooster()
        {
            return isNoTimeLimitBoosterUsed;
        }

        #region LoadBoard

        /* Void: Load the level from the selected board name */
        public void LoadBoardData(string boardName)
        {
            // Resets the shared managers and GUI state before the file is read. The regrow cage
            // manager receives isTileContainNormalCube as its test for plain cubes.
            WallManager.Init();

            regrowCageManager = new RegrowCageManager();
            regrowCageManager.SetupCheckNormalTileCallback(new RegrowCageManager.CheckTileContainNormalCube(isTileContainNormalCube));

            GUIManager.inst.ResetStarGaugeVariables();
            GUIManager.inst.StopHourGlass(100f);
            BoosterManager.inst.SetupSelectedInGameBoosterCallBack(triggerSelectedBoosterCallBack, triggerDeSelectedBoosterCallBack);
            GUIManager.inst.UpdateBoosterDataAndGui();
            BoosterManager.inst.EnableAllBooster();

            // boardData must be assigned before the grid is built, because SetTilesUserData calls
            // getTileUserDataCallback, which reads it.
            boardData = BoardDataFilesUtil.LoadBoardDataFromFile(boardName);

            CubeManager.inst.TimeBombCountDown = boardData.TimeBombCountDown;
            
            fingerIndicator = new FingerIndicator();

            gameBoard = new GameBoard<GenericBoardTileData>();
            // The grid is created with TileList[0].Count as the first argument and the row count
            // as the second. User data is then bound cell by cell from TileList.
            uint width = (uint) boardData.TileList.Count;
            uint height = (uint) boardData.TileList[0].Count;
            gameBoard.CreateSquareBoard(height, width);
            gameBoard.SetTilesUserData(getTileUserDataCallback);
            gameBoard.LogBoardData(printTileDataCallback);

            //Create our game flow. 
            gameFlow = new Match3Flow();
            //Game flow is a state machine and represented with GameState enums.  We want to describe what occurs on a given state of the game.
            //Use delegates to connect methods to enums.
            //Any time the state machine ticks, it'll call this method for the given state.
            gameFlow.SetUpdateDelegate(updateWaitForUserInputCallback, Match3Flow.GameState.WaitForUserInput);

            //When the state is transitioned to, call this method 
            gameFlow.SetTransitionDelegate(transitionToWaitForUserInputCallback, Match3Flow.GameState.WaitForUserInput);

            // The remaining states get per-tick callbacks; among the states wired here, only
            // WaitForUserInput and ResolveBooster also get transition callbacks.
            gameFlow.SetUpdateDelegate(updateProcessInputCallback,  Match3Flow.GameState.ProcessInput);
            gameFlow.SetUpdateDelegate(updateResolveBoosterCallback,Match3Flow.GameState.ResolveBooster);
            gameFlow.SetTransitionDelegate(transitionToResolveBoosterCallback, Match3Flow.GameState.ResolveBooster);

            gameFlow.SetUpdateDelegate(updateResolveCombinationCallback, Match3Flow.GameState.ResolveCombination);
            gameFlow.SetUpdateDelegate(updateRefillBoardCallback, Match3Flow.GameState.RefillBoard);

            // The machine starts in InitializeBoard, and no delegate is attached to that state
            // here.
            gameFlow.Start(Match3Flow.GameState.InitializeBoard);

            // setupBoss and the setup steps after it read the grid and boardData built above.
            setupBoss();
            CheckIsCubeCombineInBoardExist(true);

            SetupStartBoard();

            GenerateBoardTranformInScene();
            generateBoardFingerIndicator();

            setupObjectiveCubeDropControl();

            //* Clear the last save board's path */
            PathList = new List<GenericBoardTileData>();
            // Path and bomb-path state from a previous board is discarded after the new board's
            // scene objects are generated.
            TilePathBombSequenceList = new List<GenericBoardTileData>();
            TilePathBombNoneSequenceList = new List<GenericBoardTileData>();

            // The drop point and bottom point maps are recreated empty right before their
            // initialisers fill them.
            cubeDropPointDictionary = new Dictionary<int, int>();

            cubeButtomPointDictionary = new Dictionary<int, int>();

            InitialiseCubeDropPoint();

            InitialiseCubeButtomPoint();

            InitGhosts();

            // Zero puts the post-path-line delay back into its active state.
            currentDelayCount = 0;

            TileBlastList = new List<GenericBoardTileData>();

            BombSequencePool = new Dictionary<Vector2, IBombSequence>();
            TempBombSequencePool = new Dictionary<Vector2, IBombSequence>();
            ProcessBombList = new List<IBombSequence>();

            AllBlastListForCheck = new List<GenericBoardTileData>();
            _destroyTileList = new List<GenericBoardTileData>();

            EnableRecieveTouchInput = true;
            EnableForceReleaseInput = false;
            EnableCountTimeForTimeLimitation = false;
            TimeLimitationCount = 0;
            _bombPatternList = new List<CombinePatternData>();
            CurrentMoveRange = new MoveRangeData();
            _combineListForDestroy = new List<CombineCubeData>();
            _currentTimeCount = 0;

            _currentGhostCubeData = null;

            _previousPathList = new List<GenericBoardTileData>();
            _newAutoPathLine = new List<GenericBoardTileData>();

            EnableCubeCombine = true;
            isBoosterTrigger = false;

            // The level's move limit is read first. defaultLevelMoveLimitation is copied only
            // after checkAndSetupPermanantBooster runs, so it holds whatever value that call
            // leaves.
            currentMoveLimitation = GameSceneManager.inst.CurrentLevelData.moveLimitationConfig;

            checkAndSetupPermanantBooster();
            defaultLevelMoveLimitation = currentMoveLimitation;
            setupHourGlass();
            GUIManager.inst.ResetDefaultValue();
            // Turns off the no-time-limit booster and clears its usage flag for the new level.
            deActivateNoTimeLimitBooster();
            isNoTimeLimitBoosterUsed = false;
            targetCubeIsMetRequirement = new Dictionary<CubeType, bool>();


            //for scoring.
            overAllCombo = 0;

            justSpentMove = false;

            justToggleTrapWalls = false;
            ComboManager.Init();
            BuyGoldPopup.SetupReleaseMouseCallBack(ReleaseDragMouse);
            LevelStatUtil.Init();

            // cubeBonusObject is created only here, so it stays null until a board is loaded.
            cubeBonusObject = new List<CubeBonusObject>();
        }

        #endregion

        /// <summary>
        /// Every TileLayer value, listed once per instance.
        /// </summary>
        private List<TileLayer> allTileLayers = Enum.GetValues(typeof(TileLayer)).Cast<TileLayer>().ToList();

        /// <summary>
        /// Recentres and rescales the layer roots from the current boundaries. Each root is found
        /// by name on every call, so those named objects must exist in the scene. The local z
        /// written first is replaced at once by the fixed world depth from the z-position fields.
        /// </summary>
        private void UpdateLayout()
        {
            CenterBoard(topBoundary, bottomBoundary, leftBoundary, rightBoundary);
            GetCenterBoardPosition();
            Transform boardTile = UnityEngine.GameObject.Find("1_BoardTile").transform;
            Transform cubes = UnityEngine.GameObject.Find("3_Cubes").transform;
            Transform bombs = UnityEngine.GameObject.Find("4_Bombs").transform;
            Transform consequence = UnityEngine.GameObject.Find("6_Consequence").transform;

            boardTile.localScale = new Vector3(shareScale, shareScale, 1);
            boardTile.localPosition = new Vector3(offsetX, offsetY, 20);
            boardTile.position = new Vector3(boardTile.position.x, boardTile.position.y, boardTileZPos);

            bombs.localScale = new Vector3(shareScale, shareScale, 1);

            cubes.localScale = new Vector3(shareScale, shareScale, 1);
            cubes.localPosition = new Vector3(offsetX, offsetY, 20);
            cubes.position = new Vector3(cubes.position.x, cubes.position.y, cubeZPos);

            consequence.localScale = new Vector3(shareScale, shareScale, 1);
            consequence.localPosition = new Vector3(offsetX, offsetY, -10);
            consequence.position = new Vector3(consequence.position.x, consequence.position.y, consequenceZPos);
        }

        /// <summary>
        /// Per-frame upkeep: an optional relayout, cube generation once tiles exist, and the three
        /// delay timers.
        /// </summary>
        private void Update()
        {
            if (Main.doUpdateLayout)
            {
                UpdateLayout();
            }

            // Runs every frame while tiles are initialised and cubes are not, until isInitCube
            // becomes true.
            if (isInitTile && !isInitCube) GenerateAllCubeTranformInScene();

            if (currentDelayCount < MAXRESET_COUNT) currentDelayCount += Time.deltaTime;
            if (currentBeachballCount < MAXRESET_BEACHBALLDROP) currentBeachballCount += Time.deltaTime;
            // While the bomb-sequence timer is still running, the path-line timer is held at zero.
            // The path-line delay therefore only starts counting after the bomb delay ends.
            if (currentBombSequenceCount < MAXRESET_BOMBSEQUENCECOUNT)
            {
                currentBombSequenceCount += Time.deltaTime;

                currentDelayCount = 0;
            }
            
            // fingerIndicator is null until LoadBoardData creates it.
            if (fingerIndicator != null) {
                fingerIndicator.Update();
            }
        }

        /// <summary>
        /// The call is ignored on levels whose objective is not DefeatBoss, where boss is null.
        /// </summary>
        public void SetupNewConstraintForBoss(int newConstraint) {
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss)
            {
                boss.AddMoreConstraint(newConstraint);
            }
        }
        
        /// <summary>
        /// On DefeatBoss levels, gets the BossManager on this object, resets and shows it, then
        /// places it at the mean x and y of the Mid-layer cubes on boss tiles, taking z from the
        /// last cube found. Example: boss cubes at x 100 and x 140 put the boss at x 120. The
        /// required cube count is the sum of targetNumber, read index by index alongside
        /// targetType, so targetNumber needs at least as many entries as targetType.
        /// </summary>
        private void setupBoss() {
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss) {
                boss = null;
                return;
            }

            boss = GetComponent<BossManager>();

            boss.Reset();
            boss.EnableBoss(true);
            boss.SetBossParent(CubeManager.inst.transform);

            Vector3 actualCenter = Vector3.zero;
            int centerCounter = 0;

            foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow()) {
                if (!boardData.IsBossCube(tile)) continue;

                GenericBoardTileData userData = tile.UserData;
                GenericCube cube = userData.GetCubeData(TileLayer.Mid);

                actualCenter.x += cube.SceneObject.gameObject.transform.position.x;
                actualCenter.y += cube.SceneObject.gameObject.transform.position.y;
                actualCenter.z = cube.SceneObject.gameObject.transform.position.z;
                centerCounter++;
            }

            actualCenter.x /= centerCounter;
            actualCenter.y /= centerCounter;

            boss.SetBossPosition(actualCenter);
            int totalRequirement = 0;
            for (int i = 0; i < GameSceneManager.inst.CurrentLevelData.targetType.Count; i++) {
                CubeType cubeType = convertTargetTypeToCubeType(GameSceneManager.inst.CurrentLevelData.targetType[i]);
                boss.AddObjective(cubeType);
                totalRequirement = totalRequirement + GameSceneManager.inst.CurrentLevelData.targetNumber[i];
            }

            boss.CubesRequired = totalRequirement;
        }

        /// <summary>
        /// Picks a random tile that holds only a plain Mid-layer cube, is not on the current or
        /// reverse path and is not topped by a regrown cage. It spawns one of the boss's obstacle
        /// types there and plays an effect. It does nothing when no tile qualifies or the boss
        /// lists no obstacle types, and it reads boss, so it assumes a DefeatBoss level.
        /// </summary>
        public void ReplaceRandomCubeWithObstacle() {
            List<GameTile<GenericBoardTileData>> tilesWithNormalCube = new List<GameTile<GenericBoardTileData>>();

            //collect list.
            foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow()) {
                GenericBoardTileData tileData = tile.UserData;

                if (!(tileData is NormalBoardTile)) continue;
                if (!tileData.HasCubeData()) continue;

                GenericCube cube_t = tileData.GetCubeData(TileLayer.Top);
                GenericCube cube_m = tileData.GetCubeData(TileLayer.Mid);
                GenericCube cube_b = tileData.GetCubeData(TileLayer.TileBomb);

                // A tile qualifies only if its Mid layer is filled and its Top and TileBomb layers
                // are empty.
                if (cube_t == null && cube_m != null && cube_b == null) {
                    //first check this is normalcube.
                    if (!(cube_m.IsNormalCube())) continue;
                    if (PathList.Contains(tileData)) continue;
                    if (_revertPathLine.Contains(tileData)) continue;
                    if (RegrowCageManager.GetInstance().IsTopLayerIsRegrownCage(tileData.PositionInBoard)) continue;

                    tilesWithNormalCube.Add(tile);
                }
            }

            if (tilesWithNormalCube.Count == 0) return;

            //random one out :D. 
            int pickIndex = UnityEngine.Random.Range(0, tilesWithNormalCube.Count);

            //get tileData.
            GenericBoardTileData gBTileData = tilesWithNormalCube[pickIndex].UserData;

            //replace with obstacle.
            if (boss.ObstaclesTypes.Length <= 0) return;
            // Random.Range with int bounds excludes the maximum, so both picks stay inside their
            // lists.
            int pickIndex2 = UnityEngine.Random.Range(0, boss.ObstaclesTypes.Length);
            CubeManager.inst.SpawnCubeInTile(boss.ObstaclesTypes[pickIndex2], gBTileData);

            Transform position = gBTileData.TileSceneObject.transform;
            SFXManager.inst.PlayBossFX(BOSS_FX_TYPE.REPLACETILE_WITH_OBSTACLE, position.position.x, position.position.y, 1f);
        }

        /// <summary>
        /// Refills a set of tiles. The x of the first tile chooses the column whose pool supplies
        /// one cube type per tile. Each cube spawns above its tile, is registered in the tile's Mid
        /// layer at once and is animated down over a time derived from its fall distance.
        /// </summary>
        private void spawnNewCubesCallback(List<GameTile<GenericBoardTileData>> tiles) {

            int fillCounter = 0;
            // The list is reversed before the empty check, which changes the caller's list.
            tiles.Reverse();
            if (tiles.Count == 0) {
                return;
            }
            int x = (int) tiles[0].X;
            List<CubeType> cubeTypesToFillTile = boardData.PopCubesFromCubePool(x, tiles.Count);

            // On DropToBottom and DefeatBoss levels, the popped types go through DropControlUtil
            // for that column before they are used.
            if (GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DropToBottom || GameSceneManager.inst.CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.DefeatBoss) {
                List<CubeType> listAfter = DropControlUtil.GetCubeList(cubeTypesToFillTile, x);
                cubeTypesToFillTile = listAfter;
            }

            foreach (GameTile<GenericBoardTileData> tile in tiles) {
                int tile_x = (int) tile.X;
                int tile_y = (int) tile.Y;

                // Types are consumed from the front, one per tile, so the list must hold at least
                // tiles.Count entries.
                CubeType cubeType = cubeTypesToFillTile[0];

                fillCounter ++;

                // height is the tile size times (y + fillCounter). Example: a first tile at y 2
                // gets 3 tiles of height, and a second tile at y 1 also gets 3. The same height is
                // subtracted from the spawned y to get the destination, so each cube falls exactly
                // that far.
                float height = Main.BOARD_TILESIZE * (tile_y + fillCounter);

                GenericCube cube = CubeManager.inst.SpawnCubeForDropAtDropPoint(cubeType, new Vector2(tile_x, tile_y),
                    height);

                Transition transition = cube.transition;
                // The destination takes x from the target tile, lowers y by height and keeps the
                // spawned z.
                Vector3 destination = new Vector3(boardData.TileList[tile_y][tile_x].PositionInScene.x,
                    cube.PositionInScene.y - height, cube.PositionInScene.z);

                // Travel time comes from the remaining local-y distance, so higher spawns take
                // longer to land.
                float distanceLeftToTravel = cube.SceneObject.localPosition.y - destination.y;
                float timeRequiredForMove = PhysicsUtil.GetTimeFromDistanceForCubeMove(distanceLeftToTravel);

                AnimationDriver.SetupMovingSprite(
                    transition,
                    destination,
                    timeRequiredForMove,
                    Mathf.Lerp
                );

                cubeAnimList.Add(cube);
                // The tile holds the cube from here on, even while the cube is still falling.
                boardData.TileList[tile_y][tile_x].SetCubeData(TileLayer.Mid, cube);
                cubeTypesToFillTile.RemoveAt(0);

                // Bonus values are set only on TimeAttack levels, and only outside the BonusTime
                // phase.
                if (GameSceneManager.inst.CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack &&
                    GameSceneManager.inst.GameSceneCurrentState != GameSceneState.BonusTime) {
                    cube.SetBonusValue(boardData.GetBonusValue(cube.Type));
                }
            }
        }

        /// <summary>
        /// Adds the number of refilled tiles to a running total that LoadBoardData does not reset.
        /// </summary>
        private void countCubeSpawnCallback(List<GameTile<GenericBoardTileData>> tiles) {
            cubeSpawnCount += tiles.Count;
        }
    }
}
