/*
 * Drives the lobby screens end to end: each test starts the game, opens the room list and uses
 * MgobeServer calls to create, fill, lock or leave rooms as other players. It then checks what the
 * list rows, alerts, dialogs and the server's room state show. The helpers share one pattern: act
 * on a view, then run game time until a condition holds, because screen switches turn the
 * EventSystem off while they play. AssertInGame is the common end point. It waits for the ready
 * list, then checks server membership and a "GCS" command sent by this player.
 */
using System.Linq;
using com.unity.mgobe;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>The lobby: the room list, joining, quick match, creating a room, joining by code.</summary>
public class LobbyTests
{
    /// <summary>
    /// The local player's server id, derived from the device identifier, so checks can look up the
    /// room the game's own player is in; RoomIdOf(Me) is null while that player is in no room.
    /// </summary>
    private static string Me => MgobeServer.PlayerIdOf(SystemInfo.deviceUniqueIdentifier);

    /// <summary>Another player (another device) makes a room; its id.</summary>
    private static string RoomBy(string player, bool isPublic = true, string dict = "default", int paintTime = 60)
    {
        // Connect gives the id under which the CreateRoomAs call below acts for that player.
        var id = MgobeServer.Connect(player);
        // isPublic picks the room type and the private flag together; the custom properties carry
        // the paint time and dictionary that a list row later shows, e.g. paintTime 30 + 11 = 41
        // appears as the row's timer.
        var rsp = MgobeServer.CreateRoomAs(id, new CreateRoomPara
        {
            RoomName = player, RoomType = isPublic ? Constants.PublicGameMode : Constants.PrivateGameMode, MaxPlayers = 16,
            IsPrivate = !isPublic,
            CustomProperties = JsonConvert.SerializeObject(new DrawGameRoomCustomProperties { paintTime = paintTime, dictName = dict, maxRound = 16, loop = 1 }),
            PlayerInfo = Profile(player),
        });
        // A non-zero code means the create failed; asserting here stops the test before it reads
        // Data as a CreateRoomRsp.
        Assert.Equal(0, rsp.Code);
        return ((CreateRoomRsp)rsp.Data).RoomInfo.Id;
    }

    /// <summary>
    /// userIconSeed is just the name length, e.g. "p11" gives 3; the same profile shape is used for
    /// both creating and joining.
    /// </summary>
    private static PlayerInfoPara Profile(string player) => new()
    {
        Name = player, CustomProfile = JsonConvert.SerializeObject(new UserProperties { hykbID = player, userIconSeed = player.Length }),
    };

    /// <summary>Started, then the start button pressed: the room list on screen, synced, input back.</summary>
    private static (Game, RoomListView) InRoomList()
    {
        var game = Game.Started();
        var list = Game.Find<RoomListView>();
        game.Controller.startMenuStartGameButton.onClick.Invoke();
        // Input is off while the screen switch runs, so waiting for both the list and the
        // EventSystem means later clicks reach the view.
        Assert.True(game.Until(() => list.isActiveAndEnabled && Game.Find<EventSystem>().enabled));
        // A further 0.2 s of game time lets the list's first fetch finish before the caller reads
        // it.
        game.Run(0.2f);
        return (game, list);
    }

    /// <summary>
    /// Only active rows count; inactive rows are unused slots, so an empty page gives an empty
    /// array and the order is the on-screen row order.
    /// </summary>
    private static string[] Shown(RoomListView list) =>
        list.roomListNodes.Where(n => n.gameObject.activeSelf).Select(n => n.roomID).ToArray();

    private static void Refresh(Game game, RoomListView list, int offset = 0)
    {
        // offset is passed straight through; the paging tests use 1 for the second page of ten.
        list.TryToRefresh(offset);
        game.Run(0.2f);
    }

    private static string Alert(Game game, string text)
    {
        var alert = Game.Find<SimpleAlertView>();
        // The wait's result is not asserted: returning the shown text lets the caller's
        // Assert.Equal report what actually appeared if the expected alert never came within 5 s.
        game.Until(() => alert.isActiveAndEnabled && alert.text.text == text, 5);
        return alert.text.text;
    }

    /// <summary>Until the game view shows the ready list of the room the player is in.</summary>
    private static void AssertInGame(Game game, string roomId)
    {
        var ready = Game.Find<ReadyListView>();
        Assert.True(game.Until(() => ready.isActiveAndEnabled && Game.Find<EventSystem>().enabled), "the ready list did not open");
        // Opening the game view must also hide the room list.
        Assert.False(Game.Find<RoomListView>().gameObject.activeSelf);
        Assert.Equal(roomId, MgobeServer.RoomIdOf(Me));
        // A "GCS" command from this player for this room must have reached GameServer after
        // joining.
        Assert.Contains(GameServer.Commands, c => c.PlayerId == Me && c.RoomId == roomId && c.Cmd == "GCS");
    }

