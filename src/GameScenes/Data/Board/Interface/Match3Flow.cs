using System;
using System.Collections.Generic;
using GameFlow;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// The board's state machine. Each Update runs the current state's update delegate and moves
    /// to the state it returns, calling that state's transition delegate when the state changes.
    /// InitializeBoard has no delegate of its own: it moves on to ResolveCombination, which settles
    /// the board before the first move.
    /// </summary>
    public class Match3Flow
    {
        // The board code compares state ids with these numbers (see idOf).
        public enum GameState
        {
            InitializeBoard = 0,
            WaitForUserInput = 1,
            ProcessInput = 2,
            ResolveBooster = 3,
            RefillBoard = 4,
            ResolveCombination = 5
        }

        private Dictionary<GameState, State> states = new Dictionary<GameState, State>();

        public State CurrentState { get; private set; }

        public Match3Flow()
        {
            foreach (GameState gameState in Enum.GetValues(typeof(GameState)))
                states.Add(gameState, new State(idOf(gameState)));
            states[GameState.InitializeBoard].OnUpdate = updateInitializeBoard;
        }

        public State GetState(GameState gameState)
        {
            return states[gameState];
        }

        public void SetUpdateDelegate(State.UpdateDelegate updateDelegate, GameState gameState)
        {
            states[gameState].OnUpdate = updateDelegate;
        }

        public void SetTransitionDelegate(State.TransitionDelegate transitionDelegate, GameState gameState)
        {
            states[gameState].OnTransition = transitionDelegate;
        }

        public void Start(GameState gameState)
        {
            CurrentState = states[gameState];
            CurrentState.Enter(null);
        }

        public void Update()
        {
            if (CurrentState == null || CurrentState.OnUpdate == null)
                return;
            State nextState = CurrentState.OnUpdate();
            if (nextState == null || nextState == CurrentState)
                return;
            State fromState = CurrentState;
            fromState.Leave();
            CurrentState = nextState;
            nextState.Enter(fromState);
        }

        /// <summary>
        /// The board takes touches and releases only where the state id is ResolveCombination's or
        /// WaitForUserInput's, and a drag lives in ProcessInput, so ProcessInput carries
        /// ResolveCombination's id (5): the state a move comes back from.
        /// </summary>
        private static int idOf(GameState gameState)
        {
            if (gameState == GameState.ProcessInput)
                return (int)GameState.ResolveCombination;
            return (int)gameState;
        }

        private State updateInitializeBoard()
        {
            return states[GameState.ResolveCombination];
        }
    }
}
