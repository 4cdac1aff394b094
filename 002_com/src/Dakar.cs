using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TeldaVel.DrawingAndColoring.Logic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

public class FloatingBackground : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public RawImage rawImage;
    public Camera mainCamera;

    private int disableMask = 0;
    /// <summary>
    /// lightMask starts at 1, so the background begins in light mode. The first ReleaseLightMode
    /// dims it, and RequireLightMode brightens it again only when the count comes back from 0.
    /// </summary>
    private int lightMask = 1;

    public void RequireDisable()
    {
        // disableMask counts outstanding disable requests. Only the first request fades the image
        // out, and only releasing the last one (count 1 going to 0) fades it back. Every
        // RequireDisable must be paired with one RequireEnable, or the background stays hidden.
        if (disableMask == 0)
        {
            rawImage.DOKill();
            if (rawImage.enabled)
            {
                mainCamera.DOColor(new Color(1, 1, 1, 1), 0.25f);
                rawImage.DOFade(0, 0.25f).OnComplete((() =>
                {
                    // The fade can finish after the object is destroyed. Unity's overloaded null
                    // check skips the write in that case.
                    if (rawImage != null)
                    {
                        rawImage.enabled = false;
                    }
                }));
            }
        }

        disableMask++;
    }

    public void RequireEnable()
    {
        if (disableMask == 1)
        {
            // A fade-out still running is completed, so its end hides the image and the restore
            // below runs.
            rawImage.DOKill(true);
            if (!rawImage.enabled)
            {
                rawImage.enabled = true;
                // Restoring the camera tint depends on the light-mode count: 0 means dimmed (70
                // grey), anything higher means full white.
                mainCamera.DOColor(lightMask == 0 ? new Color32(70, 70, 70, 255) : new Color32(255, 255, 255, 255), 0.25f);
                rawImage.DOFade(1, 0.25f);
            }
        }

        disableMask--;
    }

    public void RequireLightMode()
    {
        if (lightMask == 0)
        {
            canvasGroup.DOKill();
            mainCamera.DOKill();

            canvasGroup.DOFade(1f, 0.75f);
            mainCamera.DOColor(new Color(1, 1, 1, 1), 0.75f);
        }
        lightMask++;
    }

    public void ReleaseLightMode()
    {
        // The dimmed state is entered only when the count drops from 1 to 0. Extra releases push
        // the count below zero, and the scene then stays dim until just as many requires have been
        // made.
        if (lightMask == 1)
        {
            canvasGroup.DOKill();
            mainCamera.DOKill();


            canvasGroup.DOFade(0.25f, 0.75f);
            mainCamera.DOColor(new Color32(70, 70, 70, 255), 0.75f);
        }
        lightMask--;
    }
}

/// <summary>
/// Paint alert.
/// </summary>
public class PaintAlert : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public DialogMasks mask;
    public TMPro.TextMeshProUGUI roundText;
    public TMPro.TextMeshProUGUI questionText;
    public UnityEngine.UI.Image progressBar;

    private DateTime? startServerUTC;
    private float duration;
    private bool m_maskOn = false;


    private bool MaskOn
    {
        // Only real changes reach the shared mask, so each RequireMask is matched by exactly one
        // ReleaseMask however often this is set.
        set
        {
            if (m_maskOn != value)
            {
                m_maskOn = value;
                if (value)
                {
                    mask.RequireMask();
                }
                else
                {
                    mask.ReleaseMask();
                }
            }
        }
    }

    private void OnEnable()
    {
        MaskOn = true;
    }

    private void OnDisable()
    {
        startServerUTC = null;
        duration = 0;
        MaskOn = false;
    }

    public void Show(int round, string question, DateTime _startUTC, float _duration)
    {
        roundText.text = round.ToString();
        questionText.text = question;
        // The slide-in only plays when no countdown is running. A repeated Show during a running
        // alert just updates the texts and restarts the timer without bouncing the panel again.
        if (startServerUTC == null)
        {
            transform.DOKill(true);
            canvasGroup.DOKill(true);
            gameObject.SetActive(true);
            var pos = transform.localPosition;
            pos.x = -1000;
            transform.localPosition = pos;
            transform.DOLocalMoveX(0, 0.5f).SetEase(Ease.OutBounce);
            canvasGroup.DOFade(1, 0.1f);
        }

        startServerUTC = _startUTC;
        duration = _duration;
        RefreshTime();
    }

    public void Hide()
    {
        if (startServerUTC != null)
        {
            duration = 0;
        }
    }

    void Update()
    {
        if (startServerUTC != null)
        {
            // RefreshTime returns true only when the time is up. Hide relies on that: setting
            // duration to 0 makes the next frame finish at once and run this slide-out.
            if (RefreshTime())
            {
                MaskOn = false;
                // Clearing the start time before the tween stops this block from firing again
                // while the panel slides off, and lets the next Show replay the slide-in.
                startServerUTC = null;
                duration = 0;
                canvasGroup.DOKill();
                transform.DOKill();
                canvasGroup.DOFade(0, 0.25f).SetDelay(0.2f);
                transform.DOMoveX(1000, 0.5f).SetEase(Ease.InFlash).OnComplete((() =>
                {
                    if (gameObject != null)
                    {
                        gameObject.SetActive(false);
                    }
                }));
            }
        }
    }

    bool RefreshTime()
    {
        // Elapsed time against the round's server start, clamped to 0..duration, so a skewed local
        // clock cannot push the bar outside 0..1. Example: duration 3, elapsed 1.2 gives remain
        // 1.8 and fill 0.6. Finishing is reported once elapsed reaches duration.
        float t = (float) (NetworkManager.GetCurrentServerUTC() - startServerUTC.Value).TotalSeconds;
        t = Mathf.Clamp(t, 0, duration);
        float remain = duration - t;
        progressBar.fillAmount = (remain) / duration;
        return t >= duration;
    }
}

