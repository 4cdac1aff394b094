/*
 * Covers the platform-facing parts: reporting a player from the rewind screen to a cloud function,
 * the cloud word filter, the HykbPlatform SDK calls, and the licence check that blocks start-up.
 * The rewind tests share InRewindWithDrawing, which builds a room with a second player. They push
 * rewind states through GameServer.PushState, and each Push advances the shared stamp so every
 * state is newer than the last. Run wraps a callback-taking coroutine so a test can wait in game
 * time for its result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.m3839.sdk;
using com.m3839.sdk.bean;
using com.m3839.sdk.listener;
using com.m3839.sdk.unity;
using com.unity.mgobe;
using Newtonsoft.Json;
using Unity.Collections;
using UnityEngine;
using Xunit;

public class PlatformTests
{
    /// <summary>
    /// Start time of the last pushed state: set from the clock once per setup and incremented
    /// before every push.
    /// </summary>
    private static long stamp;

    /// <summary>
    /// The player in his own room with 小明 (platform id hykb-42), in the rewind with 小明's drawing
    /// on show in the first entry, and past the first 20 s of level time.
    /// </summary>
    private static (Game game, string roomId, string other) InRewindWithDrawing()
    {
        var game = Game.Started();
        game.Controller.startMenuStartGameButton.onClick.Invoke();
        Assert.True(game.Until(() => Find<RoomListView>().isActiveAndEnabled));
        Find<RoomListView>().TryCreateRoom();
        // Half a second lets the settings view come up before it is confirmed.
        game.Run(0.5f);
        Find<RoomSettingsView>().OnConfirmClicked();
        string roomId = null;
        // The assignment inside the predicate captures the room id as soon as the game's player
        // has one.
        Assert.True(game.Until(() => (roomId = MgobeServer.RoomIdOf(MgobeServer.PlayerIdOf(SystemInfo.deviceUniqueIdentifier))) != null));
        string other = MgobeServer.Connect("other-device");
        var profile = JsonConvert.SerializeObject(new UserProperties { hykbID = "hykb-42", userIconSeed = 3 });
        // 小明 joins with platform id hykb-42, the id that reports must name as their target.
        Assert.Equal(0, MgobeServer.JoinRoomAs(other, roomId, new PlayerInfoPara { Name = "小明", CustomProfile = profile }).Code);
        // Waits until the ready list shows and the ConnectionCircle count reaches 0 before any
        // state is pushed.
        Assert.True(game.Until(() => Find<ReadyListView>().isActiveAndEnabled && Find<ConnectionCircle>().RequireCount == 0));
        stamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        // Entry 0 is 小明's drawing.
        Push(game, roomId, GameStateJson.Rewinding.Paint, other, 0);
        game.Until(() => Time.timeSinceLevelLoad > 20);
        return (game, roomId, other);
    }

    /// <summary>Pushes the next rewind entry and runs until the given entry shows it.</summary>
    private static RewindNode Push(Game game, string roomId, GameStateJson.Rewinding type, string player, int entry)
    {
        // NowRound is entry + 1, so entry 0 is round 1; only Paint entries carry stroke data, and
        // every other type sends Paint as null.
        var state = new GameStateJson
        {
            Version = 1, Stage = GameStateJson.GameState.Rewinding, RewindingType = type, ThisPlayerID = player,
            StartServerUTC = ++stamp, Question = "苹果", Text = "苹果", Answer = "香蕉", NowLoop = 1, TotalLoop = 1, NowRound = entry + 1,
            ConfirmState = GameStateJson.eConfirmState.ValueOnLine,
            Paint = type == GameStateJson.Rewinding.Paint ? new[] { Stroke() } : null,
        };
        Assert.True(GameServer.PushState(roomId, JsonConvert.SerializeObject(state)));
        // entry chooses which rewind row to wait on for the pushed state.
        var node = Find<RewindView>().rewindNodes[entry];
        Assert.True(game.Until(() => node.isActiveAndEnabled));
        return node;
    }

    /// <summary>The paint data of one thick red stroke across the middle.</summary>
    private static string Stroke()
    {
        var line = new GameObject("Line").AddComponent<LineRenderer>();
        // The paint view's first material is mapped to index 0, so the rewind draws the stroke
        // with that same material.
        var pen = Find<PaintView>().lineMaterials[0];
        line.sharedMaterial = pen;
        line.startWidth = 1f;
        line.startColor = Color.red;
        line.positionCount = 2;
        line.SetPositions(new[] { new Vector3(-4, 0), new Vector3(4, 0) });
        var data = new PaintData();
        data.LoadFromLines(new Dictionary<Material, int> { [pen] = 0 }, new List<LineRenderer> { line }, 0, 1, Allocator.Persistent);
        string json = data.ToJson();
        data.Dispose();
        // Only the JSON is kept; the temporary line object is destroyed.
        UnityEngine.Object.Destroy(line.gameObject);
        return json;
    }

    /// <summary>Opens the report window on the entry, checks its fresh form, and returns it.</summary>
    private static ReportWindowView Open(Game game, RewindNode node)
    {
        var window = Find<ReportWindowView>();
        // Any earlier window must be closed first so the checks below see a fresh form.
        Assert.True(game.Until(() => !window.gameObject.activeSelf));
        node.OnReportClicked();
        Assert.True(game.Until(() => window.isActiveAndEnabled && !window.isFadingIn));
        Assert.Contains("小明", window.reportUserName.text);
        Assert.True(window.defaultToggle.isOn);
        Assert.Equal("", window.inputField.text);
        return window;
    }

    private static T Find<T>() where T : UnityEngine.Object => Game.Find<T>();

    /// <summary>
    /// Starts the coroutine on the controller; its callback stores the result and sets done, and
    /// the test waits on done. A null result is returned as is, so a failed call stays distinct
    /// from an empty answer.
    /// </summary>
    private static T Run<T>(Game game, Func<Action<T>, IEnumerator> call) where T : class
    {
        T result = null;
        bool done = false;
        game.Controller.StartCoroutine(call(r => (result, done) = (r, true)));
        Assert.True(game.Until(() => done));
        return result;
    }

    [Fact]
    public void ReportingADrawingSendsItsPictureToTheCloud()
    {
        var (game, roomId, _) = InRewindWithDrawing();
        var node = Find<RewindView>().rewindNodes[0];
        var window = Open(game, node);
        window.inputField.text = "画得很恶心";
        // The second toggle is added to the default one; the reason joins the input text and each
        // chosen label with " | ".
        window.allToggles[1].isOn = true;
        window.OnReportButtonClicked();

        Assert.True(game.Until(() => CloudFunctionsServer.Reports.Count == 1));
        var report = CloudFunctionsServer.Reports[0];
        Assert.Equal(UnityMiddleware.DefaultUserId, report.Reporter);
        Assert.Equal("hykb-42", report.Target);
        Assert.Equal(roomId, report.RoomId);
        Assert.Equal("画得很恶心 | 其他 | 色情", report.Reason);
        // The JPEG of the entry's render texture, which holds the red stroke.
        var rt = (RenderTexture)node.renderTexture.texture;
        // The render texture must actually hold red from the stroke before its JPEG is compared.
        Assert.Contains(rt.pixels, p => p.r > 200 && p.g < 60);
        var texture = new Texture2D(rt.width, rt.height, rt.graphicsFormat, 0);
        RenderTexture.active = rt;
        texture.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        RenderTexture.active = null;
        // The uploaded image equals the render texture read back and encoded as JPEG at quality
        // 50.
        Assert.Equal(texture.EncodeToJPG(50), report.Image);

        Assert.True(game.Until(() => Program.Screen().Contains("已向后台举报！")));
        Assert.Equal("已举报", node.reportText.text);
        Assert.True(game.Until(() => !window.gameObject.activeSelf));
    }

    [Fact]
    public void WordReportsCarryNoPictureAndUploadAtMostOnceIn20Seconds()
    {
        var (game, room, other) = InRewindWithDrawing();
        // Entry 1 is a choose entry with empty input, so the reason begins with an empty field
        // before " | ".
        Open(game, Push(game, room, GameStateJson.Rewinding.Choose, other, 1)).OnReportButtonClicked();
        Assert.True(game.Until(() => CloudFunctionsServer.Reports.Count == 1));
        Assert.Equal(" | 其他", CloudFunctionsServer.Reports[0].Reason);
        // Entries without a drawing upload an empty image.
        Assert.Empty(CloudFunctionsServer.Reports[0].Image);

        // Within 20 s a report only closes the window.
        var window = Open(game, Push(game, room, GameStateJson.Rewinding.Answer, other, 2));
        window.OnReportButtonClicked();
        Assert.True(game.Until(() => !window.gameObject.activeSelf));
        game.Run(1);
        // The second report within 20 s closed the window, yet the upload count stayed at one.
        Assert.Single(CloudFunctionsServer.Reports);

        // Once 20 s more have passed, the next report uploads again.
        game.Run(20);
        var node = Push(game, room, GameStateJson.Rewinding.Answer, other, 3);
        Open(game, node).OnReportButtonClicked();
        Assert.True(game.Until(() => CloudFunctionsServer.Reports.Count == 2));
        Assert.Equal("hykb-42", CloudFunctionsServer.Reports[1].Target);
        Assert.Empty(CloudFunctionsServer.Reports[1].Image);
    }

    [Fact]
    public void TheWordFilterNamesTheWordsFound()
    {
        var game = Game.Started();
        // The filter returns the words found, joined by commas and not in input order; case and
        // inner spaces do not stop a match ("SPAM" yields spam, "违 禁 词" yields 违禁词).
        Assert.Equal("加微信", Run<string>(game, cb => WordFilter.Filter("快 加微信 领奖", cb)));
        Assert.Equal("违禁词,spam", Run<string>(game, cb => WordFilter.Filter("SPAM 违 禁 词", cb)));
        // Clean text gives an empty string.
        Assert.Equal("", Run<string>(game, cb => WordFilter.Filter("一只可爱的小猫", cb)));

        var log = new StringWriter();
        var console = Console.Out;
        // Console output is captured to read the game's log and restored in finally, so a failed
        // wait does not leave stdout redirected.
        Console.SetOut(log);
        try
        {
            game.Controller.TestWordFilter("来赌博吧");
            Assert.True(game.Until(() => log.ToString().Contains("filter res;赌博")));
        }
        finally
        {
            Console.SetOut(console);
        }

        // The cloud unreachable: the check failed (null), not clean.
        CloudFunctionsServer.Stop();
        // With CloudFunctionsServer stopped the result is null, unlike the "" for clean text
        // above.
        Assert.Null(Run<string>(game, cb => WordFilter.Filter("一只可爱的小猫", cb)));
    }

    /// <summary>
    /// user may be null on failure, which records a null id.
    /// </summary>
    private sealed class Login : HykbLoginListener
    {
        public readonly List<(bool ok, int code, string id)> Results = new();
        public override void OnLoginFinished(bool login, int code, HykbUser user) => Results.Add((login, code, user?.getUserId()));
    }

    /// <summary>
    /// Calls are kept as strings so the whole sequence is compared in one assertion.
    /// </summary>
    private sealed class Init : HykbInitListener
    {
        public readonly List<string> Calls = new();
        public override void OnInitSuccess(HykbUser user) => Calls.Add("ok");
        public override void OnInitError(int code, string message) => Calls.Add($"{code} {message}");
        public override void OnSwitchUser(bool switchUser, int code, HykbUser user) => Calls.Add($"switch {switchUser} {code} {user?.getNick()}");
    }

    private sealed class Pay : HykbPayListener
    {
        public readonly List<(int code, string order)> Results = new();
        public override void OnPayResult(int code, string message, HykbPayInfo payInfo) => Results.Add((code, payInfo.cpOrderId));
    }

    [Fact]
    public void ThePlatformSdkCallsReachTheSignIn()
    {
        // BehindLicence starts past the licence check, so the game's own start-up runs SDK init
        // and sign-in.
        var game = Game.BehindLicence();
        // The game's own start initialises the SDK and signs in.
        Assert.True(game.Until(() => HykbPlatform.getUser() != null));
        Assert.True(HykbPlatform.isInitOk());
        Assert.Equal(UnityMiddleware.DefaultUserId, HykbPlatform.getUser().getUserId());
        Assert.Equal(UnityMiddleware.DefaultNick, HykbPlatform.getUser().getNick());
        Assert.Equal("1.0.0-standin", HykbPlatform.getVersion());
        HykbPlatform.setDebug(true);
        HykbPlatform.reportNotifyGoods("order-1", "6", "颜料");

        var pay = new Pay();
        HykbPlatform.pay(new HykbPayInfo { goodsName = "颜料", money = 6, cpOrderId = "order-1" }, pay);
        // Pay is unavailable: the listener gets PayUnavailableCode with the order id, and the
        // order is also listed in CallbackReports.
        Assert.Equal((UnityMiddleware.PayUnavailableCode, "order-1"), Assert.Single(pay.Results));
        Assert.Equal(new[] { "order-1" }, UnityMiddleware.CallbackReports);

        var init = new Init();
        HykbPlatform.initSdk("app-key", 1, init);
        UnityMiddleware.SetAccount("20000002", "画手");
        var login = new Login();
        // Switching to the set account fires both the login listener and OnSwitchUser on the
        // listener given to initSdk, which is why init.Calls holds "ok" and then the switch entry.
        HykbPlatform.switchAccount(login);
        Assert.Equal((true, 0, "20000002"), Assert.Single(login.Results));
        Assert.Equal(new[] { "ok", "switch True 0 画手" }, init.Calls);

        HykbPlatform.logout();
        // Logout clears the user, and a payment afterwards reports NotLoggedInCode.
        Assert.Null(HykbPlatform.getUser());
        HykbPlatform.pay(new HykbPayInfo { cpOrderId = "order-2" }, pay);
        Assert.Equal((UnityMiddleware.NotLoggedInCode, "order-2"), pay.Results[1]);
        HykbPlatform.login(login);
        Assert.Equal((true, 0, "20000002"), login.Results[1]);

        HykbPlatform.releaseSDK();
        // After releaseSDK, login fails with NotInitCode and no user.
        Assert.False(HykbPlatform.isInitOk());
        HykbPlatform.login(login);
        Assert.Equal((false, UnityMiddleware.NotInitCode, null), login.Results[2]);
        HykbPlatform.initSdk("", 1, init);
        // An empty app key fails with EmptyAppKeyCode; it is the third entry because two calls
        // were recorded earlier.
        Assert.Equal(UnityMiddleware.EmptyAppKeyCode + " appKey 不能为空", init.Calls[2]);
    }

    [Fact]
    public void TheLicenceCheckRefusesAndSendsThePlayerToTheDownloadPage()
    {
        var game = Game.AtLicenceDialog();
        // The plain and the callback forms of the check both give NotInstallError, and the
        // callback form has no link.
        Assert.Equal(Status.NotInstallError, CheckApkInstall.checkIsInstall().status);
        var result = Run<CheckApkInstallResult>(game, cb => CheckApkInstall.checkIsInstall("YOUR_GAME_ID", cb));
        Assert.Equal(Status.NotInstallError, result.status);
        Assert.Null(result.link);

        // Each yes opens the download page once more; after 2.7 s of game time the dialog is gone,
        // and it then returns with the licence text.
        for (int i = 1; i <= 2; i++)
        {
            Assert.Contains("前往下载", Program.Screen());
            Find<ErrorDialog>().OnYesClicked();
            game.Run(0.1f);
            Assert.Equal(Enumerable.Repeat("https://www.3839.com", i), EngineLoop.OpenedUrls);
            game.Run(2.7f);
            Assert.Null(game.Dialog.CurrentText);
            Assert.True(game.Until(() => game.Dialog.CurrentText == Game.LicenceText));
        }

        // Ten more seconds never get past the check: the game is not ready, the SDK is not
        // initialised, and the launch text is still showing.
        game.Run(10);
        Assert.False(game.Controller.GameReady);
        Assert.False(HykbPlatform.isInitOk());
        Assert.Contains("正在初始化资源", game.Controller.launchingText.text);
    }
}
