using System.Collections.Generic;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Data.GameObject.Cubes
{
    /// <summary>
    /// A cube (or obstacle, cage, bomb, mud) on the board: its type and board place, its game values
    /// (status, time-bomb count, bonus seconds) and its scene object. The board drives its
    /// animation through main states; each change fires an animator trigger named "from-to" (such
    /// as "idle-select"), "move" or "switch", which the cube remembers as its last transition.
    /// </summary>
    public class GenericCube : AbstractGameObject
    {
        public enum CubeStatus
        {
            Normal = 0,
            Possessed
        }

        // Event type of the message a destroyed cube posts for the board to remove it.
        public const int MESSAGE_DESTROY = 0;

        private Vector2 positionInBoard;
        private bool isMarkedDestroyed;

        public CubeType Type { get; set; }
        public CubeStatus Status { get; private set; }
        public int BombValue { get; private set; }
        public int BonusValue { get; private set; }
        public Transform SceneObject { get; set; }
        public ObjectState MainState { get; private set; }
        public string LastTriggeredAnimationTransition { get; private set; }
        // True from a trigger until the next UpdateAnimationTransitionInfo.
        public bool JustTriggeredAnimationTransition { get; private set; }
        public List<MessageData> OutputMessageList { get; private set; }

        /// <summary>
        /// Where the cube rests in the scene; set from PositionInBoard, or by a spawner that places
        /// the cube elsewhere first (above the board for a drop).
        /// </summary>
        public Vector3 PositionInScene { get; set; }

        public Vector2 PositionInBoard
        {
            get { return positionInBoard; }
            set
            {
                positionInBoard = value;
                Vector3 tilePosition = GameScenes.Data.Board.GenericBoardTileData.ScenePositionOf(value);
                PositionInScene = new Vector3(tilePosition.x, tilePosition.y - TILE_HEIGHT / 2, tilePosition.z + 100f);
            }
        }

        public Animator animator
        {
            get { return SceneObject == null ? null : SceneObject.GetComponentInChildren<Animator>(); }
        }

        public Animation animation
        {
            get { return SceneObject == null ? null : SceneObject.GetComponentInChildren<Animation>(); }
        }

        public Transition transition
        {
            get { return SceneObject == null ? null : SceneObject.GetComponent<Transition>(); }
        }

        public Transform CubeSprite
        {
            get { return SceneObject == null ? null : SceneObject.Find("Anim/Sprite"); }
        }

        // The pickup shown while the cube carries bonus seconds.
        public Transform BonusPrefab
        {
            get { return SceneObject == null ? null : SceneObject.Find("Bonus"); }
        }

        public GenericCube()
        {
            OutputMessageList = new List<MessageData>();
            MainState = ObjectState.Idle;
        }

        public void SetBoardPosition(int x, int y)
        {
            PositionInBoard = new Vector2(x, y);
        }

        #region Kind

        public bool IsNormalCube()
        {
            return (Type >= CubeType.Ruby && Type <= CubeType.Star) || IsTimeBomb();
        }

        private bool IsTimeBomb()
        {
            return Type >= CubeType.TimeBombRuby && Type <= CubeType.TimeBombStar;
        }

        public bool IsObjectiveGem()
        {
            return Type == CubeType.ObjectiveGem1;
        }

        #endregion

        #region Values

        public void SetStatus(CubeStatus status)
        {
            Status = status;
        }

        /// <summary>
        /// Shows or hides the ghost on the cube to match its status.
        /// </summary>
        public void UpdatePossessedState()
        {
            if (animator != null)
                animator.SetBool("possessed", Status == CubeStatus.Possessed);
        }

        public void SetBombValue(int value)
        {
            BombValue = System.Math.Max(0, value);
            UpdateTimeBombText();
        }

        public void AddBombValue(int toAdd)
        {
            SetBombValue(BombValue + toAdd);
        }

        public void DecrementBombValue(bool updateText)
        {
            BombValue = System.Math.Max(0, BombValue - 1);
            if (updateText)
                UpdateTimeBombText();
        }

        public void UpdateTimeBombText()
        {
            TextMesh text = findText("BombText");
            if (text != null)
                text.text = BombValue.ToString();
        }

        public void SetBonusValue(int value)
        {
            BonusValue = value;
            Transform bonus = BonusPrefab;
            if (bonus == null)
                return;
            bonus.gameObject.SetActive(value > 0);
            TextMesh text = bonus.GetComponent<TextMesh>();
            if (text != null)
                text.text = "+" + value;
        }

        private TextMesh findText(string childName)
        {
            if (SceneObject == null)
                return null;
            Transform child = SceneObject.Find(childName);
            return child == null ? null : child.GetComponent<TextMesh>();
        }

        #endregion

        #region Destroy

        /// <summary>
        /// Marks the cube destroyed and posts the message that has the board remove it; a second
        /// call does nothing.
        /// </summary>
        public void InDirectDestroy()
        {
            if (isMarkedDestroyed)
                return;
            isMarkedDestroyed = true;
            TriggerAnimationTransition(stateName(MainState) + "-destroy");
            MessageData message = new MessageData();
            message.EventType = MESSAGE_DESTROY;
            OutputMessageList.Add(message);
        }

        public bool IsCubeMarkAsDestroyed()
        {
            return isMarkedDestroyed;
        }

        // Drops pending messages; the cube can be destroyed again.
        public void ResetOutputMessageList()
        {
            OutputMessageList.Clear();
            isMarkedDestroyed = false;
        }

        #endregion

        #region Animation

        public void SetGameobjectMainState(ObjectState state, MonoBehaviour owner)
        {
            string trigger;
            if (state == ObjectState.Move)
                trigger = "move";
            else if (state == ObjectState.Switch)
                trigger = "switch";
            else if (stateName(MainState) != stateName(state))
                trigger = stateName(MainState) + "-" + stateName(state);
            else
                trigger = null;
            MainState = state;
            if (trigger != null)
                TriggerAnimationTransition(trigger);
        }

        public void TriggerAnimationTransition(string transitionName)
        {
            LastTriggeredAnimationTransition = transitionName;
            JustTriggeredAnimationTransition = true;
            if (animator != null)
                animator.SetTrigger(transitionName);
        }

        public void TriggerReminderAnimation(string transitionName)
        {
            TriggerAnimationTransition(transitionName);
        }

        // The cubes of a combination about to clear.
        public void ForcePlayReadyToCombine()
        {
            TriggerAnimationTransition("idle-readyToCombine");
        }

        public void PlayCubeShakeAnimation()
        {
            TriggerAnimationTransition(stateName(MainState) + "-shake");
        }

        // Called once a frame: a trigger counts as just fired for one frame.
        public void UpdateAnimationTransitionInfo()
        {
            JustTriggeredAnimationTransition = false;
        }

        /// <summary>
        /// Back to plain idle with no transition pending, the animator's layer restarted at idle.
        /// </summary>
        public void ResetGameObjectStateToIdle(int layer = 0)
        {
            MainState = ObjectState.Idle;
            LastTriggeredAnimationTransition = null;
            JustTriggeredAnimationTransition = false;
            if (animator != null)
                animator.Play(Animator.StringToHash("idle"), layer);
        }

        public bool IsInResetState()
        {
            return MainState == ObjectState.Idle && LastTriggeredAnimationTransition == null;
        }

        public bool IsInIdleState()
        {
            return MainState == ObjectState.Idle || MainState == ObjectState.ActiveIdle;
        }

        public bool IsInIdleStateForAll()
        {
            return IsInIdleState() && !JustTriggeredAnimationTransition;
        }

        // A cube in the player's hand stays out of idle.
        public bool CanTransitionToIdle()
        {
            return MainState != ObjectState.Selection && MainState != ObjectState.Pick && MainState != ObjectState.Hold;
        }

        public bool IsPlayInStateName(string name, int layer)
        {
            if (animator != null && animator.GetCurrentAnimatorStateInfo(layer).IsName(name))
                return true;
            return stateName(MainState) == name;
        }

        /// <summary>
        /// Faces the cube left or right by mirroring its art.
        /// </summary>
        public void SetObjectDirection(BaseCube.ObjectDirection direction, MonoBehaviour owner)
        {
            if (direction != BaseCube.ObjectDirection.Left && direction != BaseCube.ObjectDirection.Right)
                return;
            if (SceneObject == null)
                return;
            Transform art = SceneObject.Find("Anim");
            if (art == null)
                return;
            Vector3 scale = art.localScale;
            scale.x = Mathf.Abs(scale.x) * (direction == BaseCube.ObjectDirection.Left ? -1f : 1f);
            art.localScale = scale;
        }

        public void SetMovingStateFromDirection(BaseCube.ObjectDirection direction, MonoBehaviour owner)
        {
            SetObjectDirection(direction, owner);
            SetGameobjectMainState(ObjectState.Move, owner);
        }

        private static string stateName(ObjectState state)
        {
            switch (state)
            {
                case ObjectState.Selection:
                    return "select";
                case ObjectState.Pick:
                    return "pick";
                case ObjectState.Hold:
                    return "hold";
                case ObjectState.Move:
                    return "move";
                case ObjectState.Switch:
                    return "switch";
                default:
                    // Idle, ActiveIdle and Drop all rest in the idle animation.
                    return "idle";
            }
        }

        #endregion
    }
}
