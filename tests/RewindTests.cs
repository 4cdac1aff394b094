/*
 * Drives the game from the rewind stage through voting, the starter's pick and the final ranking,
 * with the local player joined to a room of two scripted players on the MgobeServer fake and
 * states pushed through GameServer.PushState. EnterRoom must run first, since it sets game,
 * roomId, the player ids and clock, which Push, Sent and Status all read. Push stamps each state
 * one second after the previous one so the client takes it as the newest, while an explicit `at`
 * earlier than clock makes it an older state. Drawing turns a real LineRenderer into paint JSON,
 * and StrokeX reads back the x of a single stroke, so a test can tell which drawing a view is
 * showing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.unity.mgobe;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using Unity.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Stage = GameStateJson.GameState;
using Kind = GameStateJson.Rewinding;
using Confirm = GameStateJson.eConfirmState;

/// <summary>The rewind, vote, starter's pick and ranking stages; music; the debug pieces.</summary>
public class RewindTests
{
    /// <summary>
    /// Display name the local player is expected to have; it appears in the expected text of the
    /// player's own rewind entry.
    /// </summary>
    private const string MyName = "快爆玩家";
    private Game game;
    private string roomId, me, amy, bob;
    /// <summary>
    /// Unix time in milliseconds of the newest pushed state; Push moves it on by 1000 for each
    /// default push, so a state stamped clock - 500 is older than the last one.
    /// </summary>
    private long clock;

    /// <summary>Started, joins from the room list the room of two other players; the ready list shows.</summary>
    private void EnterRoom()
    {
        game = Game.Started();
        game.Controller.startMenuStartGameButton.onClick.Invoke();
        var roomList = Game.Find<RoomListView>();
        // The room list opens asynchronously after the start button, so the join waits for it.
        Wait(() => roomList.isActiveAndEnabled);
        amy = MgobeServer.Connect("amy-device");
        bob = MgobeServer.Connect("bob-device");
        // The room is created by amy, so amy is its owner and its first player; its id is read
        // from the typed create response.
        roomId = ((CreateRoomRsp)MgobeServer.CreateRoomAs(amy, new CreateRoomPara { RoomType = Constants.PublicGameMode, MaxPlayers = 16, PlayerInfo = Player("小红") }).Data).RoomInfo.Id;
        MgobeServer.JoinRoomAs(bob, roomId, Player("小蓝"));
        roomList.TryJoinRoom(roomId);
        // Joining is complete only once the ready list is active and the controller's circle
        // reports a RequireCount of zero.
        Wait(() => Game.Find<ReadyListView>().isActiveAndEnabled && game.Controller.circle.RequireCount == 0);
        // The local player's id is looked up by device id only after the join, when the fake
        // server knows it.
        me = MgobeServer.PlayerIdOf(SystemInfo.deviceUniqueIdentifier);
        clock = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    /// <summary>
    /// The icon seed is the code of the name's second character, so every name passed here needs at
    /// least two characters or the index throws.
    /// </summary>
    private static PlayerInfoPara Player(string name) => new PlayerInfoPara
    {
        Name = name, CustomProfile = JsonConvert.SerializeObject(new UserProperties { userIconSeed = name[1] }),
    };

    /// <summary>The game server sends a state (by default a second after the last); the player waits till it shows and settles.</summary>
    private void Push(GameStateJson s, Func<bool> shown = null, long? at = null)
    {
        // Every pushed state carries version 1 and a 30-second tick time, so tests only set the
        // fields that matter to them.
        s.Version = s.NowLoop = s.TotalLoop = 1;
        s.TotalTickTime = 30;
        // With no `at`, clock goes up by 1000 and becomes the stamp: from 5000 the state gets
        // 6000. A given `at` leaves clock untouched, so `at: clock - 500` yields 5500, older than
        // the held 6000.
        s.StartServerUTC = s.CurrentServerUTC = at ?? (clock += 1000);
        Assert.True(GameServer.PushState(roomId, JsonConvert.SerializeObject(s)));
        if (shown != null)
        {
            // After the state shows, half a second more lets transitions and frame-spread decoding
            // finish before assertions.
            Wait(shown);
            game.Run(0.5f);
        }
    }

    /// <summary>
    /// Text and Answer both take `text`; Paint holds one drawing only when strokeX is given and is
    /// null otherwise, which is how the choose and answer entries are built.
    /// </summary>
    private static GameStateJson Rewind(Kind kind, string player, string text = null, float? strokeX = null, Confirm confirm = Confirm.ValueOnLine) => new GameStateJson
    {
        Stage = Stage.Rewinding, RewindingType = kind, ThisPlayerID = player, ConfirmState = confirm, ConfirmSeed = 5,
        Text = text, Answer = text, Question = "苹果", NowRound = 2, Paint = strokeX is { } x ? new[] { Drawing(x) } : null,
    };

    /// <summary>A drawing of one upright stroke at x, as the game sends it.</summary>
    private static string Drawing(float x)
    {
        // The stroke uses the first of PaintView's line materials, and the dictionary below maps
        // that same material to index 0 for serialization.
        var materials = Game.Find<PaintView>().lineMaterials;
        var line = new GameObject("Stroke").AddComponent<LineRenderer>();
        line.sharedMaterial = materials[0];
        line.positionCount = 2;
        line.SetPositions(new[] { new Vector3(x, -2), new Vector3(x, 2) });
        var data = new PaintData();
        data.LoadFromLines(new Dictionary<Material, int> { [materials[0]] = 0 }, new List<LineRenderer> { line }, 0, 1, Allocator.Persistent);
        string json = data.ToJson();
        // The paint data was loaded with Allocator.Persistent, so it must be disposed by hand once
        // its JSON has been taken.
        data.Dispose();
        // The temporary stroke object is only needed for loading and is destroyed so it does not
        // stay in the scene.
        UnityEngine.Object.Destroy(line.gameObject);
        return json;
    }

    /// <summary>The x of the one stroke a picture shows (-99 when not one stroke).</summary>
    private static float StrokeX(Texture texture) =>
        texture is RenderTexture rt && rt.renderedLines.Count == 1 ? (float)Math.Round(rt.renderedLines[0].positions[0].x, 1) : -99;

    /// <summary>
    /// Searches inactive children too and throws if no button has that name.
    /// </summary>
    private static void Click(Component view, string name) => view.GetComponentsInChildren<Button>(true).First(b => b.name == name).onClick.Invoke();

    /// <summary>
    /// Fails the test when game.Until returns false instead of letting it hang.
    /// </summary>
    private void Wait(Func<bool> condition) => Assert.True(game.Until(condition));

    /// <summary>
    /// Parses the JSON of the most recent command with that Cmd; throws if none was sent.
    /// </summary>
    private static JObject Sent(string cmd) => JObject.Parse(GameServer.Commands.Last(c => c.Cmd == cmd).Json);

    /// <summary>
    /// The player's custom status is stored as a bit mask and is cast here so single flags can be
    /// read.
    /// </summary>
    private UserSharedBooleanMask Status(string player) => (UserSharedBooleanMask)MgobeServer.GetRoom(roomId).PlayerList.First(p => p.Id == player).CustomPlayerStatus;

    [Fact]
    public void TheRewindAddsAnEntryPerStateAndKeepsALateDrawing()
    {
        EnterRoom();
        var view = Game.Find<RewindView>();
        var nodes = view.rewindNodes;
        Push(Rewind(Kind.Choose, amy, "苹果"), () => nodes[0].isActiveAndEnabled);
        // The list is scrolled to the top first, so the next wait proves that a new entry scrolls
        // it to the bottom (a normalized position of 0).
        view.scrollRect.verticalNormalizedPosition = 1;
        Push(Rewind(Kind.Paint, bob, strokeX: 1), () => nodes[1].isActiveAndEnabled && view.scrollRect.verticalNormalizedPosition == 0);
        // NullOnLine with the local player as author: the entry's text marks the answer as given
        // by the server while the player stayed online.
        Push(Rewind(Kind.Answer, me, "梨", confirm: Confirm.NullOnLine), () => nodes[2].isActiveAndEnabled);
        // NullOffLine with no drawing: the entry shows a rendered sprite instead of lines, as the
        // assertions below check.
        Push(Rewind(Kind.Paint, amy, confirm: Confirm.NullOffLine), () => nodes[3].isActiveAndEnabled);

        Assert.Equal("小红 <color=#bababa>选的</color> 苹果", nodes[0].nameText.text + " " + nodes[0].answerText.text);
        Assert.Equal("小蓝 <color=#bababa>画的</color>", nodes[1].nameText.text);
        Assert.Equal(1, StrokeX(nodes[1].renderTexture.texture));
        Assert.Equal(MyName + " <br><color=#bababa>没有答，服务器老哥帮忙答的</color> 梨", nodes[2].nameText.text + " " + nodes[2].answerText.text);
        Assert.Equal("小红 <br><color=#bababa>掉线了，服务器老哥帮忙画的</color>", nodes[3].nameText.text);
        Assert.NotNull(((RenderTexture)nodes[3].renderTexture.texture).renderedSprite);

        // A drawing that comes after its state (an older start) adds no entry but is kept: the
        // vote shows it with no fetch.
        Push(Rewind(Kind.Paint, "dan", strokeX: 3), at: clock - 500);
        game.Run(1);
        // A fifth entry would sit at index 4; it staying inactive shows the late drawing added
        // none.
        Assert.False(nodes[4].gameObject.activeSelf);
        var rate = Game.Find<RewindRateView>();
        // The rating ends with the late drawing of "dan", which the vote must find already cached.
        Push(new GameStateJson { Stage = Stage.Rating, EndWithPainting = true, ThisPlayerID = "dan" });
        // Another late drawing comes while that one is decoded over frames; it is kept for the next state.
        EngineLoop.Step();
        Push(Rewind(Kind.Paint, "eve", strokeX: 4), at: clock - 500);
        Wait(() => rate.isActiveAndEnabled);
        game.Run(0.5f);
        Assert.Equal(3, StrokeX(rate.paintRT.texture));
        var tiles = Game.Find<RewindChooseView>().paints;
        // Tile order follows PaintsOwner, so tile 1 is eve's drawing (x 4) and tile 0 is dan's (x
        // 3).
        Push(new GameStateJson { Stage = Stage.OwnerRating, StartPlayerID = amy, PaintsOwner = new[] { "dan", "eve" } }, () => StrokeX(tiles[1].rawImage.texture) == 4);
        Assert.Equal(3, StrokeX(tiles[0].rawImage.texture));
        // Both drawings came from the cache, so no GRPS fetch was ever sent.
        Assert.DoesNotContain(GameServer.Commands, c => c.Cmd == "GRPS");
    }

    [Fact]
    public void VotingShowsTheFinalWorkAndEveryPlayersVote()
    {
        EnterRoom();
        var rate = Game.Find<RewindRateView>();
        // A rating that does not end with a painting shows the final answer text and its author.
        Push(new GameStateJson { Stage = Stage.Rating, ThisPlayerID = amy, FinalAnswer = "梨" }, () => rate.isActiveAndEnabled);
        Assert.Equal("来自<color=#888888>小红</color>的最终回答 <size=75%><color=#BABABA>最终回答</color></size><br>梨",
            rate.finalUserNameText.text + " " + rate.answerText.text);

        // The rewind entry caches bob's drawing, which the following rating shows with no fetch.
        Push(Rewind(Kind.Paint, bob, strokeX: 2), () => Game.Find<RewindView>().rewindNodes[0].isActiveAndEnabled);
        Push(new GameStateJson { Stage = Stage.Rating, EndWithPainting = true, ThisPlayerID = bob }, () => rate.isActiveAndEnabled && game.Controller.circle.RequireCount == 0);
        Assert.Equal("来自<color=#888888>小蓝</color>的最终绘画", rate.finalUserNameText.text);
        Assert.Equal(2, StrokeX(rate.paintRT.texture));

        // Amy gets only the Voted flag, not IsVoteUp, so her icon is expected to be the down vote.
        MgobeServer.SetStatusAs(amy, 1 << (int)UserSharedBooleanType.Voted);
        Click(rate, "VoteUpButton");
        Wait(() => GameServer.Commands.Any(c => c.Cmd == "VT"));
        Assert.True((bool)Sent("VT")["good"]);
        // Voting sets both flags in the player's shared status, not only the VT command.
        Assert.True(Status(me)[UserSharedBooleanType.Voted] && Status(me)[UserSharedBooleanType.IsVoteUp]);
        game.Run(0.2f);
        // Icons in the room's order (Amy, Bob, me); none beyond the players.
        Assert.Equal(new[] { rate.voteDownIcon, null, rate.voteUpIcon }, rate.votingIcons.Take(3).Select(i => i.overrideSprite));
        // The room has three players, so the fourth icon stays disabled.
        Assert.False(rate.votingIcons[3].enabled);
    }

    [Fact]
    public void TheStarterPicksAnotherPlayersDrawing()
    {
        EnterRoom();
        // Amy handed her drawing in; not cached here, it is fetched with GRPS.
        MgobeServer.SendToGameSvrAs(amy, NetworkCommand.PlayerConfirmPaint.Get(Drawing(4), 2, true));
        Push(Rewind(Kind.Paint, bob, strokeX: 2), () => Game.Find<RewindView>().rewindNodes[0].isActiveAndEnabled);
        var owners = new[] { bob, amy, me };
        var choose = Game.Find<RewindChooseView>();
        var tiles = choose.paints;
        // Owners are ordered bob, amy, me, so tile 1 is amy's fetched drawing at x 4.
        Push(new GameStateJson { Stage = Stage.OwnerRating, StartPlayerID = amy, PaintsOwner = owners }, () => StrokeX(tiles[1].rawImage.texture) == 4);
        // Only drawings not in the cache are requested: bob's came from the rewind entry, leaving
        // amy and the local player. Both sides are sorted so the order sent does not matter.
        Assert.Equal(new[] { amy, me }.OrderBy(x => x), Sent("GRPS")["playerIds"].Select(t => (string)t).OrderBy(x => x));
        // The local player handed nothing in, so tile 2 shows no single stroke (-99).
        Assert.Equal(new[] { 2f, 4f, -99 }, tiles.Take(3).Select(t => StrokeX(t.rawImage.texture)));
        Assert.True(tiles[2].yoursText.enabled);
        // Amy is the starter here, so the local player only waits and no tile can be picked.
        Assert.True(choose.waitingStatus.activeSelf);
        Assert.DoesNotContain(tiles, t => t.interactionButton.interactable);

        // With the local player as starter the reward controls appear and tiles become
        // interactable.
        Push(new GameStateJson { Stage = Stage.OwnerRating, StartPlayerID = me, PaintsOwner = owners }, () => choose.rewardStatus.activeSelf && tiles[2].interactionButton.interactable);
        // Picking the player's own drawing and rewarding is refused with an alert, and no OR is
        // sent.
        tiles[2].interactionButton.isOn = true;
        game.Run(0.1f);
        Click(choose, "Reward");
        Wait(() => Game.Find<SimpleAlertView>().text.text == "不能给自己投票！");
        // Picking amy's tile instead sends OR carrying her id.
        tiles[1].interactionButton.isOn = true;
        game.Run(0.1f);
        Click(choose, "Reward");
        Wait(() => GameServer.Commands.Any(c => c.Cmd == "OR"));
        Assert.Equal(amy, (string)Sent("OR")["playerId"]);

        // The confirm state names amy as winner, and only her tile, index 1, shows the rewarded
        // mark.
        Push(new GameStateJson { Stage = Stage.OwnerRatingConfirm, CurRate = amy, PaintsOwner = owners }, () => choose.rewardedStatus.activeSelf);
        Assert.Equal("<size=50><color=#888888>小红</color></size><br>的大作获得本轮最佳", choose.rewardedUserNameText.text);
        Assert.Equal(new[] { false, true, false }, tiles.Take(3).Select(t => t.rewarded.enabled));
    }

    [Fact]
    public void TheRankingSharesRanksAndGoesBackToTheRoom()
    {
        EnterRoom();
        var rank = Game.Find<RewindRankView>();
        // Rows lists the parent's active children in order: a rank node shows its cup text, and
        // any other child (a rank header) shows its object name.
        var list = rank.number1.parent;
        string Rows() => string.Join(" ", Enumerable.Range(0, list.childCount).Select(list.GetChild).Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<RewardRankNode>() is { } n ? n.cupText.text : t.name));
        // Two ids are not in the room and two players tie on 3, to test unknown names and shared
        // ranks.
        Push(new GameStateJson { Stage = Stage.Final, Scores = new() { ["gone"] = 0, [bob] = 1, [me] = 3, [amy] = 3, ["left"] = 2 } }, () => rank.isActiveAndEnabled && game.Controller.circle.RequireCount == 0);
        // Equal scores share a rank and ranks stay dense: 3 and 3 are No1, then 2 is No2, 1 is No3
        // and 0 is No4.
        Assert.Equal("No1 x3 x3 No2 x2 No3 x1 No4 x0", Rows());
        // Nodes 2 to 4 hold the scores 2 ("left"), 1 (bob) and 0 ("gone"); ids with no player in
        // the room get the placeholder name.
        Assert.Equal(new[] { "未知玩家", "小蓝", "未知玩家" }, rank.rankNodes.Skip(2).Take(3).Select(n => n.nameText.text));

        // Back sends CF, sets the player's BackToRoom flag, and shows the waiting count of 1 out
        // of 3.
        Click(rank, "Back");
        var waiting = Game.Find<UserWaitingView>();
        Wait(() => waiting.titleText.text == "等待其他玩家 1/3");
        Assert.Equal("CF", GameServer.Commands.Last().Cmd);
        Assert.True(Status(me)[UserSharedBooleanType.BackToRoom]);
        MgobeServer.SetStatusAs(amy, 1 << (int)UserSharedBooleanType.BackToRoom);
        Wait(() => waiting.titleText.text == "等待其他玩家 2/3");

        // The next game's ranking is built afresh.
        Push(new GameStateJson { Stage = Stage.Prepare }, () => Game.Find<ReadyListView>().isActiveAndEnabled);
        // A second Final with two scores must show only two rows, with none left from the first
        // ranking.
        Push(new GameStateJson { Stage = Stage.Final, Scores = new() { [bob] = 2, [amy] = 1 } }, () => rank.isActiveAndEnabled);
        Assert.Equal("No1 x2 No2 x1", Rows());
    }

    [Fact]
    public void MusicFollowsTheStageAndStaleStatesChangeNothing()
    {
        EnterRoom();
        // Only sources named after a MusicType value are tracked, in hierarchy order, which gives
        // the Lobby, Gaming, Rewinding columns.
        var musics = Game.Find<SoundController>().GetComponentsInChildren<AudioSource>(true)
            .Where(a => Enum.IsDefined(typeof(SoundController.MusicType), a.name)).ToList();
        string Playing()
        {
            // Three seconds lets any volume fade finish before the volumes are read.
            game.Run(3);
            // A source counts as playing above 0.99, silent at exactly 0, and "?" anywhere in
            // between (still fading).
            return string.Join(",", musics.Select(m => m.volume > 0.99f ? m.name : m.volume == 0 ? "-" : "?"));
        }

        Assert.Equal("Lobby,-,-", Playing());
        Push(new GameStateJson { Stage = Stage.Choosing, Selection = new[] { "苹果", "梨", "桃" } }, () => Game.Find<SelectWordView>().isActiveAndEnabled);
        Assert.Equal("-,Gaming,-", Playing());
        var view = Game.Find<RewindView>();
        Push(Rewind(Kind.Choose, amy, "苹果"), () => view.rewindNodes[0].isActiveAndEnabled);
        Assert.Equal("-,-,Rewinding", Playing());

        // An older state, and the held state again, change nothing.
        Push(new GameStateJson { Stage = Stage.Prepare }, at: clock - 500);
        // This repeats the held state with its own stamp, clock; equal time must add no second
        // entry, as checked below.
        Push(Rewind(Kind.Choose, amy, "苹果"), at: clock);
        Assert.Equal("-,-,Rewinding", Playing());
        Assert.True(view.rewindNodes[0].isActiveAndEnabled && !view.rewindNodes[1].gameObject.activeSelf);
    }

    [Fact]
    public void TheDebugPiecesShowAnErrorAndPushTheirStates()
    {
        // The network debugger logs in with its own ids: refused and shown, retried once closed.
        game = Game.AtLicenceDialog();
        var window = new GameObject("DebugWindow");
        window.SetActive(false);
        var debugger = new GameObject("Debugger").AddComponent<NetworkManagerDebugger>();
        debugger.windowRoot = window;
        debugger.messageText = new GameObject("Message").AddComponent<TextMeshProUGUI>();
        debugger.playerID = "debug-player";
        // The debugger logs in with its own player id and is expected to be refused at first.
        debugger.TestLogin();
        Wait(() => window.activeSelf);
        // The message opens with the server's auth error code in brackets followed by a line
        // break.
        Assert.StartsWith($"[{MgobeServer.ErrAuth}]<br>", debugger.messageText.text);
        MgobeServer.Configure("YOUR_GAME_ID", "YOUR_SECRET_KEY");
        window.SetActive(false);
        // Closing the window after Configure lets the retried login succeed, seen as the listener
        // being initialized.
        Wait(() => Listener.IsInited());

        // The Test* hooks push their states; "图片JSON" stands for the default drawing.
        EnterRoom();
        var c = game.Controller;
        var nodes = Game.Find<RewindView>().rewindNodes;
        // The default drawing is a stroke at x -1, so seeing that x proves the placeholder was
        // replaced by it.
        c.defaultPaintJson = Drawing(-1);
        c.rewind2Json = $"{{'Stage':'Rewinding','RewindingType':'Paint','ThisPlayerID':'{bob}','Paint':图片JSON,'ConfirmState':3}}";
        c.TestRewind2();
        Wait(() => StrokeX(nodes[0].renderTexture.texture) == -1);
        Assert.Equal("小蓝 <color=#bababa>画的</color>", nodes[0].nameText.text);
    }

    [Fact]
    public void AFailedFetchOfALostDrawingIsTold()
    {
        EnterRoom();
        var rate = Game.Find<RewindRateView>();
        // Amy's final drawing was never cached, so showing it needs a fetch.
        Push(new GameStateJson { Stage = Stage.Rating, EndWithPainting = true, ThisPlayerID = amy });
        // Taking the local player offline makes that fetch fail.
        MgobeServer.SetNetworkState(me, false);
        // The failure gives an alert, yet the rate view still opens.
        Wait(() => Game.Find<SimpleAlertView>().text.text == "部分画作数据丢失" && rate.isActiveAndEnabled);
        // No drawing could be loaded, so the view has no texture.
        Assert.Null(rate.paintRT.texture);
    }
}