public class PaintAnswerView : FadeableView
{
    public DialogMasks mask;
    public RenderTexture rt;
    public PaintView paintView;
    public GameStateController stateController;

    [Header("UI Logic")] public UserWaitingView waitingView;
    public TMPro.TextMeshProUGUI fromUserText;
    public UnityEngine.UI.Image remainTimeSlider;
    public TMPro.TMP_InputField answerInput;
    public RectTransform answerPart;
    public CanvasGroup paintPart;

    private List<PaintData> cachePaintData = new List<PaintData>();
    private System.DateTime startServerDate;
    private float totalDuration;
    private int currentRound;

    private float answerPartAnchorPosY;
    private bool prevIsDisplayingInput;

    private bool confirmed = false;

    public void OnConfirmInput()
    {
        // Guards against a double submit. The flag is reset on an empty answer so the player can
        // try again.
        if (confirmed)
        {
            return;
        }

        confirmed = true;
        if (string.IsNullOrEmpty(answerInput.text))
        {
            SimpleAlertView.Show(2, "不可以不回答！", false);
            confirmed = false;
            return;
        }

        NetworkManager.TryGetMyPlayerInfo(out var myInfo);
        // Sets this player's round-confirm bit on the shared player status, which lets the others
        // see that this player has answered.
        UserSharedBooleanMask mask = myInfo == null ? default(UserSharedBooleanMask) : (UserSharedBooleanMask) myInfo.CustomPlayerStatus;
        mask[UserSharedBooleanType.RoundConfirm] = true;
        StartCoroutine(NetworkManager.ChangePlayerProperties(mask));
        StartCoroutine(SendAnswerToServer(answerInput.text));
        waitingView.Show(UserSharedBooleanType.RoundConfirm);
    }

    IEnumerator SendAnswerToServer(string answer)
    {
        // Answers are cut to 128 characters before they are sent.
        if (answer.Length > 128)
        {
            answer = answer.Substring(0, 128);
        }

        yield return NetworkManager.SendToServer(NetworkCommand.PlayerConfirmAnswer.Get(answer, currentRound), 1, null, null, 0f);
    }

    #region Unity

    void Awake()
    {
        answerPartAnchorPosY = answerPart.anchoredPosition.y;
    }

    private void OnEnable()
    {
        mask.RequireMask();
        prevIsDisplayingInput = false;
    }

    private void OnDisable()
    {
        prevIsDisplayingInput = false;
        mask.ReleaseMask();
        cachePaintData.Clear();
        answerPart.DOKill();
        answerPart.anchoredPosition = new Vector2(0, answerPartAnchorPosY);
        paintPart.DOKill();
        paintPart.alpha = 1;
    }

    void Update()
    {
        RefreshTimer();
        UpdateMobileInputFieldPosition();
    }

    #endregion

    #region Show Hide

