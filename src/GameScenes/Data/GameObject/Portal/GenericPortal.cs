using System;
using System.Collections.Generic;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Data.GameObject.Portal
{
    /// <summary>
    /// One end of a portal pair: cubes that reach the in end come out of the out end with the same
    /// PortalPairId.
    /// </summary>
    public abstract class GenericPortal : AbstractGameObject
    {
        private string playingAnimation;

        public int PortalPairId { get; private set; }
        public Vector2 PositionInBoard { get; set; }
        public Transform SceneObject { get; set; }
        public List<MessageData> OutputMessageList { get; private set; }

        protected GenericPortal(int portalPairId)
        {
            PortalPairId = portalPairId;
            OutputMessageList = new List<MessageData>();
        }

        /// <summary>
        /// Returns the portal to its idle animation once the one it played has finished.
        /// </summary>
        public void Update()
        {
            if (playingAnimation == null || SceneObject == null)
                return;
            Animator animator = SceneObject.GetComponentInChildren<Animator>();
            if (animator == null || animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                playingAnimation = null;
                if (animator != null)
                    animator.SetTrigger("idle");
            }
        }

        protected void playAnimation(string trigger)
        {
            playingAnimation = trigger;
            if (SceneObject == null)
                return;
            Animator animator = SceneObject.GetComponentInChildren<Animator>();
            if (animator != null)
                animator.SetTrigger(trigger);
        }
    }

    public class PortalIn : GenericPortal
    {
        public PortalIn(int portalPairId) : base(portalPairId)
        {
        }

        /// <summary>
        /// Asks for the cube at positionInBoard to be warped out. The message holds: [0] this
        /// portal's board place, [1] the pair id, [2] the cube type, [3] its status, [4] its
        /// time-bomb value.
        /// </summary>
        public void ExecutePortal(Vector2 positionInBoard, GenericCube cube)
        {
            MessageData message = new MessageData();
            message.EventType = MessageEventType.Move;
            message.From = MessageFrom.Portal;
            message.Data = new List<object> { positionInBoard, PortalPairId, (int)cube.Type, (int)cube.Status, cube.BombValue };
            OutputMessageList.Add(message);
        }

        public void PlayEntryAnimation()
        {
            playAnimation("entry");
        }
    }

    public class PortalOut : GenericPortal
    {
        public PortalOut(int portalPairId) : base(portalPairId)
        {
        }

        public void PlayExitAnimation()
        {
            playAnimation("exit");
        }
    }

    public static class GameObjectFactory
    {
        /// <summary>
        /// name is "PortalIn" or "PortalOut"; symbol carries the pair id after its dash, as "PI-3".
        /// Throws ArgumentException for another name or a symbol without a number.
        /// </summary>
        public static GenericPortal CreatePortalObjectFromName(string name, string symbol)
        {
            int dash = symbol.IndexOf('-');
            int pairId;
            if (dash < 0 || !int.TryParse(symbol.Substring(dash + 1), out pairId))
                throw new ArgumentException("Portal symbol without a pair id: " + symbol);
            switch (name.ToLowerInvariant())
            {
                case "portalin":
                    return new PortalIn(pairId);
                case "portalout":
                    return new PortalOut(pairId);
            }
            throw new ArgumentException("Not a portal: " + name);
        }
    }
}
