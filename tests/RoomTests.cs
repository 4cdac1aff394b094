/*
 * Exercises the room screen, namely the ready list, kick mode, room settings, copying the share
 * text, chat and losing the connection, with other players simulated on their own MgobeServer
 * connections. Enter must run first: it starts the game, opens the room list, and either creates a
 * room through the settings dialog or joins the room id returned by the othersRoom callback, then
 * records me and roomId. Other connects a named device and creates or joins a room, asserting a
 * zero response code. Results are read from the views, from the fake server's rooms and inboxes,
 * and from GameServer.Commands filtered to the local player.
 */
using System.Linq;
using com.unity.mgobe;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>In the room: the ready list and its buttons, chat, and losing the connection.</summary>
public class RoomTests
{
    /// <summary>
    /// Each call to Enter replaces these, so a test can leave one room and start over in a freshly
    /// started game.
    /// </summary>
    private Game game;
    private ReadyListView view;
    private string me, roomId;

    /// <summary>Started, then on the room list; in a room of the player's own, or in the room another makes.</summary>
    private void Enter(System.Func<string> othersRoom = null)
    {
        game = Game.Started();
        view = Game.Find<ReadyListView>();
        me = MgobeServer.PlayerIdOf(SystemInfo.deviceUniqueIdentifier);
        game.Controller.startMenuStartGameButton.onClick.Invoke();
        Assert.True(game.Until(() => List.isActiveAndEnabled));
        string room = othersRoom?.Invoke();
        if (room == null)
        {
            Create();
        }
        else
        {
            List.TryJoinRoom(room);
            InRoom();
        }
    }

    private static RoomListView List => Game.Find<RoomListView>();
    private static RoomSettingsView Settings => Game.Find<RoomSettingsView>();

    private void Create()
    {
        List.TryCreateRoom();
        Assert.True(game.Until(() => Settings.isActiveAndEnabled));
        // As creator the player may change the rules, so the paint time arrow is interactable.
        Assert.True(Settings.paintTimeNode.rightButton.interactable);
        // Confirming the settings dialog creates the room.
        Settings.OnConfirmClicked();
        InRoom();
    }

    private void InRoom()
    {
        // The ready list counts as entered only when fully faded in and the room list is gone.
        Assert.True(game.Until(() => view.isActiveAndEnabled && !view.isFadingIn && !List.isActiveAndEnabled), "no ready list");
        // The room id is taken from the server, which works both for a created and a joined room.
        roomId = MgobeServer.RoomIdOf(me);
    }

    /// <summary>Another device: connects, then joins the room (or creates one with the given dictionary).</summary>
    private static string Other(string name, int seed, string room = null, string dict = "default")
    {
        // Connect returns the player id used by all later calls for that device.
        var id = MgobeServer.Connect(name);
        var player = new PlayerInfoPara { Name = name, CustomProfile = JsonConvert.SerializeObject(new UserProperties { userIconSeed = seed }) };
        // Starting from the defaults, only the dictionary name changes, so the room list and ready
        // list can show it.
        var props = DrawGameRoomCustomProperties.GetDefault();
        props.dictName = dict;
        // A non-zero code from create or join fails the test at once.
        Assert.Equal(0, (room == null
            ? MgobeServer.CreateRoomAs(id, new CreateRoomPara { RoomType = Constants.PublicGameMode, MaxPlayers = 16, PlayerInfo = player, CustomProperties = JsonConvert.SerializeObject(props) })
            : MgobeServer.JoinRoomAs(id, room, player)).Code);
        return id;
    }

    private bool Alerted(string text)
    {
        var alert = Game.Find<SimpleAlertView>();
        // Returns false instead of failing, so a test can also assert that an alert never appears;
        // the wait is bounded by 5.
        return game.Until(() => alert.isActiveAndEnabled && alert.text.text == text, 5);
    }

    private string Chat => string.Join("\n", Game.Find<ChatView>().Lines.Select(l => l.text));
    private ReadyListNode Head(int i) => view.headNodes[i];
    /// <summary>
    /// Counts only commands the local player sent, not those of the simulated players.
    /// </summary>
    private int Sent(string cmd) => GameServer.Commands.Count(c => c.Cmd == cmd && c.PlayerId == me);

