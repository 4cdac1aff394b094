/*
 * Defines five protobuf message classes: two carry a match placement result, and three cover
 * placement results and player matching requests and responses. Each class reads and writes the
 * protobuf binary wire format. A static MessageParser builds an empty instance, and
 * MergeFrom(CodedInputStream) fills it by reading tags until the input ends; tags it does not
 * recognise go into a per-instance UnknownFieldSet, so WriteTo can emit them again. WriteTo and
 * CalculateSize visit the same fields in the same order and skip any field left at its default
 * (empty string or bytes, zero enum, null submessage), so the computed size has to match the bytes
 * actually written. Equals and GetHashCode compare every declared field plus the unknown fields,
 * while Clone and MergeFrom(other) copy or combine two instances field by field.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace com.unity.mgobe {
  #region Messages
  /// <summary>
  /// Holds one MatchPlacementResult submessage as field 1; a null reference means the field is
  /// absent, which is not the same as holding an empty MatchPlacementResult.
  /// </summary>
  public sealed class UpdateMatchPlacementResultReq : pb::IMessage<UpdateMatchPlacementResultReq> {
    /// <summary>
    /// Collects any fields whose tags this class does not handle while parsing; it stays null until
    /// one appears, and every member below treats null as "no unknown fields".
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "match_placement_result" field.</summary>
    public const int MatchPlacementResultFieldNumber = 1;
    /// <summary>
    /// The factory gives the parser a fresh empty instance, which the parser then fills through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<UpdateMatchPlacementResultReq> _parser = new pb::MessageParser<UpdateMatchPlacementResultReq>(() => new UpdateMatchPlacementResultReq());
    public static pb::MessageParser<UpdateMatchPlacementResultReq> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      // Looks up this message's descriptor by position in the shared ProtoReflection descriptor
      // list, so the index must keep pointing at this type's entry in that list.
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[93]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public UpdateMatchPlacementResultReq() {
    }

    /// <summary>
    /// Deep-copies the submessage through Clone, so later edits to the copy's nested result do not
    /// reach the original.
    /// </summary>
    public UpdateMatchPlacementResultReq(UpdateMatchPlacementResultReq other) : this() {
      matchPlacementResult_ = other.matchPlacementResult_ != null ? other.matchPlacementResult_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public UpdateMatchPlacementResultReq Clone() {
      return new UpdateMatchPlacementResultReq(this);
    }

    private MatchPlacementResult matchPlacementResult_;
    public MatchPlacementResult MatchPlacementResult {
      get { return matchPlacementResult_; }
      set {
        matchPlacementResult_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as UpdateMatchPlacementResultReq);
    }

    public bool Equals(UpdateMatchPlacementResultReq other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals returns true when both sides are null, so two requests that both lack a
      // result compare equal, but a null result never equals an empty one.
      if (!object.Equals(MatchPlacementResult, other.MatchPlacementResult)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      // Starts from 1 and XORs in only the parts that are present, so a request with no result and
      // no unknown fields hashes to 1.
      int hash = 1;
      if (matchPlacementResult_ != null) hash ^= MatchPlacementResult.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (matchPlacementResult_ != null) {
        // Tag 10 is field number 1 shifted left three bits, combined with wire type 2
        // (length-delimited), which embedded messages use.
        output.WriteRawTag(10);
        output.WriteMessage(MatchPlacementResult);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (matchPlacementResult_ != null) {
        // One byte for the tag, plus ComputeMessageSize, which counts the length prefix as well as
        // the nested message's own bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MatchPlacementResult);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// A null argument is a no-op; an incoming result is merged into the existing one, created
    /// first if needed, rather than replacing it.
    /// </summary>
    public void MergeFrom(UpdateMatchPlacementResultReq other) {
      if (other == null) {
        return;
      }
      if (other.matchPlacementResult_ != null) {
        if (matchPlacementResult_ == null) {
          MatchPlacementResult = new global::com.unity.mgobe.MatchPlacementResult();
        }
        MatchPlacementResult.MergeFrom(other.MatchPlacementResult);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 once the input is exhausted, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Preserves the raw bytes of any unrecognised tag so they reappear in WriteTo and
            // CalculateSize.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // If field 1 occurs more than once in the stream, later occurrences merge into the
            // same instance instead of discarding the earlier data.
            if (matchPlacementResult_ == null) {
              MatchPlacementResult = new global::com.unity.mgobe.MatchPlacementResult();
            }
            input.ReadMessage(MatchPlacementResult);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Declares no fields of its own, so every tag read by MergeFrom goes into the unknown fields and
  /// is written back unchanged.
  /// </summary>
  public sealed class UpdateMatchPlacementResultRsp : pb::IMessage<UpdateMatchPlacementResultRsp> {
    private pb::UnknownFieldSet _unknownFields;

    private static readonly pb::MessageParser<UpdateMatchPlacementResultRsp> _parser = new pb::MessageParser<UpdateMatchPlacementResultRsp>(() => new UpdateMatchPlacementResultRsp());
    public static pb::MessageParser<UpdateMatchPlacementResultRsp> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[94]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public UpdateMatchPlacementResultRsp() {
    }

    public UpdateMatchPlacementResultRsp(UpdateMatchPlacementResultRsp other) : this() {
      // Only the unknown fields need copying, because the class has no other state.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public UpdateMatchPlacementResultRsp Clone() {
      return new UpdateMatchPlacementResultRsp(this);
    }

    public override bool Equals(object other) {
      return Equals(other as UpdateMatchPlacementResultRsp);
    }

    public bool Equals(UpdateMatchPlacementResultRsp other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // With no declared fields, two responses are equal exactly when their unknown field sets are
      // equal, and two with none at all always compare equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(UpdateMatchPlacementResultRsp other) {
      if (other == null) {
        return;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// The switch has only a default branch, so each field in the input is kept as an unknown
    /// field.
    /// </summary>
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
        }
      }
    }

  }

  /// <summary>
  /// Carries three scalar fields: a placement id string (field 1), a MatchPlacementType enum (field
  /// 2) and an opaque ResultBody byte string (field 3).
  /// </summary>
  public sealed class CmqPlacementResult : pb::IMessage<CmqPlacementResult> {
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "placement_id" field.</summary>
    public const int PlacementIdFieldNumber = 1;
    private static readonly pb::MessageParser<CmqPlacementResult> _parser = new pb::MessageParser<CmqPlacementResult>(() => new CmqPlacementResult());
    public static pb::MessageParser<CmqPlacementResult> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[95]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public CmqPlacementResult() {
    }

    public CmqPlacementResult(CmqPlacementResult other) : this() {
      // Strings and ByteString values are immutable, so sharing the references keeps the copy
      // independent of the original.
      placementId_ = other.placementId_;
      placementType_ = other.placementType_;
      resultBody_ = other.resultBody_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public CmqPlacementResult Clone() {
      return new CmqPlacementResult(this);
    }

    /// <summary>
    /// Defaults to the empty string; the setter throws on null, so the property never returns null,
    /// and the Length checks below rely on that.
    /// </summary>
    private string placementId_ = "";
    public string PlacementId {
      get { return placementId_; }
      set {
        placementId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "placement_type" field.</summary>
    public const int PlacementTypeFieldNumber = 2;
    /// <summary>
    /// Zero is the enum's default; a zero value is neither written, hashed nor merged, exactly like
    /// an absent field.
    /// </summary>
    private global::com.unity.mgobe.MatchPlacementType placementType_;
    public global::com.unity.mgobe.MatchPlacementType PlacementType {
      get { return placementType_; }
      set {
        placementType_ = value;
      }
    }

    /// <summary>Field number for the "result_body" field.</summary>
    public const int ResultBodyFieldNumber = 3;
    /// <summary>
    /// Defaults to ByteString.Empty, and the setter rejects null, so ResultBody.Length is always
    /// safe to read.
    /// </summary>
    private pb::ByteString resultBody_ = pb::ByteString.Empty;
    public pb::ByteString ResultBody {
      get { return resultBody_; }
      set {
        resultBody_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public override bool Equals(object other) {
      return Equals(other as CmqPlacementResult);
    }

    public bool Equals(CmqPlacementResult other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PlacementId != other.PlacementId) return false;
      if (PlacementType != other.PlacementType) return false;
      // ByteString's != operator compares contents, so two separately parsed bodies with identical
      // bytes count as equal.
      if (ResultBody != other.ResultBody) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      // Fields at their default are left out of the hash, keeping it consistent with Equals for
      // default-valued instances.
      if (PlacementId.Length != 0) hash ^= PlacementId.GetHashCode();
      if (PlacementType != 0) hash ^= PlacementType.GetHashCode();
      if (ResultBody.Length != 0) hash ^= ResultBody.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (PlacementId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(PlacementId);
      }
      if (PlacementType != 0) {
        // Tag 16 is field 2 with wire type 0 (varint), the encoding used for enums.
        output.WriteRawTag(16);
        output.WriteEnum((int) PlacementType);
      }
      if (ResultBody.Length != 0) {
        // Tag 26 is field 3 with wire type 2, the length-delimited encoding used for bytes.
        output.WriteRawTag(26);
        output.WriteBytes(ResultBody);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (PlacementId.Length != 0) {
        // For example, PlacementId "ab" adds 1 tag byte + 1 length byte + 2 data bytes = 4.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PlacementId);
      }
      if (PlacementType != 0) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) PlacementType);
      }
      if (ResultBody.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(ResultBody);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(CmqPlacementResult other) {
      if (other == null) {
        return;
      }
      // Only non-default values overwrite: merging an instance whose PlacementId is "" into one
      // holding "x" leaves "x" in place, so merging cannot clear a field.
      if (other.PlacementId.Length != 0) {
        PlacementId = other.PlacementId;
      }
      if (other.PlacementType != 0) {
        PlacementType = other.PlacementType;
      }
      if (other.ResultBody.Length != 0) {
        ResultBody = other.ResultBody;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            PlacementId = input.ReadString();
            break;
          }
          case 16: {
            // Writes the backing field directly through a cast; because a C# enum cast does no
            // range check, numbers outside the declared members are kept as-is and are written
            // back by WriteTo.
            placementType_ = (global::com.unity.mgobe.MatchPlacementType) input.ReadEnum();
            break;
          }
          case 26: {
            // Replaces any earlier body rather than appending, so if field 3 repeats in the input,
            // the last occurrence wins.
            ResultBody = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

  //
  //匹配相关接口Req/Rsp: MatchPlayers
  //
  public sealed class MatchPlayersReq : pb::IMessage<MatchPlayersReq> {
    /// <summary>
    /// Unknown fields here include anything sent under field number 1, since this request declares
    /// only fields 2 and 3.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "match_code" field.</summary>
    public const int MatchCodeFieldNumber = 2;
    private static readonly pb::MessageParser<MatchPlayersReq> _parser = new pb::MessageParser<MatchPlayersReq>(() => new MatchPlayersReq());
    public static pb::MessageParser<MatchPlayersReq> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[96]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public MatchPlayersReq() {
    }

    /// <summary>
    /// Only PlayerInfo is cloned; MatchCode is an immutable string, so sharing it cannot couple the
    /// two instances.
    /// </summary>
    public MatchPlayersReq(MatchPlayersReq other) : this() {
      matchCode_ = other.matchCode_;
      playerInfo_ = other.playerInfo_ != null ? other.playerInfo_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public MatchPlayersReq Clone() {
      return new MatchPlayersReq(this);
    }

    /// <summary>
    /// MatchCode is field 2 in this request, unlike MatchPlayersRsp where it is field 1, so the two
    /// messages do not share a wire layout.
    /// </summary>
    private string matchCode_ = "";
    public string MatchCode {
      get { return matchCode_; }
      set {
        matchCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "player_info" field.</summary>
    public const int PlayerInfoFieldNumber = 3;
    /// <summary>
    /// Null means no player info was supplied, and then nothing is written for field 3.
    /// </summary>
    private global::com.unity.mgobe.MatchPlayerInfo playerInfo_;
    public global::com.unity.mgobe.MatchPlayerInfo PlayerInfo {
      get { return playerInfo_; }
      set {
        playerInfo_ = value;
      }
    }

    public override bool Equals(object other) {
      return Equals(other as MatchPlayersReq);
    }

    public bool Equals(MatchPlayersReq other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MatchCode != other.MatchCode) return false;
      if (!object.Equals(PlayerInfo, other.PlayerInfo)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (MatchCode.Length != 0) hash ^= MatchCode.GetHashCode();
      if (playerInfo_ != null) hash ^= PlayerInfo.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (MatchCode.Length != 0) {
        // Tag 18 is field 2 shifted left three bits, combined with wire type 2 for a
        // length-delimited string.
        output.WriteRawTag(18);
        output.WriteString(MatchCode);
      }
      if (playerInfo_ != null) {
        // Tag 26 is field 3 with wire type 2, because the player info is an embedded message.
        output.WriteRawTag(26);
        output.WriteMessage(PlayerInfo);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (MatchCode.Length != 0) {
        // For example, MatchCode "abc" adds 1 + 1 + 3 = 5 bytes: one tag byte, one length byte and
        // three UTF-8 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MatchCode);
      }
      if (playerInfo_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(PlayerInfo);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(MatchPlayersReq other) {
      if (other == null) {
        return;
      }
      if (other.MatchCode.Length != 0) {
        MatchCode = other.MatchCode;
      }
      // Incoming player info is merged field by field into the existing one, creating an empty
      // MatchPlayerInfo first if none exists.
      if (other.playerInfo_ != null) {
        if (playerInfo_ == null) {
          PlayerInfo = new global::com.unity.mgobe.MatchPlayerInfo();
        }
        PlayerInfo.MergeFrom(other.PlayerInfo);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 18: {
            MatchCode = input.ReadString();
            break;
          }
          case 26: {
            // Creating the instance only when it is null lets a repeated field 3 in the stream
            // accumulate into one MatchPlayerInfo.
            if (playerInfo_ == null) {
              PlayerInfo = new global::com.unity.mgobe.MatchPlayerInfo();
            }
            input.ReadMessage(PlayerInfo);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Returns only a match code, stored at field 1 with tag 10, alongside any unknown fields.
  /// </summary>
  public sealed class MatchPlayersRsp : pb::IMessage<MatchPlayersRsp> {
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "match_code" field.</summary>
    public const int MatchCodeFieldNumber = 1;
    private static readonly pb::MessageParser<MatchPlayersRsp> _parser = new pb::MessageParser<MatchPlayersRsp>(() => new MatchPlayersRsp());
    public static pb::MessageParser<MatchPlayersRsp> Parser { get { return _parser; } }

    public static pbr::MessageDescriptor Descriptor {
      get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[97]; }
    }

    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    public MatchPlayersRsp() {
    }

    public MatchPlayersRsp(MatchPlayersRsp other) : this() {
      // Copies the string reference and clones the unknown fields, giving an independent response.
      matchCode_ = other.matchCode_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    public MatchPlayersRsp Clone() {
      return new MatchPlayersRsp(this);
    }

    private string matchCode_ = "";
    public string MatchCode {
      get { return matchCode_; }
      set {
        matchCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public override bool Equals(object other) {
      return Equals(other as MatchPlayersRsp);
    }

    public bool Equals(MatchPlayersRsp other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MatchCode != other.MatchCode) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    public override int GetHashCode() {
      int hash = 1;
      if (MatchCode.Length != 0) hash ^= MatchCode.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    public void WriteTo(pb::CodedOutputStream output) {
      if (MatchCode.Length != 0) {
        // Tag 10 is field 1 with wire type 2; an empty MatchCode writes nothing, so an empty
        // response serialises to zero bytes.
        output.WriteRawTag(10);
        output.WriteString(MatchCode);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    public int CalculateSize() {
      int size = 0;
      if (MatchCode.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(MatchCode);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    public void MergeFrom(MatchPlayersRsp other) {
      if (other == null) {
        return;
      }
      // An empty incoming MatchCode leaves the current value unchanged, matching the
      // default-skipping rule in WriteTo.
      if (other.MatchCode.Length != 0) {
        MatchCode = other.MatchCode;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // A later occurrence of field 1 in the input replaces the earlier value; the setter's
            // null check always passes, because ReadString returns a string.
            MatchCode = input.ReadString();
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
