// Stand-in for the MGOBE cloud: an in-process room server for the SDK client (Listener/Room), with
// static entry points through which other players (other devices) act, and a small host/test API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace com.unity.mgobe
{
    /// <summary>
    /// The room server. The booted local player (see <see cref="Listener"/>) gets answers and
    /// broadcasts through his <see cref="Room"/>s; every other player is another device that acts
    /// through the *As entry points and whose received messages are kept in his <see cref="Inbox"/>.
    /// A player whose network is down gets no broadcasts and his requests fail with
    /// <see cref="ErrNetwork"/>. Commands sent to the game server go to <see cref="GameServer"/>.
    /// </summary>
    public static class MgobeServer
    {
        public const int ErrBadParam = 10001;
        /// <summary>Boot refused: the game id or secret key is not the one configured.</summary>
        public const int ErrAuth = 10002;
        /// <summary>The client is not booted (or the player never connected).</summary>
        public const int ErrNotInited = 10003;
        /// <summary>The player's network is down.</summary>
        public const int ErrNetwork = 10004;
        public const int ErrNotInRoom = 20001;
        public const int ErrRoomNotFound = 20002;
        public const int ErrRoomFull = 20003;
        public const int ErrRoomForbidJoin = 20004;
        public const int ErrNotOwner = 20005;
        public const int ErrPlayerNotInRoom = 20006;
        /// <summary>Already in another room (the game uses the same code when it refuses locally).</summary>
        public const int ErrAlreadyInRoom = 20013;

        /// <summary>What reached an entry-point player while online.</summary>
        public sealed class Inbox
        {
            /// <summary>Every broadcast (*Bst) in arrival order.</summary>
            public List<object> Broadcasts { get; } = new();
            public List<RecvFromClientBst> Chats { get; } = new();
        }

        private sealed class Player
        {
            public string Id;
            public bool Online;
            public string RoomId;
            public readonly Inbox Inbox = new();
        }

        private sealed class RoomState
        {
            public RoomInfo Info;
            public long Seq;
        }

        private const string RoomIdChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private static readonly object gate = new();
        private static readonly Dictionary<string, Player> players = new();
        private static readonly Dictionary<string, RoomState> rooms = new();
        private static string configuredGameId, configuredKey;
        private static Random random = new(7);
        private static long roomSeq;
        [ThreadStatic] private static Queue<Action> outbox;
        [ThreadStatic] private static int busy;
        [ThreadStatic] private static bool draining;

        /// <summary>The server's clock (the game server's times).</summary>
        public static Func<DateTime> Now { get; set; } = () => DateTime.UtcNow;

        /// <summary>Forgets every room, player and the configuration; also un-inits the client and resets the game server.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                players.Clear();
                rooms.Clear();
                configuredGameId = configuredKey = null;
                random = new Random(7);
                roomSeq = 0;
                Now = () => DateTime.UtcNow;
            }
            outbox?.Clear();
            Listener.Reset();
            GameServer.Reset();
        }

        /// <summary>The game id and secret key that boot accepts.</summary>
        public static void Configure(string gameId, string secretKey)
        {
            lock (gate)
            {
                configuredGameId = gameId;
                configuredKey = secretKey;
            }
        }

        /// <summary>The player id the server gives an open id (always the same for the same open id).</summary>
        public static string PlayerIdOf(string openId)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(openId ?? ""));
            return Convert.ToHexString(hash, 0, 6).ToLowerInvariant();
        }

        #region Host / test entry points (other players)

        /// <summary>Another device boots: its player is online; returns his player id.</summary>
        public static string Connect(string openId)
        {
            string id = PlayerIdOf(openId);
            Exec(() => SetOnline(GetOrAddPlayer(id), true));
            return id;
        }

        /// <summary>Drops or restores a player's network. Other members get ChangePlayerNetworkStateBst.</summary>
        public static bool SetNetworkState(string playerId, bool online) =>
            Exec(() => playerId != null && players.TryGetValue(playerId, out var p) && SetOnline(p, online));

        public static bool IsOnline(string playerId)
        {
            lock (gate)
            {
                return playerId != null && players.TryGetValue(playerId, out var p) && p.Online;
            }
        }

        public static ResponseEvent CreateRoomAs(string playerId, CreateRoomPara para) =>
            As(playerId, me => CreateRoom(me, para));

        public static ResponseEvent JoinRoomAs(string playerId, string roomId, PlayerInfoPara playerInfo) =>
            As(playerId, me => JoinRoom(me, roomId, playerInfo));

        public static ResponseEvent LeaveRoomAs(string playerId) => As(playerId, LeaveRoom);

        public static ResponseEvent RemovePlayerAs(string playerId, string removePlayerId) =>
            As(playerId, me => RemovePlayer(me, removePlayerId));

        public static ResponseEvent ChangeRoomAs(string playerId, ChangeRoomPara para) =>
            As(playerId, me => ChangeRoom(me, para));

        public static ResponseEvent SetStatusAs(string playerId, ulong customPlayerStatus) =>
            As(playerId, me => ChangeStatus(me, customPlayerStatus));

        /// <summary>A chat message to the other members.</summary>
        public static ResponseEvent SendChatAs(string playerId, string msg) =>
            As(playerId, me => SendToClient(me, new SendToClientPara { Msg = msg, RecvType = RecvType.RoomOthers }));

        public static ResponseEvent SendToGameSvrAs(string playerId, object data) =>
            As(playerId, me => SendToGameSvr(me, data));

        /// <summary>A copy of the room as the server holds it; null when there is no such room.</summary>
        public static RoomInfo GetRoom(string roomId)
        {
            lock (gate)
            {
                return roomId != null && rooms.TryGetValue(roomId, out var r) ? r.Info.Clone() : null;
            }
        }

        /// <summary>The room the player is in; null when in none.</summary>
        public static string RoomIdOf(string playerId)
        {
            lock (gate)
            {
                return playerId != null && players.TryGetValue(playerId, out var p) ? p.RoomId : null;
            }
        }

        /// <summary>What reached an entry-point player; null for a player the server never saw.</summary>
        public static Inbox InboxOf(string playerId)
        {
            lock (gate)
            {
                return playerId != null && players.TryGetValue(playerId, out var p) ? p.Inbox : null;
            }
        }

        /// <summary>
        /// A game server message (RecvFromGameSvrBst) to one member, or to every member when
        /// playerId is null. False when the room (or that member) is not there.
        /// </summary>
        public static bool SendFromGameSvr(string roomId, string playerId, string data) => Exec(() =>
        {
            if (!rooms.TryGetValue(roomId, out var room))
            {
                return false;
            }
            var to = Members(room).Where(id => playerId == null || id == playerId).ToList();
            Broadcast(room, to, _ => new RecvFromGameSvrBst { RoomId = roomId, Data = data ?? "" });
            return to.Count > 0;
        });

        #endregion

        #region Client side (Listener / Room)

        internal static void Boot(GameInfoPara info, Action<string> onBooted, Action<ResponseEvent> callback)
        {
            Answer(Exec(() =>
            {
                if (string.IsNullOrEmpty(info.OpenId))
                {
                    return Err(ErrBadParam, "boot: the open id is missing");
                }
                if (configuredGameId == null || info.GameId != configuredGameId || info.SecretKey != configuredKey)
                {
                    return Err(ErrAuth, "boot refused: unknown game id or wrong secret key");
                }
                string id = PlayerIdOf(info.OpenId);
                SetOnline(GetOrAddPlayer(id), true);
                onBooted(id);
                return Ok(null);
            }, drain: false), callback);
        }

        /// <summary>
        /// Runs a request as a player (refused when not booted/connected or offline), answers the
        /// callback, then delivers the broadcasts the request caused.
        /// </summary>
        internal static void Request(string playerId, Func<string, ResponseEvent> op, Action<ResponseEvent> callback)
        {
            Answer(Exec(() =>
            {
                if (playerId == null || !players.TryGetValue(playerId, out var p))
                {
                    return Err(ErrNotInited, "not booted");
                }
                return p.Online ? op(playerId) : Err(ErrNetwork, "network unavailable");
            }, drain: false), callback);
        }

        internal static ResponseEvent CreateRoom(string me, CreateRoomPara para)
        {
            if (para.MaxPlayers == 0)
            {
                return Err(ErrBadParam, "create room: MaxPlayers must be at least 1");
            }
            var p = players[me];
            if (p.RoomId != null)
            {
                return Err(ErrAlreadyInRoom, "already in a room");
            }
            string id;
            do
            {
                id = new string(Enumerable.Range(0, 9).Select(_ => RoomIdChars[random.Next(RoomIdChars.Length)]).ToArray());
            } while (rooms.ContainsKey(id));
            var info = new RoomInfo
            {
                Id = id, Name = para.RoomName ?? "", Type = para.RoomType ?? "", Owner = me, MaxPlayers = para.MaxPlayers,
                IsPrivate = para.IsPrivate, CustomProperties = para.CustomProperties ?? "",
            };
            info.PlayerList.Add(NewPlayerInfo(p, para.PlayerInfo));
            rooms[id] = new RoomState { Info = info, Seq = ++roomSeq };
            p.RoomId = id;
            return Ok(new CreateRoomRsp { RoomInfo = info.Clone() });
        }

        internal static ResponseEvent JoinRoom(string me, string roomId, PlayerInfoPara playerInfo)
        {
            var p = players[me];
            if (roomId == null || !rooms.TryGetValue(roomId, out var room))
            {
                return Err(ErrRoomNotFound, "no room " + roomId);
            }
            // Joining the room he is in answers as joined.
            return (p.RoomId == roomId ? null : AddMember(p, room, playerInfo)) ?? OkRoom(room.Info);
        }

        /// <summary>Joins the oldest open public room of the type and size; makes one when there is none.</summary>
        internal static ResponseEvent MatchRoom(string me, MatchRoomPara para)
        {
            var p = players[me];
            if (p.RoomId != null)
            {
                return Err(ErrAlreadyInRoom, "already in a room");
            }
            var room = rooms.Values.OrderBy(r => r.Seq).FirstOrDefault(r =>
                !r.Info.IsPrivate && !r.Info.IsForbidJoin && r.Info.Type == para.RoomType &&
                r.Info.MaxPlayers == para.MaxPlayers && r.Info.PlayerList.Count < r.Info.MaxPlayers);
            if (room == null)
            {
                return CreateRoom(me, new CreateRoomPara { RoomName = "match", RoomType = para.RoomType, MaxPlayers = para.MaxPlayers, PlayerInfo = para.PlayerInfo });
            }
            AddMember(p, room, para.PlayerInfo);
            return OkRoom(room.Info);
        }

        /// <summary>Leaves; the owner's role passes to the first remaining player, an empty room closes.</summary>
        internal static ResponseEvent LeaveRoom(string me)
        {
            if (!TryGetRoom(me, out var room, out var refused))
            {
                return refused;
            }
            var info = RemoveMember(room, players[me]);
            Broadcast(room, Members(room).Append(me), s => new LeaveRoomBst { RoomInfo = s, LeavePlayerId = me });
            return OkRoom(info);
        }

        internal static ResponseEvent RemovePlayer(string me, string target)
        {
            if (!TryGetRoom(me, out var room, out var refused, ownerOnly: true))
            {
                return refused;
            }
            if (target == me)
            {
                return Err(ErrBadParam, "the owner cannot remove himself");
            }
            if (target == null || !Members(room).Contains(target))
            {
                return Err(ErrPlayerNotInRoom, "player not in the room");
            }
            RemoveMember(room, players[target]);
            Broadcast(room, Members(room).Append(target), s => new RemovePlayerBst { RoomInfo = s, RemovePlayerId = target });
            return OkRoom(room.Info);
        }

        internal static ResponseEvent ChangeRoom(string me, ChangeRoomPara para)
        {
            if (!TryGetRoom(me, out var room, out var refused, ownerOnly: true))
            {
                return refused;
            }
            if (para.Owner != null && !Members(room).Contains(para.Owner))
            {
                return Err(ErrPlayerNotInRoom, "the new owner is not in the room");
            }
            var info = room.Info;
            info.Name = para.RoomName ?? info.Name;
            info.Owner = para.Owner ?? info.Owner;
            info.IsPrivate = para.IsPrivate ?? info.IsPrivate;
            info.IsForbidJoin = para.IsForbidJoin ?? info.IsForbidJoin;
            info.CustomProperties = para.CustomProperties ?? info.CustomProperties;
            Broadcast(room, Members(room), s => new ChangeRoomBst { RoomInfo = s });
            return OkRoom(info);
        }

        internal static ResponseEvent ChangeStatus(string me, ulong status)
        {
            if (!TryGetRoom(me, out var room, out var refused))
            {
                return refused;
            }
            room.Info.PlayerList.First(x => x.Id == me).CustomPlayerStatus = status;
            Broadcast(room, Members(room), s => new ChangeCustomPlayerStatusBst { RoomInfo = s, ChangePlayerId = me });
            return OkRoom(room.Info);
        }

        internal static ResponseEvent ChangeProfile(string me, string profile)
        {
            if (!TryGetRoom(me, out var room, out var refused))
            {
                return refused;
            }
            room.Info.PlayerList.First(x => x.Id == me).CustomProfile = profile ?? "";
            Broadcast(room, Members(room), s => new ChangeRoomPlayerProfileBst { RoomInfo = s });
            return OkRoom(room.Info);
        }

        internal static ResponseEvent SendToClient(string me, SendToClientPara para)
        {
            if (!TryGetRoom(me, out var room, out var refused))
            {
                return refused;
            }
            // RecvType is always RoomOthers.
            string msg = para.Msg ?? "";
            Broadcast(room, Members(room).Where(id => id != me), _ => new RecvFromClientBst { SendPlayerId = me, Msg = msg });
            return Ok(null);
        }

        /// <summary>Hands the command (as JSON; a string as it is) to the game server, which answers by broadcast.</summary>
        internal static ResponseEvent SendToGameSvr(string me, object data)
        {
            if (!TryGetRoom(me, out var room, out var refused))
            {
                return refused;
            }
            GameServer.Receive(room.Info.Id, me, data as string ?? JsonConvert.SerializeObject(data));
            return Ok(null);
        }

        internal static ResponseEvent GetMyRoom(string me)
        {
            return TryGetRoom(me, out var room, out var refused)
                ? Ok(new GetRoomByRoomIdRsp { RoomInfo = room.Info.Clone() })
                : refused;
        }

        /// <summary>Public rooms of the type, by creation, one 1-based page.</summary>
        internal static ResponseEvent GetRoomList(GetRoomListPara para)
        {
            var listed = rooms.Values.Where(r => !r.Info.IsPrivate && r.Info.Type == para.RoomType);
            var ordered = (para.IsDesc ? listed.OrderByDescending(r => r.Seq) : listed.OrderBy(r => r.Seq)).ToList();
            var rsp = new GetRoomListRsp { Total = (ulong)ordered.Count };
            rsp.RoomList.AddRange(ordered.Skip((para.PageNo - 1) * para.PageSize).Take(para.PageSize).Select(r => r.Info.Clone()));
            return Ok(rsp);
        }

        #endregion

        #region Internals (called under the lock)

        private static ResponseEvent Ok(object data) => new() { Code = 0, Msg = "ok", Data = data };

        private static ResponseEvent OkRoom(RoomInfo info) => Ok(new RoomMessage { RoomInfo = info.Clone() });

        private static ResponseEvent Err(int code, string msg) => new() { Code = code, Msg = msg };

        private static ResponseEvent As(string playerId, Func<string, ResponseEvent> op)
        {
            ResponseEvent result = null;
            Request(playerId, op, e => result = e);
            return result;
        }

        /// <summary>Runs op under the lock; then (unless told not to) delivers what it queued.</summary>
        private static T Exec<T>(Func<T> op, bool drain = true)
        {
            T result;
            busy++;
            try
            {
                lock (gate)
                {
                    result = op();
                }
            }
            finally
            {
                busy--;
            }
            if (drain)
            {
                Drain();
            }
            return result;
        }

        /// <summary>Answers the callback first, then delivers the queued broadcasts.</summary>
        private static void Answer(ResponseEvent e, Action<ResponseEvent> callback)
        {
            try
            {
                callback?.Invoke(e);
            }
            finally
            {
                Drain();
            }
        }

        /// <summary>Delivers the queued broadcasts to the local rooms, on this thread, outside the lock.</summary>
        private static void Drain()
        {
            if (busy > 0 || draining || outbox == null)
            {
                return;
            }
            // A throwing handler does not hold back the other deliveries; the first error is
            // rethrown to the caller once the queue is empty.
            ExceptionDispatchInfo first = null;
            draining = true;
            try
            {
                while (outbox.Count > 0)
                {
                    try
                    {
                        outbox.Dequeue()();
                    }
                    catch (Exception ex)
                    {
                        first ??= ExceptionDispatchInfo.Capture(ex);
                    }
                }
            }
            finally
            {
                draining = false;
            }
            first?.Throw();
        }

        private static Player GetOrAddPlayer(string id)
        {
            if (!players.TryGetValue(id, out var p))
            {
                players[id] = p = new Player { Id = id };
            }
            return p;
        }

        private static IEnumerable<string> Members(RoomState room) => room.Info.PlayerList.Select(x => x.Id).ToList();

        private static bool TryGetRoom(string me, out RoomState room, out ResponseEvent refused, bool ownerOnly = false)
        {
            var p = players[me];
            room = null;
            refused = null;
            if (p.RoomId == null || !rooms.TryGetValue(p.RoomId, out room))
            {
                refused = Err(ErrNotInRoom, "not in a room");
            }
            else if (ownerOnly && room.Info.Owner != me)
            {
                refused = Err(ErrNotOwner, "only the room owner may do this");
            }
            return refused == null;
        }

        private static PlayerInfo NewPlayerInfo(Player p, PlayerInfoPara para) => new()
        {
            Id = p.Id, Name = para?.Name ?? "", CustomProfile = para?.CustomProfile ?? "",
            CustomPlayerStatus = para?.CustomPlayerStatus ?? 0,
            CommonNetworkState = p.Online ? NetworkState.CommonOnline : NetworkState.CommonOffline,
        };

        /// <summary>Adds a player to a room and tells the others; the refusal, or null when joined.</summary>
        private static ResponseEvent AddMember(Player p, RoomState room, PlayerInfoPara para)
        {
            if (p.RoomId != null)
            {
                return Err(ErrAlreadyInRoom, "already in a room");
            }
            if (room.Info.IsForbidJoin)
            {
                return Err(ErrRoomForbidJoin, "the room does not take new players");
            }
            if (room.Info.PlayerList.Count >= room.Info.MaxPlayers)
            {
                return Err(ErrRoomFull, "the room is full");
            }
            room.Info.PlayerList.Add(NewPlayerInfo(p, para));
            p.RoomId = room.Info.Id;
            Broadcast(room, Members(room).Where(id => id != p.Id), s => new JoinRoomBst { RoomInfo = s, JoinPlayerId = p.Id });
            return null;
        }

        /// <summary>Takes a player out; passes the owner on; closes an empty room. The room as left.</summary>
        private static RoomInfo RemoveMember(RoomState room, Player p)
        {
            var info = room.Info;
            info.PlayerList.Remove(info.PlayerList.First(x => x.Id == p.Id));
            p.RoomId = null;
            if (info.Owner == p.Id && info.PlayerList.Count > 0)
            {
                info.Owner = info.PlayerList[0].Id;
            }
            if (info.PlayerList.Count == 0)
            {
                rooms.Remove(info.Id);
                GameServer.DropRoom(info.Id);
            }
            return info;
        }

        /// <summary>
        /// Sends a broadcast, made per receiver around his own copy of the room, to each receiver
        /// that is online: the local player's rooms get it when the queue is drained, another
        /// player's inbox at once.
        /// </summary>
        private static void Broadcast(RoomState room, IEnumerable<string> to, Func<RoomInfo, object> make)
        {
            foreach (string id in to)
            {
                if (!players.TryGetValue(id, out var p) || !p.Online)
                {
                    continue;
                }
                var snapshot = room.Info.Clone();
                object bst = make(snapshot.Clone());
                if (id == Listener.PlayerId)
                {
                    (outbox ??= new Queue<Action>()).Enqueue(() =>
                    {
                        foreach (var r in Listener.Rooms.Where(r => r.RoomInfo.Id == snapshot.Id))
                        {
                            r.Receive(snapshot, bst);
                        }
                    });
                    continue;
                }
                p.Inbox.Broadcasts.Add(bst);
                if (bst is RecvFromClientBst chat)
                {
                    p.Inbox.Chats.Add(chat);
                }
            }
        }

        /// <summary>
        /// Sets a player's network state: his PlayerInfo in the room follows and the other members
        /// are told. When the local player comes back, his rooms catch up with the server silently.
        /// </summary>
        private static bool SetOnline(Player p, bool online)
        {
            if (p.Online == online)
            {
                return true;
            }
            p.Online = online;
            if (p.RoomId != null && rooms.TryGetValue(p.RoomId, out var room))
            {
                var state = online ? NetworkState.CommonOnline : NetworkState.CommonOffline;
                room.Info.PlayerList.First(x => x.Id == p.Id).CommonNetworkState = state;
                Broadcast(room, Members(room).Where(id => id != p.Id),
                    s => new ChangePlayerNetworkStateBst { RoomInfo = s, ChangePlayerId = p.Id, NetworkState = state });
            }
            if (online && p.Id == Listener.PlayerId)
            {
                foreach (var r in Listener.Rooms.Where(r => !string.IsNullOrEmpty(r.RoomInfo.Id)))
                {
                    if (rooms.TryGetValue(r.RoomInfo.Id, out var now))
                    {
                        r.RoomInfo = now.Info.Clone();
                    }
                    else
                    {
                        var gone = r.RoomInfo.Clone();
                        gone.PlayerList.Clear();
                        r.RoomInfo = gone;
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
