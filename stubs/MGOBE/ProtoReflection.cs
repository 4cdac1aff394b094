// Stand-in for the MGOBE SDK's generated protobuf file class (com.unity.mgobe.ProtoReflection):
// the file descriptor that the SDK's message classes in src/com/unity/mgobe index into.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using FieldType = Google.Protobuf.Reflection.FieldDescriptorProto.Types.Type;
using FieldLabel = Google.Protobuf.Reflection.FieldDescriptorProto.Types.Label;

namespace com.unity.mgobe
{
    /// <summary>
    /// The SDK's protobuf file descriptor, built in code. <c>Descriptor.MessageTypes[i]</c> is the
    /// message the SDK's classes name by index (89..97, 171..173); the messages that keep only unknown
    /// fields (GroupInfo, ...) follow at 174..178; every other index below 174 is a message whose
    /// schema is not known here and stays an empty placeholder.
    /// </summary>
    public static class ProtoReflection
    {
        private static readonly Lazy<FileDescriptor> descriptor = new(Build);

        public static FileDescriptor Descriptor => descriptor.Value;

        private const string Package = "com.unity.mgobe";

        /// <summary>Enums used as field types, in the file's enum order.</summary>
        private static readonly Type[] Enums = { typeof(PlacementStatus), typeof(MatchPlacementType), typeof(NetworkState) };

        /// <summary>
        /// Known messages by index. A field is "Name number type": type is a scalar (string, bytes,
        /// int32, uint32, uint64), an enum or a message name, with "[]" for a repeated field. The
        /// property name is the field name in PascalCase.
        /// </summary>
        private static Dictionary<int, (Type type, MessageParser parser, string[] fields)> Known() => new()
        {
            [89] = (typeof(GseGameSession), GseGameSession.Parser, new[]
            {
                "PlacementId 1 string", "GameServerSessionQueueName 2 string", "PlayerLatencies 3 GsePlayerLatency[]",
                "Status 4 PlacementStatus", "DnsName 5 string", "GameServerSessionId 6 string",
                "GameServerSessionName 7 string", "GameServerSessionRegion 8 string", "GameProperties 9 GseGameProperty[]",
                "MaximumPlayerSessionCount 10 uint32", "GameServerSessionData 11 string", "IpAddress 12 string",
                "Port 13 uint32", "MatchmakerData 14 string", "PlacedPlayerSessions 15 GsePlacedPlayerSession[]",
                "StartTime 16 uint64", "EndTime 17 uint64",
            }),
            [90] = (typeof(PlaceMatchReq), PlaceMatchReq.Parser, new[]
            {
                "seq 1 string", "gameId 2 string", "matchId 3 string", "type 4 MatchPlacementType", "jobBody 5 bytes",
                "matchCode 6 string",
            }),
            [91] = (typeof(PlaceMatchRsp), PlaceMatchRsp.Parser, new[] { "matchPlacementResult 1 MatchPlacementResult" }),
            [92] = (typeof(MatchPlacementResult), MatchPlacementResult.Parser, new[]
            {
                "seq 1 string", "gameId 2 string", "matchId 3 string", "type 4 MatchPlacementType",
                "status 5 PlacementStatus", "resultBody 6 bytes", "errCode 7 int32", "matchCode 8 string",
            }),
            [93] = (typeof(UpdateMatchPlacementResultReq), UpdateMatchPlacementResultReq.Parser,
                new[] { "match_placement_result 1 MatchPlacementResult" }),
            [94] = (typeof(UpdateMatchPlacementResultRsp), UpdateMatchPlacementResultRsp.Parser, new string[0]),
            [95] = (typeof(CmqPlacementResult), CmqPlacementResult.Parser, new[]
            {
                "placement_id 1 string", "placement_type 2 MatchPlacementType", "result_body 3 bytes",
            }),
            [96] = (typeof(MatchPlayersReq), MatchPlayersReq.Parser, new[] { "match_code 2 string", "player_info 3 MatchPlayerInfo" }),
            [97] = (typeof(MatchPlayersRsp), MatchPlayersRsp.Parser, new[] { "match_code 1 string" }),
            [171] = (typeof(ChangeGroupPlayerNetworkStateBst), ChangeGroupPlayerNetworkStateBst.Parser, new[]
            {
                "group_info 1 GroupInfo", "change_player_id 2 string", "network_state 3 NetworkState",
            }),
            [172] = (typeof(ChangeCustomGroupPlayerStatusBst), ChangeCustomGroupPlayerStatusBst.Parser, new[]
            {
                "group_info 1 GroupInfo", "change_player_id 2 string", "custom_group_player_status 3 uint64",
            }),
            [173] = (typeof(RecvFromGroupClientBst), RecvFromGroupClientBst.Parser, new[]
            {
                "group_id 1 string", "send_player_id 2 string", "msg 3 string",
            }),
            [174] = (typeof(GroupInfo), GroupInfo.Parser, new string[0]),
            [175] = (typeof(MatchPlayerInfo), MatchPlayerInfo.Parser, new string[0]),
            [176] = (typeof(GsePlayerLatency), GsePlayerLatency.Parser, new string[0]),
            [177] = (typeof(GseGameProperty), GseGameProperty.Parser, new string[0]),
            [178] = (typeof(GsePlacedPlayerSession), GsePlacedPlayerSession.Parser, new string[0]),
        };