    [Fact]
    public void StartMenuToRoomListAndBack()
    {
        var game = Game.Started();
        var events = Game.Find<EventSystem>();
        var start = game.Controller.startMenuView;
        var list = Game.Find<RoomListView>();
        game.Controller.startMenuStartGameButton.onClick.Invoke();
        // Input goes off immediately on the press and comes back only when the switch ends; the
        // same holds on the way back to the start menu.
        Assert.False(events.enabled);
        Assert.True(game.Until(() => events.enabled));
        Assert.True(list.gameObject.activeSelf);
        Assert.False(start.activeSelf);

        list.QuitToStartMenu();
        Assert.False(events.enabled);
        Assert.True(game.Until(() => events.enabled));
        Assert.True(start.activeSelf);
        Assert.False(list.gameObject.activeSelf);
    }

    [Fact]
    public void BrowsingShowsPublicRoomsNewestFirstTenAPage()
    {
        var (game, list) = InRoomList();
        // Before any room exists the page is empty, the no-rooms text shows, and quick match and
        // next are both disabled.
        Assert.Empty(Shown(list));
        Assert.Contains("还没有房间", Program.Screen());
        Assert.False(list.randomJoinButton.interactable);
        Assert.False(list.nextButton.interactable);

        // Twelve public rooms p0..p11 created in order; only p11 gets the 动物 dictionary and paint
        // time 41.
        var rooms = Enumerable.Range(0, 12).Select(i => RoomBy("p" + i, dict: i == 11 ? "动物" : "default", paintTime: 30 + i)).ToList();
        // A private room, which must never appear in the browse list.
        RoomBy("secret", isPublic: false);
        var playing = rooms[11];
        // A second player joins p11 and joining is then forbidden, so the row shows 2/16 and the
        // gaming mark.
        MgobeServer.JoinRoomAs(MgobeServer.Connect("q"), playing, Profile("q"));
        MgobeServer.ChangeRoomAs(MgobeServer.PlayerIdOf("p11"), new ChangeRoomPara { IsForbidJoin = true });
        // Not yet: the list refreshes every autoRefreshTime seconds.
        game.Run(1);
        Assert.Empty(Shown(list));
        // After autoRefreshTime more seconds the automatic refresh has run.
        game.Run(list.autoRefreshTime);
        // Newest first, ten a page: rooms[11] down to rooms[2], with the private room absent.
        Assert.Equal(rooms.AsEnumerable().Reverse().Take(10), Shown(list));
        Assert.DoesNotContain("还没有房间", Program.Screen());
        Assert.False(list.prevButton.interactable);
        Assert.True(list.nextButton.interactable);
        var node = list.roomListNodes[0];
        // The name text holds the room id, not the RoomName given at creation; the timer shows 41
        // with its unit in size-32 rich text.
        Assert.Equal((playing, "动物", "2/16", "41<size=32>秒</size>", true),
            (node.roomNameText.text, node.dictionaryNameText.text, node.roomCapacityText.text, node.roomTimerText.text, node.gamingMark.enabled));
        node = list.roomListNodes[1];
        // Row 1 is p10: the "default" dictionary is shown as 默认, one player, no gaming mark.
        Assert.Equal(("默认", "1/16", false), (node.dictionaryNameText.text, node.roomCapacityText.text, node.gamingMark.enabled));

        // Offset 1 gives the second page, where only p1 and p0 remain, newest first; next is off
        // because no third page exists.
        Refresh(game, list, 1);
        Assert.Equal(new[] { rooms[1], rooms[0] }, Shown(list));
        Assert.True(list.prevButton.interactable);
        Assert.False(list.nextButton.interactable);

        // The second page empties: the list steps back to the first.
        MgobeServer.LeaveRoomAs(MgobeServer.PlayerIdOf("p0"));
        MgobeServer.LeaveRoomAs(MgobeServer.PlayerIdOf("p1"));
        // With their only players gone the two rooms no longer list, and the view falls back to
        // the first page. The remaining ten rooms fill exactly one page, so next stays off: a full
        // page alone does not enable it.
        Refresh(game, list);
        Assert.Equal(10, Shown(list).Length);
        Assert.False(list.prevButton.interactable);
        Assert.False(list.nextButton.interactable);
    }

