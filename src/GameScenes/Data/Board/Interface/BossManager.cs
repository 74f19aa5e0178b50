using System.Collections.Generic;
using UnityEngine;

namespace GameScenes.Data.Board.Interface
{
    /// <summary>
    /// The boss of a DefeatBoss level, on the board's object. The boss is beaten once each of its
    /// objective cubes is collected up to the level's target for it (CubesRequired in all). Every
    /// AttackInterval moves it attacks: for AttackTime seconds the board waits, and a random plain
    /// cube becomes one of ObstaclesTypes (the board's ReplaceRandomCubeWithObstacle). The board
    /// tells it the moves left through AddMoreConstraint.
    /// </summary>
    public class BossManager : MonoBehaviour
    {
        public BossBhv Boss;
        public CubeType[] ObstaclesTypes = new CubeType[] { CubeType.StandardBlocker1 };
        public int AttackInterval = 3;
        public float AttackTime = 1f;

        private List<CubeType> objectiveTypes = new List<CubeType>();
        private Dictionary<CubeType, int> cubesCollected = new Dictionary<CubeType, int>();
        private int lastMovesLeft = -1;
        private int movesToAttack;
        private float attackTimeLeft;

        public int CubesRequired { get; set; }

        public float PercentComplete
        {
            get
            {
                if (CubesRequired <= 0)
                    return 0f;
                // Cubes of a type beyond its own target count for nothing.
                int counted = 0;
                foreach (KeyValuePair<CubeType, int> collected in cubesCollected)
                    counted += System.Math.Min(collected.Value, targetNumberOf(collected.Key));
                return System.Math.Min(1f, (float)counted / CubesRequired);
            }
        }

        public void Reset()
        {
            objectiveTypes.Clear();
            cubesCollected.Clear();
            CubesRequired = 0;
            lastMovesLeft = -1;
            movesToAttack = AttackInterval;
            attackTimeLeft = 0f;
            if (Boss != null)
                Boss.Reset();
        }

        public void EnableBoss(bool isEnable)
        {
            if (Boss != null)
                Boss.gameObject.SetActive(isEnable);
        }

        public void SetBossParent(Transform parent)
        {
            if (Boss != null)
                Boss.transform.parent = parent;
        }

        public void SetBossPosition(Vector3 position)
        {
            if (Boss != null)
                Boss.transform.position = position;
        }

        public void AddObjective(CubeType cubeType)
        {
            if (!objectiveTypes.Contains(cubeType))
                objectiveTypes.Add(cubeType);
        }

        public bool IsObjectiveType(CubeType cubeType)
        {
            return objectiveTypes.Contains(cubeType);
        }

        public void CollectCube(CubeType cubeType, int count)
        {
            if (!IsObjectiveType(cubeType) || count <= 0)
                return;
            int collected;
            cubesCollected.TryGetValue(cubeType, out collected);
            cubesCollected[cubeType] = collected + count;
            if (Boss != null)
            {
                Boss.Damage();
                Boss.SetProgress(PercentComplete);
            }
        }

        public bool IsBossAttacking()
        {
            return attackTimeLeft > 0f;
        }

        /// <summary>
        /// movesLeft is the player's moves left. Fewer than last time counts toward the next
        /// attack; more (moves bought) starts the count again.
        /// </summary>
        public void AddMoreConstraint(int movesLeft)
        {
            if (lastMovesLeft >= 0 && movesLeft < lastMovesLeft)
            {
                movesToAttack -= lastMovesLeft - movesLeft;
                if (movesToAttack <= 0 && PercentComplete < 1f)
                {
                    movesToAttack = AttackInterval;
                    attack();
                }
            }
            else if (movesLeft > lastMovesLeft)
            {
                movesToAttack = AttackInterval;
            }
            lastMovesLeft = movesLeft;
        }

        private static int targetNumberOf(CubeType cubeType)
        {
            TALRORALevelData level = GameSceneManager.inst.CurrentLevelData;
            int number = 0;
            for (int i = 0; i < level.targetType.Count; i++)
            {
                if (level.targetType[i].ToString() == cubeType.ToString())
                    number += level.targetNumber[i];
            }
            return number;
        }

        private void Update()
        {
            if (attackTimeLeft > 0f)
                attackTimeLeft -= Time.deltaTime;
        }

        private void attack()
        {
            attackTimeLeft = AttackTime;
            if (Boss != null)
                Boss.Attack();
            // The board, on this object, turns a cube into an obstacle.
            gameObject.SendMessage("ReplaceRandomCubeWithObstacle");
        }
    }
}
