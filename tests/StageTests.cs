/*
 * Covers the stages from the ready countdown through word choice, drawing and guessing, in a room
 * created by alice with bob and joined by the local player from the room list. InRoom ties
 * MgobeServer.Now to the engine's realtime clock plus skew, so the server's stage times and the
 * client's timers agree. Push adds each state's `ago` to skew and stamps StartServerUTC that many
 * seconds before CurrentServerUTC, so a state looks partly elapsed yet stays the newest. Tests
 * then call the views' handlers and check the CW, PT and AS commands the local player sends, its
 * RoundConfirm flag, and the views' text and timers.
 */
using System;
using System.Linq;
using com.unity.mgobe;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TeldaVel.DrawingAndColoring.Logic;
using UnityEngine;
using Xunit;
using Flag = UserSharedBooleanType;
using State = GameStateJson.GameState;

/// <summary>The first stages in a room with Alice and Bob: states pushed by the game server, the player's handlers.</summary>
public class StageTests
{
    private Game game;
    private string room, me, alice, bob;
    /// <summary>
    /// Seconds added to the server clock; it only grows, since each Push adds its `ago` to it.
    /// </summary>
    private double skew;

    /// <summary>Started, then joined to Alice's room (with Bob) from the room list.</summary>
    private void InRoom()
    {
        game = Game.Started();
        // The server's clock follows the engine's, so stage times and the player's clock agree.
        var t0 = DateTime.UtcNow;
        // The lambda reads skew on each call, so later pushes move the server clock forward.
        MgobeServer.Now = () => t0.AddSeconds(Time.realtimeSinceStartupAsDouble + skew);
        alice = MgobeServer.Connect("alice");
        bob = MgobeServer.Connect("bob");
        me = MgobeServer.PlayerIdOf(SystemInfo.deviceUniqueIdentifier);
        var para = new CreateRoomPara { RoomType = Constants.PublicGameMode, MaxPlayers = 16, PlayerInfo = Player("Alice", 1) };
        room = ((CreateRoomRsp)MgobeServer.CreateRoomAs(alice, para).Data).RoomInfo.Id;
        MgobeServer.JoinRoomAs(bob, room, Player("Bob", 2));

        game.Controller.startMenuStartGameButton.onClick.Invoke();
        var list = Game.Find<RoomListView>();
        Assert.True(game.Until(() => list.isActiveAndEnabled));
        list.TryJoinRoom(room);
        var ready = Game.Find<ReadyListView>();
        // Joining is done only once the ready list has faded in.
        Assert.True(game.Until(() => ready.isActiveAndEnabled && !ready.isFadingIn));
        // The entry's own state is in; what arrives before its transition ends is dropped.
        game.Run(1);
    }

    private static PlayerInfoPara Player(string name, int seed) =>
        new() { Name = name, CustomProfile = JsonConvert.SerializeObject(new UserProperties { hykbID = name, userIconSeed = seed }) };

    /// <summary>Pushes a state begun <paramref name="ago"/> s back (the server clock moves on as much: it stays the newest).</summary>
    private void Push(GameStateJson state, double ago = 0, float run = 1.5f)
    {
        // Example: skew 0 and ago 1.5 give skew 1.5, so the server clock jumps 1.5 s and the state
        // starts 1500 ms before its current time, never earlier than the last push.
        skew += ago;
        long now = (long)(MgobeServer.Now() - DateTime.UnixEpoch).TotalMilliseconds;
        state.Version = 1;
        state.StartServerUTC = now - (long)(ago * 1000);
        state.CurrentServerUTC = now;
        Assert.True(GameServer.PushState(room, JsonConvert.SerializeObject(state)));
        // Each push is followed by a run, 1.5 s by default, so its view is showing before the
        // assertions.
        game.Run(run);
    }

    private GameServer.Command[] Sent(string cmd) => GameServer.Commands.Where(c => c.Cmd == cmd && c.PlayerId == me).ToArray();

    private bool MyFlag(Flag type) =>
        ((UserSharedBooleanMask)MgobeServer.GetRoom(room).PlayerList.First(p => p.Id == me).CustomPlayerStatus)[type];

    /// <summary>
    /// Fails unless exactly one CW was sent, then reads its index.
    /// </summary>
    private int Picked() => (int)JObject.Parse(Assert.Single(Sent("CW")).Json)["index"];

    private string Alert() => Game.Find<SimpleAlertView>().text.text;

