/*
 * Tests the launch steps that follow the licence check, each on a fresh Game from
 * Game.BehindLicence or Game.Started. A test sets the account, init or login results, bans or
 * rooms on UnityMiddleware, CloudFunctionsServer and MgobeServer, mostly right after building and
 * before any call to Until. Until is what runs frames, and the test then waits for GameReady, a
 * dialog text or a quit request. AssertDialog checks a dialog's text and which buttons show. Click
 * invokes a button's listeners directly. RunStep runs a single controller step on its own and
 * waits for it to finish.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using com.m3839.sdk;
using com.m3839.sdk.unity;
using com.unity.mgobe;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The launch behind the licence check: sign-in, ban check, dictionaries, privacy, connecting, the last room.</summary>
public class LaunchTests
{
    /// <summary>
    /// Dialogs are matched by whole-string equality, so these must equal the game's texts exactly.
    /// </summary>
    private const string LoginText = "请您先登录好游快爆", ReturnText = "要返回上次所在的房间继续游戏吗？";

    /// <summary>
    /// The room server's id for this device, the same device id the game connects with, used for
    /// every MgobeServer lookup of the player.
    /// </summary>
    private static string Me => MgobeServer.PlayerIdOf(SystemInfo.deviceUniqueIdentifier);

    /// <summary>
    /// The account is set after BehindLicence and before any frame, so the login picks it up and
    /// hands its id and nick to HykbPlatform.getUser.
    /// </summary>
    [Fact]
    public void SignInInitsThenLogsInWithThePlatformAccount()
    {
        var game = Game.BehindLicence();
        UnityMiddleware.SetAccount("20240001", "画手小王");
        Assert.True(game.Until(() => game.Controller.GameReady));
        Assert.True(HykbPlatform.isInitOk());
        var user = HykbPlatform.getUser();
        Assert.Equal(("20240001", "画手小王"), (user.getUserId(), user.getNick()));
    }

    /// <summary>
    /// Two launches: the first clears the failure and retries to success, the second presses the
    /// close button and expects a quit request.
    /// </summary>
    [Fact]
    public void AnInitErrorAsksRetryOrClose()
    {
        var game = Game.BehindLicence();
        UnityMiddleware.FailInit(7, "网络不可用");
        AssertDialog(game, "网络不可用", "重试", "关闭游戏");
        // Clearing the failure before Retry lets the retried init succeed; left set, the same
        // dialog would come back.
        UnityMiddleware.FailInit(0, null);
        Click(game.Dialog.yesButton);
        Assert.True(game.Until(() => game.Controller.GameReady));
        Assert.NotNull(HykbPlatform.getUser());

        game = Game.BehindLicence();
        UnityMiddleware.FailInit(7, "网络不可用");
        AssertDialog(game, "网络不可用", "重试", "关闭游戏");
        Click(game.Dialog.noButton);
        Assert.True(game.Until(() => EngineLoop.QuitRequested));
    }

    /// <summary>
    /// With these codes the launch quits without showing the init message; other dialogs are not
    /// ruled out.
    /// </summary>
    [Theory]
    [InlineData(2005)]
    [InlineData(1102)]
    public void InitCodesThatQuitAskNothing(int code)
    {
        var game = Game.BehindLicence();
        UnityMiddleware.FailInit(code, "账号异常");
        Assert.True(game.Until(() => EngineLoop.QuitRequested));
        Assert.NotEqual("账号异常", game.Dialog.CurrentText);
    }

    /// <summary>
    /// The login refusal stays set across one retry, so the same dialog has to reappear before the
    /// refusal is cleared.
    /// </summary>
    [Fact]
    public void ARefusedLoginAsksToLogInAndTriesAgain()
    {
        var game = Game.BehindLicence();
        UnityMiddleware.FailLogin(3001);
        AssertDialog(game, LoginText, "重试", "关闭游戏");
        Click(game.Dialog.yesButton);
        // The click takes the dialog down at once, before the retried login refuses again.
        Assert.Null(game.Dialog.CurrentText);
        AssertDialog(game, LoginText, "重试", "关闭游戏");
        UnityMiddleware.FailLogin(0);
        Click(game.Dialog.yesButton);
        Assert.True(game.Until(() => game.Controller.GameReady));
        Assert.Equal(UnityMiddleware.DefaultUserId, HykbPlatform.getUser().getUserId());
    }

    /// <summary>
    /// The Yes button is hidden, and the launch stays at the account check for five seconds with no
    /// way forward but closing.
    /// </summary>
    [Fact]
    public void ABannedPlayerSeesTheBansEndAndCanOnlyClose()
    {
        var game = Game.BehindLicence();
        UnityMiddleware.SetAccount("banned-player", "捣乱者");
        // The dialog shows the ban end in local time with the current culture's format, so the
        // expected text is built the same way, not written out.
        string end = new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString(CultureInfo.CurrentCulture);
        AssertDialog(game, "您的账号已被封停<br>解封日期为" + end, null, "关闭游戏");
        game.Run(5);
        Assert.False(game.Controller.GameReady);
        Assert.Contains("正在校验账号数据", game.Controller.launchingText.text);
        Click(game.Dialog.noButton);
        Assert.True(EngineLoop.QuitRequested);
    }

    /// <summary>
    /// The ban is added after the player is in a room, three days ahead in Unix milliseconds, and
    /// CheckBan is restarted by hand because the launch already ran it.
    /// </summary>
    [Fact]
    public void ABanTakesThePlayerOutOfHisRoom()
    {
        var game = Game.Started();
        JoinThroughTheLobby(game);
        CloudFunctionsServer.Bans[UnityMiddleware.DefaultUserId] = DateTimeOffset.UtcNow.AddDays(3).ToUnixTimeMilliseconds();
        game.Controller.StartCoroutine(game.Call("CheckBan"));
        Assert.True(game.Until(() => game.Dialog.CurrentText?.StartsWith("您的账号已被封停") == true));
        // The server must drop the player from the room first; only then is the client's own room
        // state checked.
        Assert.True(game.Until(() => MgobeServer.RoomIdOf(Me) == null));
        Assert.False(NetworkManager.TryGetCurrentRoom(out _));
    }

    /// <summary>
    /// Run stops at ten game seconds or ten real seconds, whichever comes first. Within that time
    /// the launch only waits: no dialog and no GameReady.
    /// </summary>
    [Fact]
    public void CloudFunctionsDownHoldTheLaunchAtTheAccountCheck()
    {
        var game = Game.BehindLicence();
        CloudFunctionsServer.Stop();
        game.Run(10);
        Assert.False(game.Controller.GameReady);
        Assert.Contains("正在校验账号数据", game.Controller.launchingText.text);
        Assert.Null(game.Dialog.CurrentText);
    }

    /// <summary>
    /// Build alone suffices here: FetchDictionary runs by itself through RunStep. With the cloud
    /// down, only the default name remains; with it up, four names follow the default.
    /// </summary>
    [Fact]
    public void DictionaryNamesComeFromTheCloudElseTheDefaultStays()
    {
        var game = Game.Build();
        CloudFunctionsServer.Stop();
        RunStep(game, "FetchDictionary");
        Assert.Equal(new[] { "默认随机词库" }, UserInfo.dictionarySelection);
        CloudFunctionsServer.Start();
        RunStep(game, "FetchDictionary");
        Assert.Equal(new[] { "默认随机词库", "动物词库", "食物词库", "成语词库", "日常用品词库" }, UserInfo.dictionarySelection);
    }

    /// <summary>
    /// Consent is not preset, so the privacy window must show and hold the launch until Confirm is
    /// clicked.
    /// </summary>
    [Fact]
    public void PrivacyIsAskedOnceUntilConfirmed()
    {
        var game = Game.BehindLicence(privacyConsented: false);
        var window = game.Controller.privacyWindow;
        Assert.True(game.Until(() => window.gameObject.activeSelf));
        game.Run(5);
        Assert.True(window.gameObject.activeSelf);
        // Nothing connects while the window waits for consent.
        Assert.False(Listener.IsInited());
        Click(window.GetComponentsInChildren<Button>(true).Single(b => b.name == "Confirm"));
        Assert.True(game.Until(() => game.Controller.GameReady));
        Assert.False(window.gameObject.activeSelf);

        // The second launch keeps PlayerPrefs, so the consent stored by the Confirm click has to
        // be enough to skip the window.
        game = Game.BehindLicence(privacyConsented: false, clearPrefs: false);
        bool asked = false;
        // The wait ends as soon as the window shows or the game is ready. asked stays false only
        // if readiness came without the window.
        Assert.True(game.Until(() => (asked |= game.Controller.privacyWindow.gameObject.activeSelf) || game.Controller.GameReady));
        Assert.False(asked);
    }

    /// <summary>
    /// A wrong secret key with the right app id makes the boot refuse. The dialog shows the
    /// server's error code in brackets, then its message after a line break.
    /// </summary>
    [Fact]
    public void ConnectingBootsAndARefusedKeyAsksRetryOrQuit()
    {
        var setting = DrawGameSettings.Setting;
        var game = Game.BehindLicence();
        MgobeServer.Configure(setting.mgobeAPPID, "another-key");
        AssertDialog(game, $"[{MgobeServer.ErrAuth}]<br>boot refused: unknown game id or wrong secret key", "重试", "退出游戏");
        Assert.False(MgobeServer.IsOnline(Me));
        // The right key is restored before Retry, so the retried boot succeeds and the player
        // comes online.
        MgobeServer.Configure(setting.mgobeAPPID, setting.mgobeKey);
        Click(game.Dialog.yesButton);
        Assert.True(game.Until(() => game.Controller.GameReady));
        Assert.True(Listener.IsInited() && MgobeServer.IsOnline(Me));

        game = Game.BehindLicence();
        MgobeServer.Configure(setting.mgobeAPPID, "another-key");
        Assert.True(game.Until(() => game.Dialog.CurrentText?.StartsWith($"[{MgobeServer.ErrAuth}]") == true));
        Click(game.Dialog.noButton);
        Assert.True(game.Until(() => EngineLoop.QuitRequested));
    }

    /// <summary>
    /// The first game joins a room and is then cut off. The next two launches keep prefs and rooms,
    /// as a restart would, and answer the return question yes and then no.
    /// </summary>
    [Fact]
    public void APlayerStillInARoomIsAskedToReturn()
    {
        var game = Game.Started();
        string roomId = JoinThroughTheLobby(game);
        // After EngineLoop.Reset the server still lists the player in the room but not as online,
        // the state of a game closed mid-room.
        EngineLoop.Reset();
        Assert.Equal(roomId, MgobeServer.RoomIdOf(Me));
        Assert.False(MgobeServer.IsOnline(Me));

        game = Game.BehindLicence(clearPrefs: false, keepRooms: true);
        game.Answer(ReturnText, true);
        Assert.True(game.Until(() => game.Controller.transitionManager.readyList.gameObject.activeSelf));
        Assert.True(NetworkManager.TryGetCurrentRoom(out var room) && room.RoomInfo.Id == roomId);

        // Answering no takes the player out of the room on the server, and the launch ends at the
        // start menu rather than the ready list.
        game = Game.BehindLicence(clearPrefs: false, keepRooms: true);
        game.Answer(ReturnText, false);
        Assert.True(game.Until(() => game.Controller.GameReady));
        Assert.Null(MgobeServer.RoomIdOf(Me));
        Assert.False(game.Controller.transitionManager.readyList.gameObject.activeSelf);
    }

    /// <summary>
    /// The room's custom version is 1 or 2. With 1, the question is asked and the player stays in
    /// the room; with 2, nothing is asked and the player has left the room by the time the game is
    /// ready.
    /// </summary>
    [Theory]
    [InlineData(1, true)]
    [InlineData(2, false)]
    public void OnlyARoomOfVersionZeroOrOneIsOffered(int version, bool asked)
    {
        var game = Game.BehindLicence();
        string me = MgobeServer.Connect(SystemInfo.deviceUniqueIdentifier);
        MgobeServer.CreateRoomAs(me, new CreateRoomPara
        {
            RoomName = "旧房间", RoomType = Constants.PublicGameMode, MaxPlayers = 16,
            CustomProperties = "{\"version\":" + version + "}", PlayerInfo = new PlayerInfoPara { Name = "快爆玩家" },
        });
        bool seen = false;
        Assert.True(game.Until(() => (seen |= game.Dialog.CurrentText == ReturnText) || game.Controller.GameReady));
        Assert.Equal(asked, seen);
        Assert.Equal(asked, MgobeServer.RoomIdOf(me) != null);
    }

    [Fact]
    public void RemovedWhileAskedTheQuestionCloses()
    {
        var game = Game.BehindLicence();
        // Another device owns the room, so it can remove this player while the return question is
        // on screen.
        string owner = MgobeServer.Connect("owner-device"), me = MgobeServer.Connect(SystemInfo.deviceUniqueIdentifier);
        var made = MgobeServer.CreateRoomAs(owner, new CreateRoomPara { RoomName = "房间", RoomType = Constants.PublicGameMode, MaxPlayers = 16 });
        MgobeServer.JoinRoomAs(me, ((CreateRoomRsp)made.Data).RoomInfo.Id, new PlayerInfoPara { Name = "快爆玩家" });
        Assert.True(game.Until(() => game.Dialog.CurrentText == ReturnText));
        // The removal takes the question down with no answer. The launch goes on to GameReady, and
        // an alert reports the removal.
        MgobeServer.RemovePlayerAs(owner, me);
        Assert.True(game.Until(() => game.Controller.GameReady));
        Assert.Null(game.Dialog.CurrentText);
        var alert = Game.Find<SimpleAlertView>();
        Assert.True(game.Until(() => alert.gameObject.activeSelf && alert.text.text == "您被移出了房间"));
    }

    [Fact]
    public void TheStartButtonShowsAndTickLogicFollowsTheRoom()
    {
        var game = Game.Started();
        Assert.True(game.Controller.startMenuStartGameButton.gameObject.activeSelf);
        Assert.False(game.Controller.launchingTextRoot.activeSelf);
        string roomId = JoinThroughTheLobby(game);
        Assert.True(game.Until(() => game.Controller.transitionManager.readyList.gameObject.activeSelf));
        // Joining must have sent a GCS command from this player for this room to GameServer.
        Assert.Contains(GameServer.Commands, c => c.RoomId == roomId && c.PlayerId == Me && c.Cmd == "GCS");
        // The room's only player carries the default nick the login returned.
        Assert.Equal(UnityMiddleware.DefaultNick, MgobeServer.GetRoom(roomId).PlayerList.Single().Name);
    }

    /// <summary>The start button, then the lobby's quick match; returns the room the player is in.</summary>
    private static string JoinThroughTheLobby(Game game)
    {
        var transition = game.Controller.transitionManager;
        Click(game.Controller.startMenuStartGameButton);
        Assert.True(game.Until(() => transition.roomList.gameObject.activeSelf));
        // Quick match from the room list. The wait is on the server's view, so the returned id is
        // the server's.
        Click(Game.Find<RoomListView>().randomJoinButton);
        Assert.True(game.Until(() => MgobeServer.RoomIdOf(Me) != null));
        return MgobeServer.RoomIdOf(Me);
    }

    private static void AssertDialog(Game game, string text, string yes, string no)
    {
        var dialog = game.Dialog;
        Assert.True(game.Until(() => dialog.CurrentText == text), "no dialog: " + text);
        // A hidden button compares as null; a shown one compares by its label text.
        Assert.Equal(yes, dialog.yesButton.gameObject.activeSelf ? dialog.yesText.text : null);
        Assert.Equal(no, dialog.noButton.gameObject.activeSelf ? dialog.noText.text : null);
    }

    /// <summary>
    /// Invokes the listeners directly, without pointer events or any interactable check.
    /// </summary>
    private static void Click(Button button) => button.onClick.Invoke();

    private static void RunStep(Game game, string step)
    {
        bool done = false;
        // The step runs on the controller, as the game's own steps do, and Then raises the flag
        // only after it has fully finished.
        game.Controller.StartCoroutine(Then(game.Call(step), () => done = true));
        Assert.True(game.Until(() => done));
    }

    private static IEnumerator Then(IEnumerator step, Action after)
    {
        // Yielding an IEnumerator from a coroutine runs it as a nested coroutine to its end before
        // the next line.
        yield return step;
        after();
    }
}
