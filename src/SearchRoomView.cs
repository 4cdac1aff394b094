using System.Collections;
using TMPro;

/// <summary>
/// The "join by code" dialog of the room list. It opens filled with cacheRoomID (the code last
/// found on the clipboard or typed here).
/// </summary>
public class SearchRoomView : FadeableView
{
    public TMP_InputField roomIdInput;
    public RoomListView roomListView;

    [System.NonSerialized] public string cacheRoomID;

    public override IEnumerator FadeIn(float delay = 0, float duration = 0.25f, bool restoreEventSystem = false)
    {
        roomIdInput.text = cacheRoomID ?? string.Empty;
        yield return base.FadeIn(delay, duration, restoreEventSystem);
    }

    /// <summary>The confirm button: joins the room; the room list fades this dialog out.</summary>
    public void OnConfirmClicked()
    {
        if (isFadingIn || isFadingOut)
        {
            return;
        }

        string roomID = roomIdInput.text?.Trim();
        if (string.IsNullOrEmpty(roomID))
        {
            SimpleAlertView.Show(2f, "请输入房间号");
            return;
        }

        cacheRoomID = roomID;
        roomListView.TryJoinRoom(roomID);
    }

    /// <summary>The close button.</summary>
    public void OnCloseClicked()
    {
        if (isFadingIn || isFadingOut || !isActiveAndEnabled)
        {
            return;
        }

        StartCoroutine(FadeOut());
    }
}
