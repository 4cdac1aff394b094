/*
 * Tests single pieces of the game, each built alone or on a fresh scene from Game.Build or its
 * variants, with time moved by EngineLoop frames. Covered: the cache of left players' names kept
 * through focus loss and restart, paint data splitting and decoding, number text from
 * NumberCharArray and GlobalStringBuilder, Umeng JSON, every protobuf message of the room SDK's
 * assembly, and several UI and sound components. GlobalStringBuilder, named B here, is shared
 * static state, so each use starts with B.Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.unity.mgobe;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Newtonsoft.Json;
using Unity.Collections;
using UnityEngine;
using Xunit;
using B = GlobalStringBuilder;

public class LibraryTests
{
    /// <summary>
    /// The name UserInfo returns for a player who left and is no longer kept.
    /// </summary>
    private const string Unknown = "未知玩家(已退房)";

    /// <summary>
    /// Player i is named 玩家i with icon seed 100 + i; player 50 therefore has seed 150.
    /// </summary>
    private static PlayerInfoPara Player(int i) => new PlayerInfoPara
    {
        Name = "玩家" + i,
        CustomProfile = JsonConvert.SerializeObject(new UserProperties { userIconSeed = 100 + i }),
    };

    /// <summary>
    /// Null when the client is in no room.
    /// </summary>
    private static string MyRoom => NetworkManager.TryGetCurrentRoom(out var room) ? room.RoomInfo?.Id : null;

    // Players from..to-1 come into the player's room one after another, and each leaves.
    private static List<string> ComeAndGo(Game game, int from, int to)
    {
        // Each join must succeed, code 0. One frame between join and leave lets the client see the
        // player before he leaves, and the final short run lets the last leaves arrive.
        var ids = new List<string>();
        for (int i = from; i < to; i++)
        {
            ids.Add(MgobeServer.Connect("device" + i));
            Assert.Equal(0, MgobeServer.JoinRoomAs(ids.Last(), MyRoom, Player(i)).Code);
            EngineLoop.Step();
            MgobeServer.LeaveRoomAs(ids.Last());
        }
        game.Run(0.1f);
        return ids;
    }

    [Fact]
    public void LeftPlayersAreFoundUpTo32AndKeptOverFocusLossAndRestart()
    {
        var game = Game.Started();
        var setting = DrawGameSettings.Setting; // the SDK was given the game's credentials (GameInfo.Assign)
        // The SDK's game id, secret key and open id are compared in one tuple with the settings
        // and the device id.
        Assert.Equal((setting.mgobeAPPID, setting.mgobeKey, SystemInfo.deviceUniqueIdentifier), (GameInfo.GameId, GameInfo.SecretKey, GameInfo.OpenId));
        // Another device owns the room, created with the default custom properties, so the client
        // can find and join it by id.
        var created = MgobeServer.CreateRoomAs(MgobeServer.Connect("owner"), new CreateRoomPara
        {
            RoomType = Constants.PublicGameMode, MaxPlayers = 16, PlayerInfo = Player(99),
            CustomProperties = JsonConvert.SerializeObject(DrawGameRoomCustomProperties.GetDefault()),
        });
        string roomId = ((CreateRoomRsp)created.Data).RoomInfo.Id, stayer = MgobeServer.Connect("stayer");
        game.Controller.startMenuStartGameButton.onClick.Invoke();
        var roomList = Game.Find<RoomListView>();
        Assert.True(game.Until(() => roomList.isActiveAndEnabled));
        roomList.TryJoinRoom(roomId);
        Assert.True(game.Until(() => MyRoom == roomId));
        // The stayer joins and stays through the first comings and goings, so he is in the room
        // when the cache is saved.
        MgobeServer.JoinRoomAs(stayer, roomId, Player(50));
        var ids = ComeAndGo(game, 0, 5);
        // Each leave adds a system chat line, and the last line names the last leaver, player 4.
        Assert.Equal("<color=#FFB23F>[系统] 玩家4 离开了房间。</color>", game.Controller.chatView.Lines.Last().text);
        // Losing focus saves the known players to PlayerPrefs under last_save; the quoted name
        // shows player 4 is in it.
        EngineLoop.SetApplicationFocus(false);
        Assert.Contains("\"玩家4\"", PlayerPrefs.GetString("last_save"));
        EngineLoop.SetApplicationFocus(true);

        // After the load, the player still in the room is known when he leaves, and the latest 32 are kept.
        ids.AddRange(ComeAndGo(game, 5, 36));
        // The stayer leaves only after the save and load, so his name and seed must still come
        // through.
        MgobeServer.LeaveRoomAs(stayer);
        game.Run(0.1f);
        ids.Add(stayer);
        Assert.Equal(("玩家50", 150), UserInfo.GetPlayerNameAndIconSeed(stayer));
        // Trace: players 0 to 35 left in order, then the stayer, 37 in all. The latest 32 are
        // players 5 to 35 (31) and the stayer, so players 0 to 4 read as unknown.
        var names = Enumerable.Repeat(Unknown, 5).Concat(Enumerable.Range(5, 31).Select(i => "玩家" + i)).Append("玩家50").ToList();
        Assert.Equal(names, ids.Select(UserInfo.GetPlayerName));

        // The game is closed and started again, and the player goes back to his room.
        game = Game.BehindLicence(true, false, true);
        game.Answer("要返回上次所在的房间继续游戏吗？", true);
        Assert.True(game.Until(() => MyRoom == roomId));
        Assert.Equal(names, ids.Select(UserInfo.GetPlayerName));
    }

    [Fact]
    public void PaintChunksClosePast500UnitsWithoutEmptyStrokes()
    {
        var game = Game.Build();
        var manager = game.Controller.drawManager;
        var canvas = game.Controller.paintView.paintCanvas;
        canvas.uiEvents.ToolClickEvent(canvas.pens[1]); // the player's pen
        // n points stepping 0.05 along x from -4 at height 1.
        Vector3[] Stroke(int n) => Enumerable.Range(0, n).Select(i => new Vector3(-4 + i * 0.05f, 1)).ToArray();
        manager.DrawStroke(Stroke(100)).startWidth = 0; // 10 + 2 * 100 = 210 units
        // A stroke with no points; it is left out of the data.
        manager.DrawStroke();
        manager.DrawStroke(Stroke(100)).startWidth = 5;
        manager.DrawStroke(Stroke(100)); // 630 units: the chunk closes with this stroke
        // Sixteen units; it starts the second chunk.
        manager.DrawStroke(Stroke(3));

        var chunks = new List<PaintData>();
        game.Controller.paintView.CurrentPaintToData(chunks, Allocator.Persistent);
        Assert.Equal(new[] { 3, 1 }, chunks.Select(c => c.GetRequiredLineCount()));
        // Widths read back as set: 0 as 0.01, 5 as 2, and the stroke left unset as 0.1. They are
        // rounded to four places to drop float noise.
        Assert.Equal(new[] { 0.01f, 2f, 0.1f }, chunks[0].lineData.Select(l => (float)Math.Round(l.WidthFloat, 4)));
        // The chunks were made with Allocator.Persistent and must be disposed by the caller.
        chunks.ForEach(c => c.Dispose());
    }

    [Fact]
    public void DamagedPaintDataReadsBackEmpty()
    {
        // No scene is needed; the engine state is reset only.
        EngineLoop.Reset();
        // One line of three points; its serialized bytes are then damaged in four ways.
        var good = new PaintData(new LineData(0, 0.1f, Color.red, 0, 3), new CompressedCoordinate[3].ToList(), Allocator.Persistent);
        byte[] bytes = Convert.FromBase64String(good.ToJson());
        good.Dispose();
        // The stroke runs past the points; a huge line count; shorter than the count; not base64.
        byte[] huge = BitConverter.GetBytes(int.MaxValue).Concat(bytes.Skip(4)).ToArray();
        foreach (string json in new[] { Convert.ToBase64String(bytes, 0, bytes.Length - 2), Convert.ToBase64String(huge), Convert.ToBase64String(bytes, 0, 3), "%%%" })
        {
            var data = new PaintData();
            data.FromJson(json, Allocator.Persistent);
            // Each damaged input reads back as no lines rather than throwing, and SetLine with
            // empty collections must stay within bounds.
            Assert.Equal(0, data.GetRequiredLineCount());
            data.SetLine(new Dictionary<Material, int>(), new List<LineRenderer>()); // in bounds
            data.Dispose();
        }
    }

    [Fact]
    public void NumberTextFormats()
    {
        var a = new NumberCharArray(4);
        var endFixes = NumberCharArray.globalEndFixes;
        var texts = new List<string>();
        foreach (Action set in new Action[]
        {
            () => a.Set(1234567, false), () => a.Set(-1234567, true), () => a.Set(2147483647, true, '$'),
            () => a.SetFloat(1.235f, true, 2), () => a.SetFloat(-0.999f, false, 2), () => a.SetFloat(0.5f, false, 12),
            () => a.SetFloat(1.5e9f, true, 2), () => a.SetFloat(12.5f, false, 1, endFixes), () => a.SetFloat(1234.5f, false, 1, endFixes),
            () => a.SetFloat(1.5e9f, false, 2, endFixes), () => a.SetFloat(float.NegativeInfinity, true, 2),
            () => a.SetPercentage(0.125f, true, 1), () => a.SetPercentage(-12.3456f, true, 2),
        })
        {
            set();
            // The formatted text is the slice of Array from StartIndex of Length chars.
            texts.Add(new string(a.Array, a.StartIndex, a.Length));
        }
        // From the calls: grouping adds commas; a prefix char is followed by a space; 1.235 rounds
        // to 1.24; twelve decimals give eight; end fixes turn 1234.5 into 1.2K and 1.5e9 into
        // 1.50B; percentages scale by 100, so -12.3456 gives -1,234.56 %.
        Assert.Equal(new[]
        {
            "1234567", "-1,234,567", "$ 2,147,483,647", "1.24", "-1.00", "0.50000000", "1,500,000,000.00",
            "12.5", "1.2K", "1.50B", "-∞", "12.5 %", "-1,234.56 %",
        }, texts);
    }

    /// <summary>
    /// Starts a fresh level on the shared builder, appends, and returns that text.
    /// </summary>
    private static string Built(Action append)
    {
        B.Clear();
        append();
        return B.ToString();
    }

    [Fact]
    public void GlobalStringBuilderNestsAndFormats()
    {
        B.Clear();
        B.Append("人数 ");
        // Built clears the builder inside, yet "人数 " is still there afterwards. Clear and ToString
        // thus open and close a nested level instead of wiping outer text.
        Assert.Equal("1,234,567", Built(() => B.Append(1234567, true)));
        B.Append(0.125f, false, 1, true);
        Assert.Equal("人数 12.5 %", B.ToString());

        const string dim = "<color=#32323260>", end = "</color>";
        // Money pads to nine digits, with the padding zeros dimmed by a colour tag: 1500 gives
        // dimmed 000,00 then 1,500.
        Assert.Equal($"$ {dim}000,00{end}1,500 -¥ {dim}000,000,0{end}42 1.235M 1,234.57 0.01 MB", Built(() =>
        {
            B.AppendMoney('$', 1500); B.Append(' ');
            B.AppendMoney('¥', -42); B.Append(' ');
            B.Append(1234567f, true, 2, false); B.Append(' ');
            B.Append(1234.567f, true, 2, false); B.Append(' ');
            B.AppendSize(0);
        }));
        // The level is padded with dimmed zeros to the width of the maximum, and a maximum of 0
        // with the last flag shows ∞.
        Assert.Equal($"LV {dim}00{end}5/100", Built(() => B.AppendPeakPointAssign(5, 100)));
        Assert.Equal($"LEVEL <color=#B4B4B4>0{end}123/∞", Built(() => B.AppendPeakPointAssign(123, 0, true)));
    }

    [Fact]
    public void UmengJsonRoundTripsAsTextAndBinary()
    {
        var json = new Umeng.JSONObject();
        json["name"] = "画\"家\"";
        json["score"] = 12.5;
        // Adding to an unset key creates the array on first use.
        json["tags"].Add("a");
        json["tags"].Add(2);
        json["sub"]["k"] = "v";
        json["none"] = null;
        // Reading a missing key gives a lazy node that equals null and has no items. It adds
        // nothing to the object, which still holds five keys.
        var missing = json["missing"];
        Assert.True(missing is Umeng.JSONLazyCreator && missing == null && missing.Count == 0 && json.Count == 5);
        string text = json.ToString();
        // Items are separated by a comma and a space, and quotes in strings are escaped.
        Assert.Equal("{\"name\":\"画\\\"家\\\"\", \"score\":12.5, \"tags\":[\"a\", 2], \"sub\":{\"k\":\"v\"}, \"none\":null}", text);

        var stream = new MemoryStream();
        json.Serialize(new BinaryWriter(stream));
        // Rewinding the stream is needed before reading the binary form back.
        stream.Position = 0;
        foreach (var node in new[] { Umeng.JSON.Parse(text), Umeng.JSONNode.Deserialize(new BinaryReader(stream)) })
        {
            Assert.Equal(text, node.ToString());
            // Both the text-parsed and binary-read nodes print the same text and give back the
            // typed values.
            Assert.True((string)node["name"] == "画\"家\"" && node["score"].AsDouble == 12.5 && node["tags"][1].AsInt == 2);
        }
    }

    // The messages of src/com/unity/mgobe (not the stand-in's, made on OpaqueMessage).
    public static IEnumerable<object[]> SdkMessages() => typeof(GseGameSession).Assembly.GetTypes()
        .Where(t => typeof(IMessage).IsAssignableFrom(t) && t.IsSealed && t.BaseType == typeof(object)).Select(t => new object[] { t });

    // A message with every field set; an opaque one gets a field 1.
    private static IMessage Filled(Type type)
    {
        var message = (IMessage)Activator.CreateInstance(type);
        // Types not derived directly from object are seeded with a field 1 first, as the comment
        // above says.
        if (type.BaseType != typeof(object)) message.MergeFrom(new byte[] { 0x08, 0x07 });
        foreach (var f in message.Descriptor.Fields.InDeclarationOrder())
        {
            object value = f.FieldType switch
            {
                FieldType.String => "s" + f.FieldNumber,
                FieldType.Bytes => ByteString.CopyFrom(1, 2, 3),
                FieldType.Int32 => -1000 * f.FieldNumber,
                FieldType.UInt32 => (uint)(1000 * f.FieldNumber),
                FieldType.UInt64 => ulong.MaxValue - (ulong)f.FieldNumber,
                FieldType.Enum => Enum.ToObject(f.EnumType.ClrType, 1),
                _ => Filled(f.MessageType.ClrType),
            };
            if (f.IsRepeated) ((IList)f.Accessor.GetValue(message)).Add(value);
            else f.Accessor.SetValue(message, value);
        }
        return message;
    }

    [Theory]
    [MemberData(nameof(SdkMessages))]
    public void SdkMessagesRoundTripAndKeepUnknownFields(Type type)
    {
        var message = Filled(type);
        // Generated messages expose their parser as the static Parser property.
        var parser = (MessageParser)type.GetProperty("Parser").GetValue(null);
        byte[] bytes = message.ToByteArray();
        // The written length must equal CalculateSize, or parsing other messages built with this
        // size would misread.
        Assert.Equal(bytes.Length, message.CalculateSize());
        var back = parser.ParseFrom(bytes);
        Assert.Equal((message, message.GetHashCode()), (back, back.GetHashCode()));
        Assert.Equal(message, type.GetMethod("Clone").Invoke(message, null));

        // An unknown field (127) is kept and written back; it makes the message differ.
        byte[] extra = bytes.Concat(new byte[] { 0xF8, 0x07, 0x2A }).ToArray();
        var withExtra = parser.ParseFrom(extra);
        Assert.Equal(extra, withExtra.ToByteArray());
        Assert.NotEqual(message, withExtra);

        // Every field is set to a non-default value, so each appears in the JSON text; protobuf
        // JSON leaves default values out.
        Assert.All(message.Descriptor.Fields.InDeclarationOrder(), f => Assert.Contains($"\"{f.JsonName}\":", message.ToString()));
    }

    [Fact]
    public void BackgroundCountsLightModeAndDisable()
    {
        var game = Game.Build();
        var background = Game.Find<FloatingBackground>();
        // Counting from the start level: the transition and one release go down two and one
        // require goes back one, so light mode is off after a second (alpha 0.25, grey 70). The
        // second require restores it.
        Game.Find<UIViewTransitionManager>().TransitionFromStartMenuToRoomList(); // releases light mode
        background.ReleaseLightMode();
        background.RequireLightMode();
        game.Run(1);
        Assert.Equal((0.25f, (Color)new Color32(70, 70, 70, 255)), (background.canvasGroup.alpha, background.mainCamera.backgroundColor));
        background.RequireLightMode();
        game.Run(1);
        Assert.Equal((1f, Color.white), (background.canvasGroup.alpha, background.mainCamera.backgroundColor));

        // Two disables and one enable still leave the image off; the image returns only once the
        // enables match the disables.
        background.RequireDisable();
        background.RequireDisable();
        background.RequireEnable();
        game.Run(0.5f);
        Assert.False(background.rawImage.enabled);
        background.RequireEnable();
        game.Run(0.5f);
        Assert.True(background.rawImage.enabled);

        // Enabled again before the fade-out ends: the image comes back whole.
        background.RequireDisable();
        game.Run(0.1f);
        background.RequireEnable();
        game.Run(0.5f);
        Assert.Equal((true, 1f), (background.rawImage.enabled, background.rawImage.color.a));
    }

    [Fact]
    public void SpinnerTurnsBySpeedTimesTime()
    {
        Game.Build();
        var connection = Game.Find<ConnectionCircle>();
        var spinner = connection.circle.GetComponent<RotatingCircle>();
        connection.RequireCircle();
        // Fifteen steps of 1/30 s make 0.5 s; at -180 degrees a second that is -90, read back as
        // the Euler angle 270.
        for (int i = 0; i < 15; i++) EngineLoop.Step(1f / 30);
        Assert.Equal(270f, spinner.cachedTransform.eulerAngles.z, 2); // -180 degrees a second for 0.5 s
        connection.ReleaseCircle();
        // Release hides the circle at once, without a frame.
        Assert.False(connection.circle.activeSelf);
    }

    [Fact]
    public void PaintAlertSlidesInFillsDownAndSlidesOut()
    {
        // The licence dialog holds the launch, so the scene is live but no launch step moves the
        // paint view.
        var game = Game.AtLicenceDialog();
        var masks = Game.Find<DialogMasks>();
        // The dialog already holds masks, so counts are taken relative to this.
        int masked = masks.RequireCount;
        var paintView = game.Controller.paintView;
        var alert = paintView.paintCanvas.alertView;
        game.Controller.StartCoroutine(paintView.FadeIn(0, 0.25f, false));
        paintView.paintCanvas.SetTime("苹果", NetworkManager.GetCurrentServerUTC(), 60, 2);
        // The alert shows the round and question at once, starting off screen at x -1000, and
        // takes one more mask.
        Assert.Equal((true, "2", "苹果", -1000f), (alert.isActiveAndEnabled, alert.roundText.text, alert.questionText.text, alert.transform.localPosition.x));
        Assert.Equal(masked + 1, masks.RequireCount);
        game.Run(1.5f);
        // After 1.5 s it has slid to the centre and the bar is half empty.
        Assert.Equal(0f, alert.transform.localPosition.x, 2);
        Assert.Equal(0.5f, alert.progressBar.fillAmount, 1);
        game.Run(2.5f);
        // By 4 s the bar is empty and the alert has left to x 1000, hidden, with its mask given
        // back.
        Assert.Equal((0f, 1000f), (alert.progressBar.fillAmount, alert.transform.position.x));
        Assert.Equal((false, masked), (alert.gameObject.activeSelf, masks.RequireCount));
    }

    [Fact]
    public void MusicFadesToTheChosenTrackAndSoundsPlay()
    {
        var game = Game.Build();
        var sources = Game.Find<SoundController>().GetComponentsInChildren<AudioSource>(true).ToDictionary(s => s.name);
        game.Run(3);
        // Within three seconds the lobby track plays at close to full volume.
        Assert.True(sources["Lobby"].isPlaying && sources["Lobby"].volume > 0.95f);
        SoundController.SwitchMusic(SoundController.MusicType.Gaming);
        game.Run(3);
        // Switching fades the old track out, and within three seconds only the gaming track plays.
        Assert.False(sources["Lobby"].isPlaying || sources["Rewinding"].isPlaying);
        Assert.True(sources["Gaming"].isPlaying && sources["Gaming"].volume > 0.95f);

        SoundController.PlaySound(SoundController.SoundType.VoteDown);
        // A sound starts playing within the same call, without a frame, on its own source only.
        Assert.True(sources["VoteDown"].isPlaying && !sources["VoteUp"].isPlaying);
    }
}