    [Fact]
    public void NextOnlyWhereAPageLies()
    {
        var (game, list) = InRoomList();
        // Twenty rooms make exactly two full pages.
        for (int i = 0; i < 20; i++)
        {
            RoomBy("p" + i);
        }

        Refresh(game, list);
        Assert.True(list.nextButton.interactable);
        Refresh(game, list, 1);
        Assert.Equal(10, Shown(list).Length);
        // The second page is full with ten rows, yet next is off because nothing lies beyond it.
        Assert.False(list.nextButton.interactable);
    }

    [Fact]
    public void JoiningFromTheListRefusesPlayingAndFullRooms()
    {
        var (game, list) = InRoomList();
        var open = RoomBy("open");
        var full = RoomBy("full");
        // Fifteen joins plus the creator bring "full" to 16 of its 16 seats.
        for (int i = 1; i < 16; i++)
        {
            MgobeServer.JoinRoomAs(MgobeServer.Connect("f" + i), full, Profile("f" + i));
        }

        var playing = RoomBy("playing");
        MgobeServer.ChangeRoomAs(MgobeServer.PlayerIdOf("playing"), new ChangeRoomPara { IsForbidJoin = true });
        Refresh(game, list);
        // Finds a row by room id; First throws if the room is not on the page.
        RoomListNode Node(string id) => list.roomListNodes.First(n => n.roomID == id);

        Node(playing).OnSelfButtonClicked();
        Assert.Equal("不能加入正在游戏中的房间", Alert(game, "不能加入正在游戏中的房间"));
        Node(full).OnSelfButtonClicked();
        Assert.Equal("不能加入已经满员的房间", Alert(game, "不能加入已经满员的房间"));
        // Neither refused click put the player in a room.
        Assert.Null(MgobeServer.RoomIdOf(Me));

        Node(open).OnSelfButtonClicked();
        AssertInGame(game, open);
        // Two players: the creator and this player.
        Assert.Equal(2, MgobeServer.GetRoom(open).PlayerList.Count);
    }

    [Theory]
    [InlineData("open")]
    [InlineData("none open")]
    [InlineData("offline")]
    public void QuickMatchJoinsAnOpenRoomOrMakesOne(string rooms)
    {
        // Three cases: an open room exists, only a playing room exists, or this player's network
        // is off.
        var (game, list) = InRoomList();
        var playing = RoomBy("playing");
        MgobeServer.ChangeRoomAs(MgobeServer.PlayerIdOf("playing"), new ChangeRoomPara { IsForbidJoin = true });
        var open = rooms == "open" ? RoomBy("open") : null;
        Refresh(game, list);
        Assert.True(list.randomJoinButton.interactable);
        if (rooms == "offline")
        {
            // The network goes off after the refresh, so the button is still enabled and the
            // failure comes from the match request itself.
            MgobeServer.SetNetworkState(Me, false);
        }

        list.TryRandomStartGame();
        if (rooms == "offline")
        {
            // Offline, the match ends in an error dialog and no room is joined; the test stops
            // there.
            Assert.True(game.Until(() => game.Dialog.CurrentText?.StartsWith("[10004]") == true));
            Assert.Null(MgobeServer.RoomIdOf(Me));
            return;
        }

        Assert.True(game.Until(() => MgobeServer.RoomIdOf(Me) != null));
        var joined = MgobeServer.RoomIdOf(Me);
        AssertInGame(game, joined);
        // A room forbidden to join is never picked.
        Assert.NotEqual(playing, joined);
        if (open != null)
        {
            Assert.Equal(open, joined);
        }
        else
        {
            // With no open room, quick match creates one: public type, not private, 16 seats, only
            // this player in it.
            var made = MgobeServer.GetRoom(joined);
            Assert.Equal((Constants.PublicGameMode, false, 16u, 1), (made.Type, made.IsPrivate, made.MaxPlayers, made.PlayerList.Count));
        }
    }

