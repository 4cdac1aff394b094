using System;
using System.Collections.Generic;
using com.unity.mgobe;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One room player in the waiting view: head, name and whether the awaited flag is set.
/// </summary>
public class UserWaitingNode : MonoBehaviour
{
    public RandomSample head;
    public TextMeshProUGUI nameText;
    public Image doneMark;
    public Image waitingMark;

    public void Sync(PlayerInfo player, bool done)
    {
        gameObject.SetActive(true);
        try
        {
            head.GenerateCharacter(JsonConvert.DeserializeObject<UserProperties>(player.CustomProfile).userIconSeed);
        }
        catch (Exception e)
        {
            // A missing or broken profile leaves a blank head, as elsewhere.
            Debug.LogWarning($"[UserWaitingNode] 无法读取玩家{player.Id}的头像: {e.Message}");
            head.Empty();
        }

        nameText.text = player.CommonNetworkState == NetworkState.CommonOffline ? "[掉线] " + player.Name : player.Name;
        doneMark.enabled = done;
        waitingMark.enabled = !done;
    }
}

/// <summary>
/// Shows, for every player of the room, whether they have set one shared flag (answered, voted,
/// back to the room...). It follows the players' status, joins and leaves while shown.
/// </summary>
public class UserWaitingView : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public TextMeshProUGUI titleText;
    /// <summary>One node per room player in the room's order; a player past the last node is only counted.</summary>
    public List<UserWaitingNode> nodes;

    private UserSharedBooleanType? showing;
    private bool dirty;

    /// <summary>The flag shown, null when hidden.</summary>
    public UserSharedBooleanType? Showing => showing;

    public void Show(UserSharedBooleanType type)
    {
        showing = type;
        canvasGroup.DOKill();
        if (!gameObject.activeSelf)
        {
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);
        }

        canvasGroup.DOFade(1, 0.2f);
        Refresh();
    }

    public void Hide()
    {
        // Also called from other views' OnDisable, when the scene may be going away.
        if (this == null)
        {
            return;
        }

        showing = null;
        canvasGroup.DOKill();
        if (gameObject.activeSelf)
        {
            canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
            {
                if (this != null && showing == null)
                {
                    gameObject.SetActive(false);
                }
            });
        }
    }

    private void OnEnable()
    {
        NetworkManager.onPlayerCustomStatusChanged += OnCustomStatusChanged;
        NetworkManager.onJoinRoom += OnSomeUserJoinedRoom;
        NetworkManager.onLeaveRoom += OnSomeUserLeaveRoom;
        NetworkManager.onPlayerBeenKickedOut += OnSomeUserBeenKickedOut;
        NetworkManager.onPlayerNetworkStatusChanged += OnSomeUserNetworkStatusChanged;
    }

    private void OnDisable()
    {
        NetworkManager.onPlayerCustomStatusChanged -= OnCustomStatusChanged;
        NetworkManager.onJoinRoom -= OnSomeUserJoinedRoom;
        NetworkManager.onLeaveRoom -= OnSomeUserLeaveRoom;
        NetworkManager.onPlayerBeenKickedOut -= OnSomeUserBeenKickedOut;
        NetworkManager.onPlayerNetworkStatusChanged -= OnSomeUserNetworkStatusChanged;
    }

    private void OnCustomStatusChanged(ChangeCustomPlayerStatusBst obj) => dirty = true;
    private void OnSomeUserJoinedRoom(JoinRoomBst obj) => dirty = true;
    private void OnSomeUserLeaveRoom(LeaveRoomBst obj) => dirty = true;
    private void OnSomeUserBeenKickedOut(RemovePlayerBst obj) => dirty = true;
    private void OnSomeUserNetworkStatusChanged(ChangePlayerNetworkStateBst obj) => dirty = true;

    private void Update()
    {
        if (dirty)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        dirty = false;
        if (showing == null)
        {
            return;
        }

        int total = 0, done = 0;
        if (NetworkManager.TryGetCurrentRoom(out var room) && room.RoomInfo != null)
        {
            var players = room.RoomInfo.PlayerList;
            total = players.Count;
            for (int i = 0; i < total; i++)
            {
                bool isDone = ((UserSharedBooleanMask)players[i].CustomPlayerStatus)[showing.Value];
                if (isDone)
                {
                    done++;
                }

                if (i < nodes.Count)
                {
                    nodes[i].Sync(players[i], isDone);
                }
            }
        }

        for (int i = total; i < nodes.Count; i++)
        {
            nodes[i].gameObject.SetActive(false);
        }

        titleText.text = done >= total && total > 0 ? "所有玩家都已完成" : $"等待其他玩家 {done}/{total}";
    }
}
