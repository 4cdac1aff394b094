/*
 * Defines three protocol buffer message classes and a static holder for game credentials. The
 * first message carries a nested GroupInfo, a changed player's id and a NetworkState; the second
 * carries the same first two fields with a 64-bit custom status; the third carries a group id, a
 * sender's player id and a message string. Each class keeps its fields private and exposes them
 * through properties, and it implements the Google.Protobuf IMessage contract. WriteTo and
 * CalculateSize cover only fields that differ from their default, MergeFrom(CodedInputStream)
 * decodes by tag, and Clone, MergeFrom(other), Equals and GetHashCode work on the same field set.
 * Tags this class does not recognise are kept in an unknown-field set and written back out, so a
 * parse followed by re-serialization keeps them. GameInfo keeps the open id, game id and secret
 * key in static properties that Assign fills from a GameInfoPara.
 */
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;
namespace com.unity.mgobe {
  #region Messages

  /// <summary>
  /// Message with three fields: a nested GroupInfo (field 1), the changed player's id (field 2) and
  /// a NetworkState enum (field 3). A null groupInfo_ means the field is absent, so it is neither
  /// written nor hashed.
  /// </summary>
  public sealed class ChangeGroupPlayerNetworkStateBst : pb::IMessage<ChangeGroupPlayerNetworkStateBst> {
    /// <summary>
    /// Stays null until input contains a tag with no case below. WriteTo appends it after the known
    /// fields, so such data survives a round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Field numbers must stay in step with the tags hard-coded below, where tag = field number
    /// &lt;&lt; 3 | wire type. Field 1 as a length-delimited value (type 2) gives 8 | 2 = 10, and
    /// field 2 gives 16 | 2 = 18.
    /// </summary>
    public const int GroupInfoFieldNumber = 1;
    private global::com.unity.mgobe.GroupInfo groupInfo_;

    public const int ChangePlayerIdFieldNumber = 2;
    private string changePlayerId_ = "";

    public const int NetworkStateFieldNumber = 3;
    /// <summary>
    /// Starts at enum value 0, the proto3 default. A zero state counts as unset and is never
    /// written.
    /// </summary>
    private global::com.unity.mgobe.NetworkState networkState_ = (global::com.unity.mgobe.NetworkState) 0;

    [DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ChangeGroupPlayerNetworkStateBst> Parser { get { return _parser; } }
    /// <summary>
    /// One parser is shared by all callers, and the factory lambda gives each parse a new instance,
    /// so parsed messages share no state.
    /// </summary>
    private static readonly pb::MessageParser<ChangeGroupPlayerNetworkStateBst> _parser = new pb::MessageParser<ChangeGroupPlayerNetworkStateBst>(() => new ChangeGroupPlayerNetworkStateBst());

    [DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index into the message list of the shared file descriptor. It must match this type's
      // position there, or reflection and JSON formatting would use another message's schema.
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[171]; }
    }

    [DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCodeAttribute]
    public ChangeGroupPlayerNetworkStateBst() {
    }