    [Fact]
    public void CreatingARoomWithChosenSettings()
    {
        var (game, list) = InRoomList();
        var view = Game.Find<RoomSettingsView>();
        list.TryCreateRoom();
        Assert.True(game.Until(() => view.isActiveAndEnabled));
        Assert.Equal("创建房间", view.titleText.text);
        // Cancel closes the settings without creating a room and leaves the list active.
        view.OnCancelClicked();
        Assert.True(game.Until(() => !view.gameObject.activeSelf));
        game.Run(1);
        Assert.Null(MgobeServer.RoomIdOf(Me));
        Assert.True(list.isActiveAndEnabled);

        list.TryCreateRoom();
        Assert.True(game.Until(() => view.isActiveAndEnabled));
        // Each arrow steps one setting: paint time ends at 90, rounds at 14, loop at 2, the public
        // toggle at private, and the dictionary moves to another entry.
        view.paintTimeNode.OnRightClicked();
        view.dictionaryNode.OnRightClicked();
        view.roundNode.OnLeftClicked();
        view.loopNode.OnRightClicked();
        view.publicNode.OnRightClicked();
        var dict = view.dictionaryNode.text.text;
        Assert.Equal(("90", "14", "2", "私密房间"), (view.paintTimeNode.text.text, view.roundNode.text.text, view.loopNode.text.text, view.publicNode.text.text));
        // The dictionary has moved off the default random one.
        Assert.NotEqual("默认随机词库", dict);
        view.OnConfirmClicked();
        Assert.True(game.Until(() => MgobeServer.RoomIdOf(Me) != null));
        var id = MgobeServer.RoomIdOf(Me);
        AssertInGame(game, id);
        var room = MgobeServer.GetRoom(id);
        Assert.Equal((Constants.PrivateGameMode, true, 16u), (room.Type, room.IsPrivate, room.MaxPlayers));
        var props = JsonConvert.DeserializeObject<DrawGameRoomCustomProperties>(room.CustomProperties);
        // The chosen values land in the room's custom properties JSON, with the dictionary name
        // exactly as the node displayed it.
        Assert.Equal((90, dict, 14, 2), (props.paintTime, props.dictName, props.maxRound, props.loop));

        // Not listed to others, but joined by its code.
        GetRoomListRsp listed = null;
        // listed is read on the next line, so the callback has to run before GetRoomList returns.
        Room.GetRoomList(new GetRoomListPara { PageNo = 1, PageSize = 10, RoomType = Constants.PrivateGameMode }, e => listed = (GetRoomListRsp)e.Data);
        // Total is 0 even when asking for the private type: private rooms are never listed.
        Assert.Equal(0ul, listed.Total);
        Assert.Equal(0, MgobeServer.JoinRoomAs(MgobeServer.Connect("friend"), id, Profile("friend")).Code);
    }

    [Fact]
    public void SearchJoinsTheCodeTypedIn()
    {
        var (game, list) = InRoomList();
        var search = Game.Find<SearchRoomView>();
        var code = RoomBy("friend", isPublic: false);
        // The code sits inside other text between [@ and @]; opening search fills the input with
        // the code alone.
        GUIUtility.systemCopyBuffer = "来画画[@" + code + "@]";
        list.OnSearchButtonClicked();
        Assert.True(game.Until(() => search.isActiveAndEnabled && !search.isFadingIn));
        Assert.Equal(code, search.roomIdInput.text);
        // Emptied so that reopening later shows the last typed text rather than a code from the
        // clipboard.
        GUIUtility.systemCopyBuffer = "";

        // Whitespace-only input counts as empty and raises the enter-a-room-number alert.
        search.roomIdInput.text = " ";
        search.OnConfirmClicked();
        Assert.Equal("请输入房间号", Alert(game, "请输入房间号"));
        search.roomIdInput.text = "NOSUCHONE";
        search.OnConfirmClicked();
        // An unknown id closes the search view and opens an error dialog; the player stays in no
        // room.
        Assert.True(game.Until(() => game.Dialog.CurrentText?.StartsWith("[20002]") == true));
        Assert.False(search.gameObject.activeSelf);
        game.Dialog.OnYesClicked();
        Assert.Null(MgobeServer.RoomIdOf(Me));

        list.OnSearchButtonClicked();
        Assert.True(game.Until(() => search.isActiveAndEnabled && !search.isFadingIn));
        // Reopening keeps the last id typed, even a failed one.
        Assert.Equal("NOSUCHONE", search.roomIdInput.text);
        search.roomIdInput.text = code;
        search.OnConfirmClicked();
        AssertInGame(game, code);
    }

    [Theory]
    [InlineData("{0}", true)]
    [InlineData("快来一起画[@{0}@]吧", false)]
    public void ACodeOnTheClipboardAsksToJoinOnFocus(string clipboard, bool yes)
    {
        var (game, _) = InRoomList();
        var code = RoomBy("friend", isPublic: false);
        GUIUtility.systemCopyBuffer = string.Format(clipboard, code);
        // Regaining application focus is what triggers the clipboard check.
        EngineLoop.SetApplicationFocus(true);
        game.Answer("是否加入来自分享的房间？", yes);
        // The clipboard is emptied whichever answer is given.
        Assert.Equal("", GUIUtility.systemCopyBuffer);
        if (yes)
        {
            AssertInGame(game, code);
        }
        else
        {
            // Two seconds pass with no join, so declining did nothing.
            game.Run(2);
            Assert.Null(MgobeServer.RoomIdOf(Me));
        }
    }
}