    [Fact]
    public void ReadyCountdownCountsDownUntilAnotherStage()
    {
        InRoom();
        var clock = Game.Find<TimingClock>();
        // A 5-second countdown begun 1.5 s ago, then run 0.3 s, has 3.2 s left and shows "4"; two
        // more seconds leave 1.2, shown as "2", so the display rounds up.
        Push(new GameStateJson { Stage = State.PrepareTick, TotalTickTime = 5 }, ago: 1.5, run: 0.3f);
        Assert.True(clock.isActiveAndEnabled);
        Assert.Equal(("ready_game", "4"), (clock.timingUsage, clock.secondsText.text));
        game.Run(2);
        Assert.Equal("2", clock.secondsText.text);

        // Back to Prepare (someone cancelled): the countdown ends.
        Push(new GameStateJson { Stage = State.Prepare });
        // Going back to Prepare clears the clock's usage and hides it.
        Assert.Equal((null, false), (clock.timingUsage, clock.gameObject.activeSelf));

        // A new countdown, then the game begins: leaving the ready list ends it too.
        Push(new GameStateJson { Stage = State.PrepareTick, TotalTickTime = 5 }, run: 0.5f);
        Assert.Equal("ready_game", clock.timingUsage);
        // Starting the game also ends the countdown.
        Push(Choosing(20));
        Assert.Equal((null, false), (clock.timingUsage, clock.gameObject.activeSelf));
    }

    [Fact]
    public void ChoosingAWordSendsItsIndexAndShowsWhoHasChosen()
    {
        InRoom();
        var (select, waiting) = (Game.Find<SelectWordView>(), Game.Find<UserWaitingView>());
        Push(Choosing(20));
        Assert.True(select.isActiveAndEnabled);
        Assert.Equal(new[] { "苹果", "香蕉", "西瓜" }, select.wordTexts.Select(t => t.text));

        // Choosing the second word sends index 1, sets RoundConfirm and opens the waiting view
        // with 1 out of 3.
        select.wordButtons[1].onClick.Invoke();
        game.Run(0.5f);
        Assert.Equal(1, Picked());
        Assert.True(MyFlag(Flag.RoundConfirm) && waiting.isActiveAndEnabled);
        Assert.Equal("等待其他玩家 1/3", waiting.titleText.text);
        // Alice's flag raises the count to 2 out of 3, and her node shows done while bob's does
        // not.
        MgobeServer.SetStatusAs(alice, (ulong)new UserSharedBooleanMask { [Flag.RoundConfirm] = true });
        game.Run(0.2f);
        Assert.Equal("等待其他玩家 2/3", waiting.titleText.text);
        Assert.Equal(new[] { ("Alice", true), ("Bob", false) }, waiting.nodes.Take(2).Select(n => (n.nameText.text, n.doneMark.enabled)));

        // Only the first pick counts.
        select.OnWordClicked(2);
        game.Run(0.2f);
        Assert.Single(Sent("CW"));
    }

    [Fact]
    public void NoChoiceOnceTheTimeIsUp()
    {
        InRoom();
        var select = Game.Find<SelectWordView>();
        // A 1-second choice begun 2 s ago has expired, so a click sends nothing and no waiting
        // view shows.
        Push(Choosing(1), ago: 2);
        select.OnWordClicked(1);
        game.Run(0.2f);
        Assert.Empty(Sent("CW"));
        Assert.Null(Game.Find<UserWaitingView>().Showing);
    }

    /// <summary>
    /// Round 1 of 3 with three words, which the select view shows in order.
    /// </summary>
    private static GameStateJson Choosing(float seconds) => new GameStateJson
    {
        Stage = State.Choosing, TotalTickTime = seconds, NowRound = 1, TotalRound = 3, Selection = new[] { "苹果", "香蕉", "西瓜" },
    };

    /// <summary>
    /// Bob is the previous player and the local player is drawing.
    /// </summary>
    private GameStateJson Painting(int round, float seconds = 60) => new GameStateJson
    {
        Stage = State.Painting, Question = "长颈鹿", NowRound = round, TotalRound = 3, TotalTickTime = seconds, PrevPlayerID = bob, ThisPlayerID = me,
    };