    [DebuggerNonUserCodeAttribute]
    public ChangeGroupPlayerNetworkStateBst(ChangeGroupPlayerNetworkStateBst other) : this() {
      // Deep-copies the nested GroupInfo so that edits to the clone don't reach the source.
      // Strings and the enum are immutable and can be shared as they are.
      groupInfo_ = other.groupInfo_ != null ? other.groupInfo_.Clone() : null;
      changePlayerId_ = other.changePlayerId_;
      networkState_ = other.networkState_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public ChangeGroupPlayerNetworkStateBst Clone() {
      return new ChangeGroupPlayerNetworkStateBst(this);
    }

    [DebuggerNonUserCodeAttribute]
    public global::com.unity.mgobe.GroupInfo GroupInfo {
      get { return groupInfo_; }
      set {
        groupInfo_ = value;
      }
    }

    [DebuggerNonUserCodeAttribute]
    public string ChangePlayerId {
      get { return changePlayerId_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, so changePlayerId_ is never null and
        // the Length checks elsewhere are safe to call. Assign an empty string to clear the field.
        changePlayerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [DebuggerNonUserCodeAttribute]
    public global::com.unity.mgobe.NetworkState NetworkState {
      get { return networkState_; }
      set {
        networkState_ = value;
      }
    }

    [DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ChangeGroupPlayerNetworkStateBst);
    }

    [DebuggerNonUserCodeAttribute]
    public bool Equals(ChangeGroupPlayerNetworkStateBst other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals handles the case where one or both GroupInfo values are null before it calls
      // GroupInfo's own Equals.
      if (!object.Equals(GroupInfo, other.GroupInfo)) return false;
      if (ChangePlayerId != other.ChangePlayerId) return false;
      if (NetworkState != other.NetworkState) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // XORs the hashes of non-default fields onto a seed of 1. Default fields are skipped in the
      // same way that WriteTo omits them.
      int hash = 1;
      if (groupInfo_ != null) hash ^= GroupInfo.GetHashCode();
      if (ChangePlayerId.Length != 0) hash ^= ChangePlayerId.GetHashCode();
      if (NetworkState != 0) hash ^= NetworkState.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Proto3 omits default values here: a null message, an empty string and enum 0. Fields are
      // written in field-number order.
      if (groupInfo_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(GroupInfo);
      }
      if (ChangePlayerId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ChangePlayerId);
      }
      if (NetworkState != 0) {
        // 24 = field 3 << 3 | wire type 0 (varint), and the enum is written as its integer value.
        output.WriteRawTag(24);
        output.WriteEnum((int) NetworkState);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (groupInfo_ != null) {
        // Every field number here is at most 15, so its tag fits in one byte, which is the 1 +.
        // The compute call adds the length prefix and the body, so a 4-byte GroupInfo costs 1 + 1
        // + 4 = 6 bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupInfo);
      }
      if (ChangePlayerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ChangePlayerId);
      }
      if (NetworkState != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) NetworkState);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCodeAttribute]
    public void MergeFrom(ChangeGroupPlayerNetworkStateBst other) {
      // A null source does nothing and does not throw.
      if (other == null) {
        return;
      }
      if (other.groupInfo_ != null) {
        // Merges into the existing GroupInfo field by field instead of replacing it, and creates
        // one only when this side has none.
        if (groupInfo_ == null) {
          GroupInfo = new global::com.unity.mgobe.GroupInfo();
        }
        GroupInfo.MergeFrom(other.GroupInfo);
      }
      // A source value overwrites only when it is not the default, so a merge cannot reset a field
      // to empty or zero.
      if (other.ChangePlayerId.Length != 0) {
        ChangePlayerId = other.ChangePlayerId;
      }
      if (other.NetworkState != 0) {
        NetworkState = other.NetworkState;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, or at the end of the enclosing message when
      // nested, and that ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag without a case goes to the unknown-field set and is not rejected. This
            // includes a known field number that arrives with a different wire type, because its
            // tag value differs.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (groupInfo_ == null) {
              GroupInfo = new global::com.unity.mgobe.GroupInfo();
            }
            // ReadMessage merges into the existing instance, so several occurrences of field 1 in
            // the input are combined rather than replaced.
            input.ReadMessage(GroupInfo);
            break;
          }
          case 18: {
            ChangePlayerId = input.ReadString();
            break;
          }
          case 24: {
            // Sets the backing field directly. The integer is cast to the enum without a check
            // that it names a defined member.
            networkState_ = (global::com.unity.mgobe.NetworkState) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Same layout as the network-state message, except that field 3 is an unsigned 64-bit custom
  /// status written as a varint under tag 24.
  /// </summary>
  public sealed class ChangeCustomGroupPlayerStatusBst : pb::IMessage<ChangeCustomGroupPlayerStatusBst> {
    private pb::UnknownFieldSet _unknownFields;

    public const int GroupInfoFieldNumber = 1;
    private global::com.unity.mgobe.GroupInfo groupInfo_;

    public const int ChangePlayerIdFieldNumber = 2;
    private string changePlayerId_ = "";

    public const int CustomGroupPlayerStatusFieldNumber = 3;
    private ulong customGroupPlayerStatus_;

    [DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ChangeCustomGroupPlayerStatusBst> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<ChangeCustomGroupPlayerStatusBst> _parser = new pb::MessageParser<ChangeCustomGroupPlayerStatusBst>(() => new ChangeCustomGroupPlayerStatusBst());

    [DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[172]; }
    }

    [DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCodeAttribute]
    public ChangeCustomGroupPlayerStatusBst() {
    }

    [DebuggerNonUserCodeAttribute]
    public ChangeCustomGroupPlayerStatusBst(ChangeCustomGroupPlayerStatusBst other) : this() {
      // Only GroupInfo needs a deep copy. The string and the ulong are copied by value.
      groupInfo_ = other.groupInfo_ != null ? other.groupInfo_.Clone() : null;
      changePlayerId_ = other.changePlayerId_;
      customGroupPlayerStatus_ = other.customGroupPlayerStatus_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public ChangeCustomGroupPlayerStatusBst Clone() {
      return new ChangeCustomGroupPlayerStatusBst(this);
    }

    [DebuggerNonUserCodeAttribute]
    public global::com.unity.mgobe.GroupInfo GroupInfo {
      get { return groupInfo_; }
      set {
        groupInfo_ = value;
      }
    }

    [DebuggerNonUserCodeAttribute]
    public string ChangePlayerId {
      get { return changePlayerId_; }
      set {
        changePlayerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [DebuggerNonUserCodeAttribute]
    public ulong CustomGroupPlayerStatus {
      get { return customGroupPlayerStatus_; }
      set {
        customGroupPlayerStatus_ = value;
      }
    }

    [DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ChangeCustomGroupPlayerStatusBst);
    }

    [DebuggerNonUserCodeAttribute]
    public bool Equals(ChangeCustomGroupPlayerStatusBst other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(GroupInfo, other.GroupInfo)) return false;
      if (ChangePlayerId != other.ChangePlayerId) return false;
      if (CustomGroupPlayerStatus != other.CustomGroupPlayerStatus) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (groupInfo_ != null) hash ^= GroupInfo.GetHashCode();
      if (ChangePlayerId.Length != 0) hash ^= ChangePlayerId.GetHashCode();
      // 0UL is the unset value. A status of 0 is neither hashed nor written, so after parsing it
      // looks the same as an absent field.
      if (CustomGroupPlayerStatus != 0UL) hash ^= CustomGroupPlayerStatus.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (groupInfo_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(GroupInfo);
      }
      if (ChangePlayerId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ChangePlayerId);
      }
      if (CustomGroupPlayerStatus != 0UL) {
        output.WriteRawTag(24);
        // Varint encoding makes the cost grow with the value: 1 byte up to 127, and 10 bytes once
        // the top bit is set.
        output.WriteUInt64(CustomGroupPlayerStatus);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (groupInfo_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupInfo);
      }
      if (ChangePlayerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ChangePlayerId);
      }
      if (CustomGroupPlayerStatus != 0UL) {
        // For a status of 300, ComputeUInt64Size gives 2, so the field costs 1 + 2 = 3 bytes.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(CustomGroupPlayerStatus);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCodeAttribute]
    public void MergeFrom(ChangeCustomGroupPlayerStatusBst other) {
      if (other == null) {
        return;
      }
      if (other.groupInfo_ != null) {
        if (groupInfo_ == null) {
          GroupInfo = new global::com.unity.mgobe.GroupInfo();
        }
        GroupInfo.MergeFrom(other.GroupInfo);
      }
      if (other.ChangePlayerId.Length != 0) {
        ChangePlayerId = other.ChangePlayerId;
      }
      // A zero status in the source leaves this side's status unchanged.
      if (other.CustomGroupPlayerStatus != 0UL) {
        CustomGroupPlayerStatus = other.CustomGroupPlayerStatus;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (groupInfo_ == null) {
              GroupInfo = new global::com.unity.mgobe.GroupInfo();
            }
            input.ReadMessage(GroupInfo);
            break;
          }
          case 18: {
            ChangePlayerId = input.ReadString();
            break;
          }
          case 24: {
            // Goes through the setter, so a later occurrence of field 3 in the input replaces an
            // earlier one.
            CustomGroupPlayerStatus = input.ReadUInt64();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Carries three strings, all length-delimited: group id (tag 10), sender's player id (tag 18)
  /// and the message text (tag 26 = 3 &lt;&lt; 3 | 2).
  /// </summary>
  public sealed class RecvFromGroupClientBst : pb::IMessage<RecvFromGroupClientBst> {
    private pb::UnknownFieldSet _unknownFields;

    public const int GroupIdFieldNumber = 1;
    private string groupId_ = "";

    public const int SendPlayerIdFieldNumber = 2;
    private string sendPlayerId_ = "";

    public const int MsgFieldNumber = 3;
    private string msg_ = "";

    [DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<RecvFromGroupClientBst> Parser { get { return _parser; } }
    private static readonly pb::MessageParser<RecvFromGroupClientBst> _parser = new pb::MessageParser<RecvFromGroupClientBst>(() => new RecvFromGroupClientBst());

    [DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[173]; }
    }

    [DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [DebuggerNonUserCodeAttribute]
    public RecvFromGroupClientBst() {
    }

    [DebuggerNonUserCodeAttribute]
    public RecvFromGroupClientBst(RecvFromGroupClientBst other) : this() {
      // Every field is an immutable string, so copying the references gives a complete copy.
      groupId_ = other.groupId_;
      sendPlayerId_ = other.sendPlayerId_;
      msg_ = other.msg_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public RecvFromGroupClientBst Clone() {
      return new RecvFromGroupClientBst(this);
    }

    [DebuggerNonUserCodeAttribute]
    public string GroupId {
      get { return groupId_; }
      set {
        // Rejects null like the other string setters, which keeps the Length checks in hashing,
        // writing and merging safe.
        groupId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [DebuggerNonUserCodeAttribute]
    public string SendPlayerId {
      get { return sendPlayerId_; }
      set {
        sendPlayerId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [DebuggerNonUserCodeAttribute]
    public string Msg {
      get { return msg_; }
      set {
        msg_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as RecvFromGroupClientBst);
    }

    [DebuggerNonUserCodeAttribute]
    public bool Equals(RecvFromGroupClientBst other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The string != operator compares ordinally by value, so ids that differ only in case are
      // unequal.
      if (GroupId != other.GroupId) return false;
      if (SendPlayerId != other.SendPlayerId) return false;
      if (Msg != other.Msg) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (GroupId.Length != 0) hash ^= GroupId.GetHashCode();
      if (SendPlayerId.Length != 0) hash ^= SendPlayerId.GetHashCode();
      if (Msg.Length != 0) hash ^= Msg.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Empty strings are omitted. A message whose three strings are empty and which has no
      // unknown fields serializes to zero bytes.
      if (GroupId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(GroupId);
      }
      if (SendPlayerId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SendPlayerId);
      }
      if (Msg.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Msg);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (GroupId.Length != 0) {
        // ComputeStringSize counts the UTF-8 byte length plus its varint length prefix, so a
        // GroupId of "g1" costs 1 + 1 + 2 = 4 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(GroupId);
      }
      if (SendPlayerId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SendPlayerId);
      }
      if (Msg.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Msg);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCodeAttribute]
    public void MergeFrom(RecvFromGroupClientBst other) {
      if (other == null) {
        return;
      }
      if (other.GroupId.Length != 0) {
        GroupId = other.GroupId;
      }
      if (other.SendPlayerId.Length != 0) {
        SendPlayerId = other.SendPlayerId;
      }
      // An empty Msg in the source keeps this side's Msg, so merging cannot clear the text.
      if (other.Msg.Length != 0) {
        Msg = other.Msg;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            GroupId = input.ReadString();
            break;
          }
          case 18: {
            SendPlayerId = input.ReadString();
            break;
          }
          case 26: {
            // A later Msg in the input replaces an earlier one.
            Msg = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Keeps credentials in static properties shared across the process, along with a per-instance
  /// device id and a static signature callback.
  /// </summary>
  public class GameInfo {
    /// <summary>
    /// Copies the three values into the statics and overwrites any earlier call. A null gameInfo
    /// throws NullReferenceException before any property changes.
    /// </summary>
    public static void Assign(GameInfoPara gameInfo) {
      OpenId = gameInfo.OpenId;
      GameId = gameInfo.GameId;
      SecretKey = gameInfo.SecretKey;
    }

    /// <summary>
    /// Unlike the message setters, these auto-properties do no null check, so Assign can store
    /// null.
    /// </summary>
    public static string SecretKey { get; set; } = "";

    public static string OpenId { get; set; } = "";

    public static string GameId { get; set; } = "";

    // device_id
    public string DeviceId { get; set; } = "";

    // 创建 Signature
    public static System.Action<Signature> CreateSignature { get; set; } = null;
  }

  #endregion

}