    [Fact]
    public void TheReadyListShowsThePlayersAndFollowsTheRoom()
    {
        string bob = null;
        // Bob's id is captured by the closure while Enter runs it, so the test can act as him
        // later.
        Enter(() => MgobeServer.RoomIdOf(bob = Other("Bob", 11, null, "动物")));
        Assert.Equal(roomId, view.roomIDText.text);
        Assert.Equal("动物", view.dictionaryText.text);
        // The owner takes slot 0 with the owner icon; the outline is not on his slot.
        Assert.Equal(("Bob", 11, true, false), (Head(0).nameText.text, Head(0).head.CurrentSeed.Value, Head(0).ownerIcon.enabled, Head(0).outline.enabled));
        // The local player's own slot is outlined and has no owner icon.
        Assert.Equal(("快爆玩家", false, true), (Head(1).nameText.text, Head(1).ownerIcon.enabled, Head(1).outline.enabled));
        // Slots 2 to 15 are empty and show the unknown mark with no seed, so the list has 16
        // heads.
        Assert.True(Head(2).unknownMark.enabled && Head(15).unknownMark.enabled && Head(2).head.CurrentSeed == null);

        var carol = Other("Carol", 22, roomId);
        Assert.True(game.Until(() => Head(2).nameText.text == "Carol"));
        Assert.Equal(22, Head(2).head.CurrentSeed);
        MgobeServer.SetStatusAs(carol, (ulong)new UserSharedBooleanMask { [UserSharedBooleanType.IsReady] = true });
        Assert.True(game.Until(() => Head(2).readyIcon.enabled));
        MgobeServer.SetNetworkState(carol, false);
        Assert.True(game.Until(() => Head(2).nameText.text == "[掉线] Carol"));
        // Resetting the room's properties to the defaults must update the dictionary label for
        // everyone.
        MgobeServer.ChangeRoomAs(bob, new ChangeRoomPara { CustomProperties = JsonConvert.SerializeObject(DrawGameRoomCustomProperties.GetDefault()) });
        Assert.True(game.Until(() => view.dictionaryText.text == "默认随机词库"));

        // When the owner leaves, the local player is told and everyone moves up a slot: the player
        // at 0, carol at 1, slot 2 empty.
        MgobeServer.LeaveRoomAs(bob);
        Assert.True(Alerted("您成为了房主！"));
        Assert.Equal(("快爆玩家", true), (Head(0).nameText.text, Head(0).ownerIcon.enabled));
        Assert.Equal("[掉线] Carol", Head(1).nameText.text);
        Assert.True(Head(2).unknownMark.enabled);
    }

    [Fact]
    public void ReadyTogglesTheFlagForEveryoneAndTellsTheGameServer()
    {
        Enter();
        // A player who creates a room is not told they became owner.
        Assert.False(Alerted("您成为了房主！"));
        var bob = Other("Bob", 1, roomId);
        // Ready sends RD, shows the icon and changes the button text.
        view.OnReadyButtonClicked();
        Assert.True(game.Until(() => Sent("RD") == 1 && Head(0).readyIcon.enabled));
        Assert.Equal("准备就绪", view.readyButtonText.text);
        // Readiness is kept in the player's shared status on the server, and the change is
        // broadcast to bob.
        bool IsReady() => ((UserSharedBooleanMask)MgobeServer.GetRoom(roomId).PlayerList.First(p => p.Id == me).CustomPlayerStatus)[UserSharedBooleanType.IsReady];
        Assert.True(IsReady());
        Assert.Contains(MgobeServer.InboxOf(bob).Broadcasts, b => b is ChangeCustomPlayerStatusBst s && s.ChangePlayerId == me);

        // A second click sends CRD and clears the same flag.
        view.OnReadyButtonClicked();
        Assert.True(game.Until(() => Sent("CRD") == 1 && !Head(0).readyIcon.enabled));
        Assert.False(IsReady());
        Assert.Equal("准备", view.readyButtonText.text);
    }

