// Stand-in for the MGOBE SDK's protobuf enums and the messages that src/com/unity/mgobe names
// but does not hold (GroupInfo, MatchPlayerInfo, GsePlayerLatency, GseGameProperty,
// GsePlacedPlayerSession). No file reads their fields, so they keep what they parse and write it back.
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace com.unity.mgobe
{
    /// <summary>Status of a match placement. NONE and MatchPlacementSucc are both the default 0.</summary>
    public enum PlacementStatus
    {
        [OriginalName("NONE")] NONE = 0,
        [OriginalName("MatchPlacementSucc", PreferredAlias = false)] MatchPlacementSucc = 0,
        [OriginalName("MatchPlacementFailed")] MatchPlacementFailed = 1,
    }

    /// <summary>Kind of a match placement; 0 is the invalid default.</summary>
    public enum MatchPlacementType
    {
        [OriginalName("InvalidMatchPlacementType")] InvalidMatchPlacementType = 0,
        [OriginalName("MatchPlayersPlacement")] MatchPlayersPlacement = 1,
    }

    /// <summary>A player's connection state as broadcast; 0 is the neutral default (not known).</summary>
    public enum NetworkState
    {
        [OriginalName("Unknown")] Unknown = 0,
        [OriginalName("CommonOffline")] CommonOffline = 1,
        [OriginalName("CommonOnline")] CommonOnline = 2,
        [OriginalName("RelayOffline")] RelayOffline = 3,
        [OriginalName("RelayOnline")] RelayOnline = 4,
    }

    /// <summary>
    /// A message whose schema is not known here: everything it parses is kept as unknown fields and
    /// written back unchanged, so it survives a read-then-write and compares by those bytes.
    /// </summary>
    public abstract class OpaqueMessage<T> : IMessage<T> where T : OpaqueMessage<T>, new()
    {
        private UnknownFieldSet unknownFields;

        public static MessageParser<T> Parser { get; } = new(() => new T());

        /// <summary>This type's entry in <see cref="ProtoReflection.Descriptor"/>, found by CLR type.</summary>
        MessageDescriptor IMessage.Descriptor => ProtoReflection.Descriptor.MessageTypes.First(m => m.ClrType == typeof(T));

        public T Clone()
        {
            return new T { unknownFields = UnknownFieldSet.Clone(unknownFields) };
        }

        public void MergeFrom(T message)
        {
            if (message != null)
            {
                unknownFields = UnknownFieldSet.MergeFrom(unknownFields, message.unknownFields);
            }
        }

        public void MergeFrom(CodedInputStream input)
        {
            while (input.ReadTag() != 0)
            {
                unknownFields = UnknownFieldSet.MergeFieldFrom(unknownFields, input);
            }
        }

        public void WriteTo(CodedOutputStream output) => unknownFields?.WriteTo(output);

        public int CalculateSize() => unknownFields?.CalculateSize() ?? 0;

        public bool Equals(T other) => other != null && Equals(unknownFields, other.unknownFields);

        public override bool Equals(object other) => Equals(other as T);

        public override int GetHashCode() => unknownFields?.GetHashCode() ?? 1;
    }

    /// <summary>A group (MGOBE's player groups); the game does not use groups.</summary>
    public sealed class GroupInfo : OpaqueMessage<GroupInfo> { }

    /// <summary>A player's entry in a match request.</summary>
    public sealed class MatchPlayerInfo : OpaqueMessage<MatchPlayerInfo> { }

    /// <summary>A player's latency entry of a game server session.</summary>
    public sealed class GsePlayerLatency : OpaqueMessage<GsePlayerLatency> { }

    /// <summary>A property of a game server session.</summary>
    public sealed class GseGameProperty : OpaqueMessage<GseGameProperty> { }

    /// <summary>A player session placed on a game server session.</summary>
    public sealed class GsePlacedPlayerSession : OpaqueMessage<GsePlacedPlayerSession> { }
}
