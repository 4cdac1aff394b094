/*
 * Runs the room waiting list before a game starts. While enabled, ReadyListView listens to network
 * room events and does not redraw on each one. Instead it sets a countdown in dirtyRefreshTime,
 * and Update runs it down before calling SyncWithRoomInfo. That method copies every player into a
 * fixed set of ReadyListNode seats and restyles the ready and kick buttons. Button handlers start
 * coroutines that leave the room, toggle the ready flag, kick a player or change room settings,
 * and most hold the connection circle while waiting. A shared TimingClock shows the start-game
 * countdown during PrepareTick and is reset whenever that countdown is interrupted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.unity.mgobe;
using DG.Tweening;
using Google.Protobuf;
using Google.Protobuf.Collections;
using LeTai.TrueShadow;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;

/// <summary>
/// One seat in the waiting list; parentView receives its kick clicks.
/// </summary>
public class ReadyListNode : MonoBehaviour
{
    public ReadyListView parentView;

    public RandomSample head;
    public TextMeshProUGUI nameText;
    public Image ownerIcon;
    public Image kickIcon;
    public Image kickRed;
    public Image readyIcon;
    public Image unknownMark;
    public TrueShadow outline;

    /// <summary>
    /// Id of the player shown in this seat, or null while the seat is empty. OnClick uses it to
    /// decide whether a kick can be sent.
    /// </summary>
    private string playerID;

    /// <summary>
    /// A null player turns the seat into an empty slot that shows only the unknown mark. Otherwise
    /// the profile JSON supplies the avatar seed and the status integer is read as a flag mask for
    /// the ready icon. Offline players get a prefix on their name. Kick marks appear only in kick
    /// mode and never on the local player's own seat.
    /// </summary>
    public void SyncWithPlayerInfo(PlayerInfo player, bool isLeader, bool isMe, bool isInKickMode)
    {
        if (player == null)
        {
            playerID = null;

            head.Empty();
            nameText.text = string.Empty;
            ownerIcon.enabled = false;
            kickIcon.enabled = false;
            kickRed.enabled = false;
            readyIcon.enabled = false;
            unknownMark.enabled = true;
            outline.enabled = false;
            return;
        }

        playerID = player.Id;

        UserProperties props = JsonConvert.DeserializeObject<UserProperties>(player.CustomProfile);
        UserSharedBooleanMask masks = (UserSharedBooleanMask)player.CustomPlayerStatus;

        outline.enabled = isMe;
        head.GenerateCharacter(props.userIconSeed);
        if (player.CommonNetworkState == NetworkState.CommonOffline)
        {
            nameText.text = "[掉线] " + player.Name;
        }
        else
        {
            nameText.text = player.Name;
        }

        ownerIcon.enabled = isLeader;
        kickIcon.enabled = isInKickMode && !isMe;
        kickRed.enabled = isInKickMode && !isMe;
        unknownMark.enabled = false;
        readyIcon.enabled = masks[UserSharedBooleanType.IsReady];
    }

    /// <summary>
    /// Forwards a kick only when the kick mark is showing and a player fills the seat; the parent
    /// view checks ownership again.
    /// </summary>
    public void OnClick()
    {
        if (kickIcon.enabled && playerID != null)
        {
            parentView.OnKickHeadClicked(playerID);
        }
    }
}

//这是一个假装自己是浮空的List View，其实内部全部是常驻内存的固定数据……
public class ReadyListView : FadeableView
{
    public GameStateController controller;
    public ConnectionCircle circle;
    public ErrorDialog errorDialog;
    public UIViewTransitionManager transitionManager;
    public RoomSettingsView roomSettingsView;
    public GridLayoutGroup layout;
    public TimingClock timingClock;

    public TextMeshProUGUI roomIDText;
    public TextMeshProUGUI dictionaryText;
    public List<ReadyListNode> headNodes;

    /// <summary>
    /// Seconds left before the next list refresh. Null means no refresh is pending, and 0 means
    /// refresh on the next Update.
    /// </summary>
    private float? dirtyRefreshTime = null;
    /// <summary>
    /// Delay in seconds applied when a player status change starts a pending refresh.
    /// </summary>
    private const float refreshBatchTime = 0.2f;

    public Image readyButtonImage;
    public TextMeshProUGUI readyButtonText;
    public Sprite readyButtonOnSprite;

    public Image kickButtonImage;
    public TextMeshProUGUI kickButtonText;
    public Sprite kickButtonOnSprite;

    private bool isInKickMode = false;
    /// <summary>
    /// Ownership seen at the last refresh, which Update compares against to detect becoming the
    /// owner.
    /// </summary>
    private bool lastAmIOwner;


    /// <summary>
    /// 通过开关MonoBehaviour，来得知当前处在房间状态
    /// </summary>
    private void OnEnable()
    {
        // Every entry into the list starts outside kick mode with no refresh pending. It then
        // draws the current room at once instead of waiting for an event.
        isInKickMode = false;
        dirtyRefreshTime = null;

        NetworkManager.onPlayerCustomStatusChanged += OnCustomStatusChanged;
        NetworkManager.onRoomPropertyChanged += OnRoomInfoChanged;

        NetworkManager.onJoinRoom += OnSomeUserJoinedRoom;
        NetworkManager.onLeaveRoom += OnSomeUserLeaveRoom;
        NetworkManager.onPlayerBeenKickedOut += OnSomeUserBeenKickedOut;
        NetworkManager.onPlayerNetworkStatusChanged += OnSomeUserNetworkStatusChanged;

        NetworkManager.TryGetCurrentRoom(out var room);

        SyncWithRoomInfo(room);

        // Recorded after the first sync, so Update announces ownership only when it changes later.
        lastAmIOwner = NetworkManager.AmIOwner();
    }

    /// <summary>
    /// A ready_game countdown still running when the list closes is reset by showing it again with
    /// zero duration from the current server time. Every handler added in OnEnable is removed here,
    /// so the static events keep no reference to a disabled view.
    /// </summary>
    private void OnDisable()
    {
        if (timingClock.timingUsage == "ready_game")
        {
            Debug.Log("因为其他原因导致ReadyGame需要被打断");
            timingClock.Show("ready_game", "准备开始游戏", NetworkManager.GetCurrentServerUTC(), 0);
        }

        NetworkManager.onRoomPropertyChanged -= OnRoomInfoChanged;
        NetworkManager.onPlayerCustomStatusChanged -= OnCustomStatusChanged;

        NetworkManager.onJoinRoom -= OnSomeUserJoinedRoom;
        NetworkManager.onLeaveRoom -= OnSomeUserLeaveRoom;
        NetworkManager.onPlayerBeenKickedOut -= OnSomeUserBeenKickedOut;
        NetworkManager.onPlayerNetworkStatusChanged -= OnSomeUserNetworkStatusChanged;
    }

    /// <summary>
    /// Counts down with unscaled time, so the delay ignores Time.timeScale. If the countdown has
    /// run out but no current room is available, the value stays negative and the check repeats
    /// each frame until a room is found.
    /// </summary>
    private void Update()
    {
        if (dirtyRefreshTime.HasValue)
        {
            dirtyRefreshTime -= Time.unscaledDeltaTime;
            if (dirtyRefreshTime <= 0 && NetworkManager.TryGetCurrentRoom(out Room room))
            {
                var isOwner = NetworkManager.AmIOwner();

                if (isOwner != lastAmIOwner)
                {
                    lastAmIOwner = isOwner;
                    //这里只当不是启动后的第一次计算，且发生了变化时，才显示为您成为了房主
                    if (isOwner)
                    {
                        SimpleAlertView.Show(2.0f, "您成为了房主！", false);
                    }
                }

                dirtyRefreshTime = null;
                SyncWithRoomInfo(room);
            }
        }
    }

    /// <summary>
    /// Example: status events at 0 s and 0.15 s start a single 0.2 s countdown, so one refresh
    /// happens about 0.2 s after the first event.
    /// </summary>
    private void OnCustomStatusChanged(ChangeCustomPlayerStatusBst obj)
    {
        //CustomStatus变换之后，本地真实值我们是已经很准确了，只是……来自服务器的全局值要到一个batchTime之后，才会来；所以这时候刷新没什么意义……
        //仅当Dirty时间不存在时，才需要开启，因为本地的刷新是受到本地操作直接控制的，我们控制它最长的延迟时间，肯定是使得他可接受
        dirtyRefreshTime ??= refreshBatchTime;
    }

    /// <summary>
    /// The room property, join, leave and network state handlers all set the countdown to 0. This
    /// also cuts short a pending 0.2 s status delay, so the list redraws on the next frame.
    /// </summary>
    private void OnRoomInfoChanged(ChangeRoomBst obj)
    {
        //Do Refresh
        dirtyRefreshTime = 0;
    }

    private void OnSomeUserJoinedRoom(JoinRoomBst obj)
    {
        //Do Refresh
        dirtyRefreshTime = 0;
    }

    private void OnSomeUserLeaveRoom(LeaveRoomBst obj)
    {
        //Do Refresh
        dirtyRefreshTime = 0;
    }

    private void OnSomeUserNetworkStatusChanged(ChangePlayerNetworkStateBst obj)
    {
        //Do Refresh
        dirtyRefreshTime = 0;
    }

    /// <summary>
    /// Refreshes for any removal, and also alerts the local player when they were the one removed.
    /// </summary>
    private void OnSomeUserBeenKickedOut(RemovePlayerBst obj)
    {
        //因为用户被踢出房间了,我们要Do Refresh
        dirtyRefreshTime = 0;

        //被服务器踢出了
        if (NetworkManager.IsMe(obj.RemovePlayerId))
        {
            SimpleAlertView.Show(2.0f, "您被移出了房间", true);
        }
    }


    /// <summary>
    /// Returns without change when there is no room info, and empty custom properties fall back to
    /// defaults. Players fill headNodes by list index, so headNodes needs at least as many nodes as
    /// the room has players or indexing throws. Leftover nodes become empty seats. amIReady stays
    /// false when the local player is not in the list.
    /// </summary>
    public void SyncWithRoomInfo(Room room)
    {
        if (room?.RoomInfo == null)
        {
            return;
        }

        RoomInfo roomInfo = room.RoomInfo;

        DrawGameRoomCustomProperties prop = roomInfo.CustomProperties.IsNullOrEmpty()
            ? DrawGameRoomCustomProperties.GetDefault()
            : JsonConvert.DeserializeObject<DrawGameRoomCustomProperties>(roomInfo.CustomProperties);

        roomIDText.text = roomInfo.Id;
        dictionaryText.text = prop.dictName;
        // A dictionary named Default, in any letter case, is shown with a localized label instead.
        if (dictionaryText.text.Equals("Default", StringComparison.OrdinalIgnoreCase))
        {
            dictionaryText.text = "默认随机词库";
        }

        string ownerID = roomInfo.Owner;
        RepeatedField<PlayerInfo> playerList = roomInfo.PlayerList;
        bool amIReady = false;
        for (int i = 0; i < playerList.Count; i++)
        {
            bool isMe = NetworkManager.IsMe(playerList[i]);
            headNodes[i].SyncWithPlayerInfo(playerList[i], playerList[i].Id == ownerID, isMe, isInKickMode);
            if (isMe)
            {
                amIReady = ((UserSharedBooleanMask)playerList[i].CustomPlayerStatus)[UserSharedBooleanType.IsReady];
            }
        }

        for (int i = playerList.Count; i < headNodes.Count; i++)
        {
            headNodes[i].SyncWithPlayerInfo(null, false, false, isInKickMode);
        }

        if (amIReady)
        {
            readyButtonImage.overrideSprite = readyButtonOnSprite;
            readyButtonText.color = new Color32(106, 209, 2, 255);
            readyButtonText.text = "准备就绪";
        }
        else
        {
            readyButtonImage.overrideSprite = null;
            readyButtonText.color = new Color32(136, 136, 136, 255);
            readyButtonText.text = "准备";
        }

        // The kick button keeps the same label in both modes; only its sprite and text color show
        // whether kick mode is on.
        if (isInKickMode)
        {
            kickButtonImage.overrideSprite = kickButtonOnSprite;
            kickButtonText.color = new Color32(255, 67, 101, 255);
            kickButtonText.text = "踢人";
        }
        else
        {
            kickButtonImage.overrideSprite = null;
            kickButtonText.color = new Color32(136, 136, 136, 255);
            kickButtonText.text = "踢人";
        }
    }


    /// <summary>
    /// Does nothing when there is no current room. The invite text wraps the room id in [@ and @]
    /// markers and is always copied to the clipboard. Outside the editor the native share sheet
    /// also opens with two target app packages, and any result other than Shared reminds the user
    /// that the copied text can be pasted.
    /// </summary>
    public void OnCopyClicked()
    {
        if (NetworkManager.TryGetCurrentRoom(out var room))
        {
            string roomID = room.RoomInfo.Id;
            NativeShare share = new NativeShare();
            share.SetTitle(@"你画我歪");

            //qq当作文本分享的话,会转义我们的文本,并且改回来的可能性接近0
            string msg = "画笔准备好了，就差你一个！你画我歪见！我正在玩《你画我歪》词汇接龙，房间号：[@" + roomID +
                         "@]，复制这条消息即可加入房间。点击链接下载游戏，来和我一起歪出天际！https://www.3839.com/a/137599.htm";
            GUIUtility.systemCopyBuffer = msg;
            if (!Application.isEditor)
            {
                share.SetText(msg);
                share.AddTarget("com.tencent.mobileqq");
                share.AddTarget("com.tencent.mm");
                share.SetUrl("https://www.3839.com/a/137599.htm");
                share.SetCallback((r, t) =>
                {
                    if (r != NativeShare.ShareResult.Shared)
                    {
                        SimpleAlertView.Show(2.0f, "您也可以直接粘贴分享文本！", false);
                    }
                });
                share.Share();
            }
        }
    }

    public void OnBackButtonClicked()
    {
        StartCoroutine(TryLeaveRoom());
    }

    public void OnReadyButtonClicked()
    {
        StartCoroutine(TryReadyRoom());
    }

    /// <summary>
    /// Only the owner can toggle kick mode.
    /// </summary>
    public void OnKickButtonClicked()
    {
        if (!NetworkManager.AmIOwner())
        {
            SimpleAlertView.Show(2.0f, "只有房主才能踢人", false);
            return;
        }

        isInKickMode = !isInKickMode;
        // Stops any earlier layout tween first, so quick toggles don't leave two tweens writing to
        // the same layout.
        layout.DOKill();
        var target = isInKickMode ? new Vector4(214, 254, 24, 24) : new Vector4(234, 274, 8, 8);
        // Tweens cell size and spacing together as one Vector4, with x and y as the cell size and
        // z and w as the spacing, easing over 0.5 s with a bounce.
        DOTween.To(() => new Vector4(layout.cellSize.x, layout.cellSize.y, layout.spacing.x, layout.spacing.y),
                x =>
                {
                    layout.cellSize = new Vector2(x.x, x.y);
                    layout.spacing = new Vector2(x.z, x.w);
                }, target, 0.5f).SetTarget(layout)
            .SetEase(Ease.OutBounce);


        //因为这个东西不是自动的，需要我们手动刷新
        float current = dirtyRefreshTime ?? 10000;
        // Keeps whichever is sooner, the pending countdown or 0.05 s; with nothing pending, 10000
        // is compared and 0.05 wins. Example: a pending 0.2 becomes 0.05, while a pending 0.01
        // stays.
        dirtyRefreshTime = current < 0.05f ? current : 0.05f;
    }

    /// <summary>
    /// Checks ownership again at click time, since kick mode can still be on after ownership has
    /// passed to someone else.
    /// </summary>
    public void OnKickHeadClicked(string kickID)
    {
        if (NetworkManager.AmIOwner())
        {
            StartCoroutine(TryKickPlayerOutOfRoom(kickID));
        }
        else
        {
            SimpleAlertView.Show(2.0f, "只有房主才能踢人", false);
        }
    }

    public void OnSettingsButtonClicked()
    {
        StartCoroutine(TryChangeRoomSettingsProperty());
    }

    /// <summary>
    /// Opens the settings view filled with the current properties and public flag, then polls each
    /// frame until the view's callback sets response. The callback also stores the confirmed
    /// properties and visibility. Only an owner's confirmation is sent to the server, with the
    /// connection circle held around the request. For other players a confirmation changes nothing.
    /// </summary>
    private IEnumerator TryChangeRoomSettingsProperty()
    {
        if (!NetworkManager.TryGetCurrentRoom(out var room))
        {
            yield break;
        }

        transitionManager.OpenRoomSettings();

        (bool Complete, bool Response) response = default;
        DrawGameRoomCustomProperties prevProperty = room.RoomInfo.CustomProperties.IsNullOrEmpty()
            ? DrawGameRoomCustomProperties.GetDefault()
            : JsonConvert.DeserializeObject<DrawGameRoomCustomProperties>(room.RoomInfo.CustomProperties);
        // The view works with a public flag, the inverse of the room's private flag, and it is
        // inverted back when sending.
        bool isPublic = room.RoomInfo.IsPrivate == false;

        bool isOwner = NetworkManager.AmIOwner();
        bool newIsPublic = isPublic;
        var newConfirmedProperty = prevProperty;
        roomSettingsView.SyncSettings(true, isOwner, isPublic, prevProperty,
            (confirm, isRoomPublic, p) =>
            {
                response = (true, confirm);
                newConfirmedProperty = p;
                newIsPublic = isRoomPublic;
            });

        while (!response.Complete)
        {
            yield return null;
        }

        //如果选择了取消,那么目前为止,目标的设置应该是被退回了.
        if (!response.Response)
        {
            yield break;
        }


        if (isOwner)
        {
            circle.RequireCircle();
            yield return NetworkManager.ChangeRoomProperties(null, null, null, isPrivate: newIsPublic == false,
                customProperties: newConfirmedProperty, false, errorDialog);
            circle.ReleaseCircle();
        }
    }


    /// <summary>
    /// Clears the system clipboard first, then holds the connection circle for the whole leave
    /// request.
    /// </summary>
    private IEnumerator TryLeaveRoom()
    {
        circle.RequireCircle();
        GUIUtility.systemCopyBuffer = null;
        yield return NetworkManager.LeaveRoom(errorDialog);
        circle.ReleaseCircle();
    }

    /// <summary>
    /// Flips the local ready flag. The new mask is stored through ChangePlayerProperties first,
    /// then the matching ready or cancel command goes to the server. If the local player info can't
    /// be found nothing is sent, but the circle is still released.
    /// </summary>
    private IEnumerator TryReadyRoom()
    {
        circle.RequireCircle();
        if (NetworkManager.TryGetMyPlayerInfo(out var me))
        {
            UserSharedBooleanMask masks = (UserSharedBooleanMask)me.CustomPlayerStatus;
            if (masks[UserSharedBooleanType.IsReady])
            {
                masks[UserSharedBooleanType.IsReady] = false;
                //标记要存进去
                yield return NetworkManager.ChangePlayerProperties(masks, true);
                yield return NetworkManager.SendToServer(
                    NetworkCommand.PlayerCancelReady.Get(), 5, errorDialog);
            }
            else
            {
                masks[UserSharedBooleanType.IsReady] = true;
                //标记要存进去
                yield return NetworkManager.ChangePlayerProperties(masks, true);
                yield return NetworkManager.SendToServer(
                    NetworkCommand.PlayerReady.Get(), 5, errorDialog);
            }
        }

        circle.ReleaseCircle();
    }

    /// <summary>
    /// Sends the kick request without checks of its own; OnKickHeadClicked gates it on ownership.
    /// </summary>
    public IEnumerator TryKickPlayerOutOfRoom(string playerID)
    {
        //只有房主可以踢人
        //已经开始的游戏不可以踢人
        yield return NetworkManager.KickOutRoom(playerID);
    }


    /// <summary>
    /// PrepareTick starts the ready_game countdown from the server start time. Any other stage that
    /// arrives while that countdown is showing resets it with zero duration, as OnDisable does.
    /// </summary>
    public override IEnumerator OnMyStateChanged(GameStateJson state)
    {
        if (state.Stage == GameStateJson.GameState.PrepareTick)
        {
            timingClock.Show("ready_game", "准备开始游戏", state.StartUTC, state.TotalTickTime);
        }
        else if (timingClock.timingUsage == "ready_game")
        {
            Debug.Log("准备阶段被打断");
            timingClock.Show("ready_game", "准备开始游戏", NetworkManager.GetCurrentServerUTC(), 0);
        }

        yield break;
    }
}
