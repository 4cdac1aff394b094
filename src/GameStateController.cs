/*
 * Drives the client from launch to play. Start runs the install check, SDK init and login, the ban
 * check, privacy consent, network setup and the previous-room check in order, then starts
 * TickLogic. TickLogic watches room membership and switches screens and music as game states
 * arrive. Network callbacks only append to lock-guarded buffers (pendingData, pendingChat), and
 * Update drains them each frame: HandleServerMessages keeps the newest state per room in
 * latestStates and sets messageDirty for TickLogic. Rewind paintings are decoded into render
 * textures taken in turn from rtPool, looked up per player through FetchRewindCache, and missing
 * ones are requested by MakeSureRewindCacheExist and returned through onLostPaintsFound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using TeldaVel.DrawingAndColoring.Logic;
using Newtonsoft.Json;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Pool;
using UnityEngine.UI;
using com.m3839.sdk;
using com.m3839.sdk.bean;
using com.m3839.sdk.listener;

public class GameStateController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened controller.
    /// </summary>
    public static GameStateController instance;
    public GameManager drawManager;
    public LogoSceneController logoController;
    public PaintView paintView;
    public UIViewTransitionManager transitionManager;
    public FirstPrivacyWindow privacyWindow;
    public ErrorDialog errorDialog;
    public ConnectionCircle circle;
    public TMPro.TextMeshProUGUI versionText;
    public ChatView chatView;
    public RawImage background;

    public GameObject startMenuView;
    public Button startMenuStartGameButton;
    public GameObject launchingTextRoot;
    public TMPro.TextMeshProUGUI launchingText;

    /// <summary>
    /// Guards pendingData. HandleServerMessages also writes latestStates and cachedPaints while
    /// holding this lock.
    /// </summary>
    object pendingDataLock = new object();
    /// <summary>
    /// Raw messages as (room id, JSON) in arrival order. Created in Awake with room for 32 entries,
    /// and parsed only on the main loop by HandleServerMessages.
    /// </summary>
    List<(string roomId, string data)> pendingData;
    /// <summary>
    /// Set by HandleServerMessages when a newer state is stored, and cleared by TickLogic before it
    /// acts. Several states arriving between two checks therefore cause one switch, to the latest
    /// state.
    /// </summary>
    bool messageDirty;

    /// <summary>
    /// Guards pendingChat, which network callbacks and AddSystemMessageToChatView fill and
    /// HandleChatMessage drains.
    /// </summary>
    object pendingChatLock = new object();

    /// <summary>
    /// 游戏开始后后台接受到的聊天信息。这个信息会在恢复到前台的时候一起送入聊天框。
    /// </summary>
    Queue<(string playerId, string content)> pendingChat;

    /// <summary>
    /// 存储游戏的回退缓存。
    /// </summary>
    Dictionary<string, RenderTexture> cachedRewindPaints = new Dictionary<string, RenderTexture>();

    /// <summary>
    /// 在下一帧到来时还不存在的图像缓存。
    /// </summary>
    Dictionary<string, string[]> cachedPaints = new Dictionary<string, string[]>();

    /// <summary>
    /// 绘世界RT池
    /// </summary>
    public List<RenderTexture> rtPool;

    /// <summary>
    /// 回退状态下，没有获得画作数据时，展示谁的画。
    /// </summary>
    public RenderTexture fallbackRT;

    [Header("HYKB SDK")]
    public string gameID = "YOUR_HYKB_GAME_ID";
    public string uMengID = "YOUR_UMENG_APP_KEY";
    public string uMengChannel = "HYKB-Android";
    /// <summary>
    /// Next rtPool slot for a player who has no texture yet. ClearRewindPaintCache resets it to 0,
    /// and it wraps to 0 when the pool runs out.
    /// </summary>
    private int currentRTIndex;
    /// <summary>
    /// Created in InitHYKBSDK, which only runs outside the editor, so Update's null-conditional
    /// call does nothing in the editor.
    /// </summary>
    private HYKBDrawGameInitListener initListener;
    private HYKBDrawGameLoginListener loginListener;

    public bool GameReady => gameReady;
    /// <summary>
    /// Becomes true only at the end of Start. Until then Update does not poll initListener.
    /// </summary>
    private bool gameReady = false;

    /// <summary>
    /// Candidate images for AddFallbackRewindCache, picked by a seeded random index.
    /// </summary>
    public Sprite[] fallbackTextures;

    [Header("TestJson")]
    public string defaultPaintJson;
    public string prepareJson;
    public string prepareTickJson;
    public string testJson;
    public string paintJson;
    public string answerJson;
    public string rewind1Json;
    public string rewind2Json;
    public string rewind3Json;
    public string rateJson;
    public string ownerRateJson;
    public string ownerRateConfirmedJson;
    public string rankJson;

    /// <summary>
    /// Throws a DataException on every call.
    /// </summary>
    public void TestError()
    {
        throw new DataException("On Intentional");
    }

    /// <summary>
    /// Injects a canned state as if the server had sent it for the current room, so it goes through
    /// the same parsing and comparison path in the next Update.
    /// </summary>
    private void Test(string str)
    {
        lock (pendingDataLock)
        {
            // Replaces the placeholder token with a JSON array holding defaultPaintJson, so each
            // test state can carry a sample painting.
            str = str.Replace("图片JSON", "[\"" + defaultPaintJson + "\"]");
            NetworkManager.TryGetCurrentRoom(out var room);
            var json = JsonConvert.DeserializeObject<GameStateJson>(str);
            // Server time in ticks, minus Constants.TickFrom1970, divided by TicksPerMillisecond
            // gives milliseconds from that point. Stamping StartServerUTC with the current time
            // makes the injected state newer than the stored one, so HandleServerMessages replaces
            // it.
            json.StartServerUTC = json.CurrentServerUTC =
                (NetworkManager.GetCurrentServerUTC().Ticks - Constants.TickFrom1970) / TimeSpan.TicksPerMillisecond;
            // Uses the current room's id. The entry is queued under the same lock the network
            // callback uses.
            pendingData.Add((room.RoomInfo.Id, JsonConvert.SerializeObject(json)));
        }
    }

    /// <summary>
    /// Each TestX wrapper below passes one of the test JSON fields to Test.
    /// </summary>
    public void TestPrepare()
    {
        Test(prepareJson);
    }

    public void TestPrepareTick()
    {
        Test(prepareTickJson);
    }

    public void TestChooseWord()
    {
        Test(testJson);
    }

    public void TestPaint()
    {
        Test(paintJson);
    }

    public void TestAnswer()
    {
        Test(answerJson);
    }

    public void TestRewind1()
    {
        Test(rewind1Json);
    }

    public void TestRewind2()
    {
        Test(rewind2Json);
    }

    public void TestRewind3()
    {
        Test(rewind3Json);
    }

    public void TestRate()
    {
        Test(rateJson);
    }

    public void TestOwnerRate()
    {
        Test(ownerRateJson);
    }

    public void TestOwnerConfirmJson()
    {
        Test(ownerRateConfirmedJson);
    }

    /// <summary>
    /// Runs TestPaintNewProcess as a coroutine on this component.
    /// </summary>
    public void TestPaintNew(RenderTexture rt)
    {
        StartCoroutine(TestPaintNewProcess(rt));
    }

    /// <summary>
    /// Starts the report coroutine directly. Its result is not observed here.
    /// </summary>
    public void TestReport(string playerId, string targetPlayerId, string paint, string roomId, string note = "")
    {
        StartCoroutine(TcbUtil.Report(playerId, targetPlayerId, paint, roomId, note));
    }

    /// <summary>
    /// Logs the filter result only when it is non-empty.
    /// </summary>
    public void TestWordFilter(string str)
    {
        StartCoroutine(WordFilter.Filter(str, (r) =>
        {
            if (!string.IsNullOrEmpty(r))
            {
                Debug.Log("  filter res;" + r);
            }
        }));
    }

    /// <summary>
    /// Round-trips the current canvas: it serializes strokes to PaintData, redraws them into rt,
    /// logs each one as JSON and disposes it.
    /// </summary>
    private IEnumerator TestPaintNewProcess(RenderTexture rt)
    {
        var buffer = new List<PaintData>();
        // Persistent allocation is used because the data must survive the yield below. Each item
        // is disposed after the redraw.
        paintView.CurrentPaintToData(buffer, Allocator.Persistent);
        yield return paintView.RestoreDataIntoRTAsync(buffer, rt, false);
        foreach (var data in buffer)
        {
            Debug.Log(data.ToJson());
            data.Dispose();
        }

        buffer.Clear();
    }

    /// <summary>
    /// Sets up the shared buffers before subscribing to network events, so a callback never finds
    /// them null.
    /// </summary>
    private void Awake()
    {
        versionText.text = Application.version;
        instance = this;
        // pendingData must exist before OnMessageFromServer is subscribed below.
        pendingData = new List<(string roomId, string data)>(32);
        lock (pendingChatLock)
        {
            pendingChat = new Queue<(string playerId, string content)>(32);
        }

        NetworkManager.onJoinRoom += OnJoinRoom;
        NetworkManager.onLeaveRoom += OnLeaveRoom;
        NetworkManager.onPlayerNetworkStatusChanged += OnPlayerStatusChanged;
        NetworkManager.onPlayerCustomStatusChanged += OnPlayerCustomPropertyChanged;
        NetworkManager.onMessageFromServer += OnMessageFromServer;
        NetworkManager.onMessageFromOtherPlayer += OnMessageFromOtherPlayer;
        NetworkManager.onMyConnectionStatusChanged += OnMyConnectStatusChanged;
        latestStates = new Dictionary<string, GameStateJson>();
    }

    private void OnDestroy()
    {
        // Drops any handler a running MakeSureRewindCacheExist left on the event.
        onLostPaintsFound = null;
        
        // Unsubscribes every handler added in Awake, so the static NetworkManager events keep no
        // reference to a destroyed controller.
        NetworkManager.onJoinRoom -= OnJoinRoom;
        NetworkManager.onLeaveRoom -= OnLeaveRoom;
        NetworkManager.onPlayerNetworkStatusChanged -= OnPlayerStatusChanged;
        NetworkManager.onMessageFromServer -= OnMessageFromServer;
        NetworkManager.onPlayerCustomStatusChanged -= OnPlayerCustomPropertyChanged;
        NetworkManager.onMessageFromOtherPlayer -= OnMessageFromOtherPlayer;
        NetworkManager.onMyConnectionStatusChanged -= OnMyConnectStatusChanged;

        lock (pendingChatLock) 
            pendingChat.Clear();
        pendingData.Clear();
        latestStates.Clear();
    }

    /// <summary>
    /// Startup sequence. Each yield finishes before the next step starts, except FetchDictionary
    /// and CheckBan, which run alongside.
    /// </summary>
    private IEnumerator Start()
    {
        SoundController.StopMusic();

        if (!Application.isEditor)
        {
            Umeng.Analytics.StartWithAppKeyAndChannelId(uMengID, uMengChannel);
        }

        // Not awaited: the word list loads in parallel with the rest of startup.
        StartCoroutine(FetchDictionary());
        gameReady = false;

        startMenuView.SetActive(true);
        background.gameObject.SetActive(true);
        background.color = Color.white;

        launchingTextRoot.SetActive(true);
        startMenuStartGameButton.gameObject.SetActive(false);

        // Holds the start menu until the logo controller has disabled itself.
        while (logoController.isActiveAndEnabled)
        {
            yield return null;
        }

        SwitchMusic(default, false);

        // In the editor the ban check is skipped, so the flag starts true and
        // InitializeNetworkAndSDK does not wait. Outside the editor it is reset to false until
        // CheckBan passes, and CheckBan runs concurrently with the privacy and network steps.
        checkBanOK = true;
        if (!Application.isEditor)
        {
            yield return CheckHYKBInstallation();
            yield return InitHYKBSDK();
            checkBanOK = false;
            StartCoroutine(CheckBan());
        }

        yield return PrivacyFirstConfirm();


        // Returns only after checkBanOK is true.
        yield return InitializeNetworkAndSDK();
        yield return CheckIfStillInRoom();
        //显示开始游戏按钮
        launchingTextRoot.SetActive(false);
        startMenuStartGameButton.gameObject.SetActive(true);

        // TickLogic starts only after every startup step, so room handling never runs before the
        // network is initialized.
        gameReady = true;
        StartCoroutine(TickLogic());

        AndroidDevice.SetSustainedPerformanceMode(true);
    }

    /// <summary>
    /// Drains both buffers every frame on the main thread. The SDK listener is polled only after
    /// startup.
    /// </summary>
    private void Update()
    {
        HandleServerMessages();
        HandleChatMessage();
        if (gameReady) 
            initListener?.Update();
    }

    private void OnPlayerCustomPropertyChanged(com.unity.mgobe.ChangeCustomPlayerStatusBst obj)
    {
    }

    /// <summary>
    /// Only buffers the message. Parsing and state comparison happen later in HandleServerMessages.
    /// </summary>
    private void OnMessageFromServer(com.unity.mgobe.RecvFromGameSvrBst obj)
    {
        lock (pendingDataLock)
        {
            pendingData.Add((obj.RoomId, obj.Data));
        }
    }

    /// <summary>
    /// Parses every buffered message and keeps, per room, the state with the largest
    /// StartServerUTC. Only accepted states raise messageDirty.
    /// </summary>
    private void HandleServerMessages()
    {
        lock (pendingDataLock)
        {
            for (int i = 0; i < pendingData.Count; i++)
            {
                var data = pendingData[i];
                // Each entry is removed as it is read and i is stepped back, so the loop always
                // reads index 0 and leaves the list empty.
                pendingData.RemoveAt(i);
                i--;

                GameStateJson json;
                try
                {
                    json = JsonConvert.DeserializeObject<GameStateJson>(data.data);
                }
                catch
                {
                    // Unparseable messages are logged raw and dropped.
                    Debug.LogError(data.data);
                    continue;
                }

                // 补画在没有新的状态消息的情况下也可以到来
                if (json.RewindingPaints != null && json.RewindingPaints.Count > 0)
                {
                    Debug.Log("收到了补画数据");
                    // Each waiting handler gets this reply once, because the event is cleared
                    // right after. These messages skip time sync and state comparison entirely.
                    onLostPaintsFound?.Invoke(json.RewindingPaints);
                    onLostPaintsFound = null;
                    continue;
                }

                // Every accepted or compared state message resyncs the clock. Only lost-paint
                // replies and parse failures skip this.
                NetworkManager.SyncServerTime(json.CurrentServerTime);
                if (latestStates.TryGetValue(data.roomId, out var oldState))
                {
                    // Only a strictly larger StartServerUTC replaces the stored state. A message
                    // with an equal stamp falls to the branches below.
                    if (oldState.StartServerUTC < json.StartServerUTC)
                    {
                        if (Application.isEditor)
                        {
                            Debug.Log("收到了新数据，并且覆盖" + data.roomId + "的缓存，数据内容是" + data.data);
                        }

                        latestStates[data.roomId] = json;
                        messageDirty = true;
                    }
                    // 目前只有补画之类操作的消息会走这里
                    else if (json.Stage == GameStateJson.GameState.Rewinding && // 回退状态下可能会收到之前房主报出来的还未回退完成的画作。如果这些画作在房间中还没有被园艺，统一进行缓存。
                             json.RewindingType == GameStateJson.Rewinding.Paint &&
                             json.Paint != null && json.ThisPlayerID != null &&
                             !cachedRewindPaints.ContainsKey(json.ThisPlayerID))
                    {
                        if (Application.isEditor)
                        {
                            Debug.Log("收到了数据，虽然服务器时间戳太老了，但由于其包含图像，因此缓存这个图像");
                        }

                        // Decoded with the next state: marking the message dirty here would replay
                        // the held state, a second rewind entry.
                        cachedPaints[json.ThisPlayerID] = json.Paint;
                    }
                    else
                    {
                        // Any other state that is not newer is dropped, including a painting for a
                        // player already in cachedRewindPaints.
                        if (Application.isEditor)
                        {
                            Debug.Log("收到了数据，但是服务器时间戳太老了，因此无视。数据内容是" + data.data);
                        }
                    }
                }
                else
                {
                    if (Application.isEditor)
                    {
                        Debug.Log("收到了新数据，这是房间" + data.roomId + "的第一条数据，数据内容是" + data.data);
                    }

                    // The first state for a room is stored whatever its timestamp.
                    latestStates[data.roomId] = json;
                    messageDirty = true;
                }
            }
        }
    }

    /// <summary>
    /// Player chat is buffered under the lock and shown by HandleChatMessage.
    /// </summary>
    private void OnMessageFromOtherPlayer(com.unity.mgobe.RecvFromClientBst obj)
    {
        lock (pendingChatLock)
        {
            pendingChat.Enqueue((obj.SendPlayerId, obj.Msg));
            // When a 21st entry is queued, the oldest entry is dropped, so at most 20 remain. That
            // oldest entry may be a system message.
            if (pendingChat.Count > 20)
            {
                //尺寸修正
                pendingChat.Dequeue();
            }
        }
    }

    /// <summary>
    /// Empties the queue each frame. Entries with a null or empty player id become system messages,
    /// and the rest are attributed to that player.
    /// </summary>
    private void HandleChatMessage()
    {
        //接受聊天消息
        lock (pendingChatLock)
        {
            while (pendingChat.Count > 0)
            {
                var chat = pendingChat.Dequeue();
                if (string.IsNullOrEmpty(chat.playerId))
                {
                    chatView.AddSystemMessage(chat.content);
                }
                else
                {
                    chatView.OnNewMessageArrival(chat.playerId, chat.content);
                }
            }
        }
    }

    /// <summary>
    /// A disconnect shows an alert and a chat notice. A reconnect requests the current stage again,
    /// and its reply then goes through HandleServerMessages like any state.
    /// </summary>
    void OnMyConnectStatusChanged(bool connected)
    {
        if (!connected)
        {
            SimpleAlertView.Show(2, "您已与服务器失去连接", true);
            AddSystemMessageToChatView("与服务器失去连接，请检查您的网络。");
        }
        else
        {
            AddSystemMessageToChatView("网络恢复，正在重新同步状态。");
            StartCoroutine(NetworkManager.SendToServer(NetworkCommand.GetCurrentStage.Get(), 0,
                null, null, 0.25f)); //稍微等一下重新同步状态
        }
    }

    /// <summary>
    /// Ignores the local player. Offline and online states of either kind produce a chat notice
    /// naming the player.
    /// </summary>
    void OnPlayerStatusChanged(com.unity.mgobe.ChangePlayerNetworkStateBst obj)
    {
        if (!NetworkManager.IsMe(obj.ChangePlayerId))
        {
            if (obj.NetworkState == com.unity.mgobe.NetworkState.CommonOffline || obj.NetworkState == com.unity.mgobe.NetworkState.RelayOffline)
            {
                AddSystemMessageToChatView(UserInfo.GetPlayerName(obj.ChangePlayerId) + " 掉线了。");
                return;
            }

            if (obj.NetworkState == com.unity.mgobe.NetworkState.CommonOnline || obj.NetworkState == com.unity.mgobe.NetworkState.RelayOnline)
            {
                AddSystemMessageToChatView(UserInfo.GetPlayerName(obj.ChangePlayerId) + " 重新上线了。");
            }
        }
    }

    /// <summary>
    /// When the local player leaves, the room's stored state is dropped, so a later join does not
    /// start from an old state.
    /// </summary>
    void OnLeaveRoom(com.unity.mgobe.LeaveRoomBst obj)
    {
        if (NetworkManager.IsMe(obj.LeavePlayerId))
        {
            latestStates.Remove(obj.RoomInfo.Id);
        }
        else
        {
            AddSystemMessageToChatView(UserInfo.GetPlayerName(obj.LeavePlayerId) + " 离开了房间。");
        }
    }

    void OnJoinRoom(com.unity.mgobe.JoinRoomBst obj)
    {
        AddSystemMessageToChatView(UserInfo.GetPlayerName(obj.JoinPlayerId) + " 加入了房间。");
    }

    /// <summary>
    /// A null player id marks the entry as a system message for HandleChatMessage.
    /// </summary>
    public void AddSystemMessageToChatView(string message)
    {
        lock (pendingChatLock)
        {
            pendingChat.Enqueue((null, message));
        }
    }

    /// <summary>
    /// Newest accepted state per room id. Written in HandleServerMessages, read in TickLogic, and
    /// cleared on leave or destroy.
    /// </summary>
    private Dictionary<string, GameStateJson> latestStates; // 收到了的最新的状态，key对应房间id

    /// <summary>
    /// For a room with no state yet, returns a fresh Prepare state instead of null, so callers can
    /// always read Stage and Version.
    /// </summary>
    private GameStateJson GetCurrentState(string roomID)
    {
        if (latestStates.TryGetValue(roomID, out var result))
        {
            return result;
        }

        return new GameStateJson()
        {
            Stage = GameStateJson.GameState.Prepare,
            StartServerUTC = Constants.TickFrom1970,
            CurrentServerUTC = Constants.TickFrom1970
        };
    }

    /// <summary>
    /// Loops until the install check reports Success. A missing result counts as not installed.
    /// </summary>
    IEnumerator CheckHYKBInstallation()
    {
        launchingText.text = "<space=150>正在初始化资源";
        yield return null;

        for (;;)
        {
            CheckApkInstallResult checkResult = null;
            yield return CheckApkInstall.checkIsInstall(gameID, (result) => { checkResult = result; });
            if (checkResult == null || checkResult.status == Status.NotInstallError)
            {
                // Holds (answered, pressed yes). The dialog callback fills it and the loop below
                // polls Item1 each frame.
                var dialogResult = (false, false);
                errorDialog.Show("该游戏仅授权好游快爆APP独家发布，请前往好游快爆下载安装正版游戏。", "前往下载", null,
                    (yes) => dialogResult = (true, yes));
                while (!dialogResult.Item1)
                {
                    yield return null;
                }

                // Opens the link from the result, or a fixed page if there is none, then waits 3
                // real-time seconds before checking again.
                Application.OpenURL(checkResult?.link ?? "https://www.3839.com");
                yield return new WaitForSecondsRealtime(3f);
            }
            else if (checkResult.status == Status.Success)
            {
                break;
            }
            else
            {
                var dialogResult = (false, false);
                errorDialog.Show(checkResult.msg, "重试", "关闭游戏",
                    (yes) => dialogResult = (true, yes));
                while (!dialogResult.Item1)
                {
                    yield return null;
                }

                // Any other status lets the user retry, or quits on the second button.
                if (!dialogResult.Item2)
                {
                    Application.Quit();
                    yield break;
                }
            }
        }

        Debug.Log("快爆安装检测通过");
    }

    /// <summary>
    /// Initializes the SDK if needed, then logs in unless a user is already present. Both steps
    /// retry through the error dialog until they succeed or the user quits.
    /// </summary>
    IEnumerator InitHYKBSDK()
    {
        launchingText.text = "<space=200>正在登录好游快爆";
        loginListener = new HYKBDrawGameLoginListener();
        initListener = new HYKBDrawGameInitListener();
        yield return null;
        if (!HykbPlatform.isInitOk())
        {
            while (true)
            {
                // The flag is raised before initSdk, and the listener clears it in either
                // callback, so the wait below ends on success or error.
                initListener.isInitializing = true;
                HykbPlatform.initSdk(gameID, 1, initListener);
                while (initListener.isInitializing)
                {
                    yield return null;
                }

                // Error codes 2005 and 1102 quit at once without a dialog. The listener's Update
                // checks the same two codes.
                if (initListener.initErrorCode == 2005 || initListener.initErrorCode == 1102)
                {
                    Application.Quit();
                    break;
                }

                // Code 0 means success. Any other code shows the SDK message with retry or quit.
                if (initListener.initErrorCode == 0)
                    break;

                (bool, bool) result = (false, false);
                errorDialog.Show(initListener.initErrorMessage, "重试", "关闭游戏",
                    (yes) => result = (true, yes));
                while (!result.Item1)
                {
                    yield return null;
                }

                if (!result.Item2)
                {
                    Application.Quit();
                    break;
                }
            }
        }

        // An existing user skips the login loop.
        if (HykbPlatform.getUser() != null)
        {
            yield break;
        }

        while (true)
        {
            // Same pattern as init: the flag is raised before the call and cleared by
            // OnLoginFinished.
            loginListener.isLoggingIn = true;
            HykbPlatform.login(loginListener);
            while (loginListener.isLoggingIn)
            {
                yield return null;
            }

            if (loginListener.loginErrorCode == 0)
            {
                break;
            }

            (bool, bool) result = (false, false);
            errorDialog.Show("请您先登录好游快爆", "重试", "关闭游戏", (yes) => result = (true, yes));
            while (!result.Item1)
            {
                yield return null;
            }

            if (!result.Item2)
            {
                Application.Quit();
                yield break;
            }
        }
    }

    /// <summary>
    /// Read by InitializeNetworkAndSDK to hold startup until the ban check has passed.
    /// </summary>
    bool checkBanOK;

    /// <summary>
    /// Queries the ban record for the logged-in user. Without a user it returns at once and leaves
    /// checkBanOK unchanged.
    /// </summary>
    IEnumerator CheckBan()
    {
        var user = HykbPlatform.getUser();
        if (user == null)
        {
            yield break;
        }

        // A result of -1 retries the query, up to three times. 0 passes the check. A positive
        // value is a ban end time in milliseconds.
        for (int i = 0; i < 3; i++)
        {
            long resultBanTick = 0;
            yield return TcbUtil.GetBan(user.getUserId(), (tick) => resultBanTick = tick);
            if (resultBanTick != -1)
            {
                if (resultBanTick == 0)
                {
                    Debug.Log("封号检查通过");
                    checkBanOK = true;
                    yield break;
                }
                else if (resultBanTick > 0)
                {
                    // The milliseconds are scaled to ticks and shifted by Constants.TickFrom1970.
                    // For example, 1000 gives a time one second after that point.
                    DateTime banTime =
                        new DateTime(resultBanTick * TimeSpan.TicksPerMillisecond + Constants.TickFrom1970,
                            DateTimeKind.Utc);
                    string banDescription;
                    // Formatting in the current culture is wrapped, so a failure still shows a
                    // plain ban message.
                    try
                    {
                        banDescription =
                            $"您的账号已被封停<br>解封日期为{banTime.ToLocalTime().ToString(CultureInfo.CurrentCulture)}";
                    }
                    catch (Exception e)
                    {
                        banDescription = "您的账号已被封停";
                        Debug.LogException(e);
                    }

                    // The dialog offers only closing the game. The player is also taken out of any
                    // room.
                    errorDialog.Show(banDescription, null, "关闭游戏", (y) => Application.Quit());
                    if (NetworkManager.TryGetCurrentRoom(out _))
                    {
                        yield return NetworkManager.LeaveRoom(null);
                    }
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Replaces the dictionary selection only when the server returns a list, so a failed fetch
    /// keeps the old selection.
    /// </summary>
    IEnumerator FetchDictionary()
    {
        yield return TcbUtil.GetKeyWords(UserInfo.userCustomName,
            (dictNames) =>
            {
                if (dictNames != null)
                {
                    UserInfo.dictionarySelection.Clear();
                    Debug.Log("成功更新词库" + dictNames.Count);
                    UserInfo.dictionarySelection.AddRange(dictNames);
                }
            });
    }

    /// <summary>
    /// Shows the privacy window once per install. The stored flag skips it on later launches.
    /// </summary>
    IEnumerator PrivacyFirstConfirm()
    {
        if (PlayerPrefs.GetInt("privacy_first", 0) == 1)
        {
            yield break;
        }

        yield return privacyWindow.FadeIn(0, 0.25f, false);
        while (!privacyWindow.confirmClicked)
        {
            yield return null;
        }

        // Saved only after confirmation, so closing the app before confirming shows the window
        // again.
        PlayerPrefs.SetInt("privacy_first", 1);
        PlayerPrefs.Save();
        yield return privacyWindow.FadeOut(0, 0.25f, false);
    }

    /// <summary>
    /// Connects using the device id and the configured credentials, then waits for the ban check.
    /// </summary>
    IEnumerator InitializeNetworkAndSDK()
    {
        launchingText.text = "<space=150>正在连接服务器";
        yield return null;

        var setting = DrawGameSettings.Setting;
        yield return NetworkManager.Initialize(SystemInfo.deviceUniqueIdentifier, setting.mgobeAPPID, setting.mgobeKey,
            setting.mgobeURL, errorDialog);

        // Spins until CheckBan sets checkBanOK, which keeps a banned user from reaching the start
        // button.
        while (!checkBanOK)
        {
            launchingText.text = "<space=200>正在校验账号数据";
            yield return null;
        }
    }

    /// <summary>
    /// If the player is still listed in a previous room, asks whether to return to it.
    /// </summary>
    IEnumerator CheckIfStillInRoom()
    {
        launchingText.text = "<space=200>正在检查房间列表";
        yield return null;

        //加载上一场（如果还在的话）
        com.unity.mgobe.RoomInfo info = null;
        yield return NetworkManager.GetMyPreviousRoom((_info) => info = _info);
        if (info != null) // 有上一场！
        {
            var version = info.GetRoomVersion();
            // A version of 0 is accepted, as is 1. Any other positive version leaves the room.
            if (version > 0 && version != 1)
            {
                Debug.Log("游戏版本号不一致");
                yield return NetworkManager.LeaveRoom(errorDialog);
                yield break;
            }

            
            var response = (false, false);
            errorDialog.Show(
                "要返回上次所在的房间继续游戏吗？", "是的", "不要",
                (yes) => response = (true, yes));
            //检查房间是否还在
            while (!response.Item1)
            {
                // Polled every frame while the dialog is open, so a removal from the room closes
                // the prompt.
                if (!NetworkManager.TryGetCurrentRoom(out _))
                {
                    Debug.LogWarning("你被踢出了房间");
                    // Closes the dialog through its No path, then reports the removal.
                    errorDialog.OnNoClicked();
                    yield return new WaitForSecondsRealtime(0.5f);
                    SimpleAlertView.Show(2f, "您被移出了房间");
                    yield break;
                }

                yield return null;
            }

            // Declining leaves the room.
            if (!response.Item2) //不愿意回去，踢了
            {
                yield return NetworkManager.LeaveRoom(errorDialog);
            }
            else
            {
                if (NetworkManager.TryGetCurrentRoom(out var room))
                {
                    // Accepting records the room in the persistent room cache.
                    RoomDataPersistentCache.InsertCurrentRoomIntoCache(room);
                }

                bool succeed = false;
                // Requests the current stage. If the success callback never fires, the player
                // leaves the room, so startup never finishes while inside a room without a state.
                yield return NetworkManager.SendToServer(NetworkCommand.GetCurrentStage.Get(), 3, errorDialog,
                    (s) => succeed = true);
                if (!succeed)
                {
                    yield return NetworkManager.LeaveRoom(errorDialog);
                }
            }
        }
    }

    /// <summary>
    /// Main loop, started once startup is done. Each frame it checks versions, reacts to joining or
    /// leaving a room, and applies any newer state.
    /// </summary>
    IEnumerator TickLogic()
    {
        bool isInRoom = false;
        SwitchMusic(default, false);
        while (true)
        {
            yield return null;
            // Membership is read fresh each frame from NetworkManager.
            bool inRoom = NetworkManager.TryGetCurrentRoom(out var room);

            if (inRoom)
            {
                GameStateJson state = GetCurrentState(room.RoomInfo.Id);
                int version = state.Version;
                // Same rule as the startup check, applied to the version carried in the room's
                // state.
                if (version > 0 && version != 1)
                {
                    if (version > 1)
                    {
                        Debug.Log("需要更新");
                        // Leaves the room before showing the dialog, so on the next pass the
                        // player is no longer in it.
                        yield return NetworkManager.LeaveRoom();
                        var wait = (false, false);
                        errorDialog.Show("游戏已经更新，请更新后继续游戏。", "前往更新", "关闭游戏",
                            (yes) => wait = (true, yes), "https://www.3839.com/a/137599.htm");
                        while (!wait.Item1)
                        {
                            yield return null;
                        }

                        if (wait.Item2)
                        {
                            continue;
                        }

                        Application.Quit();
                        continue;
                    }
                    else
                    {
                        yield return NetworkManager.LeaveRoom();
                        bool clicked = false;
                        errorDialog.Show("游戏房间版本号过老。", null, "退出房间",
                            (yes) => clicked = true);
                        while (!clicked)
                        {
                            yield return null;
                        }

                        continue;
                    }
                }
            }

            // Only a change in membership triggers the enter or leave transition.
            if (isInRoom != inRoom)
            {
                isInRoom = inRoom;
                if (isInRoom)
                {
                    // Each RequireCircle is paired with a ReleaseCircle after the transition.
                    circle.RequireCircle();

                    //清理画作记录
                    ClearRewindPaintCache();

                    // The flag is reset, and the room's stored state dropped, before asking for the
                    // stage, so the wait below only ends on a reply to this request, taken as the
                    // room's first message even when the stage came before (asked on returning to
                    // the room). The screen does not switch using a stale state.
                    messageDirty = false;
                    latestStates.Remove(room.RoomInfo.Id);
                    yield return NetworkManager.SendToServer(NetworkCommand.GetCurrentStage.Get(), 3, errorDialog);
                    while (!messageDirty)
                    {
                        yield return null;
                    }

                    // The entry transition uses this state; a newer one that arrives during the
                    // transition is switched to after it.
                    messageDirty = false;
                    GameStateJson state = GetCurrentState(room.RoomInfo.Id);
                    SwitchMusic(state, true);
                    yield return transitionManager.TransitionToGame(state);

                    // Called with a default value after entering, while the state switch path
                    // below sends a new UserSharedBooleanMask.
                    yield return NetworkManager.ChangePlayerProperties(default);
                    circle.ReleaseCircle();
                }
                else
                {
                    // Leaving plays the exit transition, restores lobby music and clears all
                    // rewind textures.
                    circle.RequireCircle();
                    yield return transitionManager.TransitionOutGame();
                    SwitchMusic(default, false);

                    ClearRewindPaintCache();

                    circle.ReleaseCircle();
                }
            }

            // Applies a newer state that arrived while in the room. The flag is cleared first, so
            // a state arriving during the switch triggers another pass.
            if (isInRoom && messageDirty)
            {
                messageDirty = false;

                GameStateJson state = GetCurrentState(room.RoomInfo.Id);

                SwitchMusic(state, true);

                Debug.Log(string.Format("有新的消息，因此切换状态到{0}", state.Stage));

                // Caches are cleared at Final and at every stage before Rewinding, so paintings
                // from one round do not carry into the next.
                if (state.Stage == GameStateJson.GameState.Final || state.Stage < GameStateJson.GameState.Rewinding)
                {
                    ClearRewindPaintCache();
                }

                // Parked paintings are decoded here, outside the message lock, before the state
                // switch shows them. The loop runs over a copy: Update may park another painting
                // while one is decoded across frames, and that one is kept for the next state.
                if (cachedPaints != null && cachedPaints.Count > 0)
                {
                    foreach (var paint in new List<KeyValuePair<string, string[]>>(cachedPaints))
                    {
                        Debug.Log("解析缓存中玩家=" + paint.Key + "的图像");
                        yield return AddRewindPaintCache(paint.Key, paint.Value);
                        // Each entry is removed only after it has been decoded.
                        cachedPaints.Remove(paint.Key);
                    }
                }

                // The mask below is sent only after the switch has finished.
                yield return transitionManager.SwitchGameState(state);

                // 广播所有的人对这个消息都OK。一旦这个值被服务器广播开了，直接设置false
                yield return NetworkManager.ChangePlayerProperties(new UserSharedBooleanMask());
            }
        }
    }

    /// <summary>
    /// Picks lobby, gaming or rewinding music from the stage. Outside a room the state is ignored.
    /// </summary>
    private void SwitchMusic(in GameStateJson json, bool isInRoom)
    {
        if (!isInRoom)
        {
            SoundController.SwitchMusic(SoundController.MusicType.Lobby);
        }
        else
        {
            switch (json.Stage)
            {
                case GameStateJson.GameState.Prepare:
                case GameStateJson.GameState.PrepareTick:
                    SoundController.SwitchMusic(SoundController.MusicType.Lobby);
                    break;
                case GameStateJson.GameState.Choosing:
                case GameStateJson.GameState.Painting:
                case GameStateJson.GameState.Answering:
                    SoundController.SwitchMusic(SoundController.MusicType.Gaming);
                    break;
                // Every stage not listed, including Rewinding and Final, uses the rewinding track.
                default:
                    SoundController.SwitchMusic(SoundController.MusicType.Rewinding);
                    break;
            }
        }
    }

    /// <summary>
    /// Forgets every player's texture and every parked painting, and restarts pool allocation at
    /// slot 0. The textures stay in rtPool for reuse.
    /// </summary>
    public void ClearRewindPaintCache()
    {
        Debug.Log("清理游戏的RT缓存");
        cachedRewindPaints.Clear();
        cachedPaints.Clear();
        currentRTIndex = 0;
    }

    /// <summary>
    /// 把画作压入回退输出RTCache中
    /// </summary>
    public IEnumerator AddRewindPaintCache(string playerID, string[] paintJsonArray)
    {
        // A null player id does nothing.
        if (playerID == null)
        {
            yield break;
        }

        // A player who already has a texture keeps it, and the new painting is drawn over it.
        if (!cachedRewindPaints.TryGetValue(playerID, out var rt))
        {
            // For example, with 8 textures a ninth player wraps to slot 0 and shares it with the
            // first player, whose image is then overwritten.
            if (currentRTIndex >= rtPool.Count)
            {
                Debug.LogWarning("超出了RT数量，重新回到复用。游戏逻辑已经出现了问题。但不影响后续进行。");
                //计划中的软报错
                currentRTIndex = 0;
            }

            rt = rtPool[currentRTIndex];
            currentRTIndex++;
            cachedRewindPaints[playerID] = rt;
        }

        // Pooled list, returned to the pool after every PaintData is disposed.
        var poolData = CollectionPool<List<PaintData>, PaintData>.Get();
        // A null or empty array still yields one blank PaintData, so the texture is redrawn empty.
        if (paintJsonArray == null || paintJsonArray.Length == 0)
        {
            //这张图是空白的，无内容，但是不影响游戏进程。
            var data = new PaintData();
            data.FromJson(null, Allocator.Persistent);
            poolData.Add(data);
        }
        else
        {
            foreach (string json in paintJsonArray)
            {
                var data = new PaintData();
                data.FromJson(json, Allocator.Persistent);
                poolData.Add(data);
            }
        }

        // Waits for the redraw before disposing, because the data is read across frames.
        yield return paintView.RestoreDataIntoRTAsync(poolData, rt);
        foreach (var data in poolData)
        {
            data.Dispose();
        }

        CollectionPool<List<PaintData>, PaintData>.Release(poolData);
    }

    /// <summary>
    /// Draws one of fallbackTextures into the player's texture, allocated the same way as in
    /// AddRewindPaintCache.
    /// </summary>
    public IEnumerator AddFallbackRewindCache(string playerID, int seed)
    {
        if (!cachedRewindPaints.TryGetValue(playerID, out var rt))
        {
            if (currentRTIndex >= rtPool.Count)
            {
                Debug.LogWarning("超出了RT数量，重新回到复用。游戏逻辑已经出现了问题。但不影响后续进行。");
                //计划中的软报错
                currentRTIndex = 0;
            }

            rt = rtPool[currentRTIndex];

            currentRTIndex++;
            cachedRewindPaints[playerID] = rt;
        }

        // The global random state is saved and restored, so seeding here does not disturb other
        // random use. The same seed always picks the same index for a given array length.
        UnityEngine.Random.State savedState = UnityEngine.Random.state;
        UnityEngine.Random.InitState(seed);
        int randomIndex = UnityEngine.Random.Range(0, fallbackTextures.Length);
        UnityEngine.Random.state = savedState;

        yield return paintView.RestoreDataIntoRTAsync(fallbackTextures[randomIndex], rt);
    }

    // 如果为false则无法获得
    public RenderTexture FetchRewindCache(string playerID, bool fallback = false)
    {
        // With fallback, a missing or null player yields fallbackRT. Without it, the result is
        // null.
        if (fallback)
        {
            if (playerID == null)
            {
                return fallbackRT;
            }

            if (cachedRewindPaints.TryGetValue(playerID, out var rt))
            {
                return rt;
            }
            else
            {
                return fallbackRT;
            }
        }
        else
        {
            if (playerID == null)
            {
                return null;
            }

            return cachedRewindPaints.TryGetValue(playerID, out var rt) ? rt : null;
        }
    }

    /// <summary>
    /// Always returns a texture: the player's texture with exist true, or fallbackRT with exist
    /// false.
    /// </summary>
    public RenderTexture FetchRewindCache(string playerID, out bool exist)
    {
        if (playerID != null)
        {
            if (cachedRewindPaints.TryGetValue(playerID, out var rt))
            {
                exist = true;
                return rt;
            }
        }

        exist = false;
        return fallbackRT;
    }

    /// <summary>
    /// Raised by HandleServerMessages for messages carrying RewindingPaints, then cleared, so each
    /// handler gets at most one reply.
    /// </summary>
    public event System.Action<Dictionary<string, GameStateJson.PaintCache>> onLostPaintsFound;

    /// <summary>
    /// 保证回退画板缓存存在方法
    /// </summary>
    public IEnumerator MakeSureRewindCacheExist(List<string> playerIDs)
    {
        // Drops players who already have a texture. Null ids stay in the list and are sent.
        for (int i = 0; i < playerIDs.Count; i++)
        {
            var playerId = playerIDs[i];
            if (playerId != null && cachedRewindPaints.ContainsKey(playerId))
            {
                // Swaps the last element into slot i, and i-- rechecks that slot. This changes the
                // caller's list and its order.
                playerIDs.RemoveAtSwapBack(i);
                i--;
            }
        }

        if (playerIDs.Count == 0)
        {
            yield break;
        }

        Debug.Log($"需要补{playerIDs.Count}幅画");

        bool succeed = false;
        Dictionary<string, GameStateJson.PaintCache> caches = null;
        // Subscribed before the request is sent, so a reply handled in the next Update is not
        // missed.
        onLostPaintsFound += (dict) => caches = dict;
        yield return NetworkManager.SendToServer(
            NetworkCommand.FetchPaintCache.Get(playerIDs), 0, null,
            _ => { succeed = true; });

        // If sending fails, warns the user and clears the handler so a late reply is not
        // delivered.
        if (!succeed)
        {
            SimpleAlertView.Show(2, "部分画作数据丢失");
            onLostPaintsFound = null;
            yield break;
        }

        // Waits until HandleServerMessages hands over the reply.
        while (caches == null)
        {
            yield return null;
        }

        // NullOffLine players get a seeded fallback image and ValueOnLine players get their
        // decoded painting. Any other confirm state leaves the player without a texture.
        foreach (var pair in caches)
        {
            var paint = pair.Value;
            if (paint.ConfirmState == GameStateJson.eConfirmState.NullOffLine)
            {
                yield return AddFallbackRewindCache(pair.Key, paint.ConfirmSeed);
            }
            else if (paint.ConfirmState == GameStateJson.eConfirmState.ValueOnLine)
            {
                yield return AddRewindPaintCache(pair.Key, paint.Paint);
            }
        }

        caches = null;
        onLostPaintsFound = null;
    }

    /// <summary>
    /// Turns SDK init callbacks into fields that InitHYKBSDK polls from its coroutine.
    /// </summary>
    class HYKBDrawGameInitListener : HykbInitListener
    {
        public bool isInitializing = false;
        public int initErrorCode;
        public string initErrorMessage;

        public override void OnInitSuccess(HykbUser user)
        {
            isInitializing = false;
            initErrorCode = 0;
        }

        public override void OnInitError(int code, string message)
        {
            isInitializing = false;
            initErrorCode = code;
            initErrorMessage = message;
        }

        public override void OnSwitchUser(bool switchUser, int code, HykbUser user)
        {
        }

        /// <summary>
        /// Polled from the controller's Update after startup. It quits the app whenever the last
        /// init error code is 2005 or 1102.
        /// </summary>
        public void Update()
        {
            if (initErrorCode == 2005 || initErrorCode == 1102)
            {
                Application.Quit();
            }
        }
    }

    /// <summary>
    /// Turns the login callback into fields that InitHYKBSDK polls.
    /// </summary>
    class HYKBDrawGameLoginListener : HykbLoginListener
    {
        public bool isLoggingIn = false;
        public int loginErrorCode = 0;

        public override void OnLoginFinished(bool login, int code, HykbUser user)
        {
            isLoggingIn = false;
            // A successful login stores 0. A failed one stores the SDK code, which makes the retry
            // loop continue.
            loginErrorCode = login ? 0 : code;
        }
    }
}