    public IEnumerator Show(
        int round,
        string fromUser,
        string[] graphJson,
        DateTime startDate,
        float duration,
        GameStateJson.eConfirmState state,
        int confirmSeed
    )
    {
        confirmed = false;
        currentRound = round;
        // A default (unset) confirm state is treated the same as an online player who handed in a
        // blank drawing.
        if (state == GameStateJson.eConfirmState.NullOnLine || state == default(GameStateJson.eConfirmState))
        {
            fromUserText.text =
                $"<size=40><color=#BABABA>来自</color></size><br>{UserInfo.GetPlayerName(fromUser)}<br><size=40><color=#BABABA>交的白卷</color></size>";
        }
        else if (state == GameStateJson.eConfirmState.NullOffLine)
        {
            fromUserText.text =
                $"<size=40><color=#BABABA>掉线玩家</color></size><br>{UserInfo.GetPlayerName(fromUser)}<br><size=40><color=#BABABA>服务器老哥帮忙作画</color></size>";
        }
        else
        {
            fromUserText.text =
                $"<size=40><color=#BABABA>来自</color></size><br>{UserInfo.GetPlayerName(fromUser)}<br><size=40><color=#BABABA>的大作</color></size>";
        }

        answerInput.text = String.Empty;

        startServerDate = startDate;
        totalDuration = duration;
        // Frees any data left from a Show that was cut off before it finished.
        DisposeCacheData();
        if (state == GameStateJson.eConfirmState.NullOffLine)
        {
            RefreshTimer();
            // Seeding with the server-given confirmSeed makes every client pick the same fallback
            // picture for a dropped player. The global Random state is saved and restored so other
            // users of UnityEngine.Random are left untouched.
            var randomState = UnityEngine.Random.state;
            UnityEngine.Random.InitState(confirmSeed);
            int index = UnityEngine.Random.Range(0, stateController.fallbackTextures.Length);
            UnityEngine.Random.state = randomState;
            yield return paintView.RestoreDataIntoRTAsync(stateController.fallbackTextures[index], rt);
        }
        else
        {
            if (graphJson != null)
            {
                foreach (var json in graphJson)
                {
                    PaintData paintData = new PaintData();
                    // Persistent allocations must be freed. DisposeCacheData runs after the
                    // restore and again in OnDisable, and it clears the list so nothing is freed
                    // twice.
                    paintData.FromJson(json, Unity.Collections.Allocator.Persistent);
                    cachePaintData.Add(paintData);
                }
            }
            RefreshTimer();
            yield return paintView.RestoreDataIntoRTAsync(cachePaintData, rt, false);
            DisposeCacheData();
        }

        if (!isFadingIn)
        {
            yield return FadeIn(0, 0.25f, true);
        }
    }

    public IEnumerator Hide()
    {
        waitingView.Hide();
        if (!isFadingOut && gameObject.activeSelf)
        {
            yield return FadeOut(0, 0.25f, true);
        }
    }

    void RefreshTimer()
    {
        float t = (float) (NetworkManager.GetCurrentServerUTC() - startServerDate).TotalSeconds;
        t = Mathf.Clamp(t, 0, totalDuration);
        float remain = totalDuration - t;
        // Same clamp as the alert: the fill runs from 1 at start down to 0 at the deadline.
        remainTimeSlider.fillAmount = (remain) / totalDuration;
    }

    void DisposeCacheData()
    {
        foreach (var paintData in cachePaintData)
        {
            paintData.Dispose();
        }

        cachePaintData.Clear();
    }

    void UpdateMobileInputFieldPosition()
    {
        bool curDisplaying = TouchScreenKeyboard.isSupported && TouchScreenKeyboard.visible;
        if (prevIsDisplayingInput != curDisplaying)
        {
            prevIsDisplayingInput = curDisplaying;
            paintPart.DOKill();
            answerPart.DOKill();
            if (curDisplaying)
            {
                // draw UI
                var inputArea = TouchScreenKeyboard.area;
                // Turns the on-screen keyboard's top edge into this view's local space, so the
                // answer box can be lifted 18 units above the keyboard while the drawing fades
                // out.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    (RectTransform) transform,
                    new Vector2(0, inputArea.height),
                    Camera.main,
                    out var localPoint);
                var y = localPoint.y;
                paintPart.DOFade(0, 0.25f);
                answerPart.DOAnchorPosY(y + 18, 0.25f).SetEase(Ease.OutBounce);
            }
            else
            {
                // restore UI
                paintPart.DOFade(1, 0.25f);
                answerPart.DOAnchorPosY(answerPartAnchorPosY, 0.25f).SetEase(Ease.OutBounce);
            }
        }
    }

    #endregion
}

