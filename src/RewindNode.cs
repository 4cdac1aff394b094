/*
 * Drives one row of the round review list. Either SetInfo overload fills the row: one as a short
 * text line for a guess or choice, the other as a tall row showing a drawing. Both share
 * SetBasicInfo. Reporting uses the shared ReportWindowView. OnReportClicked subscribes to its
 * static onReportSucceed event, hands the window the player, the drawing and this row's instance
 * ID, and fades the window in. OnReportSucceed then unsubscribes and marks the row as reported if
 * the ID matches. OnDisable also unsubscribes and finishes this row's tweens.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One round entry in the review list: either a guess/choice line or a drawing.
/// </summary>
public class RewindNode : MonoBehaviour
{
    /// <summary>
    /// One window shared by every row; its reporting fields are overwritten each time a row opens
    /// it.
    /// </summary>
    public ReportWindowView reportWindow;
    public RandomSample head;
    public CanvasGroup canvasGroup;
    public TextMeshProUGUI roundText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI answerText;
    public LayoutElement layoutElement;
    public RectTransform thisTransform;
    public GameObject paint;
    public RawImage renderTexture;

    public Image reportIcon;
    public Sprite reportedSprite;
    public TextMeshProUGUI reportText;

    /// <summary>
    /// Set only by OnReportSucceed with a matching ID and cleared by SetBasicInfo, so a repopulated
    /// row can be reported again.
    /// </summary>
    private bool reported;
    private string representingUserID;
    /// <summary>
    /// Null for text rows, which makes the window send an empty snapshot.
    /// </summary>
    private RenderTexture representingPaint;

    private void OnEnable()
    {
        canvasGroup.alpha = 0f;
        // Tweens target this component so that OnDisable's DOKill(true) can complete them, leaving
        // alpha at 1.
        canvasGroup.DOFade(1f, 0.25f).SetTarget(this);
        ((RectTransform)head.transform).DOShakeAnchorPos(0.35f, 20, 10, 90, fadeOut: true).SetTarget(this);
    }

    private void OnDisable()
    {
        // Unsubscribes so a disabled row never reacts to a report.
        ReportWindowView.onReportSucceed -= OnReportSucceed;
        // Passing true completes running tweens rather than freezing them mid-way, so the icon and
        // alpha reach their end values.
        this.DOKill(true);
    }

    private void OnReportSucceed(int uuid)
    {
        // Unsubscribes on any report; the instance ID check tells whether it was this row's.
        ReportWindowView.onReportSucceed -= OnReportSucceed;
        if (uuid == GetInstanceID())
        {
            reported = true;
            // Jumps the icon to anchor (0,0) with a height of 70, one jump, over 0.5 seconds.
            reportIcon.rectTransform.DOJumpAnchorPos(new Vector2(0f, 0f), 70f, 1, 0.5f).SetEase(Ease.OutBounce).SetTarget(this);
            reportIcon.overrideSprite = reportedSprite;
            reportText.text = "已举报";
            reportText.color = new Color32(255, 61, 95, 255);
        }
    }

    /// <summary>
    /// isChoose picks "chose" over "guessed" wording. confirmState picks the suffix. If no branch
    /// matches, nameText keeps its earlier text.
    /// </summary>
    public void SetInfo(int round, string playerID, bool isChoose, string text, GameStateJson.eConfirmState confirmState)
    {
        SetBasicInfo(round, playerID);
        representingUserID = playerID;
        // Cleared so a report from a reused text row never carries a previous drawing.
        representingPaint = null;
        
        if (confirmState == GameStateJson.eConfirmState.ValueOnLine)
        {
            nameText.text = $"{UserInfo.GetPlayerName(playerID)} <color=#bababa>{(isChoose ? "选的" : "猜的")}</color>";
        }
        else if (confirmState == GameStateJson.eConfirmState.NullOffLine)
        {
            nameText.text = $"{UserInfo.GetPlayerName(playerID)} <br><color=#bababa>{(isChoose ? "掉线了，服务器老哥帮忙选的" : "掉线了，服务器老哥帮忙猜的")}</color>";
        }
        else if (confirmState == GameStateJson.eConfirmState.NullOnLine ||
                 confirmState == GameStateJson.eConfirmState.None)
        {
            nameText.text = $"{UserInfo.GetPlayerName(playerID)} <br><color=#bababa>{(isChoose ? "没有选，服务器老哥帮忙选的" : "没有答，服务器老哥帮忙答的")}</color>";
        }
        else if (confirmState == GameStateJson.eConfirmState.ValueOnLintIllegal)
        {
            nameText.text = $"{UserInfo.GetPlayerName(playerID)} <br><color=#bababa>猜的完全不着调，服务器老哥帮忙猜的</color>";
        }
        answerText.text = text;
        
        // Text rows are 110 high, drawing rows 800; both layout hints and the rect are set so the
        // list lays out immediately.
        layoutElement.preferredHeight = layoutElement.minHeight = 110;
        var size = thisTransform.sizeDelta;
        size.y = 110;
        thisTransform.sizeDelta = size;
        
        paint.SetActive(false);
        renderTexture.texture = null;
    }
    
    /// <summary>
    /// Drawing rows handle three confirm states. Any other state leaves nameText as it was.
    /// </summary>
    public void SetInfo(int round, string playerID, string question, RenderTexture rt, GameStateJson.eConfirmState confirmState)
    {
        SetBasicInfo(round, playerID);
        representingUserID = playerID;
        representingPaint = rt;

        if (confirmState == GameStateJson.eConfirmState.ValueOnLine)
        {
            nameText.text = $"{UserInfo.GetPlayerName(playerID)} <color=#bababa>画的</color>";
        }
        else if (confirmState == GameStateJson.eConfirmState.NullOffLine)
        {
            nameText.text = $"{UserInfo.GetPlayerName(playerID)} <br><color=#bababa>掉线了，服务器老哥帮忙画的</color>";
        }
        else if (confirmState == GameStateJson.eConfirmState.NullOnLine ||
                 confirmState == GameStateJson.eConfirmState.None)
        {
            nameText.text = $"{UserInfo.GetPlayerName(playerID)} <color=#bababa>交了白卷</color>";
        }
        answerText.text = question;
        
        layoutElement.preferredHeight = layoutElement.minHeight = 800;
        var size = thisTransform.sizeDelta;
        size.y = 800;
        thisTransform.sizeDelta = size;
        
        paint.SetActive(true);
        // Shows the same RenderTexture that OnReportClicked later passes to the window for its
        // JPEG snapshot.
        renderTexture.texture = rt;
    }

    private void SetBasicInfo(int round, string playerID)
    {
        reported = false;
        roundText.text = round.ToString();
        reportIcon.overrideSprite = null;
        reportText.text = "点击举报";
        reportText.color = new Color32(136, 136, 136, 255);

        // Only the icon seed is used here; the name is fetched separately by the callers.
        var (_, iconSeed) = UserInfo.GetPlayerNameAndIconSeed(playerID);
        // An icon seed of -1 means no avatar is known, so the head is blanked.
        if (iconSeed == -1)
        {
            head.Empty();
        }
        else
        {
            head.GenerateCharacter(iconSeed);
        }
    }

    public void OnReportClicked()
    {
        if (reported) return;
        // Opens only when no report is in progress and the row has a player.
        if (!reportWindow.isActiveAndEnabled && !string.IsNullOrEmpty(representingUserID))
        {
            // Subscribed only while this row's report is pending, and dropped by OnReportSucceed
            // or OnDisable.
            ReportWindowView.onReportSucceed += OnReportSucceed;
            reportWindow.reportingUser = representingUserID;
            reportWindow.reportingPaintData = representingPaint;
            // The instance ID lets the window's broadcast identify which row was reported.
            reportWindow.reportingUUID = GetInstanceID();
            // The window's fields are set before FadeIn, because its OnEnable reads reportingUser
            // to build the title.
            StartCoroutine(reportWindow.FadeIn());
        }
    }
}
