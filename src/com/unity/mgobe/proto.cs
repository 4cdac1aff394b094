/*
 * Defines three protobuf message classes for the Google.Protobuf runtime. The first is a match
 * placement request carrying ids, a placement type, an opaque job body and a match code. The
 * second is a response that wraps one optional placement result. The third is that result, which
 * adds a status, a result body and an error code. Each class follows the same cycle:
 * MergeFrom(CodedInputStream) decodes tagged fields into private members, while CalculateSize and
 * WriteTo encode only the fields that differ from their defaults. Fields the class does not
 * recognise are kept in _unknownFields, so they survive a decode and re-encode round trip.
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
/// 放置请求
/// </summary>
public sealed class PlaceMatchReq : pb::IMessage<PlaceMatchReq> {
  /// <summary>
  /// A single shared parser whose factory creates an empty PlaceMatchReq; parsing fills that
  /// instance through MergeFrom(CodedInputStream).
  /// </summary>
  private static readonly pb::MessageParser<PlaceMatchReq> _parser = new pb::MessageParser<PlaceMatchReq>(() => new PlaceMatchReq());
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<PlaceMatchReq> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Looks up this message's descriptor by its position in the reflection descriptor's message
    // list, so the index has to stay in step with that list.
    get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[90]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  /// <summary>
  /// Stays null until a tag the switch does not handle is read, or until unknown fields are merged
  /// in from another instance; every method here checks for null before using it.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlaceMatchReq() {
  }

  /// <summary>
  /// The copy constructor assigns members directly; strings and ByteString are immutable, so the
  /// copy can share them, and unknown fields are cloned so that later merges into either instance
  /// stay separate.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlaceMatchReq(PlaceMatchReq other) : this() {
    seq_ = other.seq_;
    gameId_ = other.gameId_;
    matchId_ = other.matchId_;
    type_ = other.type_;
    jobBody_ = other.jobBody_;
    matchCode_ = other.matchCode_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlaceMatchReq Clone() {
    return new PlaceMatchReq(this);
  }

  /// <summary>Field number for the "seq" field.</summary>
  public const int SeqFieldNumber = 1;
  private string seq_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Seq {
    get { return seq_; }
    set {
      // Rejects null with an ArgumentNullException, so Seq is never null and the Length checks
      // used elsewhere cannot throw; to clear the field, assign an empty string.
      seq_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "gameId" field.</summary>
  public const int GameIdFieldNumber = 2;
  private string gameId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string GameId {
    get { return gameId_; }
    set {
      gameId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "matchId" field.</summary>
  public const int MatchIdFieldNumber = 3;
  private string matchId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string MatchId {
    get { return matchId_; }
    set {
      matchId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "type" field.</summary>
  public const int TypeFieldNumber = 4;
  /// <summary>
  /// InvalidMatchPlacementType acts as the "unset" value: WriteTo, CalculateSize, GetHashCode and
  /// MergeFrom all skip the field when Type holds it.
  /// </summary>
  private global::com.unity.mgobe.MatchPlacementType type_ = global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::com.unity.mgobe.MatchPlacementType Type {
    get { return type_; }
    set {
      type_ = value;
    }
  }

  /// <summary>Field number for the "jobBody" field.</summary>
  public const int JobBodyFieldNumber = 5;
  /// <summary>
  /// Holds raw bytes that this class never interprets; an empty ByteString means absent, and the
  /// field is then left out on the wire.
  /// </summary>
  private pb::ByteString jobBody_ = pb::ByteString.Empty;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pb::ByteString JobBody {
    get { return jobBody_; }
    set {
      jobBody_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "matchCode" field.</summary>
  public const int MatchCodeFieldNumber = 6;
  private string matchCode_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string MatchCode {
    get { return matchCode_; }
    set {
      matchCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // Casting with "as" turns any other type into null, and the typed overload returns false for
    // null.
    return Equals(other as PlaceMatchReq);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(PlaceMatchReq other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Seq != other.Seq) return false;
    if (GameId != other.GameId) return false;
    if (MatchId != other.MatchId) return false;
    if (Type != other.Type) return false;
    // ByteString overloads the equality operators, so this compares byte contents rather than
    // references.
    if (JobBody != other.JobBody) return false;
    if (MatchCode != other.MatchCode) return false;
    // The static object.Equals treats two null unknown-field sets as equal, and a null set as
    // unequal to a non-null one.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Only fields that differ from their defaults are XORed into the seed 1, so two instances that
    // Equals treats as equal always produce the same hash; for an empty message the result stays
    // 1.
    int hash = 1;
    if (Seq.Length != 0) hash ^= Seq.GetHashCode();
    if (GameId.Length != 0) hash ^= GameId.GetHashCode();
    if (MatchId.Length != 0) hash ^= MatchId.GetHashCode();
    if (Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) hash ^= Type.GetHashCode();
    if (JobBody.Length != 0) hash ^= JobBody.GetHashCode();
    if (MatchCode.Length != 0) hash ^= MatchCode.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Produces JSON text for logs and debugging; it is not the binary wire form.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Fields are written in ascending field-number order, and default values are left out
    // entirely, so an empty message encodes to zero bytes.
    if (Seq.Length != 0) {
      // Tag 10 is field 1 shifted left by three with wire type 2 (length-delimited), that is
      // 1*8+2; string fields 2, 3 and 6 give 18, 26 and 50 in the same way.
      output.WriteRawTag(10);
      output.WriteString(Seq);
    }
    if (GameId.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(GameId);
    }
    if (MatchId.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(MatchId);
    }
    if (Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) {
      // Tag 32 is field 4 with wire type 0 (varint), that is 4*8+0, and the enum is written as its
      // integer value.
      output.WriteRawTag(32);
      output.WriteEnum((int) Type);
    }
    if (JobBody.Length != 0) {
      // Tag 42 is field 5 with wire type 2, that is 5*8+2; WriteBytes writes a length prefix
      // followed by the raw bytes.
      output.WriteRawTag(42);
      output.WriteBytes(JobBody);
    }
    if (MatchCode.Length != 0) {
      output.WriteRawTag(50);
      output.WriteString(MatchCode);
    }
    // Unknown fields are appended after the known ones, so a message decoded from a newer sender
    // re-encodes with those fields still present.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // This must match what WriteTo emits byte for byte, because callers size their buffers from
    // it; every tag here fits in one byte, hence the leading 1.
    int size = 0;
    if (Seq.Length != 0) {
      // For Seq = "ab": 1 tag byte + 1 length byte + 2 UTF-8 bytes = 4.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Seq);
    }
    if (GameId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GameId);
    }
    if (MatchId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(MatchId);
    }
    if (Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
    }
    if (JobBody.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeBytesSize(JobBody);
    }
    if (MatchCode.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(MatchCode);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(PlaceMatchReq other) {
    // Merging from null is a no-op rather than an error.
    if (other == null) {
      return;
    }
    // Only non-default values overwrite, so a merge can never reset a field back to empty or to
    // its default; to do that, assign the property directly.
    if (other.Seq.Length != 0) {
      Seq = other.Seq;
    }
    if (other.GameId.Length != 0) {
      GameId = other.GameId;
    }
    if (other.MatchId.Length != 0) {
      MatchId = other.MatchId;
    }
    if (other.Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) {
      Type = other.Type;
    }
    if (other.JobBody.Length != 0) {
      JobBody = other.JobBody;
    }
    if (other.MatchCode.Length != 0) {
      MatchCode = other.MatchCode;
    }
    // Unknown fields from both instances are combined rather than replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop; a field number that repeats
    // simply overwrites the earlier value, so the last occurrence wins.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any tag not listed below, including a known field number sent with a different wire
          // type, is stored as an unknown field instead of failing the parse.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          Seq = input.ReadString();
          break;
        }
        case 18: {
          GameId = input.ReadString();
          break;
        }
        case 26: {
          MatchId = input.ReadString();
          break;
        }
        case 32: {
          // The cast keeps integers that have no named MatchPlacementType member as raw values, so
          // Type can hold a number outside the enum's declared names.
          Type = (global::com.unity.mgobe.MatchPlacementType) input.ReadEnum();
          break;
        }
        case 42: {
          JobBody = input.ReadBytes();
          break;
        }
        case 50: {
          MatchCode = input.ReadString();
          break;
        }
      }
    }
  }
}

/// <summary>
/// 放置响应
/// </summary>
public sealed class PlaceMatchRsp : pb::IMessage<PlaceMatchRsp> {
  /// <summary>
  /// A shared parser that builds an empty PlaceMatchRsp before merging the input into it.
  /// </summary>
  private static readonly pb::MessageParser<PlaceMatchRsp> _parser = new pb::MessageParser<PlaceMatchRsp>(() => new PlaceMatchRsp());
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<PlaceMatchRsp> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Uses the next position in the same descriptor list as the request.
    get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[91]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlaceMatchRsp() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlaceMatchRsp(PlaceMatchRsp other) : this() {
    // The nested result is cloned rather than shared, so changing the copy's result leaves the
    // source untouched; a null result stays null.
    matchPlacementResult_ = other.matchPlacementResult_ != null ? other.matchPlacementResult_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public PlaceMatchRsp Clone() {
    return new PlaceMatchRsp(this);
  }

  /// <summary>Field number for the "matchPlacementResult" field.</summary>
  public const int MatchPlacementResultFieldNumber = 1;
  /// <summary>
  /// The field has no null check, and null means absent: WriteTo and CalculateSize then emit
  /// nothing for field 1.
  /// </summary>
  private global::com.unity.mgobe.MatchPlacementResult matchPlacementResult_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::com.unity.mgobe.MatchPlacementResult MatchPlacementResult {
    get { return matchPlacementResult_; }
    set {
      matchPlacementResult_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as PlaceMatchRsp);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(PlaceMatchRsp other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // object.Equals handles null on either side and otherwise compares the nested results field by
    // field.
    if (!object.Equals(MatchPlacementResult, other.MatchPlacementResult)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // The hash reads the backing field for the null check, so an absent result adds nothing and an
    // empty response hashes to 1.
    if (matchPlacementResult_ != null) hash ^= MatchPlacementResult.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (matchPlacementResult_ != null) {
      output.WriteRawTag(10);
      // WriteMessage writes a varint length first and then the nested message's own encoding,
      // which is why tag 10 uses wire type 2.
      output.WriteMessage(MatchPlacementResult);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (matchPlacementResult_ != null) {
      // ComputeMessageSize covers both the nested message's size and its length prefix; the extra
      // 1 is the tag byte.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(MatchPlacementResult);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(PlaceMatchRsp other) {
    if (other == null) {
      return;
    }
    // When both sides hold a result, the nested result is merged field by field instead of being
    // replaced, following the non-default rule of MatchPlacementResult.MergeFrom.
    if (other.matchPlacementResult_ != null) {
      if (matchPlacementResult_ == null) {
        matchPlacementResult_ = new global::com.unity.mgobe.MatchPlacementResult();
      }
      // At this point matchPlacementResult_ is non-null, because the branch above creates an empty
      // instance when needed.
      MatchPlacementResult.MergeFrom(other.MatchPlacementResult);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // If field 1 appears more than once, each occurrence is merged into the same instance
          // rather than overwriting it.
          if (matchPlacementResult_ == null) {
            matchPlacementResult_ = new global::com.unity.mgobe.MatchPlacementResult();
          }
          // ReadMessage reads the length prefix and limits decoding to that many bytes while it
          // fills the existing instance.
          input.ReadMessage(matchPlacementResult_);
          break;
        }
      }
    }
  }
}

/// <summary>
/// 匹配放置结果结构
/// </summary>
public sealed class MatchPlacementResult : pb::IMessage<MatchPlacementResult> {
  /// <summary>
  /// A shared parser that creates an empty MatchPlacementResult for each parse.
  /// </summary>
  private static readonly pb::MessageParser<MatchPlacementResult> _parser = new pb::MessageParser<MatchPlacementResult>(() => new MatchPlacementResult());
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<MatchPlacementResult> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Uses the position after the response in the same descriptor list.
    get { return global::com.unity.mgobe.ProtoReflection.Descriptor.MessageTypes[92]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public MatchPlacementResult() {
  }

  /// <summary>
  /// Copies every scalar, string and ByteString member and clones the unknown fields; there is no
  /// nested message here, so no deeper cloning is needed.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public MatchPlacementResult(MatchPlacementResult other) : this() {
    seq_ = other.seq_;
    gameId_ = other.gameId_;
    matchId_ = other.matchId_;
    type_ = other.type_;
    status_ = other.status_;
    resultBody_ = other.resultBody_;
    errCode_ = other.errCode_;
    matchCode_ = other.matchCode_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public MatchPlacementResult Clone() {
    return new MatchPlacementResult(this);
  }

  /// <summary>Field number for the "seq" field.</summary>
  public const int SeqFieldNumber = 1;
  private string seq_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Seq {
    get { return seq_; }
    set {
      seq_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "gameId" field.</summary>
  public const int GameIdFieldNumber = 2;
  private string gameId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string GameId {
    get { return gameId_; }
    set {
      gameId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "matchId" field.</summary>
  public const int MatchIdFieldNumber = 3;
  private string matchId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string MatchId {
    get { return matchId_; }
    set {
      matchId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "type" field.</summary>
  public const int TypeFieldNumber = 4;
  private global::com.unity.mgobe.MatchPlacementType type_ = global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::com.unity.mgobe.MatchPlacementType Type {
    get { return type_; }
    set {
      type_ = value;
    }
  }

  /// <summary>Field number for the "status" field.</summary>
  public const int StatusFieldNumber = 5;
  /// <summary>
  /// MatchPlacementSucc is the default status: it is never written, and a decoded result without
  /// field 5 reports success.
  /// </summary>
  private global::com.unity.mgobe.PlacementStatus status_ = global::com.unity.mgobe.PlacementStatus.MatchPlacementSucc;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::com.unity.mgobe.PlacementStatus Status {
    get { return status_; }
    set {
      status_ = value;
    }
  }

  /// <summary>Field number for the "resultBody" field.</summary>
  public const int ResultBodyFieldNumber = 6;
  private pb::ByteString resultBody_ = pb::ByteString.Empty;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pb::ByteString ResultBody {
    get { return resultBody_; }
    set {
      resultBody_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "errCode" field.</summary>
  public const int ErrCodeFieldNumber = 7;
  /// <summary>
  /// Zero counts as unset: it is not written, hashed or merged, so a sender cannot tell an explicit
  /// 0 apart from an absent error code.
  /// </summary>
  private int errCode_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int ErrCode {
    get { return errCode_; }
    set {
      errCode_ = value;
    }
  }

  /// <summary>Field number for the "matchCode" field.</summary>
  public const int MatchCodeFieldNumber = 8;
  private string matchCode_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string MatchCode {
    get { return matchCode_; }
    set {
      matchCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as MatchPlacementResult);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(MatchPlacementResult other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Seq != other.Seq) return false;
    if (GameId != other.GameId) return false;
    if (MatchId != other.MatchId) return false;
    if (Type != other.Type) return false;
    if (Status != other.Status) return false;
    if (ResultBody != other.ResultBody) return false;
    if (ErrCode != other.ErrCode) return false;
    if (MatchCode != other.MatchCode) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (Seq.Length != 0) hash ^= Seq.GetHashCode();
    if (GameId.Length != 0) hash ^= GameId.GetHashCode();
    if (MatchId.Length != 0) hash ^= MatchId.GetHashCode();
    if (Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) hash ^= Type.GetHashCode();
    // Like the other enum fields, Status enters the hash only when it differs from its default,
    // which keeps the hash consistent with Equals.
    if (Status != global::com.unity.mgobe.PlacementStatus.MatchPlacementSucc) hash ^= Status.GetHashCode();
    if (ResultBody.Length != 0) hash ^= ResultBody.GetHashCode();
    if (ErrCode != 0) hash ^= ErrCode.GetHashCode();
    if (MatchCode.Length != 0) hash ^= MatchCode.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    if (Seq.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(Seq);
    }
    if (GameId.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(GameId);
    }
    if (MatchId.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(MatchId);
    }
    if (Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) {
      output.WriteRawTag(32);
      output.WriteEnum((int) Type);
    }
    if (Status != global::com.unity.mgobe.PlacementStatus.MatchPlacementSucc) {
      // Tag 40 is field 5 with varint wire type, that is 5*8+0; only non-success statuses reach
      // the stream.
      output.WriteRawTag(40);
      output.WriteEnum((int) Status);
    }
    if (ResultBody.Length != 0) {
      output.WriteRawTag(50);
      // ResultBody uses field 6 with wire type 2, giving 50, the same tag number that MatchCode
      // uses in the request message.
      output.WriteBytes(ResultBody);
    }
    if (ErrCode != 0) {
      // Tag 56 is field 7 with varint wire type, that is 7*8+0; a negative int32 is sign-extended
      // and takes ten bytes.
      output.WriteRawTag(56);
      output.WriteInt32(ErrCode);
    }
    if (MatchCode.Length != 0) {
      // Tag 66 is field 8 with wire type 2, that is 8*8+2.
      output.WriteRawTag(66);
      output.WriteString(MatchCode);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (Seq.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Seq);
    }
    if (GameId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GameId);
    }
    if (MatchId.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(MatchId);
    }
    if (Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
    }
    if (Status != global::com.unity.mgobe.PlacementStatus.MatchPlacementSucc) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Status);
    }
    if (ResultBody.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeBytesSize(ResultBody);
    }
    if (ErrCode != 0) {
      // ComputeInt32Size follows WriteInt32: for example, ErrCode 300 takes 2 varint bytes plus 1
      // tag byte, and any negative value takes 10 bytes plus 1.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ErrCode);
    }
    if (MatchCode.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(MatchCode);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(MatchPlacementResult other) {
    if (other == null) {
      return;
    }
    if (other.Seq.Length != 0) {
      Seq = other.Seq;
    }
    if (other.GameId.Length != 0) {
      GameId = other.GameId;
    }
    if (other.MatchId.Length != 0) {
      MatchId = other.MatchId;
    }
    if (other.Type != global::com.unity.mgobe.MatchPlacementType.InvalidMatchPlacementType) {
      Type = other.Type;
    }
    // A merge cannot move a failed status back to MatchPlacementSucc, because the success value
    // counts as default and is skipped.
    if (other.Status != global::com.unity.mgobe.PlacementStatus.MatchPlacementSucc) {
      Status = other.Status;
    }
    if (other.ResultBody.Length != 0) {
      ResultBody = other.ResultBody;
    }
    // A merge cannot clear an existing error code, because an incoming 0 is ignored.
    if (other.ErrCode != 0) {
      ErrCode = other.ErrCode;
    }
    if (other.MatchCode.Length != 0) {
      MatchCode = other.MatchCode;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          Seq = input.ReadString();
          break;
        }
        case 18: {
          GameId = input.ReadString();
          break;
        }
        case 26: {
          MatchId = input.ReadString();
          break;
        }
        case 32: {
          Type = (global::com.unity.mgobe.MatchPlacementType) input.ReadEnum();
          break;
        }
        case 40: {
          // As with Type, integers without a named PlacementStatus member are kept as raw enum
          // values.
          Status = (global::com.unity.mgobe.PlacementStatus) input.ReadEnum();
          break;
        }
        case 50: {
          ResultBody = input.ReadBytes();
          break;
        }
        case 56: {
          // ReadInt32 reads a varint and truncates it to 32 bits, which matches how WriteInt32
          // sign-extends negative values.
          ErrCode = input.ReadInt32();
          break;
        }
        case 66: {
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