public class PaintCanvas : FadeableView
{
    public UnityEngine.UI.GraphicRaycaster drawRaycaster;
    public ErrorDialog errorDialog;
    public UserWaitingView waitingView;
    public PaintAlert alertView;
    public PaintView paintView;
    public UnityEngine.UI.Image timingCircle;
    public TMPro.TextMeshProUGUI timingText;

    [Serializable]
    struct PaintSave
    {
        public int penIndex;
        public int sizeIndex;
        public byte colorR;
        public byte colorG;
        public byte colorB;
    }

    [SerializeField, Header("Paint Tools")] private PaintSave currentPaintSave = new PaintSave();


    public List<Tool> pens;
    public List<ThicknessSize> sizes;

    public GameManager manager;
    public ColorManager colorManager;
    public UIEvents uiEvents;

    private System.DateTime paintStartTime;
    private float paintDuration;

    private Color defaultColor = new Color32(0x88, 0x88, 0x88, 0xFF);
    private Color alertColor = new Color32(0xFF, 0x3C, 0x5F, 0xFF);
    private int currentRound;

    private bool confirmed = false;

    #region Unity
    void OnEnable()
    {
        drawRaycaster.enabled = true;
        int toolIndex = currentPaintSave.penIndex;
        // The saved indices are -1 when IndexOf found nothing at disable time. Clamping maps that
        // to the first tool or size, but an empty list would still fail here.
        toolIndex = Mathf.Clamp(toolIndex, 0, pens.Count - 1);
        uiEvents.ToolClickEvent(pens[toolIndex]);

        int sizeIndex = currentPaintSave.sizeIndex;
        sizeIndex = Mathf.Clamp(sizeIndex, 0, sizes.Count - 1);
        uiEvents.ThicknessSizeEvent(sizes[sizeIndex]);

        colorManager.SetColor(new Color32(currentPaintSave.colorR, currentPaintSave.colorG, currentPaintSave.colorB,
            0xFF));
    }

    void OnDisable()
    {
        if (drawRaycaster != null)
        {
            drawRaycaster.enabled = false;
        }
        
        if (alertView != null)
        {
            alertView.Hide();
        }

        var gradient = colorManager.CurrentColor;
        var color = gradient.Evaluate(0);
        // The first gradient key is stored as 0-255 bytes so it can be restored in OnEnable.
        // Example: 0.5 becomes 127 because the cast truncates.
        currentPaintSave.colorR = (byte) (color.r * 255);
        currentPaintSave.colorG = (byte) (color.g * 255);
        currentPaintSave.colorB = (byte) (color.b * 255);
        currentPaintSave.penIndex = pens.IndexOf(manager.currentTool);
        currentPaintSave.sizeIndex = sizes.IndexOf(manager.currentThickness);

        if (timingCircle != null)
        {
            timingCircle.fillAmount = 1;
        }

        if (timingText != null)
        {
            timingText.text = string.Empty;
        }
    }

    void Update()
    {
        RefreshTimer(false, out _);
    }
    #endregion

    #region Setup

    public void SetTime(
        string question,
        System.DateTime startTime,
        float duration,
        int round
    )
    {
        this.paintStartTime = startTime;
        this.paintDuration = duration;
        this.currentRound = round;
        confirmed = false;
        var localServerUTIDelta = NetworkManager.GetCurrentServerUTC() - startTime;
        // The prompt alert is only shown when the round began less than 10 s ago by server time,
        // so a player who joins late does not get the intro.
        if (localServerUTIDelta.TotalSeconds < 10)
        {
            alertView.Show(round, question, startTime, 3f);
        }

        RefreshTimer(true, out _);
    }

