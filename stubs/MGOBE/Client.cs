// Stand-in for the MGOBE SDK's client (com.unity.mgobe.Listener and Room): the calls the game makes,
// answered by the in-process room server (MgobeServer). Callbacks and broadcast events run
// synchronously on the caller's thread.
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.unity.mgobe
{
    /// <summary>The SDK's entry: boots the client (login) and holds the rooms that get broadcasts.</summary>
    public static class Listener
    {
        private static readonly List<Room> rooms = new();

        /// <summary>The booted player's id; null while not booted.</summary>
        internal static string PlayerId { get; private set; }

        internal static Room[] Rooms
        {
            get
            {
                lock (rooms)
                {
                    return rooms.ToArray();
                }
            }
        }

        /// <summary>
        /// Boots the client: the server checks the game id and secret key it was configured with and
        /// derives the player id from the open id. Code 0 on success.
        /// </summary>
        public static void Init(GameInfoPara gameInfo, ConfigPara config, Action<ResponseEvent> callback)
        {
            GameInfo.Assign(gameInfo);
            MgobeServer.Boot(gameInfo, id => PlayerId = id, callback);
        }

        public static bool IsInited() => PlayerId != null;

        /// <summary>Registers a room for broadcasts (of the room its RoomInfo names).</summary>
        public static void Add(Room room)
        {
            lock (rooms)
            {
                if (room != null && !rooms.Contains(room))
                {
                    rooms.Add(room);
                }
            }
        }

        /// <summary>
        /// Un-inits the client: the connection closes (the player stays in his room, shown offline to
        /// the others) and the rooms are forgotten, so a later Init boots again.
        /// </summary>
        public static void Clear()
        {
            string id = PlayerId;
            PlayerId = null;
            lock (rooms)
            {
                rooms.Clear();
            }
            if (id != null)
            {
                MgobeServer.SetNetworkState(id, false);
            }
        }

        public static bool IsMe(string playerId) => PlayerId != null && playerId == PlayerId;

        internal static void Reset()
        {
            PlayerId = null;
            lock (rooms)
            {
                rooms.Clear();
            }
        }
    }

    /// <summary>The local player's handle on a room.</summary>
    public class Room
    {
        public Room(RoomInfo roomInfo)
        {
            InitRoom(roomInfo);
        }

        /// <summary>The room as last seen from the server; never null (empty when no room).</summary>
        public RoomInfo RoomInfo { get; internal set; }

        public event Action<BroadcastEvent> OnJoinRoom;
        public event Action<BroadcastEvent> OnLeaveRoom;
        public event Action<BroadcastEvent> OnChangeRoom;
        public event Action<BroadcastEvent> OnRemovePlayer;
        public event Action<BroadcastEvent> OnChangePlayerNetworkState;
        public event Action<BroadcastEvent> OnChangeCustomPlayerStatus;
        public event Action<BroadcastEvent> OnChangeRoomPlayerProfile;
        public event Action<BroadcastEvent> OnRecvFromClient;
        public event Action<BroadcastEvent> OnRecvFromGameSvr;

        /// <summary>True when RoomInfo names a room whose player list holds the booted player.</summary>
        public bool IsInRoom()
        {
            return !string.IsNullOrEmpty(RoomInfo.Id) && RoomInfo.PlayerList.Any(p => Listener.IsMe(p.Id));
        }

        public void InitRoom(RoomInfo roomInfo)
        {
            RoomInfo = roomInfo?.Clone() ?? new RoomInfo();
        }

        /// <summary>Points this room at a room id (before JoinRoom); nothing is asked of the server.</summary>
        public void InitRoom(string roomId)
        {
            RoomInfo = new RoomInfo { Id = roomId ?? "" };
        }

        /// <summary>Whether the booted player's connection is up (both kinds share one connection here).</summary>
        public bool GetNetworkState(ConnectionType type) => MgobeServer.IsOnline(Listener.PlayerId);

        public void CreateRoom(CreateRoomPara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.CreateRoom(me, para), callback);

        /// <summary>Joins the room RoomInfo names (see <see cref="InitRoom(string)"/>).</summary>
        public void JoinRoom(JoinRoomPara para, Action<ResponseEvent> callback)
        {
            string roomId = RoomInfo.Id;
            Call(me => MgobeServer.JoinRoom(me, roomId, para.PlayerInfo), callback);
        }

        public void MatchRoom(MatchRoomPara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.MatchRoom(me, para), callback);

        public void LeaveRoom(Action<ResponseEvent> callback) => Call(MgobeServer.LeaveRoom, callback);

        public void RemovePlayer(RemovePlayerPara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.RemovePlayer(me, para.RemovePlayerId), callback);

        public void ChangeRoom(ChangeRoomPara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.ChangeRoom(me, para), callback);

        public void ChangeCustomPlayerStatus(ChangeCustomPlayerStatusPara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.ChangeStatus(me, para.CustomPlayerStatus), callback);

        public void ChangeRoomPlayerProfile(ChangeRoomPlayerProfilePara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.ChangeProfile(me, para.CustomProfile), callback);

        public void SendToClient(SendToClientPara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.SendToClient(me, para), callback);

        public void SendToGameSvr(SendToGameSvrPara para, Action<ResponseEvent> callback) =>
            Call(me => MgobeServer.SendToGameSvr(me, para.Data), callback);

        /// <summary>The booted player's room (GetRoomByRoomIdRsp), or an error when he is in none.</summary>
        public static void GetMyRoom(Action<ResponseEvent> callback) =>
            MgobeServer.Request(Listener.PlayerId, MgobeServer.GetMyRoom, callback);

        /// <summary>One page of the public rooms of a type (GetRoomListRsp).</summary>
        public static void GetRoomList(GetRoomListPara para, Action<ResponseEvent> callback) =>
            MgobeServer.Request(Listener.PlayerId, me => MgobeServer.GetRoomList(para), callback);

        /// <summary>Sends a request as the booted player; an answer carrying a room updates RoomInfo first.</summary>
        private void Call(Func<string, ResponseEvent> op, Action<ResponseEvent> callback)
        {
            MgobeServer.Request(Listener.PlayerId, op, e =>
            {
                if (e.Code == 0 && e.Data is RoomMessage { RoomInfo: not null } rsp)
                {
                    RoomInfo = rsp.RoomInfo.Clone();
                }
                callback?.Invoke(e);
            });
        }

        /// <summary>Delivers a broadcast: RoomInfo becomes the room as broadcast, then the event fires.</summary>
        internal void Receive(RoomInfo latest, object bst)
        {
            RoomInfo = latest.Clone();
            var e = new BroadcastEvent { Data = bst };
            var handler = bst switch
            {
                JoinRoomBst => OnJoinRoom,
                LeaveRoomBst => OnLeaveRoom,
                ChangeRoomBst => OnChangeRoom,
                RemovePlayerBst => OnRemovePlayer,
                ChangePlayerNetworkStateBst => OnChangePlayerNetworkState,
                ChangeCustomPlayerStatusBst => OnChangeCustomPlayerStatus,
                ChangeRoomPlayerProfileBst => OnChangeRoomPlayerProfile,
                RecvFromClientBst => OnRecvFromClient,
                RecvFromGameSvrBst => OnRecvFromGameSvr,
                _ => null,
            };
            handler?.Invoke(e);
        }
    }
}