    /// <summary>
    /// Each stroke has 10 points from x -4.5 to 4.5; its y steps by 0.5 from -5 and wraps after 20
    /// strokes.
    /// </summary>
    private static void Strokes(int count) =>
        Enumerable.Range(0, count).ToList().ForEach(i => GameManager.instance.DrawStroke(
            Enumerable.Range(0, 10).Select(k => new Vector3(k - 4.5f, (i % 20) * 0.5f - 5, 0)).ToArray()));

    private static void Tools(PaintCanvas canvas, int pen, int size, Color color)
    {
        // Picks a pen and a thickness by index through the UI events, then sets the color.
        canvas.uiEvents.ToolClickEvent(canvas.pens[pen]);
        canvas.uiEvents.ThicknessSizeEvent(canvas.sizes[size]);
        canvas.colorManager.SetColor(color);
    }

    [Fact]
    public void DrawingShowsTheRoundAndHandsInTheStrokesInSegments()
    {
        InRoom();
        var view = Game.Find<PaintView>();
        var canvas = view.paintCanvas;
        Push(Painting(2));
        Assert.True(canvas.isActiveAndEnabled);
        Assert.Equal($"<size=36>房间编号 [ {room} ]<br>作画题目 [ 2/3 ]</size><br>长颈鹿", view.paintQuestionText.text);
        Assert.Equal("<size=36>来自</size><br>Bob", view.fromText.text);
        Assert.Equal((true, "2", "长颈鹿"), (canvas.alertView.gameObject.activeSelf, canvas.alertView.roundText.text, canvas.alertView.questionText.text));
        // A 60-second round run for 1.5 s leaves 57 to 59 on the timer.
        Assert.InRange(int.Parse(canvas.timingText.text), 57, 59);

        var confirm = canvas.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == "Confirm");
        // Confirming an empty canvas only alerts and hands nothing in.
        confirm.onClick.Invoke();
        Assert.True(game.Until(() => Alert() == "请勿交白卷！", 10));
        Assert.Empty(Sent("PT"));

