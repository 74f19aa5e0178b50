using System.Collections;
using System.Collections.Generic;
using GameScenes.Data.Board.Interface;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes
{
    /// <summary>
    /// The game scene: loads the selected level's board, runs it each frame, passes touches to
    /// the popups, the HUD and the board, and ends the level. A level is won when its objective is
    /// met (a score level: when its moves are spent with the first score target reached); bonus
    /// time then sets off the bombs left and turns the moves left into bombs before the win
    /// screen. Out of moves or time, or with a time bomb gone off, the player is offered more
    /// (FailConfirmPopup); buying them resumes play, refusing leads to the fail screen.
    /// </summary>
    public class GameSceneManager : BaseScene
    {
        private enum Phase
        {
            Loading,
            Playing,
            BonusTime,
            OfferMore,
            Ended
        }

        // What buying more after running out gives.
        private const int MORE_MOVES = 5;
        private const float MORE_TIME = 10f;
        private const int MORE_TIME_BOMB_MOVES = 5;
        private const string WIN = "Win";
        private const int SETTLED_FRAMES = 5;

        public static GameSceneManager inst;

        public static BoardManager boardManager { get; private set; }

        public static BoardManager CurrentBoardManager
        {
            get { return boardManager; }
        }

        public static bool IsRunning
        {
            get { return inst != null && !inst.isPaused && (inst.phase == Phase.Playing || inst.phase == Phase.BonusTime); }
        }

        public static int Score
        {
            get { return boardManager == null ? 0 : boardManager.Score; }
        }

        public static float GameConstraint
        {
            get { return boardManager == null ? 0f : boardManager.GameConstraint; }
        }

        public static int JellyCount
        {
            get { return boardManager == null ? 0 : boardManager.JellyCount; }
        }

        public static List<int> GameTarget
        {
            get { return boardManager == null ? new List<int>() : boardManager.GameTarget; }
        }

        // The level's best score before this play.
        public static int CurrentHiScore { get; private set; }

        public HeartMainPanel HeartPanel;

        private Phase phase = Phase.Loading;
        private bool isPaused;
        private bool isBonusBombsDone;
        private int lastBossConstraint = -1;
        private int settledFrames;
        // The start boosters' bombs, set off once the level's goal has been shown.
        private List<CubeType> startBombs = new List<CubeType>();

        public TALRORALevelData CurrentLevelData { get; private set; }
        public bool IsTriggerBonusTime { get; set; }
        public GameSceneState GameSceneCurrentState { get; private set; }

        public bool OnTutorial
        {
            get { return TutorialManager.inst.IsOn(); }
        }

        public override void Start()
        {
            inst = this;
            base.Start();
            SceneStateManager.IsLoading = false;
            SceneStateManager.ResetSceneState();
            SceneStateManager.SetCurrentSceneState(SceneStateManager.SceneStateType.GamePlayScene);
            Input.ResetInputAxes();
            Init();
        }

        public void OnDestroy()
        {
            if (inst == this)
            {
                inst = null;
                boardManager = null;
            }
        }

        /// <summary>
        /// Starts the selected level, anew when one was under way (a retry).
        /// </summary>
        public override void Init()
        {
            StopAllCoroutines();
            phase = Phase.Loading;
            StartCoroutine(startLevel());
        }

        public void SetShowGUI(bool isShow)
        {
            if (GUIManager.inst != null)
                GUIManager.inst.SetShowGUI(isShow);
        }

        public void Pause()
        {
            isPaused = true;
            if (phase == Phase.Playing)
                boardManager.ReleaseDragMouse(false);
        }

        public void Resume()
        {
            isPaused = false;
            Input.ResetInputAxes();
        }

        public override void Update()
        {
            base.Update();
            if (phase == Phase.Loading || boardManager == null)
                return;

            // The popups take touches whatever the level's state.
            ProcessInput();
            // Refusing more opens the fail summary (the offer's close message comes on a buy too).
            if (phase == Phase.OfferMore && PopupInSceneManager.inst.GetPopupByType(PopupType.FailPopup) != null)
                loseLevel();
            if (isPaused || phase == Phase.OfferMore || phase == Phase.Ended)
                return;

            bool isBoardSettled = boardManager.UpdateData() && !boardManager.IsProcessingBombList()
                && !boardManager.CheckAllCubeIsMoving() && !boardManager.IsWaitingForCubeFall();
            // The board must stay settled a few frames: between two cascades it looks settled
            // for a frame.
            settledFrames = isBoardSettled ? settledFrames + 1 : 0;
            updateBossConstraint();
            if (CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.Move)
                GUIManager.inst.CheckBlinkingBarByMove(Mathf.CeilToInt(boardManager.GameConstraint));

            if (phase == Phase.Playing)
            {
                // The board asks for this when it may have met the objective.
                if (IsTriggerBonusTime)
                {
                    IsTriggerBonusTime = false;
                    if (isLevelWon())
                    {
                        startBonusTime();
                        return;
                    }
                }
                if (settledFrames >= SETTLED_FRAMES && isBoardWaiting())
                    checkLevelEnd();
            }
            else if (phase == Phase.BonusTime && settledFrames >= SETTLED_FRAMES)
            {
                updateBonusTime();
            }
        }

        public override bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId)
        {
            Ray ray = GetRay(inputPosition);
            if (PopupInSceneManager.inst != null && PopupInSceneManager.inst.ProcessInput(pressed, hold, released, ray))
                return true;
            if (isPaused || phase != Phase.Playing)
                return false;
            if (GUIManager.inst != null && GUIManager.inst.ProcessInput(pressed, hold, released, ray))
                return true;
            // The camera is orthographic: the ray starts at the touched point of the world.
            Vector2 touch = new Vector2(ray.origin.x, ray.origin.y);
            if (released)
            {
                boardManager.ReleaseDragMouse(false);
                // A drag the move limit let go of waits only for the finger to lift, and the next
                // drag gets a range of its own.
                boardManager.EnableForceReleaseInput = false;
                boardManager.RenderMovementRange(null);
                return true;
            }
            if (pressed || hold)
                return boardManager.HitTest(touch, ray);
            return false;
        }

        /// <summary>
        /// From the board: NoMove (the board reshuffled itself); from the HUD: the no-move notice
        /// has played; from the popups: Resume, which after running out means more was bought, a
        /// popup's Close, and the level-start popups' close.
        /// </summary>
        public override bool MessageReciever(MessageData data)
        {
            if (data.From == Scene.GameScene && data.EventType == (int)ScreenNotice.NoMove)
            {
                if (GUIManager.inst != null)
                    GUIManager.inst.PlayNoMove();
            }
            else if (data.EventType == SceneEvent.Resume)
            {
                if (phase == Phase.OfferMore)
                    addMoreConstraint();
                Resume();
            }
            else if (data.From != Scene.GameScene && data.EventType == SceneEvent.Close)
            {
                // A popup opened over the paused game (how to play, from the options) has closed.
                Resume();
            }
            else if (data.EventType == (int)SnapScenesConfig.SceneEvent.ORDERING_GUI_ELEMENTS)
            {
                // The intro flyer has closed: the goal's brief message follows.
                PopupInSceneManager.inst.SpawnPopup("BriefMessagePopup");
            }
            else if (data.From == (int)MessageData.ENUMSCENE.BriefMessagePopup && data.EventType == (int)MessageData.EVENTTYPE.Closed)
            {
                startPlay();
            }
            return true;
        }

        private IEnumerator startLevel()
        {
            CurrentLevelData = (TALRORALevelData)LevelDataManager.GetSelectedLevelData();
            boardManager = FindObjectOfType<BoardManager>();
            isPaused = false;
            IsTriggerBonusTime = false;
            isBonusBombsDone = false;
            lastBossConstraint = -1;
            settledFrames = 0;
            GameSceneCurrentState = GameSceneState.Playing;
            // The HUD and the board's managers set themselves up in their Start.
            yield return null;

            UserProgressController progress = UserProgressHandler.GetInstance().Controller;
            // The play was counted where it was started (the brief's Play, Main).
            CurrentHiScore = progress == null ? 0 : progress.GetLevelHighScore(CurrentLevelData.id);

            // Taken before the board loads: loading resets the boosters' choice.
            startBombs = startBoosterBombs(BoosterManager.inst.GetStartGameBooster());
            BoosterManager.inst.ClearCurrentStarGameBoosterStatueToList();

            boardManager.ClearAllBoardData();
            boardManager.Score = 0;
            boardManager.JellyCount = 0;
            boardManager.JellyMaxCount = 0;
            boardManager.TimeSpent = 0f;
            boardManager.GameConstraint = CurrentLevelData.objConfig;
            boardManager.GameTarget = new List<int>();
            for (int i = 0; i < CurrentLevelData.targetType.Count; i++)
                boardManager.GameTarget.Add(0);
            boardManager.LoadBoardData(CurrentLevelData.boardName);
            // Loading resets the HUD's goal counters, so they are shown after it.
            GUIManager.inst.SetupDisplayTargetPanelNumber();
            GUIManager.inst.DisplayMoveCountInGuage1();

            // The level's goal shows first; play starts when its popups have closed.
            SetShowGUI(false);
            isPaused = true;
            phase = Phase.Playing;
            PopupInSceneManager.inst.SpawnPopup("IntroFlyerPopup");
        }

        private void startPlay()
        {
            TutorialManager.inst.StartTutorial("Level" + CurrentLevelData.id + "GamePlay");
            Resume();
            if (startBombs.Count > 0)
                StartCoroutine(boardManager.CreateBombForStartBooster(startBombs));
        }

        // Waiting for the player, or, with the objective met, resolving the board until ended.
        private bool isBoardWaiting()
        {
            Match3Flow.GameState state = boardManager.GetCurrentGameState();
            return state == Match3Flow.GameState.WaitForUserInput
                || (state == Match3Flow.GameState.ResolveCombination && boardManager.ObjectiveCleared());
        }

        private bool isLevelWon()
        {
            if (CurrentLevelData.objective == TALRORALevelData.OBJECTIVE.ReachScore)
                return boardManager.GameConstraint <= 0f && Score >= CurrentLevelData.scoreTarget[0];
            return boardManager.ObjectiveCleared();
        }

        private void checkLevelEnd()
        {
            if (isLevelWon())
                startBonusTime();
            else if (boardManager.GameConstraint <= 0f || boardManager.IsTimeBombExploding())
                offerMore();
        }

        private void startBonusTime()
        {
            IsTriggerBonusTime = true;
            phase = Phase.BonusTime;
            GameSceneCurrentState = GameSceneState.BonusTime;
            isBonusBombsDone = false;
            TutorialManager.inst.StopTutorial();
            boardManager.ReleaseDragMouse(false);
        }

        /// <summary>
        /// Sets off the tile bombs left, then turns the moves left into bombs and sets those off.
        /// </summary>
        private void updateBonusTime()
        {
            if (!isBonusBombsDone)
            {
                if (boardManager.ProcessBonusSequence())
                    isBonusBombsDone = true;
                return;
            }
            if (boardManager.ProcessMoveCompensation())
                return;
            if (!boardManager.ProcessBonusSequence())
                return;
            winLevel();
        }

        private void winLevel()
        {
            phase = Phase.Ended;
            UserProgressController progress = UserProgressHandler.GetInstance().Controller;
            bool isNewLevelUnlocked = progress != null && progress.SetLevelCleared(CurrentLevelData.id, Score);
            if (isNewLevelUnlocked && UserItemHandler.GetInstance().Controller != null)
                UserItemHandler.GetInstance().Controller.IsJustPassLevel = true;
            Debug.Log("GameSceneManager: level " + CurrentLevelData.id + " won with " + Score);
            PopupInSceneManager.inst.SpawnPopup("LevelCompletePopup", WIN);
        }

        private void offerMore()
        {
            phase = Phase.OfferMore;
            IsTriggerBonusTime = false;
            boardManager.ReleaseDragMouse(false);
            string gameType = CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack ? "Time" : "Move";
            PopupInSceneManager.inst.SpawnPopup("FailConfirmPopup", gameType);
        }

        private void addMoreConstraint()
        {
            if (CurrentLevelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack)
            {
                boardManager.GameConstraint += MORE_TIME;
                StartCoroutine(GUIManager.inst.PlayBonusGameConstraint((int)MORE_TIME));
            }
            else
            {
                boardManager.GameConstraint += MORE_MOVES;
                GUIManager.inst.ShowPlusFiveMoveAnimation();
                StartCoroutine(GUIManager.inst.PlayBonusGameConstraint(MORE_MOVES));
            }
            if (boardManager.IsTimeBombExploding())
                boardManager.AddTimeBombValues(MORE_TIME_BOMB_MOVES);
            settledFrames = 0;
            phase = Phase.Playing;
        }

        private void loseLevel()
        {
            phase = Phase.Ended;
            TutorialManager.inst.StopTutorial();
            Debug.Log("GameSceneManager: level " + CurrentLevelData.id + " lost with " + Score);
        }

        // The boss counts the moves the player spends.
        private void updateBossConstraint()
        {
            if (CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss)
                return;
            int constraint = Mathf.CeilToInt(boardManager.GameConstraint);
            if (constraint == lastBossConstraint)
                return;
            lastBossConstraint = constraint;
            boardManager.SetupNewConstraintForBoss(constraint);
        }

        private static List<CubeType> startBoosterBombs(List<BoosterTypeDef> boosters)
        {
            List<CubeType> bombs = new List<CubeType>();
            foreach (BoosterTypeDef booster in boosters)
            {
                switch (booster)
                {
                    case BoosterTypeDef.Random_Color_Tilebombs:
                        bombs.Add(CubeType.SuperTileBomb);
                        break;
                    case BoosterTypeDef.Random_Surround_Tilebombs:
                        bombs.Add(CubeType.SurroundTileBomb);
                        break;
                    case BoosterTypeDef.Random_Line_Tilebombs:
                        bombs.Add(Random.Range(0, 2) == 0 ? CubeType.HorizontalTilebomb : CubeType.VerticalTilebomb);
                        break;
                }
            }
            return bombs;
        }
    }
}