    [Fact]
    public void OnlyTheOwnerKicksAndTheKickedPlayerIsBackOnTheRoomList()
    {
        Enter();
        var bob = Other("Bob", 1, roomId);
        view.OnKickButtonClicked();
        // Kick mode marks only the others; the owner's own slot 0 gets no kick icon.
        Assert.True(game.Until(() => Head(1).kickIcon.enabled));
        Assert.False(Head(0).kickIcon.enabled);
        // Clicks on the player's own slot and on an empty slot are expected to change nothing.
        Head(0).OnClick();
        Head(2).OnClick();
        // The button toggles, so this second click leaves kick mode, and a click on bob then
        // leaves him in the room.
        view.OnKickButtonClicked();
        Assert.True(game.Until(() => !Head(1).kickIcon.enabled));
        Head(1).OnClick();
        game.Run(0.5f);
        Assert.Equal(bob, MgobeServer.GetRoom(roomId).PlayerList[1].Id);
        view.OnKickButtonClicked();
        Assert.True(game.Until(() => Head(1).kickIcon.enabled));
        Head(1).OnClick();
        // In kick mode a click removes bob, who leaves the room and receives the remove broadcast.
        Assert.True(game.Until(() => MgobeServer.RoomIdOf(bob) == null));
        Assert.Equal(me, MgobeServer.GetRoom(roomId).PlayerList.Single().Id);
        Assert.Contains(MgobeServer.InboxOf(bob).Broadcasts, b => b is RemovePlayerBst r && r.RemovePlayerId == bob);

        // In another's room: no kick mode, and being removed takes the player back to the list.
        string carol = null;
        // A new Enter starts a fresh game in a room owned by carol.
        Enter(() => MgobeServer.RoomIdOf(carol = Other("Carol", 2)));
        view.OnKickButtonClicked();
        Assert.True(Alerted("只有房主才能踢人"));
        // Even calling the head handler directly does not remove the owner.
        view.OnKickHeadClicked(carol);
        game.Run(0.5f);
        Assert.False(Head(0).kickIcon.enabled);
        Assert.Equal(2, MgobeServer.GetRoom(roomId).PlayerList.Count);
        // Being removed by the owner alerts the player and returns them to the room list.
        MgobeServer.RemovePlayerAs(carol, me);
        Assert.True(Alerted("您被移出了房间"));
        Assert.True(game.Until(() => List.isActiveAndEnabled && !view.isActiveAndEnabled));
    }

    [Fact]
    public void TheOwnerChangesTheSettingsForEveryoneAndOthersOnlySeeThem()
    {
        // Carol's room: the player sees its rules, cannot change them, and sends nothing.
        string carol = null;
        Enter(() => MgobeServer.RoomIdOf(carol = Other("Carol", 2, null, "动物")));
        view.OnSettingsButtonClicked();
        Assert.True(game.Until(() => Settings.isActiveAndEnabled));
        // A non-owner sees the rules with a close button in place of save, and every value is
        // read-only.
        Assert.Equal(("关闭", "动物", "公开房间"), (Settings.confirmText.text, (string)Settings.dictionaryNode.GetCurrentData(), (string)Settings.publicNode.GetCurrentData()));
        Assert.False(Settings.paintTimeNode.rightButton.interactable);
        Settings.OnConfirmClicked();
        Assert.True(game.Until(() => !Settings.isActiveAndEnabled));
        game.Run(0.5f);
        // Closing the dialog as a non-owner sends no room change.
        Assert.DoesNotContain(MgobeServer.InboxOf(carol).Broadcasts, b => b is ChangeRoomBst);

        // Back on the list, a room of his own: he changes its rules for everyone; a cancel changes nothing.
        view.OnBackButtonClicked();
        Assert.True(game.Until(() => List.isActiveAndEnabled && !view.isActiveAndEnabled));
        Create();
        var bob = Other("Bob", 1, roomId);
        // Cancel runs first, then save, so the cancelled change must not stick.
        foreach (bool save in new[] { false, true })
        {
            view.OnSettingsButtonClicked();
            Assert.True(game.Until(() => Settings.isActiveAndEnabled));
            Assert.Equal("保存", Settings.confirmText.text);
            // One right click moves the paint time from 60 to 90 and flips the room to private.
            Settings.paintTimeNode.OnRightClicked();
            Settings.publicNode.OnRightClicked();
            (save ? (System.Action)Settings.OnConfirmClicked : Settings.OnCancelClicked)();
            Assert.True(game.Until(() => !Settings.isActiveAndEnabled));
            game.Run(0.5f);
            Assert.Equal(save, MgobeServer.GetRoom(roomId).IsPrivate);
            // After cancel the room stays public at 60; after save it is private at 90.
            Assert.Equal(save ? 90 : 60, JsonConvert.DeserializeObject<DrawGameRoomCustomProperties>(MgobeServer.GetRoom(roomId).CustomProperties).paintTime);
        }

        Assert.Contains(MgobeServer.InboxOf(bob).Broadcasts, b => b is ChangeRoomBst c && c.RoomInfo.IsPrivate);
    }

    [Fact]
    public void CopyPutsTheShareTextOnTheClipboardAndLeavingClearsIt()
    {
        Enter();
        var bob = Other("Bob", 1, roomId);
        view.OnCopyClicked();
        // The share text wraps the room id in [@ and @].
        Assert.Contains("[@" + roomId + "@]", GUIUtility.systemCopyBuffer);
        Assert.True(Alerted("您也可以直接粘贴分享文本！"));

        view.OnBackButtonClicked();
        Assert.True(game.Until(() => List.isActiveAndEnabled && !view.isActiveAndEnabled));
        // Leaving the room empties the clipboard, and bob becomes owner.
        Assert.True(string.IsNullOrEmpty(GUIUtility.systemCopyBuffer));
        Assert.Null(MgobeServer.RoomIdOf(me));
        Assert.Contains(MgobeServer.InboxOf(bob).Broadcasts, b => b is LeaveRoomBst l && l.LeavePlayerId == me);
        Assert.Equal(bob, MgobeServer.GetRoom(roomId).Owner);
    }