    void RefreshTimer(bool forceUpdate, out float remainTime)
    {
        float t = (float) (NetworkManager.GetCurrentServerUTC() - paintStartTime).TotalSeconds;
        t = Mathf.Clamp(t, 0, paintDuration);
        remainTime = paintDuration - t;
        int intRemain = Mathf.RoundToInt(remainTime);
        string newValue = intRemain.ToString();
        this.timingCircle.fillAmount = remainTime / paintDuration;
        // At 10 s or less the timer turns red. The sound plays only when the colour first changes,
        // not on every frame.
        if (intRemain <= 10f)
        {
            if (timingText.color != alertColor)
            {
                SoundController.PlaySound(SoundController.SoundType.TimeAlert);
            }

            this.timingText.color = alertColor;
            this.timingCircle.color = alertColor;
        }
        else
        {
            this.timingText.color = defaultColor;
            this.timingCircle.color = defaultColor;
        }

        if (forceUpdate || this.timingText.text != newValue)
        {
            this.timingText.text = newValue;
        }

        // When time runs out, a non-empty drawing is submitted as if the player had confirmed it,
        // and confirmed is set so this happens only once per round.
        if (remainTime <= 0 && !confirmed)
        {
            if (!paintView.IsPaintGraphEmpty())
                SendPaintToServer(true);
            confirmed = true;
        }
    }
    #endregion

    #region Show Hide

    public override IEnumerator FadeIn(float delay, float duration, bool restoreEventSystem)
    {
        yield return base.FadeIn(delay, duration, restoreEventSystem);
    }

    public override IEnumerator FadeOut(float delay, float duration, bool disableEventSystem)
    {
        if (TeldaVel.DrawingAndColoring.Logic.GameManager.instance != null)
        {
            TeldaVel.DrawingAndColoring.Logic.GameManager.instance.CleanCurrentShapeScreen();
        }
        waitingView.Hide();
        alertView.Hide();
        timingCircle.fillAmount = 0;
        timingText.text = String.Empty;
        yield return base.FadeOut(delay, duration, disableEventSystem);
    }

    #endregion

    #region Send

    // 此方法允许用户提交画作
    public void SendPaintToServer(bool userConfirmed)
    {
        if (userConfirmed)
        {
            if (paintView.IsPaintGraphEmpty())
            {
                SimpleAlertView.Show(2, "请勿交白卷！");
                return;
            }
            SoundController.PlaySound(SoundController.SoundType.ButtonUpload);
            // The upload sound plays even when the drawing was already submitted. Only the actual
            // send is guarded.
            if (confirmed)
            {
                return;
            }
            confirmed = true;
            StartCoroutine(ConfirmPaint(true));

            waitingView.Show(UserSharedBooleanType.RoundConfirm);
        }
    }

    private void SendPaintToServerByCode(bool userConfirmed)
    {
        if (userConfirmed)
        {
            if (paintView.IsPaintGraphEmpty())
            {
                SimpleAlertView.Show(2, "请勿交白卷！");
                return;
            }
            if (confirmed)
            {
                return;
            }
            confirmed = true;
            Debug.Log("用户主动提交画作");
            StartCoroutine(ConfirmPaint(true));

            waitingView.Show(UserSharedBooleanType.RoundConfirm);
        }
    }
    #endregion

    private IEnumerator ConfirmPaint(bool userConfirm)
    {
        var paintData = CollectionPool<List<PaintData>, PaintData>.Get();
        paintView.CurrentPaintToData(paintData, Allocator.TempJob);
        var jsonBuffer = new List<string>(paintData.Count);
        // Each segment is serialised and its TempJob memory freed right away, before any yield, so
        // the native allocations do not outlive the frame budget TempJob allows.
        foreach (var data in paintData)
        {
            jsonBuffer.Add(data.ToJson());
            data.Dispose();
        }
        CollectionPool<List<PaintData>, PaintData>.Release(paintData);
        for (int i = 0; i < jsonBuffer.Count; i++)
        {
            // Only the last segment carries the confirm flag, which marks to the server that the
            // drawing is complete.
            bool lastSegment = i == jsonBuffer.Count - 1;
            string paint = jsonBuffer[i];
            yield return NetworkManager.SendToServer(NetworkCommand.PlayerConfirmPaint.Get(paint, currentRound, userConfirm && lastSegment), 2, null, null, 0f);
        }

        // The round-confirm bit is skipped if the canvas is already fading, meaning the phase has
        // changed.
        if (!isFadingOut && !isFadingIn)
        {
            NetworkManager.TryGetMyPlayerInfo(out var myInfo);
            UserSharedBooleanMask mask = myInfo == null ? default(UserSharedBooleanMask) : (UserSharedBooleanMask) myInfo.CustomPlayerStatus;
            mask[UserSharedBooleanType.RoundConfirm] = true;
            yield return NetworkManager.ChangePlayerProperties(mask);
        }
    }
}
