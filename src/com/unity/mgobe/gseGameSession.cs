/*
 * Holds one game server session record as a protocol buffers message with seventeen fields and
 * converts it to and from the binary wire format. Incoming bytes go through Parser or
 * MergeFrom(CodedInputStream), which read one tag at a time and send each value into the matching
 * property setter or list codec. Outgoing data goes through CalculateSize and WriteTo, which visit
 * the fields in the same order and skip every field that holds its default value. Equals,
 * GetHashCode, Clone and MergeFrom(GseGameSession) use the same fields plus any unknown fields
 * kept from parsing. The three static list codecs are shared by all instances.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
namespace com.unity.mgobe {
#region Messages
public sealed class GseGameSession : pb::IMessage<GseGameSession>
{
  /// <summary>
  /// Shared parser whose factory lambda builds a fresh empty instance for each parse, so parsed
  /// messages never share state with each other.
  /// </summary>
  private static readonly pb::MessageParser<GseGameSession> _parser = new pb::MessageParser<GseGameSession>(() => new GseGameSession());
  /// <summary>
  /// Stays null until parsing meets a tag with no matching case. It keeps those bytes so that
  /// WriteTo can emit them again and Equals and GetHashCode can take them into account.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<GseGameSession> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Looks up this message's descriptor by its position in the shared file descriptor's
    // MessageTypes list, so the index has to point at this message's entry there.
    get { return ProtoReflection.Descriptor.MessageTypes[89]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public GseGameSession() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public GseGameSession(GseGameSession other) : this() {
    // Strings and value types are assigned directly, which is harmless because strings are
    // immutable. The three lists are cloned, so adding to or removing from a copy's list leaves
    // the original's list unchanged.
    placementId_ = other.placementId_;
    gameServerSessionQueueName_ = other.gameServerSessionQueueName_;
    playerLatencies_ = other.playerLatencies_.Clone();
    status_ = other.status_;
    dnsName_ = other.dnsName_;
    gameServerSessionId_ = other.gameServerSessionId_;
    gameServerSessionName_ = other.gameServerSessionName_;
    gameServerSessionRegion_ = other.gameServerSessionRegion_;
    gameProperties_ = other.gameProperties_.Clone();
    maximumPlayerSessionCount_ = other.maximumPlayerSessionCount_;
    gameServerSessionData_ = other.gameServerSessionData_;
    ipAddress_ = other.ipAddress_;
    port_ = other.port_;
    matchmakerData_ = other.matchmakerData_;
    placedPlayerSessions_ = other.placedPlayerSessions_.Clone();
    startTime_ = other.startTime_;
    endTime_ = other.endTime_;
    // Clones the unknown field set as well, so a copy writes exactly the same bytes as its source.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public GseGameSession Clone() {
    return new GseGameSession(this);
  }

  /// <summary>Field number for the "PlacementId" field.</summary>
  public const int PlacementIdFieldNumber = 1;
  /// <summary>
  /// Starts as the empty string rather than null, so the Length checks in WriteTo, CalculateSize,
  /// GetHashCode and MergeFrom never dereference null.
  /// </summary>
  private string placementId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string PlacementId {
    get { return placementId_; }
    set {
      // CheckNotNull throws ArgumentNullException on null. This keeps the rule that every string
      // field is non-null; an empty string is the way to clear a field.
      placementId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "GameServerSessionQueueName" field.</summary>
  public const int GameServerSessionQueueNameFieldNumber = 2;
  private string gameServerSessionQueueName_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string GameServerSessionQueueName {
    get { return gameServerSessionQueueName_; }
    set {
      gameServerSessionQueueName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "PlayerLatencies" field.</summary>
  public const int PlayerLatenciesFieldNumber = 3;
  /// <summary>
  /// Tag 26 is field 3 shifted left by three bits with wire type 2 (length-delimited): (3 &lt;&lt;
  /// 3) | 2 = 26. It must agree with case 26 in MergeFrom.
  /// </summary>
  private static readonly pb::FieldCodec<GsePlayerLatency> _repeated_playerLatencies_codec
      = pb::FieldCodec.ForMessage(26, GsePlayerLatency.Parser);
  /// <summary>
  /// Readonly and exposed only through a getter, so callers change the list in place. The copy
  /// constructor, MergeFrom and parsing all rely on this same instance.
  /// </summary>
  private readonly pbc::RepeatedField<GsePlayerLatency> playerLatencies_ = new pbc::RepeatedField<GsePlayerLatency>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<GsePlayerLatency> PlayerLatencies {
    get { return playerLatencies_; }
  }

  /// <summary>Field number for the "Status" field.</summary>
  public const int StatusFieldNumber = 4;
  /// <summary>
  /// NONE is the default, treated as unset. It is never written, and MergeFrom(GseGameSession)
  /// never copies it over an existing value.
  /// </summary>
  private PlacementStatus status_ = PlacementStatus.NONE;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlacementStatus Status {
    get { return status_; }
    set {
      status_ = value;
    }
  }

  /// <summary>Field number for the "DnsName" field.</summary>
  public const int DnsNameFieldNumber = 5;
  private string dnsName_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string DnsName {
    get { return dnsName_; }
    set {
      dnsName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "GameServerSessionId" field.</summary>
  public const int GameServerSessionIdFieldNumber = 6;
  private string gameServerSessionId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string GameServerSessionId {
    get { return gameServerSessionId_; }
    set {
      gameServerSessionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "GameServerSessionName" field.</summary>
  public const int GameServerSessionNameFieldNumber = 7;
  private string gameServerSessionName_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string GameServerSessionName {
    get { return gameServerSessionName_; }
    set {
      gameServerSessionName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "GameServerSessionRegion" field.</summary>
  public const int GameServerSessionRegionFieldNumber = 8;
  private string gameServerSessionRegion_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string GameServerSessionRegion {
    get { return gameServerSessionRegion_; }
    set {
      gameServerSessionRegion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "GameProperties" field.</summary>
  public const int GamePropertiesFieldNumber = 9;
  /// <summary>
  /// Tag 74 is (9 &lt;&lt; 3) | 2, field 9 as a length-delimited entry, matching case 74 in
  /// MergeFrom.
  /// </summary>
  private static readonly pb::FieldCodec<GseGameProperty> _repeated_gameProperties_codec
      = pb::FieldCodec.ForMessage(74, GseGameProperty.Parser);
  private readonly pbc::RepeatedField<GseGameProperty> gameProperties_ = new pbc::RepeatedField<GseGameProperty>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<GseGameProperty> GameProperties {
    get { return gameProperties_; }
  }

  /// <summary>Field number for the "MaximumPlayerSessionCount" field.</summary>
  public const int MaximumPlayerSessionCountFieldNumber = 10;
  /// <summary>
  /// Zero means unset here. A session count of 0 is omitted on the wire and reads back as 0.
  /// </summary>
  private uint maximumPlayerSessionCount_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint MaximumPlayerSessionCount {
    get { return maximumPlayerSessionCount_; }
    set {
      maximumPlayerSessionCount_ = value;
    }
  }

  /// <summary>Field number for the "GameServerSessionData" field.</summary>
  public const int GameServerSessionDataFieldNumber = 11;
  private string gameServerSessionData_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string GameServerSessionData {
    get { return gameServerSessionData_; }
    set {
      gameServerSessionData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "IpAddress" field.</summary>
  public const int IpAddressFieldNumber = 12;
  private string ipAddress_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string IpAddress {
    get { return ipAddress_; }
    set {
      ipAddress_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "Port" field.</summary>
  public const int PortFieldNumber = 13;
  private uint port_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint Port {
    get { return port_; }
    set {
      port_ = value;
    }
  }

  /// <summary>Field number for the "MatchmakerData" field.</summary>
  public const int MatchmakerDataFieldNumber = 14;
  private string matchmakerData_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string MatchmakerData {
    get { return matchmakerData_; }
    set {
      matchmakerData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "PlacedPlayerSessions" field.</summary>
  public const int PlacedPlayerSessionsFieldNumber = 15;
  /// <summary>
  /// Tag 122 is (15 &lt;&lt; 3) | 2, field 15 as a length-delimited entry, matching case 122 in
  /// MergeFrom.
  /// </summary>
  private static readonly pb::FieldCodec<GsePlacedPlayerSession> _repeated_placedPlayerSessions_codec
      = pb::FieldCodec.ForMessage(122, GsePlacedPlayerSession.Parser);
  private readonly pbc::RepeatedField<GsePlacedPlayerSession> placedPlayerSessions_ = new pbc::RepeatedField<GsePlacedPlayerSession>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<GsePlacedPlayerSession> PlacedPlayerSessions {
    get { return placedPlayerSessions_; }
  }

  /// <summary>Field number for the "StartTime" field.</summary>
  public const int StartTimeFieldNumber = 16;
  /// <summary>
  /// Field numbers 16 and 17 are above 15, so their tags need two varint bytes. This is why WriteTo
  /// uses two-byte raw tags for them and CalculateSize adds 2 instead of 1.
  /// </summary>
  private ulong startTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ulong StartTime {
    get { return startTime_; }
    set {
      startTime_ = value;
    }
  }

  /// <summary>Field number for the "EndTime" field.</summary>
  public const int EndTimeFieldNumber = 17;
  private ulong endTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ulong EndTime {
    get { return endTime_; }
    set {
      endTime_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // The as cast yields null for any object that is not a GseGameSession, and the typed overload
    // returns false for null.
    return Equals(other as GseGameSession);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(GseGameSession other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // String fields are compared with ordinal equality through the != operator.
    if (PlacementId != other.PlacementId) return false;
    if (GameServerSessionQueueName != other.GameServerSessionQueueName) return false;
    // RepeatedField equality compares count and then each element in order. The same items in a
    // different order make the messages unequal.
    if(!playerLatencies_.Equals(other.playerLatencies_)) return false;
    if (Status != other.Status) return false;
    if (DnsName != other.DnsName) return false;
    if (GameServerSessionId != other.GameServerSessionId) return false;
    if (GameServerSessionName != other.GameServerSessionName) return false;
    if (GameServerSessionRegion != other.GameServerSessionRegion) return false;
    if(!gameProperties_.Equals(other.gameProperties_)) return false;
    if (MaximumPlayerSessionCount != other.MaximumPlayerSessionCount) return false;
    if (GameServerSessionData != other.GameServerSessionData) return false;
    if (IpAddress != other.IpAddress) return false;
    if (Port != other.Port) return false;
    if (MatchmakerData != other.MatchmakerData) return false;
    if(!placedPlayerSessions_.Equals(other.placedPlayerSessions_)) return false;
    if (StartTime != other.StartTime) return false;
    if (EndTime != other.EndTime) return false;
    // Unknown fields take part in equality, so two messages with identical known fields but
    // different preserved extra bytes are not equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Default values add nothing to the hash, mirroring how WriteTo omits them. For example, a
    // message whose only set field is Port = 0 hashes the same as an empty message, which matches
    // Equals treating them as equal. The lists are always mixed in, and an empty list contributes
    // a fixed value.
    int hash = 1;
    if (PlacementId.Length != 0) hash ^= PlacementId.GetHashCode();
    if (GameServerSessionQueueName.Length != 0) hash ^= GameServerSessionQueueName.GetHashCode();
    hash ^= playerLatencies_.GetHashCode();
    if (Status != PlacementStatus.NONE) hash ^= Status.GetHashCode();
    if (DnsName.Length != 0) hash ^= DnsName.GetHashCode();
    if (GameServerSessionId.Length != 0) hash ^= GameServerSessionId.GetHashCode();
    if (GameServerSessionName.Length != 0) hash ^= GameServerSessionName.GetHashCode();
    if (GameServerSessionRegion.Length != 0) hash ^= GameServerSessionRegion.GetHashCode();
    hash ^= gameProperties_.GetHashCode();
    if (MaximumPlayerSessionCount != 0) hash ^= MaximumPlayerSessionCount.GetHashCode();
    if (GameServerSessionData.Length != 0) hash ^= GameServerSessionData.GetHashCode();
    if (IpAddress.Length != 0) hash ^= IpAddress.GetHashCode();
    if (Port != 0) hash ^= Port.GetHashCode();
    if (MatchmakerData.Length != 0) hash ^= MatchmakerData.GetHashCode();
    hash ^= placedPlayerSessions_.GetHashCode();
    if (StartTime != 0UL) hash ^= StartTime.GetHashCode();
    if (EndTime != 0UL) hash ^= EndTime.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Gives a JSON form for logging and debugging, not the binary wire format.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Fields are written in ascending field-number order. Each scalar is written only when it is
    // non-default, so an empty or zero field costs no bytes.
    if (PlacementId.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(PlacementId);
    }
    if (GameServerSessionQueueName.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(GameServerSessionQueueName);
    }
    // The codec writes one tag-26, length-prefixed entry per element. An empty list writes
    // nothing.
    playerLatencies_.WriteTo(output, _repeated_playerLatencies_codec);
    if (Status != PlacementStatus.NONE) {
      output.WriteRawTag(32);
      // The enum goes out as its underlying int, so values outside the declared PlacementStatus
      // members still round-trip.
      output.WriteEnum((int) Status);
    }
    if (DnsName.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(DnsName);
    }
    if (GameServerSessionId.Length != 0) {
      output.WriteRawTag(50);
      output.WriteString(GameServerSessionId);
    }
    if (GameServerSessionName.Length != 0) {
      output.WriteRawTag(58);
      output.WriteString(GameServerSessionName);
    }
    if (GameServerSessionRegion.Length != 0) {
      output.WriteRawTag(66);
      output.WriteString(GameServerSessionRegion);
    }
    gameProperties_.WriteTo(output, _repeated_gameProperties_codec);
    if (MaximumPlayerSessionCount != 0) {
      output.WriteRawTag(80);
      output.WriteUInt32(MaximumPlayerSessionCount);
    }
    if (GameServerSessionData.Length != 0) {
      output.WriteRawTag(90);
      output.WriteString(GameServerSessionData);
    }
    if (IpAddress.Length != 0) {
      output.WriteRawTag(98);
      output.WriteString(IpAddress);
    }
    if (Port != 0) {
      output.WriteRawTag(104);
      output.WriteUInt32(Port);
    }
    if (MatchmakerData.Length != 0) {
      output.WriteRawTag(114);
      output.WriteString(MatchmakerData);
    }
    placedPlayerSessions_.WriteTo(output, _repeated_placedPlayerSessions_codec);
    if (StartTime != 0UL) {
      // Tag 128 is (16 << 3) | 0, field 16 as a varint. As a varint, 128 takes the two bytes 128
      // and 1, and WriteRawTag receives them in that order.
      output.WriteRawTag(128, 1);
      output.WriteUInt64(StartTime);
    }
    if (EndTime != 0UL) {
      output.WriteRawTag(136, 1);
      output.WriteUInt64(EndTime);
    }
    // Unknown fields go last, after all known fields.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Has to count exactly the bytes WriteTo emits, using the same skip conditions. Any mismatch
    // breaks length prefixes when this message is nested inside another.
    int size = 0;
    if (PlacementId.Length != 0) {
      // The leading 1 is the one-byte tag. For PlacementId = "abc", ComputeStringSize gives 1
      // length byte plus 3 UTF-8 bytes, so this adds 1 + 4 = 5.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(PlacementId);
    }
    if (GameServerSessionQueueName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GameServerSessionQueueName);
    }
    // Includes each element's tag, length prefix and body. An empty list adds 0.
    size += playerLatencies_.CalculateSize(_repeated_playerLatencies_codec);
    if (Status != PlacementStatus.NONE) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
    }
    if (DnsName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(DnsName);
    }
    if (GameServerSessionId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GameServerSessionId);
    }
    if (GameServerSessionName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GameServerSessionName);
    }
    if (GameServerSessionRegion.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GameServerSessionRegion);
    }
    size += gameProperties_.CalculateSize(_repeated_gameProperties_codec);
    if (MaximumPlayerSessionCount != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(MaximumPlayerSessionCount);
    }
    if (GameServerSessionData.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GameServerSessionData);
    }
    if (IpAddress.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(IpAddress);
    }
    if (Port != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(Port);
    }
    if (MatchmakerData.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(MatchmakerData);
    }
    size += placedPlayerSessions_.CalculateSize(_repeated_placedPlayerSessions_codec);
    if (StartTime != 0UL) {
      // Adds 2 for the two-byte tag of field 16. For StartTime = 300, the varint body is 2 bytes,
      // so this adds 4.
      size += 2 + pb::CodedOutputStream.ComputeUInt64Size(StartTime);
    }
    if (EndTime != 0UL) {
      size += 2 + pb::CodedOutputStream.ComputeUInt64Size(EndTime);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(GseGameSession other) {
    // Merging null is a no-op rather than an error.
    if (other == null) {
      return;
    }
    // Scalars from other overwrite this instance's values only when they are non-default. If
    // this.Port is 80 and other.Port is 0, Port stays 80, so a merge can never clear a field.
    if (other.PlacementId.Length != 0) {
      PlacementId = other.PlacementId;
    }
    if (other.GameServerSessionQueueName.Length != 0) {
      GameServerSessionQueueName = other.GameServerSessionQueueName;
    }
    // Lists are appended, not replaced. Merging a message with itself doubles each list.
    playerLatencies_.Add(other.playerLatencies_);
    if (other.Status != PlacementStatus.NONE) {
      Status = other.Status;
    }
    if (other.DnsName.Length != 0) {
      DnsName = other.DnsName;
    }
    if (other.GameServerSessionId.Length != 0) {
      GameServerSessionId = other.GameServerSessionId;
    }
    if (other.GameServerSessionName.Length != 0) {
      GameServerSessionName = other.GameServerSessionName;
    }
    if (other.GameServerSessionRegion.Length != 0) {
      GameServerSessionRegion = other.GameServerSessionRegion;
    }
    gameProperties_.Add(other.gameProperties_);
    if (other.MaximumPlayerSessionCount != 0) {
      MaximumPlayerSessionCount = other.MaximumPlayerSessionCount;
    }
    if (other.GameServerSessionData.Length != 0) {
      GameServerSessionData = other.GameServerSessionData;
    }
    if (other.IpAddress.Length != 0) {
      IpAddress = other.IpAddress;
    }
    if (other.Port != 0) {
      Port = other.Port;
    }
    if (other.MatchmakerData.Length != 0) {
      MatchmakerData = other.MatchmakerData;
    }
    placedPlayerSessions_.Add(other.placedPlayerSessions_);
    if (other.StartTime != 0UL) {
      StartTime = other.StartTime;
    }
    if (other.EndTime != 0UL) {
      EndTime = other.EndTime;
    }
    // Combines both sets of unknown fields, and the result stays null when both are null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop. Repeated tags for one scalar
    // field leave the last value read in place.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed below, including an unexpected wire type for a known field number,
          // is stored in _unknownFields instead of being dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          PlacementId = input.ReadString();
          break;
        }
        case 18: {
          GameServerSessionQueueName = input.ReadString();
          break;
        }
        case 26: {
          // Reads one length-prefixed element per tag-26 occurrence and appends it, so list
          // entries spread across the input are gathered in the order they appear.
          playerLatencies_.AddEntriesFrom(input, _repeated_playerLatencies_codec);
          break;
        }
        case 32: {
          // The cast accepts numbers that are not declared members, keeping the raw value instead
          // of rejecting it.
          Status = (PlacementStatus) input.ReadEnum();
          break;
        }
        case 42: {
          DnsName = input.ReadString();
          break;
        }
        case 50: {
          GameServerSessionId = input.ReadString();
          break;
        }
        case 58: {
          GameServerSessionName = input.ReadString();
          break;
        }
        case 66: {
          GameServerSessionRegion = input.ReadString();
          break;
        }
        case 74: {
          gameProperties_.AddEntriesFrom(input, _repeated_gameProperties_codec);
          break;
        }
        case 80: {
          MaximumPlayerSessionCount = input.ReadUInt32();
          break;
        }
        case 90: {
          GameServerSessionData = input.ReadString();
          break;
        }
        case 98: {
          IpAddress = input.ReadString();
          break;
        }
        case 104: {
          Port = input.ReadUInt32();
          break;
        }
        case 114: {
          MatchmakerData = input.ReadString();
          break;
        }
        case 122: {
          placedPlayerSessions_.AddEntriesFrom(input, _repeated_placedPlayerSessions_codec);
          break;
        }
        // The tag arrives already decoded from its two-byte varint, so field 16 shows up here as
        // the single value 128, the same value WriteTo encoded.
        case 128: {
          StartTime = input.ReadUInt64();
          break;
        }
        // Tag 136 is (17 << 3) | 0, the varint form of field 17, written by WriteTo as the bytes
        // 136 and 1.
        case 136: {
          EndTime = input.ReadUInt64();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code