        // 40 strokes of 10 points (30 size units each) make segments of 17, 17 and 6 strokes.
        Strokes(40);
        // A second confirm straight after the first must not send the segments again.
        confirm.onClick.Invoke();
        confirm.onClick.Invoke();
        game.Run(0.5f);
        var segments = Sent("PT").Select(c => JObject.Parse(c.Json)).ToArray();
        // The first four bytes of each decoded paint hold its stroke count, and only the last
        // segment is marked final.
        Assert.Equal(new[] { 17, 17, 6 }, segments.Select(s => BitConverter.ToInt32(Convert.FromBase64String((string)s["paint"]))));
        Assert.Equal(new[] { false, false, true }, segments.Select(s => (bool)s["isFinal"]));
        Assert.All(segments, s => Assert.Equal(2, (int)s["round"]));
        Assert.True(MyFlag(Flag.RoundConfirm));
        // After handing in, the waiting view shows who has confirmed the round.
        Assert.Equal(Flag.RoundConfirm, Game.Find<UserWaitingView>().Showing);
    }

    [Fact]
    public void DrawingTimerAlertsAtTenSecondsHandsInOnceAtTheEndAndKeepsTheTools()
    {
        InRoom();
        var canvas = Game.Find<PaintCanvas>();
        var alarm = Game.Find<SoundController>().GetComponentsInChildren<AudioSource>(true).First(a => a.name == "TimeAlert");
        // Begun 45 s ago: no question alert, 15 s left.
        Push(Painting(1), ago: 45);
        Assert.False(canvas.alertView.gameObject.activeSelf);
        // The timer text turns this red once ten seconds remain.
        Color red = new Color32(0xFF, 0x3C, 0x5F, 0xFF);
        Assert.Equal((false, 0), (canvas.timingText.color == red, alarm.playCount));
        game.Run(5);
        // Five seconds on, 10 s are left: the text is red and the alarm has played once.
        Assert.Equal((true, 1), (canvas.timingText.color == red, alarm.playCount));

        Strokes(2);
        Tools(canvas, 1, 2, Color.red);
        // When time runs out, the two strokes are handed in once, as a final segment.
        game.Run(10);
        Assert.Contains("\"isFinal\":true", Assert.Single(Sent("PT")).Json);
        Assert.True(MyFlag(Flag.RoundConfirm));

        // The next drawing round finds the tools as they were left, whatever the drawing asset holds.
        Push(new GameStateJson { Stage = State.Answering, NowRound = 2, TotalTickTime = 60, PrevPlayerID = bob });
        Assert.False(canvas.isActiveAndEnabled);
        // These tool changes are made while the canvas is hidden; the checks below still expect
        // pen 1, size 2 and red.
        Tools(canvas, 0, 0, Color.black);
        // An empty drawing is not handed in when its time runs out.
        Push(Painting(3, 2));
        Assert.Equal((canvas.pens[1], canvas.sizes[2]), (canvas.manager.currentTool, canvas.manager.currentThickness));
        Assert.Equal(Color.red, canvas.colorManager.CurrentColor.Evaluate(0));
        // The empty round's time runs out, and still only the earlier PT exists.
        game.Run(2);
        Assert.Single(Sent("PT"));
    }

    [Fact]
    public void GuessingShowsTheDrawingAndSendsTheAnswer()
    {
        InRoom();
        var answer = Game.Find<PaintAnswerView>();
        // A drawing handed in (pen 2, thick, red; then pen 1, thin, black), as the server hands it on.
        Push(Painting(1));
        var canvas = Game.Find<PaintCanvas>();
        Tools(canvas, 1, 2, Color.red);
        GameManager.instance.DrawStroke(new Vector3(-4, -4, 0), new Vector3(0, 3, 0), new Vector3(4, -1, 0));
        Tools(canvas, 0, 0, Color.black);
        GameManager.instance.DrawStroke(new Vector3(1, 1, 0), new Vector3(2, 2, 0));
        // The strokes are captured as drawn, to compare with what the guesser is shown.
        var drawn = GameManager.instance.shapesContainer.GetComponentsInChildren<LineRenderer>().Select(l => new RenderedLine
        {
            positions = Enumerable.Range(0, l.positionCount).Select(l.GetPosition).ToArray(), startWidth = l.startWidth, startColor = l.startColor, material = l.sharedMaterial,
        }).ToArray();
        // Hands the drawing in as final, recording PT commands whose paint strings are reused
        // below.
        canvas.SendPaintToServer(true);
        game.Run(0.5f);

        // The answering state carries the handed-in segments as its Paint, as the server would
        // pass them on.
        Push(new GameStateJson
        {
            Stage = State.Answering, NowRound = 2, TotalRound = 3, TotalTickTime = 60, PrevPlayerID = bob,
            ConfirmState = GameStateJson.eConfirmState.ValueOnLine, Paint = Sent("PT").Select(c => (string)JObject.Parse(c.Json)["paint"]).ToArray(),
        });
        Assert.Equal("<size=40><color=#BABABA>来自</color></size><br>Bob<br><size=40><color=#BABABA>的大作</color></size>", answer.fromUserText.text);
        var shown = answer.rt.renderedLines;
        // Both strokes arrive in order; width is compared to three decimals and each point within
        // 0.05.
        Assert.Equal(2, shown.Count);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal((Math.Round(drawn[i].startWidth, 3), drawn[i].startColor, drawn[i].material), (Math.Round(shown[i].startWidth, 3), shown[i].startColor, shown[i].material));
            Assert.All(drawn[i].positions.Zip(shown[i].positions), p => Assert.True((p.First - p.Second).magnitude < 0.05f));
        }

        answer.answerInput.text = "";
        answer.OnConfirmInput();
        Assert.True(game.Until(() => Alert() == "不可以不回答！", 10));
        // 200 characters are cut to 128, and a second confirm sends no second AS.
        answer.answerInput.text = new string('猫', 200);
        answer.OnConfirmInput();
        answer.OnConfirmInput();
        game.Run(0.5f);
        var sent = JObject.Parse(Assert.Single(Sent("AS")).Json);
        Assert.Equal((2, new string('猫', 128)), ((int)sent["round"], (string)sent["answer"]));
        Assert.True(MyFlag(Flag.RoundConfirm));

        // A dropped player's turn: the picture his seed picks.
        Push(new GameStateJson
        {
            Stage = State.Answering, NowRound = 3, TotalTickTime = 60, PrevPlayerID = bob, ConfirmState = GameStateJson.eConfirmState.NullOffLine, ConfirmSeed = 42,
        });
        // Seeding the same 42 reproduces the client's pick, one of the first four fallback
        // textures (Range's upper bound is exclusive), shown as a sprite with no lines.
        UnityEngine.Random.InitState(42);
        Assert.Same(game.Controller.fallbackTextures[UnityEngine.Random.Range(0, 4)], answer.rt.renderedSprite);
        Assert.Empty(answer.rt.renderedLines);
    }
}
