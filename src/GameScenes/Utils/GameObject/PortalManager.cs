using System;
using System.Collections.Generic;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Portal;
using GameScenes.Utils.Board;
using UnityEngine;

namespace GameScenes.Utils.GameObject
{
    /// <summary>
    /// The board's portal pairs by pair id. A cube that enters a portal-in is sent out of the
    /// portal-out of the same id: WarpCubeOut turns the in portal's message into one for the board
    /// (OutputMessageList), which spawns the cube at the exit.
    /// </summary>
    public static class PortalManager
    {
        private static Dictionary<int, GenericPortal> portalIns = new Dictionary<int, GenericPortal>();
        private static Dictionary<int, GenericPortal> portalOuts = new Dictionary<int, GenericPortal>();

        public static List<MessageData> OutputMessageList { get; private set; } = new List<MessageData>();

        public static void InitPortalManager()
        {
            portalIns.Clear();
            portalOuts.Clear();
            OutputMessageList = new List<MessageData>();
        }

        public static void AddPortalIn(GenericPortal portal)
        {
            portalIns[portal.PortalPairId] = portal;
        }

        public static void AddPortalOut(GenericPortal portal)
        {
            portalOuts[portal.PortalPairId] = portal;
        }

        public static Vector2? GetPortalInPosition(int portalPairId)
        {
            GenericPortal portal;
            if (!portalIns.TryGetValue(portalPairId, out portal))
                return null;
            return portal.PositionInBoard;
        }

        public static Vector2? GetPortalOutPosition(int portalPairId)
        {
            GenericPortal portal;
            if (!portalOuts.TryGetValue(portalPairId, out portal))
                return null;
            return portal.PositionInBoard;
        }

        /// <summary>
        /// inMessage is a portal-in's: [0] its place, [1] pair id, [2] cube type, [3] status,
        /// [4] time-bomb value. When the exit cell is free this adds to OutputMessageList the
        /// board's message: [0] the exit's place, [1] cube type, [2] pair id, [3] status,
        /// [4] time-bomb value, and returns true. tileList is by [row][column].
        /// </summary>
        public static bool WarpCubeOut(List<List<GenericBoardTileData>> tileList, int portalPairId, MessageData inMessage)
        {
            Vector2? exit = GetPortalOutPosition(portalPairId);
            if (!exit.HasValue)
                return false;
            GenericBoardTileData exitTile = tileList[(int)exit.Value.y][(int)exit.Value.x];
            if (exitTile.GetCubeData(TileLayer.Mid) != null)
                return false;

            MessageData outMessage = new MessageData();
            outMessage.EventType = MessageEventType.Move;
            outMessage.From = MessageFrom.Portal;
            outMessage.Data = new List<object> { exit.Value, Convert.ToInt32(inMessage.Data[2]), portalPairId, Convert.ToInt32(inMessage.Data[3]), Convert.ToInt32(inMessage.Data[4]) };
            OutputMessageList.Add(outMessage);
            return true;
        }

        public static void ClearMessageData()
        {
            OutputMessageList.Clear();
        }
    }
}
