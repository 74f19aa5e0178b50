using UnityEngine;

namespace GameFlow
{
    /// <summary>
    /// One state of a flow: its id, what runs while it is current (Update returns the next state)
    /// and what runs on entering it, and how long it stays current on average.
    /// </summary>
    public class State
    {
        public delegate State UpdateDelegate();
        public delegate void TransitionDelegate(State fromState);

        public int Id { get; private set; }
        public UpdateDelegate OnUpdate { get; set; }
        public TransitionDelegate OnTransition { get; set; }

        private float enterTime;
        private float totalElapsedTime;
        private int visitCount;

        public State(int id)
        {
            Id = id;
        }

        public void Enter(State fromState)
        {
            enterTime = Time.time;
            if (OnTransition != null)
                OnTransition(fromState);
        }

        public void Leave()
        {
            totalElapsedTime += Time.time - enterTime;
            visitCount++;
        }

        /// <summary>
        /// Game time per finished visit; 0 before the first visit ends.
        /// </summary>
        public float GetAverageElapsedTime()
        {
            if (visitCount == 0)
                return 0f;
            return totalElapsedTime / visitCount;
        }
    }
}