    [Fact]
    public void ChatReachesTheOthersAndShowsTheRoomsNews()
    {
        Enter();
        var chat = Game.Find<ChatView>();
        var bob = Other("Bob", 1, roomId);
        game.Run(0.5f);
        // Surrounding spaces are trimmed before sending, and the input is cleared afterwards.
        chat.input.text = "  你好  ";
        chat.OnSendClicked();
        Assert.Equal(("你好", me), (MgobeServer.InboxOf(bob).Chats.Single().Msg, MgobeServer.InboxOf(bob).Chats.Single().SendPlayerId));
        Assert.Equal("", chat.input.text);
        chat.OnSendClicked();
        // An 80-character message arrives cut to 64 characters.
        chat.input.text = new string('长', 80);
        chat.OnSendClicked();
        Assert.Equal(64, MgobeServer.InboxOf(bob).Chats.Last().Msg.Length);

        // Bob's chat, his drop, his return and his leaving each give a line in the local chat.
        MgobeServer.SendChatAs(bob, "hi");
        MgobeServer.SetNetworkState(bob, false);
        MgobeServer.SetNetworkState(bob, true);
        MgobeServer.LeaveRoomAs(bob);
        game.Run(0.5f);
        Assert.Equal(2, MgobeServer.InboxOf(bob).Chats.Count);
        Assert.Contains("Bob 加入了房间。", Chat);
        Assert.Contains("快爆玩家</color>: 你好", Chat);
        Assert.Contains("Bob</color>: hi", Chat);
        Assert.Contains("Bob 掉线了。", Chat);
        Assert.Contains("Bob 重新上线了。", Chat);
        Assert.Contains("Bob 离开了房间。", Chat);
    }

    [Fact]
    public void ChatArrivingBetweenFramesKeepsTheLastTwenty()
    {
        Enter();
        var chat = Game.Find<ChatView>();
        var bob = Other("Bob", 1, roomId);
        game.Run(0.5f);
        // Twenty-five messages arrive before the next frame runs.
        for (int i = 0; i < 25; i++)
        {
            MgobeServer.SendChatAs(bob, "m" + i + ".");
        }

        game.Run(0.5f);
        // Only the last twenty messages, m5 to m24, are kept, plus one earlier line, 21 in all.
        Assert.Equal(21, chat.Lines.Count);
        Assert.DoesNotContain("m4.", Chat);
        Assert.Contains("m5.", Chat);
        Assert.Contains("m24.", Chat);
    }

    [Fact]
    public void LosingTheConnectionAlertsAndItsReturnAsksForTheStateAgain()
    {
        Enter();
        // The entry's own GCS requests are counted first, so the reconnect must add exactly one
        // more.
        game.Run(1.5f);
        int asked = Sent("GCS");
        MgobeServer.SetNetworkState(me, false);
        Assert.True(Alerted("您已与服务器失去连接"));
        Assert.Contains("与服务器失去连接，请检查您的网络。", Chat);
        MgobeServer.SetNetworkState(me, true);
        Assert.True(game.Until(() => Sent("GCS") == asked + 1));
        Assert.Contains("网络恢复，正在重新同步状态。", Chat);
    }

    [Fact]
    public void ARoomStateOfANewerVersionTakesThePlayerOutToUpdate()
    {
        Enter();
        var bob = Other("Bob", 1, roomId);
        // The stamp is one second ahead of now, so the client takes this state as the newest.
        long now = (System.DateTime.UtcNow.Ticks - Constants.TickFrom1970) / System.TimeSpan.TicksPerMillisecond + 1000;
        // The state claims version 2, above the version 1 the other tests push.
        GameServer.PushState(roomId, JsonConvert.SerializeObject(new { Version = 2, Stage = 0, StartServerUTC = now, CurrentServerUTC = now }));
        Assert.True(game.Until(() => game.Dialog.CurrentText == "游戏已经更新，请更新后继续游戏。"));
        // Before the dialog shows, the player has already left the room, and bob is its owner.
        Assert.Null(MgobeServer.RoomIdOf(me));
        Assert.Equal(bob, MgobeServer.GetRoom(roomId).Owner);
        // Accepting the dialog opens the update page and returns the player to the room list.
        game.Dialog.OnYesClicked();
        Assert.Contains("https://www.3839.com/a/137599.htm", EngineLoop.OpenedUrls);
        Assert.True(game.Until(() => List.isActiveAndEnabled && !view.isActiveAndEnabled));
    }
}
