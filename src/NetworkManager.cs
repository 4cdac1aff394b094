/*
 * Wraps the MGOBE room SDK in one persistent component, and each static coroutine method follows
 * the same steps. It builds request parameters, sends them through the shared Room and yields once
 * per frame until the SDK callback fills an AwaitResponse. On success it calls onSucceed; on a
 * non-zero code it passes the error to the caller's IErrorHandler. Initialize must run first,
 * because it creates the singleton and the Room that nearly every other method reads through
 * instance.room. The Room's broadcasts come back out as typed static events, and Update polls both
 * connections to raise onMyConnectionStatusChanged. A separate pair of static fields lets callers
 * estimate server time from a single sync point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.unity.mgobe;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Pool;
using Debug = UnityEngine.Debug;

/// <summary>
/// 对MGOBE的封装，补全缺少的功能 + 方便使用 + 对结果进行详细Log。
/// </summary>
public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Singleton created by Initialize and cleared in OnDestroy; the room methods below dereference
    /// it without a null check, so they assume Initialize has already run.
    /// </summary>
    private static NetworkManager instance;

    /// <summary>
    /// Realtime clock reading taken at the last SyncServerTime call; GetCurrentServerUTC measures
    /// elapsed time from here.
    /// </summary>
    private static double lastSyncGameTime;
    /// <summary>
    /// Server time given at the last sync. Until SyncServerTime is called it is default(DateTime),
    /// so GetCurrentServerUTC counts up from DateTime.MinValue.
    /// </summary>
    private static DateTime lastSyncServerUTC;

    /// <summary>
    /// Room built fresh on each boot attempt in Initialize and shared by every request and query;
    /// null before the first boot and after OnDestroy.
    /// </summary>
    private Room room;
    /// <summary>
    /// Combined online state seen last frame. It is reset to true whenever we are out of a room, so
    /// a first offline reading inside a room counts as a change.
    /// </summary>
    private bool prevIsOnline;
    /// <summary>
    /// Grace period in seconds after entering a room. Update sets it to 1 while out of a room and
    /// counts it down with unscaled time while inside. Changes seen during it update prevIsOnline
    /// but are not announced.
    /// </summary>
    private float joinRoomCheckCD;

    /// <summary>
    /// All the room events are static, so subscribers never need the instance; the Trigger
    /// forwarders raise each one with the broadcast data cast to its type.
    /// </summary>
    public static event Action<JoinRoomBst> onJoinRoom;
    public static event Action<LeaveRoomBst> onLeaveRoom;
    public static event Action<ChangeRoomBst> onRoomPropertyChanged;
    public static event Action<RemovePlayerBst> onPlayerBeenKickedOut;
    public static event Action<ChangePlayerNetworkStateBst> onPlayerNetworkStatusChanged;
    public static event Action<ChangeCustomPlayerStatusBst> onPlayerCustomStatusChanged;
    public static event Action<ChangeRoomPlayerProfileBst> onPlayerProfileChanged;
    public static event Action<RecvFromClientBst> onMessageFromOtherPlayer;
    public static event Action<RecvFromGameSvrBst> onMessageFromServer;
    /// <summary>
    /// Raised from Update with true only when both the long and the short connection report up, and
    /// only after the join grace period.
    /// </summary>
    public static event Action<bool> onMyConnectionStatusChanged;

    /// <summary>
    /// <see cref="SyncServerTime"/>
    /// </summary>
    /// <returns></returns>
    public static DateTime GetCurrentServerUTC()
    {
        // realtimeSinceStartupAsDouble ignores Time.timeScale. For example, a sync at realtime
        // 100.0 with 12:00:00 gives 12:00:02.5 at realtime 102.5.
        var timePassedSinceSync = Time.realtimeSinceStartupAsDouble - lastSyncGameTime;
        return lastSyncServerUTC.AddSeconds(timePassedSinceSync);
    }

    /// <summary>
    /// <see cref="GetCurrentServerUTC"/>
    /// </summary>
    /// <param name="currentServerTime"></param>
    public static void SyncServerTime(DateTime currentServerTime)
    {
        // Both values are recorded together so that the elapsed time in GetCurrentServerUTC is
        // measured from the same moment the server time refers to.
        lastSyncGameTime = Time.realtimeSinceStartupAsDouble;
        lastSyncServerUTC = currentServerTime;
    }

    void Update()
    {
        // Connection state is only polled while in a room; the else branch re-arms the reset
        // values so each new room entry starts the same way.
        if (room != null && room.IsInRoom())
        {
            if (this.joinRoomCheckCD > 0)
            {
                // The countdown may drop below zero; only the <= 0 test below matters.
                this.joinRoomCheckCD -= Time.unscaledDeltaTime;
            }
            bool isLongConnected = room.GetNetworkState(ConnectionType.LongConnect);
            bool isShortConnected = room.GetNetworkState(ConnectionType.ShortConnect);
            // Online means both connection types are up; either one dropping counts as offline.
            bool isOnline = isLongConnected && isShortConnected;
            // Example: joining while the long connection is still down flips prevIsOnline to false
            // silently within the first second. If the connection comes up at 0.5 s, that flip is
            // silent too; from 1 s on, every flip is announced.
            if (prevIsOnline != isOnline)
            {
                prevIsOnline = isOnline;
                if (this.joinRoomCheckCD <= 0)
                {
                    onMyConnectionStatusChanged?.Invoke(isOnline);
                }
            }
        }
        else
        {
            // Out of a room we assume online, so a room entered with working connections raises
            // nothing.
            prevIsOnline = true;
            this.joinRoomCheckCD = 1;
        }
    }

    private void OnDestroy()
    {
        // Handlers come off the Room before Listener is cleared. Nulling instance afterwards lets
        // a later Initialize build a new GameObject.
        UnregisterAllRoomEvents();
        Listener.Clear();
        room = null;
        NetworkManager.instance = null;
    }

    /// <summary>
    /// Binds each of the nine room broadcasts to a static forwarder. Removal in
    /// UnregisterAllRoomEvents matches by method, so both must be called on the same Room object.
    /// </summary>
    private void RegisterAllRoomEvents()
    {
        this.room.OnJoinRoom += TriggerOnJoinRoom;
        this.room.OnLeaveRoom += TriggerOnLeaveRoom;
        this.room.OnChangeRoom += TriggerOnChangeRoom;
        this.room.OnRemovePlayer += TriggerOnRemovePlayer;
        this.room.OnChangePlayerNetworkState += TriggerOnPlayerNetworkStatusChanged;
        this.room.OnChangeCustomPlayerStatus += TriggerOnCustomPlayerStatusChanged;
        this.room.OnChangeRoomPlayerProfile += TriggerOnPlayerProfileChanged;
        this.room.OnRecvFromClient += TriggerOnReceiveDataFromOtherPlayer;
        this.room.OnRecvFromGameSvr += TriggerOnReceiveDataFromServer;
    }

    /// <summary>
    /// Mirror of RegisterAllRoomEvents; it is called before the room is replaced on a boot retry
    /// and on destroy, so an old Room no longer feeds the static events.
    /// </summary>
    private void UnregisterAllRoomEvents()
    {
        this.room.OnJoinRoom -= TriggerOnJoinRoom;
        this.room.OnLeaveRoom -= TriggerOnLeaveRoom;
        this.room.OnChangeRoom -= TriggerOnChangeRoom;
        this.room.OnRemovePlayer -= TriggerOnRemovePlayer;
        this.room.OnChangePlayerNetworkState -= TriggerOnPlayerNetworkStatusChanged;
        this.room.OnChangeCustomPlayerStatus -= TriggerOnCustomPlayerStatusChanged;
        this.room.OnChangeRoomPlayerProfile -= TriggerOnPlayerProfileChanged;
        this.room.OnRecvFromClient -= TriggerOnReceiveDataFromOtherPlayer;
        this.room.OnRecvFromGameSvr -= TriggerOnReceiveDataFromServer;
    }

    /// <summary>
    /// Each forwarder casts obj.Data to the broadcast type of the room event it is bound to; a Data
    /// of any other type would throw InvalidCastException here.
    /// </summary>
    private static void TriggerOnReceiveDataFromOtherPlayer(BroadcastEvent obj)
    {
        onMessageFromOtherPlayer?.Invoke((RecvFromClientBst)obj.Data);
    }

    private static void TriggerOnReceiveDataFromServer(BroadcastEvent obj)
    {
        onMessageFromServer?.Invoke((RecvFromGameSvrBst)obj.Data);
    }

    private static void TriggerOnJoinRoom(BroadcastEvent obj)
    {
        onJoinRoom?.Invoke((JoinRoomBst)obj.Data);
    }

    private static void TriggerOnLeaveRoom(BroadcastEvent obj)
    {
        onLeaveRoom?.Invoke((LeaveRoomBst)obj.Data);
    }

    private static void TriggerOnChangeRoom(BroadcastEvent obj)
    {
        onRoomPropertyChanged?.Invoke((ChangeRoomBst)obj.Data);
    }

    private static void TriggerOnRemovePlayer(BroadcastEvent obj)
    {
        onPlayerBeenKickedOut?.Invoke((RemovePlayerBst)obj.Data);
    }

    private static void TriggerOnPlayerNetworkStatusChanged(BroadcastEvent obj)
    {
        onPlayerNetworkStatusChanged?.Invoke((ChangePlayerNetworkStateBst)obj.Data);
    }

    private static void TriggerOnCustomPlayerStatusChanged(BroadcastEvent obj)
    {
        onPlayerCustomStatusChanged?.Invoke((ChangeCustomPlayerStatusBst)obj.Data);
    }

    private static void TriggerOnPlayerProfileChanged(BroadcastEvent obj)
    {
        onPlayerProfileChanged?.Invoke((ChangeRoomPlayerProfileBst)obj.Data);
    }

    /// <summary>
    /// 初始化用户ID（相当于登录游戏）
    /// </summary>
    /// <param name="playerID"></param>
    /// <param name="gameID"></param>
    /// <param name="secretKey"></param>
    /// <param name="url"></param>
    /// <param name="onSucceed"></param>
    public static IEnumerator Initialize(
        string playerID,
        string gameID = "YOUR_GAME_ID",
        string secretKey = "YOUR_SECRET_KEY",
        string url = "your-game-id.wxlagame.com",
        IErrorHandler errorHandler = null,
        Action onSucceed = null
    )
    {
        // The manager GameObject is created only once. DontDestroyOnLoad keeps the room and its
        // event wiring alive across scene loads.
        if (NetworkManager.instance == null)
        {
            var go = new GameObject("[MGOBE NETWORK MANAGER]");
            instance = go.AddComponent<NetworkManager>();
            DontDestroyOnLoad(go);
        }

        // Repeats the whole boot for as long as the error handler asks for an automatic retry; the
        // loop is left only by success or by yield break.
        while (true)
        {
            // When Listener is already initialised, this reports success at once and skips both
            // the boot and the previous-room lookup below.
            if (Listener.IsInited())
            {
                Debug.Log("已经启动了Mgobe，不要重复启动");
                onSucceed?.Invoke();
                yield break;
            }

            AwaitResponse response = default;
            // A retry after a failed boot builds a fresh Room and registers its events again; the
            // room of the earlier attempt drops its handlers first.
            if (instance.room != null)
            {
                instance.UnregisterAllRoomEvents();
            }
            // The new Room is created with no room info and added to Listener before Listener.Init
            // runs.
            instance.room = new Room(null);
            Listener.Add(instance.room);
            instance.RegisterAllRoomEvents();
            GameInfoPara gamePara = new()
                {
                    GameId = gameID,
                    OpenId = playerID,
                    SecretKey = secretKey,
                };
            // Reconnect, resend and timeout numbers go to the SDK as they stand;
            // IsAutoRequestFrame is off, so frames are not requested automatically.
            ConfigPara configPara = new()
                {
                    Url = url,
                    ReconnectMaxTimes = 5,
                    ReconnectInterval = 1000,
                    ResendInterval = 1000,
                    ResendTimeout = 10000,
                    IsAutoRequestFrame = false,
                };

            // The lambda writes the iterator's captured response variable, and the loop below
            // polls it once per frame until the callback has run.
            Listener.Init(gamePara, configPara, e => response = new AwaitResponse(e));
            while (!response.hasResponded)
            {
                yield return null;
            }

            // A Code of 0 means success for every SDK response handled in this class.
            if (response.body.Code != 0)
            {
                // BOOT失败，要求重试或者直接退出游戏。
                if (errorHandler == null || !errorHandler.IsValid())
                {
                    Debug.LogError("[Initialize] 没有传入有效的错误处理机制");
                    yield break;
                }

                // The handler fills outResult during its own coroutine, so its flags are read only
                // after the yield return finishes.
                OutResult outResult = new();
                yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                        ErrorConsequence.CanRetryAutomatically | ErrorConsequence.QuitGame, outResult);
                if (outResult.shouldAutomaticRetry)
                {
                    // continue goes back to the IsInited check and then builds a fresh Room for
                    // the next attempt.
                    continue;
                }

                if (outResult.shouldQuitGame)
                {
                    // Quitting or not, the coroutine then ends without onSucceed and without
                    // looking up a previous room.
                    Application.Quit();
                }

                yield break;
            }

            // Reached only when Listener.Init returned Code 0.
            break;
        }

        // 登录成功则查询有无之前未完成的房间，自动回房间并设置房间状态。
        RoomInfo cachedRoomInfo = null;
        // Waits for the lookup; cachedRoomInfo stays null when there is no earlier room or the
        // query failed.
        yield return GetMyPreviousRoom(info => cachedRoomInfo = info);
        if (cachedRoomInfo != null)
        {
            Debug.Log("[Initialize] 上次房间还在，自动重新加入");
            // Binds the local Room to the earlier room's info; no join request is sent here.
            instance.room.InitRoom(cachedRoomInfo);
        }

        Debug.Log($"[Initialize] 启动成功 PlayerID = {playerID}");
        onSucceed?.Invoke();
    }

    /// <summary>
    /// 创建房间并把自己加入
    /// </summary>
    /// <param name="playerDisplayName"></param>
    /// <param name="playerProperties"></param>
    /// <param name="playerData"></param>
    /// <param name="roomName"></param>
    /// <param name="gameMode"></param>
    /// <param name="maxPlayer"></param>
    /// <param name="isPrivate"></param>
    /// <param name="properties"></param>
    public static IEnumerator CreateRoom(
        string playerDisplayName,
        UserProperties playerProperties,
        UserSharedBooleanMask playerData,
        string roomName,
        string gameMode,
        uint maxPlayer,
        bool isPrivate,
        DrawGameRoomCustomProperties properties,
        IErrorHandler errorHandler = null,
        Action onSucceed = null
    )
    {
        // The profile goes out JSON-serialised and the boolean mask is cast to ulong; the same
        // player block is built in JoinRoom and MatchAndJoinRandomRoom.
        PlayerInfoPara playerPara = new()
            {
                Name = playerDisplayName ?? string.Empty,
                CustomProfile = JsonConvert.SerializeObject(playerProperties),
                CustomPlayerStatus = (ulong)playerData,
            };
        // Room custom properties are stored as JSON, which ChangeRoomProperties later reads back
        // as info.CustomProperties.
        CreateRoomPara roomPara = new()
            {
                RoomName = roomName,
                RoomType = gameMode,
                MaxPlayers = maxPlayer,
                IsPrivate = isPrivate,
                CustomProperties = JsonConvert.SerializeObject(properties),
                PlayerInfo = playerPara,
            };

        AwaitResponse response = default;
        instance.room.CreateRoom(roomPara, e => response = new AwaitResponse(e));
        while (!response.hasResponded)
        {
            yield return null;
        }

        if (response.body.Code != 0)
        {
            if (errorHandler == null || !errorHandler.IsValid())
            {
                Debug.LogError("[CreateRoom] 没有传入有效的错误处理机制");
                yield break;
            }

            OutResult outResult = new();
            // Only manual retry is offered and outResult is not read afterwards, so any retry is
            // up to the caller.
            yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                    ErrorConsequence.CanRetryManually, outResult);
            yield break;
        }

        // Unlike JoinRoom and MatchAndJoinRandomRoom, success here writes nothing to
        // RoomDataPersistentCache.
        Debug.Log("[CreateRoom] 已经成功加入房间");
        onSucceed?.Invoke();
    }

    /// <summary>
    /// 加入一个现有的房间。
    /// </summary>
    /// <param name="playerDisplayName"></param>
    /// <param name="playerProperties"></param>
    /// <param name="playerData"></param>
    /// <param name="roomID"></param>
    /// <param name="errorHandler"></param>
    /// <param name="onSucceed"></param>
    public static IEnumerator JoinRoom(
        string playerDisplayName,
        UserProperties playerProperties,
        UserSharedBooleanMask playerData,
        string roomID,
        IErrorHandler errorHandler = null,
        Action onSucceed = null
    )
    {
        PlayerInfoPara playerPara = new()
            {
                Name = playerDisplayName ?? string.Empty,
                CustomProfile = JsonConvert.SerializeObject(playerProperties),
                CustomPlayerStatus = (ulong)playerData,
            };
        JoinRoomPara roomPara = new()
            {
                PlayerInfo = playerPara,
            };

        // Refuses to join while already in a room, without sending a request; the handler gets a
        // fixed code and a local message instead of an SDK result.
        if (instance.room.IsInRoom())
        {
            Debug.LogError("已经在房间里面了，必须先退出才能再加入另一个房间");
            if (errorHandler == null || !errorHandler.IsValid())
            {
                Debug.LogError("[JoinRoom] 没有传入有效的错误处理机制");
                yield break;
            }

            yield return errorHandler.DisplayErrorToUser(20013,
                    "必须先退出当前房间，才能加入新的房间", ErrorConsequence.CanRetryManually);
            yield break;
        }

        AwaitResponse response = default;
        // JoinRoomPara carries only player info, so the target id has to be bound to the Room
        // through InitRoom before JoinRoom is called.
        instance.room.InitRoom(roomID);
        instance.room.JoinRoom(roomPara, e => response = new AwaitResponse(e));
        while (!response.hasResponded)
        {
            yield return null;
        }

        if (response.body.Code != 0)
        {
            if (errorHandler == null || !errorHandler.IsValid())
            {
                Debug.LogError("[JoinRoom] 没有传入有效的错误处理机制");
                yield break;
            }

            yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                    ErrorConsequence.CanRetryManually);
            yield break;
        }

        //Cache Room Info
        if (TryGetCurrentRoom(out var room))
        {
            // On success the joined room is written to RoomDataPersistentCache.
            RoomDataPersistentCache.InsertCurrentRoomIntoCache(room);
        }

        Debug.Log("加入房间成功");
        onSucceed?.Invoke();
    }

    /// <summary>
    /// 离开房间。
    /// </summary>
    /// <param name="errorHandler"></param>
    /// <param name="onSucceed"></param>
    public static IEnumerator LeaveRoom(IErrorHandler errorHandler = null, Action onSucceed = null)
    {
        // When not in a room, no request is sent and onSucceed is still called, so leaving twice
        // looks like success to the caller.
        if (instance.room.IsInRoom())
        {
            AwaitResponse response = default;
            instance.room.LeaveRoom(e => response = new AwaitResponse(e));
            while (!response.hasResponded)
            {
                yield return null;
            }

            if (response.body.Code != 0)
            {
                if (errorHandler == null || !errorHandler.IsValid())
                {
                    Debug.LogError("[LeaveRoom] 没有传入有效的错误处理机制");
                    yield break;
                }

                yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                        ErrorConsequence.CanRetryManually);
                yield break;
            }
        }

        onSucceed?.Invoke();
    }

    /// <summary>
    /// 踢出房间，只有房主才能有权踢人。
    /// </summary>
    /// <param name="playerID"></param>
    /// <param name="errorHandler"></param>
    /// <param name="onSucceed"></param>
    public static IEnumerator KickOutRoom(string playerID, IErrorHandler errorHandler = null, Action onSucceed = null)
    {
        // Outside a room this sends nothing and still calls onSucceed.
        if (instance.room.IsInRoom())
        {
            // A non-owner only gets a log line: neither the error handler nor onSucceed is called.
            if (!AmIOwner())
            {
                Debug.Log("只有房主才可以踢人");
                yield break;
            }

            AwaitResponse response = default;
            RemovePlayerPara para = new()
                {
                    RemovePlayerId = playerID,
                };
            instance.room.RemovePlayer(para, e => response = new AwaitResponse(e));
            while (!response.hasResponded)
            {
                yield return null;
            }

            if (response.body.Code != 0)
            {
                if (errorHandler == null || !errorHandler.IsValid())
                {
                    Debug.LogError("[RemovePlayer] 没有传入有效的错误处理机制");
                    yield break;
                }

                yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                        ErrorConsequence.CanRetryManually);
                yield break;
            }
        }

        onSucceed?.Invoke();
    }

    public static IEnumerator ChangeRoomProperties(
        [CanBeNull] string roomName = null,
        [CanBeNull] string ownerID = null,
        bool? isForbidJoin = null,
        bool? isPrivate = null,
        DrawGameRoomCustomProperties? customProperties = null,
        bool muteError = false,
        IErrorHandler errorHandler = null,
        Action onSucceed = null
    )
    {
        // Every null argument falls back to the current RoomInfo value, so only the fields that
        // are given change. For example, ChangeRoomProperties(isForbidJoin: true) resends the
        // current name, owner, privacy and custom JSON unchanged.
        var info = instance.room.RoomInfo;
        string newJsonProps = info.CustomProperties;
        if (customProperties != null)
        {
            // The nullable struct is unwrapped through .Value before serialising, so the JSON
            // holds the properties themselves.
            newJsonProps = JsonConvert.SerializeObject(customProperties.Value);
        }

        ChangeRoomPara para = new()
            {
                CustomProperties = newJsonProps,
                IsForbidJoin = isForbidJoin ?? info.IsForbidJoin,
                IsPrivate = isPrivate ?? info.IsPrivate,
                Owner = ownerID ?? info.Owner,
                RoomName = roomName ?? info.Name,
            };

        AwaitResponse response = default;
        instance.room.ChangeRoom(para, e => response = new AwaitResponse(e));
        while (!response.hasResponded)
        {
            yield return null;
        }

        if (response.body.Code != 0)
        {
            // muteError skips the handler and only logs; either way a failure ends without
            // onSucceed.
            if (!muteError)
            {
                if (errorHandler == null || !errorHandler.IsValid())
                {
                    Debug.LogError("[ChangeRoomCustomProperties] 没有传入有效的错误处理机制");
                    yield break;
                }

                yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                        ErrorConsequence.CanRetryManually);
            }
            else
            {
                Debug.Log("ChangeRoomProperty失败，但是此时不要求必须成功");
            }

            yield break;
        }

        onSucceed?.Invoke();
    }

    public static IEnumerator ChangePlayerProperties(
        UserSharedBooleanMask playerData,
        bool muteError = false,
        IErrorHandler errorHandler = null,
        Action onSucceed = null
    )
    {
        // The same parameter object is resent on every pass of the retry loop.
        ChangeCustomPlayerStatusPara param = new()
            {
                CustomPlayerStatus = (ulong)playerData,
            };

        // Resends until success, a muted failure, or a handler that does not ask for an automatic
        // retry.
        while (true)
        {
            AwaitResponse response = default;
            instance.room.ChangeCustomPlayerStatus(param, e => response = new AwaitResponse(e));
            while (!response.hasResponded)
            {
                yield return null;
            }

            if (response.body.Code == 0)
            {
                break;
            }

            // State Update非常关键，因此即使失败也要尝试自动重试。
            if (muteError)
            {
                Debug.Log("ChangePlayerProperties 失败，但是此时不要求必须成功");
                // A muted failure breaks out of the loop instead of ending the coroutine, so
                // onSucceed below still runs, unlike in ChangeRoomProperties.
                break;
            }

            if (errorHandler == null || !errorHandler.IsValid())
            {
                Debug.LogError("[ChangePlayerProperties] 没有传入有效的错误处理机制");
                // Without a valid handler the failure ends the coroutine and onSucceed is skipped,
                // even though it is not muted.
                yield break;
            }

            OutResult outResult = new();
            yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                    ErrorConsequence.CanRetryAutomatically | ErrorConsequence.CanRetryManually, outResult);
            // Declining an automatic retry leaves the manual retry to the caller; onSucceed is not
            // called.
            if (!outResult.shouldAutomaticRetry)
            {
                yield break;
            }
        }

        onSucceed?.Invoke();
    }

    public static IEnumerator ChangePlayerIconPath(
        UserProperties playerProperties,
        bool muteError = false,
        IErrorHandler errorHandler = null,
        Action onSucceed = null
    )
    {
        // The profile is sent JSON-serialised, as the create, join and match paths send it.
        ChangeRoomPlayerProfilePara param = new()
            {
                CustomProfile = JsonConvert.SerializeObject(playerProperties),
            };

        // Same retry loop as ChangePlayerProperties, resending the same profile until success, a
        // muted failure or a declined automatic retry.
        while (true)
        {
            AwaitResponse response = default;
            instance.room.ChangeRoomPlayerProfile(param, e => response = new AwaitResponse(e));
            while (!response.hasResponded)
            {
                yield return null;
            }

            if (response.body.Code == 0)
            {
                break;
            }

            // 头像修改非常重要。
            if (muteError)
            {
                Debug.Log("ChangePlayerIconPath 失败，但是此时不要求必须成功");
                // As in ChangePlayerProperties, a muted failure falls through to the success log
                // and onSucceed.
                break;
            }

            if (errorHandler == null || !errorHandler.IsValid())
            {
                // Only this method logs the raw code and message before reporting that no handler
                // was given.
                Debug.Log($"[{response.body.Code}] - {response.body.Msg}");
                Debug.LogError("[ChangePlayerIconPath] 没有传入有效的错误处理机制");
                yield break;
            }

            OutResult outResult = new();
            yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                    ErrorConsequence.CanRetryAutomatically | ErrorConsequence.CanRetryManually, outResult);
            if (!outResult.shouldAutomaticRetry)
            {
                yield break;
            }
        }

        Debug.Log("ChangePlayerIconPath 成功");
        onSucceed?.Invoke();
    }

    /// <summary>
    /// 加入一个随机的房间
    /// </summary>
    /// <param name="playerDisplayName"></param>
    /// <param name="playerProperties"></param>
    /// <param name="playerData"></param>
    /// <param name="gameMode"></param>
    /// <param name="maxPlayer"></param>
    /// <param name="errorHandler"></param>
    /// <param name="onSucceed"></param>
    public static IEnumerator MatchAndJoinRandomRoom(
        string playerDisplayName,
        UserProperties playerProperties,
        UserSharedBooleanMask playerData,
        string gameMode,
        uint maxPlayer,
        IErrorHandler errorHandler = null,
        Action onSucceed = null
    )
    {
        PlayerInfoPara playerPara = new()
            {
                Name = playerDisplayName ?? string.Empty,
                CustomProfile = JsonConvert.SerializeObject(playerProperties),
                CustomPlayerStatus = (ulong)playerData,
            };
        // The server picks the room by room type and max players; no room id or room name is
        // given.
        MatchRoomPara roomPara = new()
            {
                MaxPlayers = maxPlayer,
                PlayerInfo = playerPara,
                RoomType = gameMode,
            };

        AwaitResponse response = default;
        // Matching also joins the room on success, which is why the current room is cached
        // afterwards.
        instance.room.MatchRoom(roomPara, e => response = new AwaitResponse(e));
        while (!response.hasResponded)
        {
            yield return null;
        }

        if (response.body.Code != 0)
        {
            if (errorHandler == null || !errorHandler.IsValid())
            {
                Debug.LogError("[MatchAndJoinRandomRoom] 没有传入有效的错误处理机制");
                yield break;
            }

            OutResult outResult = new();
            yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                    ErrorConsequence.CanRetryManually, outResult);
            yield break;
        }

        //Cache Room Info
        if (TryGetCurrentRoom(out var room))
        {
            // On success the matched room is written to RoomDataPersistentCache, as JoinRoom does.
            RoomDataPersistentCache.InsertCurrentRoomIntoCache(room);
        }

        Debug.Log("[MatchAndJoinRandomRoom] 已经成功加入房间");
        onSucceed?.Invoke();
    }

    /// <summary>
    /// 查询之前是否有没未完成的房间。（因为掉线等原因退出，并没有主动退出）
    /// </summary>
    public static IEnumerator GetMyPreviousRoom(Action<RoomInfo> onResult = null)
    {
        AwaitResponse response = default;
        // Room.GetMyRoom is called statically, so this lookup does not need the instance's Room.
        Room.GetMyRoom(e => response = new AwaitResponse(e));
        while (!response.hasResponded)
        {
            yield return null;
        }

        // A non-zero code and a Data of any other type both give a null result rather than an
        // error.
        if (response.body.Code != 0 || response.body.Data is not GetRoomByRoomIdRsp info)
        {
            Debug.Log("没有查询到有掉线之前的房间。");
            onResult?.Invoke(null);
            yield break;
        }

        onResult?.Invoke(info.RoomInfo);
    }

    public static IEnumerator GetAllRooms(
        string gameMode,
        int pageNumber = 0,
        List<RoomInfo> buffer = null,
        List<int> totalCount = null
    )
    {
        AwaitResponse response = default;
        // Callers count pages from 0 while PageNo counts from 1. With 10 per page, pageNumber 2
        // sends PageNo 3 and covers entries 21 to 30 of the list ordered with IsDesc set.
        GetRoomListPara para = new()
            {
                IsDesc = true, //逆序
                PageNo = pageNumber + 1,
                PageSize = 10,
                RoomType = gameMode,
            };
        Room.GetRoomList(para, e => response = new AwaitResponse(e));
        while (!response.hasResponded)
        {
            yield return null;
        }

        if (response.body.Code != 0)
        {
            // On failure only the code is logged, and buffer and totalCount keep their earlier
            // contents.
            Debug.LogError(response.body.Code);
            yield break;
        }

        var rspBody = (GetRoomListRsp)response.body.Data;
        Debug.Log($"当前游戏总共有{rspBody.Total}个房间");
        // A coroutine cannot return values, so caller-owned lists act as outputs: buffer is
        // cleared and refilled with this page.
        if (buffer != null)
        {
            buffer.Clear();
            buffer.AddRange(rspBody.RoomList);
        }

        if (totalCount != null)
        {
            totalCount.Clear();
            // totalCount ends up holding exactly one element, the server Total cast to int.
            totalCount.Add((int)rspBody.Total);
        }
    }

    /// <summary>
    /// 尝试获取到当前房间信息
    /// </summary>
    /// <param name="room"></param>
    /// <returns></returns>
    public static bool TryGetCurrentRoom(out Room room)
    {
        // Checked in order, so this is false before Initialize, after OnDestroy and whenever the
        // Room is not in a room.
        if (instance != null && instance.room != null && instance.room.IsInRoom())
        {
            room = instance.room;
            return true;
        }
        else
        {
            room = null;
            return false;
        }
    }

    /// <summary>
    /// 某个玩家是否是我自己（使用Listener的实现方式）
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public static bool IsMe(PlayerInfo player)
    {
        // A null player gives false without asking Listener.
        return player != null && Listener.IsMe(player.Id);
    }

    /// <summary>
    /// 某个玩家是否是我自己（使用Listener的实现方式）
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public static bool IsMe(string player)
    {
        return Listener.IsMe(player);
    }

    /// <summary>
    /// 我是否是房主。
    /// </summary>
    /// <returns></returns>
    public static bool AmIOwner()
    {
        // True only when we are in a room, our own entry is in its player list and the room's
        // Owner equals that entry's Id.
        return TryGetCurrentRoom(out var room) && TryGetMyPlayerInfo(out var info) && IsMe(info) &&
               room.RoomInfo.Owner == info.Id;
    }

    /// <summary>
    /// 尝试获取到在房间中的“我自己”玩家信息
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    public static bool TryGetMyPlayerInfo(out PlayerInfo info)
    {
        if (instance.room != null)
        {
            // Scans RoomInfo.PlayerList whether or not the Room is currently in a room, and
            // returns the first entry Listener reports as us.
            foreach (var player in instance.room.RoomInfo.PlayerList)
            {
                if (IsMe(player))
                {
                    info = player;
                    return true;
                }
            }
        }

        info = null;
        return false;
    }

    /// <summary>
    /// 尝试获取到房间里面某个玩家的玩家信息
    /// </summary>
    /// <param name="playerID"></param>
    /// <param name="info"></param>
    /// <returns></returns>
    public static bool TryFindPlayerInfo(string playerID, out PlayerInfo info)
    {
        if (instance.room != null)
        {
            foreach (var player in instance.room.RoomInfo.PlayerList)
            {
                // Ids are compared with exact string equality; the first matching entry wins.
                if (playerID == player.Id)
                {
                    info = player;
                    return true;
                }
            }
        }

        info = null;
        return false;
    }

    /// <summary>
    /// 发送一条聊天信息，房间内除自己以外的玩家可见
    /// </summary>
    /// <param name="message"></param>
    public static void SendChat(string message)
    {
        // The recipient list is taken empty from the pool and handed back right after SendToClient
        // returns.
        var recvPlayerList = CollectionPool<List<string>, string>.Get();
        SendToClientPara param = new()
            {
                Msg = message,
                RecvType = RecvType.RoomOthers,
                RecvPlayerList = recvPlayerList,
            };
        // EmptyResponse discards the result, so a failed chat message is neither reported nor
        // retried.
        instance.room.SendToClient(param, EmptyResponse);
        CollectionPool<List<string>, string>.Release(recvPlayerList);
    }

    /// <summary>
    /// 空回调，不关心发送结果。
    /// </summary>
    /// <param name="responseEvent"></param>
    private static void EmptyResponse(ResponseEvent responseEvent)
    {
    }

    /// <summary>
    /// 发送一个状态更新，由服务器来统一计算，最后回传（包括自己）
    /// </summary>
    /// <param name="jsonSerializableObject"></param>
    /// <returns></returns>
    public static void SendToServer([NotNull] object jsonSerializableObject)
    {
        // Fire-and-forget version: it passes a null callback, so the result is never observed.
        SendToGameSvrPara para = new()
            {
                Data = jsonSerializableObject,
            };
        instance.room.SendToGameSvr(para, null);
    }

    public static IEnumerator SendToServer(
        [NotNull] object jsonSerializableObject,
        int retryCount,
        IErrorHandler errorHandler,
        Action<object> onSucceed = null,
        float delay = 0
    )
    {
        // retryCount is the number of silent resends before the handler is involved. For example,
        // retryCount 2 allows three sends in all, and only a third failure reaches the handler.
        int remainRetry = retryCount;
        AwaitResponse response;
        SendToGameSvrPara para = new()
            {
                Data = jsonSerializableObject,
            };

        if (delay > 0)
        {
            // The delay uses real seconds and applies only before the first send, not between
            // retries.
            yield return new WaitForSecondsRealtime(delay);
        }
        do
        {
            // Reset before each send so that the polling loop waits for this attempt's callback,
            // not the previous one.
            response = default;
            instance.room.SendToGameSvr(para, e => response = new AwaitResponse(e));
            while (!response.hasResponded)
            {
                yield return null;
            }

            if (response.body.Code == 0)
            {
                break;
            }

            if (remainRetry > 0)
            {
                remainRetry--;
            }
            else
            {
                if (errorHandler == null || !errorHandler.IsValid())
                {
                    Debug.LogWarning(
                            $"[SendToServer] 没有传入有效的错误处理机制 - ErrorCode = {response.body.Code} MSG = {response.body.Msg}");
                    yield break;
                }

                OutResult result = new();
                // Only QuitGame is offered here, and the loop continues only if the handler still
                // sets shouldAutomaticRetry.
                yield return errorHandler.DisplayErrorToUser(response.body.Code, response.body.Msg,
                        ErrorConsequence.QuitGame, result);

                // After an automatic retry remainRetry stays at 0, so every further failure goes
                // straight back to the handler.
                if (!result.shouldAutomaticRetry)
                {
                    if (result.shouldQuitGame)
                    {
                        Application.Quit();
                    }

                    yield break;
                }
            }
        } while (true);

        // The Data of the successful response is passed to onSucceed as an object.
        onSucceed?.Invoke(response.body.Data);
    }

    /// <summary>
    /// Completion slot for SDK callbacks. Its default value has hasResponded false, and the
    /// callback replaces the whole value at once, so a poll that sees true also sees the body.
    /// </summary>
    private struct AwaitResponse
    {
        public bool hasResponded;
        public ResponseEvent body;

        public AwaitResponse(ResponseEvent body)
        {
            hasResponded = true;
            this.body = body;
        }
    }
}
