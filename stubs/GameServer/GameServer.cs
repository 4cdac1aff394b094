// Stand-in for the game's own server (not in the project): a plain one behind the MGOBE room server.
// It answers GCS with the room's current state and GRPS with the kept PT drawings, acknowledges
// every other command, records all of them, and lets a host push a state to a room.
using System;
using System.Collections.Generic;
using System.Linq;
using com.unity.mgobe;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The plain game server. Commands arrive from <see cref="MgobeServer"/> as the JSON of the object
/// the game sent (field <c>cmd</c>); answers go back as RecvFromGameSvrBst text (GameStateJson).
/// </summary>
public static class GameServer
{
    /// <summary>One command as received.</summary>
    public sealed record Command(string RoomId, string PlayerId, string Cmd, string Json);

    private sealed class Drawing
    {
        public int Round;
        public bool Final;
        public readonly List<string> Segments = new();
    }

    // Never held while calling into MgobeServer (which calls in here under its own lock).
    private static readonly object gate = new();
    private static readonly List<Command> commands = new();
    private static readonly Dictionary<string, string> states = new();
    private static readonly Dictionary<(string room, string player), Drawing> drawings = new();

    /// <summary>Every command received, in order.</summary>
    public static IReadOnlyList<Command> Commands
    {
        get
        {
            lock (gate)
            {
                return commands.ToList();
            }
        }
    }

    /// <summary>Forgets commands, states and drawings (also done by <see cref="MgobeServer.Reset"/>).</summary>
    public static void Reset()
    {
        lock (gate)
        {
            commands.Clear();
            states.Clear();
            drawings.Clear();
        }
    }

    /// <summary>
    /// Makes <paramref name="gameStateJson"/> the room's current state and sends it, as given, to
    /// every member. False when there is no such room.
    /// </summary>
    public static bool PushState(string roomId, string gameStateJson)
    {
        if (MgobeServer.GetRoom(roomId) == null)
        {
            return false;
        }
        lock (gate)
        {
            states[roomId] = gameStateJson;
        }
        return MgobeServer.SendFromGameSvr(roomId, null, gameStateJson);
    }

    /// <summary>A command from a member of the room (called by the room server).</summary>
    internal static void Receive(string roomId, string playerId, string json)
    {
        JObject body = JObject.Parse(json);
        string cmd = (string)body["cmd"] ?? "";
        string answer = null;
        lock (gate)
        {
            commands.Add(new Command(roomId, playerId, cmd, json));
            switch (cmd)
            {
                case "GCS":
                    long now = NowMs();
                    if (!states.TryGetValue(roomId, out var state))
                    {
                        // A new room starts in Prepare (stage 0).
                        states[roomId] = state = JsonConvert.SerializeObject(new
                            { Version = 1, Stage = 0, StartServerUTC = now, CurrentServerUTC = now });
                    }
                    answer = WithTime(state, now);
                    break;
                case "PT":
                    int round = (int?)body["round"] ?? 0;
                    if (!drawings.TryGetValue((roomId, playerId), out var drawing) || drawing.Final || drawing.Round != round)
                    {
                        drawings[(roomId, playerId)] = drawing = new Drawing { Round = round };
                    }
                    drawing.Segments.Add((string)body["paint"] ?? "");
                    drawing.Final |= (bool?)body["isFinal"] ?? false;
                    break;
                case "GRPS":
                    var ids = body["playerIds"] is JArray array ? array.Select(t => (string)t).Where(id => id != null).Distinct().ToList() : new();
                    if (ids.Count > 0)
                    {
                        var paints = ids.ToDictionary(id => id, id =>
                        {
                            var segments = drawings.TryGetValue((roomId, id), out var d) ? d.Segments.ToArray() : new string[0];
                            // ConfirmState: 3 = ValueOnLine (a drawing is kept), 1 = NullOffLine (none).
                            return new { Paint = segments, ConfirmState = segments.Length > 0 ? 3 : 1, ConfirmSeed = Seed(id) };
                        });
                        answer = JsonConvert.SerializeObject(new { RewindingPaints = paints });
                    }
                    break;
            }
        }
        if (answer != null)
        {
            MgobeServer.SendFromGameSvr(roomId, playerId, answer);
        }
    }

    /// <summary>A closed room's state and drawings are dropped (called by the room server).</summary>
    internal static void DropRoom(string roomId)
    {
        lock (gate)
        {
            states.Remove(roomId);
            foreach (var key in drawings.Keys.Where(k => k.room == roomId).ToList())
            {
                drawings.Remove(key);
            }
        }
    }

    private static long NowMs() =>
        (long)(DateTime.SpecifyKind(MgobeServer.Now(), DateTimeKind.Utc) - DateTime.UnixEpoch).TotalMilliseconds;

    private static string WithTime(string state, long now)
    {
        var o = JObject.Parse(state);
        o["CurrentServerUTC"] = now;
        return o.ToString(Formatting.None);
    }

    /// <summary>A seed for the player's fallback picture, the same for the same player id.</summary>
    private static int Seed(string playerId)
    {
        unchecked
        {
            int hash = (int)2166136261;
            foreach (char c in playerId)
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash & 0x7fffffff;
        }
    }
}
