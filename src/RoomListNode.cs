/*
 * Represents one row of the room list. SyncRoomInfo copies a room's id, player count, capacity,
 * dictionary name and paint time into its texts, and it remembers whether the room is in a game or
 * full. A click either shows a short alert for those cases or asks the owning RoomListView to join
 * by id.
 */
using System;
using com.unity.mgobe;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp;

public class RoomListNode : MonoBehaviour
{
    public RoomListView roomListView;
    public TextMeshProUGUI dictionaryNameText;
    public TextMeshProUGUI roomNameText;
    public TextMeshProUGUI roomCapacityText;
    public TextMeshProUGUI roomTimerText;
    public Image gamingMark;
    public Button selfButton;

    public string roomID;

    private bool isGaming = false;
    private bool isFull = false;

    public void SyncRoomInfo(RoomInfo roomInfo)
    {
        roomID = roomInfo.Id;
        DrawGameRoomCustomProperties customProp;
        // A room without custom properties uses the defaults; otherwise the JSON string is
        // deserialized.
        if (roomInfo.CustomProperties.IsNullOrEmpty())
        {
            customProp = DrawGameRoomCustomProperties.GetDefault();
        }
        else
        {
            customProp = JsonConvert.DeserializeObject<DrawGameRoomCustomProperties>(roomInfo.CustomProperties);
        }

        // Cached for the click handler. A room that forbids joining counts as in a game, and one
        // whose player count equals MaxPlayers counts as full.
        isGaming = roomInfo.IsForbidJoin;
        isFull = roomInfo.PlayerList.Count == (int)roomInfo.MaxPlayers;
        
        gamingMark.enabled = roomInfo.IsForbidJoin;
        roomNameText.text = roomInfo.Id;
        dictionaryNameText.text = customProp.dictName.Equals("default", StringComparison.InvariantCultureIgnoreCase) ? "默认" : customProp.dictName;
        roomCapacityText.text = $"{roomInfo.PlayerList.Count}/{roomInfo.MaxPlayers}";
        roomTimerText.text = $"{customProp.paintTime}<size=32>秒</size>";
    }

    public void OnSelfButtonClicked()
    {
        if (isGaming)
        {
            SimpleAlertView.Show(2f, "不能加入正在游戏中的房间");
            return;
        }

        if (isFull)
        {
            SimpleAlertView.Show(2f, "不能加入已经满员的房间");
            return;
        }
        
        roomListView.TryJoinRoom(roomID);
    }
}
