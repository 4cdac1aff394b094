/*
 * Drives the room list screen. One long-running coroutine, started in OnEnable, waits for
 * shouldSync, fetches a page of public rooms into a buffer, drops rooms with no players and
 * redraws up to roomListNodes.Length rows. Refreshes come from page offsets, a timer in Update and
 * failed joins, and each resets lastRefreshTime. On regaining focus, and after each sync, Update
 * checks the clipboard for a room id (nine characters, or text between "[@" and "@]") and asks the
 * player before joining. The join, random match and sync steps hold the connection circle while
 * they wait.
 */
using System.Collections;
using System.Collections.Generic;
using com.unity.mgobe;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RoomListView : MonoBehaviour
{
    public UIViewTransitionManager transitionManager;
    public SearchRoomView searchRoomView;
    public ErrorDialog errorDialog;
    public RoomSettingsView roomSettingsView;
    public ConnectionCircle connectionCircle;
    public TextMeshProUGUI emptyAlert;

    // buttons
    public Button refreshButton;
    public Button prevButton;
    public Button nextButton;
    public Button randomJoinButton;
    public Button createButton;
    
    // 自动刷新
    public float autoRefreshTime;

    public RoomListNode[] roomListNodes;
    
    private int currentPage = 0;
    
    /// <summary>
    /// Rooms of the current page, filled by GetAllRooms. Element 0 of bufferMaxCount, when present,
    /// is read as the total room count for the page count.
    /// </summary>
    private List<RoomInfo> buffer;
    private List<int> bufferMaxCount;
    
    public bool shouldSync;
    /// <summary>
    /// True while a step here holds the connection circle. It blocks clipboard auto-join and lets
    /// OnDisable release a circle still held when the view closes mid-request.
    /// </summary>
    private bool isRequiringConnectionBlock;

    /// <summary>
    /// Set on focus and after every sync, and consumed once by the next Update.
    /// </summary>
    private bool shouldCheckAutoJoin;

    /// <summary>
    /// Time of the last refresh or request. Update signals an automatic sync once autoRefreshTime
    /// seconds have passed since it.
    /// </summary>
    private double lastRefreshTime;
    

    /// <summary>
    /// Clears the buffer and rows before the first fetch, so rooms from a previous visit are not
    /// shown, then starts the sync loop at page 0.
    /// </summary>
    private void OnEnable()
    {
        if (buffer is null)
        {
            buffer = new List<RoomInfo>(10);
        }

        if (bufferMaxCount is null)
        {
            bufferMaxCount = new List<int>(1);
        }
        
        bufferMaxCount.Clear();
        buffer.Clear();
        SyncUIWithBuffer();

        currentPage = 0;
        shouldSync = true;
        StartCoroutine(TrySyncRoomList());
    }

    //进入游戏正好玩家正在复制口令，请求检测粘贴板
    private void OnApplicationFocus(bool hasFocus)
    {
        if(hasFocus)
            shouldCheckAutoJoin = true;
    }

    private void Update()
    {
        //尝试从粘贴板一键加入房间
        if(shouldCheckAutoJoin) 
        {
            // Resetting the timer here delays the next automatic refresh while a possible join
            // prompt is handled.
            lastRefreshTime = Time.timeSinceLevelLoadAsDouble;
            shouldCheckAutoJoin = false;
            
            // 在房间内不允许加入别的房间
            if (NetworkManager.TryGetCurrentRoom(out var _))
            {
                Debug.LogWarning("已经在房间中");
                return;
            }

            // 在等待蒙版消除的过程中不允许加入房间
            if (isRequiringConnectionBlock)
            {
                return;
            }
            
            var copyText = GUIUtility.systemCopyBuffer;
            if (copyText is not null)
            {
                // The clipboard is emptied once read, so the same id does not prompt again at the
                // next focus or sync.
                GUIUtility.systemCopyBuffer = string.Empty;
                // 粘贴板里必须要有内容才尝试调用口令加入
                bool copyTextIsRoomID = copyText.Length == 9;
                // A nine-character clipboard is taken as a bare room id.
                if (copyTextIsRoomID)
                {
                    searchRoomView.cacheRoomID = copyText;
                    //粘贴板就是口令
                    StartCoroutine(TryJoinCopyRoomProcess(copyText));
                }
                else
                {
                    var startIndex = copyText.IndexOf("[@", System.StringComparison.InvariantCultureIgnoreCase);
                    var endIndex = copyText.IndexOf("@]", System.StringComparison.InvariantCultureIgnoreCase);
                    if (startIndex != -1 && endIndex != -1)
                    {
                        // Example: in "xx[@ABCDE@]", "[@" is at 2, so the id starts at 4. "@]" is
                        // at 9, giving length 5, which passes the more-than-four check and yields
                        // ABCDE. If "@]" comes first, the length is negative and nothing happens.
                        startIndex += 2;
                        var length = endIndex - startIndex;
                        if (length > 4)
                        {
                            var roomID = copyText.Substring(startIndex, length);
                            searchRoomView.cacheRoomID = roomID;
                            StartCoroutine(TryJoinCopyRoomProcess(roomID));
                        }
                    }
                }
            }
            
        }

        // Once autoRefreshTime seconds pass since the last refresh, the sync loop is signalled.
        if (Time.timeSinceLevelLoadAsDouble - lastRefreshTime >= autoRefreshTime)
        {
            lastRefreshTime = Time.timeSinceLevelLoadAsDouble;
            shouldSync = true;
        }
    }

    /// <summary>
    /// Releases the circle only if this view still holds it, keeping RequireCircle and
    /// ReleaseCircle paired.
    /// </summary>
    private void OnDisable()
    {
        if (isRequiringConnectionBlock)
        {
            isRequiringConnectionBlock = false;
            if (connectionCircle != null)
                connectionCircle.ReleaseCircle();
        }
    }

    /// <summary>
    /// The offset is applied without bounds here. The page is kept in range only by the button
    /// states from SyncUIWithBuffer and by the sync loop stepping back when a later page comes back
    /// empty.
    /// </summary>
    public void TryToRefresh(int offset)
    {
        lastRefreshTime = Time.timeSinceLevelLoadAsDouble;
        currentPage += offset;
        shouldSync = true;
    }

    public void QuitToStartMenu()
    {
        transitionManager.TransitionFromRoomListToStartMenu();
    }
    
    //加入房间的接口
    public void TryJoinRoom(string roomID)
    {
        StartCoroutine(TryJoinRoomProcess(roomID));
    }
    
    //创建房间的接口
    public void TryCreateRoom()
    {
        StartCoroutine(TryCreateRoomProcess());
    }
    
    //开始随机的一个游戏的接口
    public void TryRandomStartGame()
    {
        StartCoroutine(TryRandomJoinGameProcess());
    }

    /// <summary>
    /// Shows one row per buffered room, up to the number of nodes, and hides the rest. It then sets
    /// the empty alert, the random join button and the page buttons from the buffer and the page
    /// count.
    /// </summary>
    private void SyncUIWithBuffer()
    {
        for (int i = 0; i < roomListNodes.Length; i++)
        {
            var node = roomListNodes[i];
            if (buffer.Count > i)
            {
                node.gameObject.SetActive(true);
                node.SyncRoomInfo(buffer[i]);
            }
            else
            {
                node.gameObject.SetActive(false);
            }
        }

        // Ten rooms per page, rounded up; e.g. 25 rooms give 3 pages, 20 give 2.
        var maxPage = bufferMaxCount.Count == 0 ? 1 : (bufferMaxCount[0] + 9) / 10;

        var isListEmpty = buffer.Count == 0;
        emptyAlert.enabled = isListEmpty;
        randomJoinButton.interactable = !isListEmpty;

        // Example: with 25 rooms there are 3 pages, so next is enabled on pages 0 and 1 and prev
        // on pages 1 and 2.
        prevButton.interactable = !isListEmpty && currentPage > 0;
        nextButton.interactable = !isListEmpty && currentPage < maxPage - 1;
    }

    //当检查到剪贴板的文字是口令的时候执行的函数，加入口令里的对战
    private IEnumerator TryJoinCopyRoomProcess(string roomID)
    {
        // The dialog callback writes the tuple, and the loop polls it once per frame until the
        // player answers. Declining ends without joining.
        var result = (answered: false, accepted: false);
        errorDialog.Show("是否加入来自分享的房间？", "加入", "不要", (yes) =>
        {
            result = (true, yes);
        });

        while (!result.answered)
        {
            yield return null;
        }

        if (!result.accepted)
        {
            yield break;
        }
        
        yield return TryJoinRoomProcess(roomID);
    }
    
    private IEnumerator TryRandomJoinGameProcess()
    {
        // The circle is held for the whole match request and released when it returns.
        connectionCircle.RequireCircle();
        isRequiringConnectionBlock = true;

        UserSharedBooleanMask userMask = new UserSharedBooleanMask();
        // Outside the editor, the user info is refreshed from the platform account before the name
        // and properties are read for the request.
        if (!Application.isEditor)
        {
            //用户信息
            UserInfo.SetHYKBInfo(com.m3839.sdk.HykbPlatform.getUser());
        }

        yield return NetworkManager.MatchAndJoinRandomRoom(UserInfo.userCustomName, UserInfo.GetProperty(), userMask, Constants.PublicGameMode, 16, errorDialog);
        
        isRequiringConnectionBlock = false;
        connectionCircle.ReleaseCircle();
    }

    /// <summary>
    /// Prefills the search view with a clipboard room id by the same rules as Update, but it
    /// neither clears the clipboard nor joins. The view opens either way, and a click while it is
    /// already open is ignored.
    /// </summary>
    public void OnSearchButtonClicked()
    {
        if (searchRoomView.isActiveAndEnabled)
            return;
        
        var copyText = GUIUtility.systemCopyBuffer;
        if (copyText is not null)
        {
            // 粘贴板里必须要有内容才尝试调用口令加入
            bool copyTextIsRoomID = copyText.Length == 9;
            if (copyTextIsRoomID)
            {
                searchRoomView.cacheRoomID = copyText;
            }
            else
            {
                var startIndex = copyText.IndexOf("[@", System.StringComparison.InvariantCultureIgnoreCase);
                var endIndex = copyText.IndexOf("@]", System.StringComparison.InvariantCultureIgnoreCase);
                if (startIndex != -1 && endIndex != -1)
                {
                    startIndex += 2;
                    var length = endIndex - startIndex;
                    if (length > 4)
                    {
                        var roomID = copyText.Substring(startIndex, length);
                        searchRoomView.cacheRoomID = roomID;
                    }
                }
            }
        }

        StartCoroutine(searchRoomView.FadeIn());
    }

    /// <summary>
    /// Fades out the search view first if it is open, so joins from search and from a row take one
    /// path.
    /// </summary>
    private IEnumerator TryJoinRoomProcess(string roomID)
    {
        connectionCircle.RequireCircle();
        isRequiringConnectionBlock = true;

        if (searchRoomView.isActiveAndEnabled)
        {
            yield return searchRoomView.FadeOut();
        }
        
        UserSharedBooleanMask userMask = new UserSharedBooleanMask();
        if (!Application.isEditor)
        {
            //用户信息
            UserInfo.SetHYKBInfo(com.m3839.sdk.HykbPlatform.getUser());
        }

        bool succeed = false;
        yield return NetworkManager.JoinRoom(UserInfo.userCustomName, UserInfo.GetProperty(), userMask, roomID,
            errorDialog,
            () => { succeed = true; });
        isRequiringConnectionBlock = false;
        connectionCircle.ReleaseCircle();

        // A failed join triggers an immediate refresh and restarts the auto-refresh timer. A
        // successful one leaves the list as it is.
        if (!succeed)
        {
            lastRefreshTime = Time.timeSinceLevelLoadAsDouble;
            shouldSync = true;
        }
    }
    
    /// <summary>
    /// Each pass waits for shouldSync and clears it before fetching, so a request made during the
    /// fetch causes another pass.
    /// </summary>
    private IEnumerator TrySyncRoomList()
    {
        while (true)
        {
            // 等待刷新的指示
            while (!shouldSync)
            {
                yield return null;
            }

            shouldSync = false;
            
            connectionCircle.RequireCircle();
            isRequiringConnectionBlock = true;

            yield return NetworkManager.GetAllRooms(Constants.PublicGameMode, currentPage, buffer, bufferMaxCount);

            // An empty page past the first, e.g. requesting page 3 and getting nothing, makes the
            // loop step back one page and fetch again.
            if (buffer.Count == 0 && currentPage > 0)
            {
                currentPage--;

                if (currentPage < 0)
                {
                    currentPage = 0;
                }
                
                yield return NetworkManager.GetAllRooms(Constants.PublicGameMode, currentPage, buffer, bufferMaxCount);
            }

            // Rooms with no players are removed in place. Decrementing i keeps the index on the
            // element that moved into the removed slot.
            for (int i = 0; i < buffer.Count; i++)
            {
                if (buffer[i].PlayerList.Count == 0)
                {
                    buffer.RemoveAt(i);
                    i--;
                }
            }
            
            isRequiringConnectionBlock = false;
            connectionCircle.ReleaseCircle();
            SyncUIWithBuffer();

            // After every sync, the clipboard is checked again and the auto-refresh timer
            // restarts.
            shouldCheckAutoJoin = true;
            lastRefreshTime = Time.timeSinceLevelLoadAsDouble;
        }
    }

    /// <summary>
    /// Opens room settings and waits for the callback; a cancel ends here. A confirmed room uses
    /// the public or private mode chosen, and the current UTC tick count is passed as a string.
    /// </summary>
    private IEnumerator TryCreateRoomProcess()
    {
        transitionManager.OpenRoomSettings();
        var response = (answered: false, confirmed: false);
        var confirmedProperty = DrawGameRoomCustomProperties.GetDefault();
        var isPublic = false;
        roomSettingsView.SyncSettings(false, true, true, DrawGameRoomCustomProperties.GetDefault(), (confirm, isRoomPublic, p) =>
        {
            response = (true, confirm);
            confirmedProperty = p;
            isPublic = isRoomPublic ;
        });

        while (!response.answered)
        {
            yield return null;
        }

        if (!response.confirmed)
        {
            yield break;
        }
        
        if (!Application.isEditor)
        {
            //用户信息
            UserInfo.SetHYKBInfo(com.m3839.sdk.HykbPlatform.getUser());
        }
        yield return NetworkManager.CreateRoom(UserInfo.userCustomName, UserInfo.GetProperty(), new UserSharedBooleanMask(),
            System.DateTime.UtcNow.Ticks.ToString(), isPublic ? Constants.PublicGameMode : Constants.PrivateGameMode, 
            16, !isPublic, confirmedProperty, errorDialog); 
    }
}