        private static readonly Dictionary<string, FieldType> Scalars = new()
        {
            ["string"] = FieldType.String, ["bytes"] = FieldType.Bytes, ["int32"] = FieldType.Int32,
            ["uint32"] = FieldType.Uint32, ["uint64"] = FieldType.Uint64,
        };

        private static FileDescriptor Build()
        {
            var known = Known();
            var file = new FileDescriptorProto { Name = "mgobe/proto.proto", Package = Package, Syntax = "proto3" };
            foreach (var e in Enums)
            {
                var proto = new EnumDescriptorProto { Name = e.Name, Options = new EnumOptions { AllowAlias = true } };
                foreach (var field in e.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                {
                    proto.Value.Add(new EnumValueDescriptorProto { Name = field.Name, Number = Convert.ToInt32(field.GetValue(null)) });
                }
                file.EnumType.Add(proto);
            }

            var enumNames = new HashSet<string>(Enums.Select(e => e.Name));
            int count = known.Keys.Max() + 1;
            var infos = new GeneratedClrTypeInfo[count];
            for (int i = 0; i < count; i++)
            {
                // Each such index gets an empty message with no CLR type, parser or property
                // names, so nothing can be parsed or built through its descriptor;
                // protoc-generated C# code instead gives each message in a file its own generated
                // class, parser and property names.
                if (!known.TryGetValue(i, out var m))
                {
                    // Unknown schema: an empty message with a name of its own, and no CLR type.
                    file.MessageType.Add(new DescriptorProto { Name = "Placeholder" + i });
                    infos[i] = new GeneratedClrTypeInfo(null, null, null, null, null, null);
                    continue;
                }

                var message = new DescriptorProto { Name = m.type.Name };
                var properties = new string[m.fields.Length];
                for (int f = 0; f < m.fields.Length; f++)
                {
                    var parts = m.fields[f].Split(' ');
                    string typeName = parts[2];
                    bool repeated = typeName.EndsWith("[]");
                    typeName = typeName.TrimEnd('[', ']');
                    var field = new FieldDescriptorProto
                    {
                        Name = parts[0],
                        Number = int.Parse(parts[1]),
                        Label = repeated ? FieldLabel.Repeated : FieldLabel.Optional,
                    };
                    if (Scalars.TryGetValue(typeName, out var scalar))
                    {
                        field.Type = scalar;
                    }
                    else
                    {
                        field.Type = enumNames.Contains(typeName) ? FieldType.Enum : FieldType.Message;
                        field.TypeName = "." + Package + "." + typeName;
                    }
                    message.Field.Add(field);
                    properties[f] = string.Concat(parts[0].Split('_').Select(s => char.ToUpperInvariant(s[0]) + s.Substring(1)));
                }
                file.MessageType.Add(message);
                infos[i] = new GeneratedClrTypeInfo(m.type, m.parser, properties, null, null, null);
            }

            return FileDescriptor.FromGeneratedCode(file.ToByteArray(), new FileDescriptor[0],
                new GeneratedClrTypeInfo(Enums, null, infos));
        }
    }
}
