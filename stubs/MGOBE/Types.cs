// Stand-in for the MGOBE SDK's (com.unity.mgobe) data types that the game calls: the request *Para
// classes, RoomInfo and PlayerInfo, the broadcasts (*Bst), the answers (*Rsp), ResponseEvent,
// BroadcastEvent and small enums. Plain classes; Clone gives deep copies, so the stand-in room
// server never hands out its own objects.
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.Collections;

namespace com.unity.mgobe
{
    public enum ConnectionType { LongConnect, ShortConnect }

    /// <summary>Who receives a <see cref="Room.SendToClient"/> message (the game sends to the others only).</summary>
    public enum RecvType { RoomOthers = 1 }

    /// <summary>The game's credentials and the player's open id, given to <see cref="Listener.Init"/>.</summary>
    public class GameInfoPara
    {
        public string GameId { get; set; } = "";
        public string OpenId { get; set; } = "";
        public string SecretKey { get; set; } = "";
    }

    /// <summary>A request signature, for games that sign on their own server (this game gives the key).</summary>
    public class Signature
    {
    }

    /// <summary>Connection settings (kept; the in-process server needs none of them).</summary>
    public class ConfigPara
    {
        public string Url { get; set; } = "";
        public int ReconnectMaxTimes { get; set; }
        public int ReconnectInterval { get; set; }
        public int ResendInterval { get; set; }
        public int ResendTimeout { get; set; }
        public bool IsAutoRequestFrame { get; set; }
    }

    public class PlayerInfoPara
    {
        public string Name { get; set; } = "";
        public string CustomProfile { get; set; } = "";
        public ulong CustomPlayerStatus { get; set; }
    }

    public class CreateRoomPara
    {
        public string RoomName { get; set; } = "";
        public string RoomType { get; set; } = "";
        public uint MaxPlayers { get; set; }
        public bool IsPrivate { get; set; }
        public string CustomProperties { get; set; } = "";
        public PlayerInfoPara PlayerInfo { get; set; }
    }

    public class JoinRoomPara
    {
        public PlayerInfoPara PlayerInfo { get; set; }
    }

    public class MatchRoomPara
    {
        public string RoomType { get; set; } = "";
        public uint MaxPlayers { get; set; }
        public PlayerInfoPara PlayerInfo { get; set; }
    }

    public class RemovePlayerPara
    {
        public string RemovePlayerId { get; set; } = "";
    }

    /// <summary>New room settings; a null member keeps the room's current value.</summary>
    public class ChangeRoomPara
    {
        public string RoomName { get; set; }
        public string Owner { get; set; }
        public bool? IsPrivate { get; set; }
        public bool? IsForbidJoin { get; set; }
        public string CustomProperties { get; set; }
    }

    public class ChangeCustomPlayerStatusPara
    {
        public ulong CustomPlayerStatus { get; set; }
    }

    public class ChangeRoomPlayerProfilePara
    {
        public string CustomProfile { get; set; } = "";
    }

    public class SendToClientPara
    {
        public string Msg { get; set; } = "";
        public RecvType RecvType { get; set; }
        /// <summary>The receivers for another RecvType; not read for RoomOthers.</summary>
        public List<string> RecvPlayerList { get; set; }
    }

    /// <summary><see cref="Data"/> goes to the game server as JSON (a string is sent as it is).</summary>
    public class SendToGameSvrPara
    {
        public object Data { get; set; }
    }

    public class GetRoomListPara
    {
        public string RoomType { get; set; } = "";
        /// <summary>1-based page number.</summary>
        public int PageNo { get; set; } = 1;
        public int PageSize { get; set; } = 10;
        /// <summary>Newest room first.</summary>
        public bool IsDesc { get; set; }
    }

    public class PlayerInfo : IDeepCloneable<PlayerInfo>
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string CustomProfile { get; set; } = "";
        public ulong CustomPlayerStatus { get; set; }
        public NetworkState CommonNetworkState { get; set; }

        public PlayerInfo Clone() => (PlayerInfo)MemberwiseClone();
    }

    public class RoomInfo
    {
        public string Id { get; set; } = "";
        public string Name { get; set; } = "";
        public string Type { get; set; } = "";
        public string Owner { get; set; } = "";
        public uint MaxPlayers { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsForbidJoin { get; set; }
        public string CustomProperties { get; set; } = "";
        public RepeatedField<PlayerInfo> PlayerList { get; private set; } = new();

        public RoomInfo Clone()
        {
            var copy = (RoomInfo)MemberwiseClone();
            copy.PlayerList = PlayerList.Clone();
            return copy;
        }
    }

    /// <summary>The answer to a request: Code 0 is success, otherwise Msg says why.</summary>
    public class ResponseEvent
    {
        public int Code { get; set; }
        public string Msg { get; set; } = "";
        public object Data { get; set; }
    }

    /// <summary>A server broadcast; Data is one of the *Bst types.</summary>
    public class BroadcastEvent
    {
        public object Data { get; set; }
    }

    /// <summary>
    /// The broadcasts and answers that carry the room as it is after the change; the answers the game
    /// does not name (join, match, leave, ...) are plain RoomMessages.
    /// </summary>
    public class RoomMessage
    {
        public RoomInfo RoomInfo { get; set; }
    }

    public class JoinRoomBst : RoomMessage { public string JoinPlayerId { get; set; } = ""; }

    public class LeaveRoomBst : RoomMessage { public string LeavePlayerId { get; set; } = ""; }

    public class ChangeRoomBst : RoomMessage { }

    public class RemovePlayerBst : RoomMessage { public string RemovePlayerId { get; set; } = ""; }

    public class ChangePlayerNetworkStateBst : RoomMessage
    {
        public string ChangePlayerId { get; set; } = "";
        public NetworkState NetworkState { get; set; }
    }

    public class ChangeCustomPlayerStatusBst : RoomMessage { public string ChangePlayerId { get; set; } = ""; }

    public class ChangeRoomPlayerProfileBst : RoomMessage { }

    public class RecvFromClientBst
    {
        public string SendPlayerId { get; set; } = "";
        public string Msg { get; set; } = "";
    }

    public class RecvFromGameSvrBst
    {
        public string RoomId { get; set; } = "";
        /// <summary>The game server's message text (for this game: GameStateJson).</summary>
        public string Data { get; set; } = "";
    }

    public class CreateRoomRsp : RoomMessage { }

    public class GetRoomByRoomIdRsp : RoomMessage { }

    public class GetRoomListRsp
    {
        public RepeatedField<RoomInfo> RoomList { get; } = new();
        /// <summary>Number of listed rooms over all pages.</summary>
        public ulong Total { get; set; }
    }
}
