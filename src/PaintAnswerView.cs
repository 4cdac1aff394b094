/*
 * The guessing view of a round: Show writes the sender line, decodes the drawing segments from
 * JSON (or picks a fallback texture for an offline sender) into a render texture, then fades in.
 * While enabled it holds a dialog mask, drives the remaining-time bar against server time and
 * lifts the answer field above a touchscreen keyboard. OnConfirmInput sets the player's
 * round-confirm flag and sends the answer once per Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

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

    /// <summary>
    /// Segments decoded in Show with a persistent allocator; DisposeCacheData frees them once they
    /// are drawn into the render texture.
    /// </summary>
    private List<PaintData> cachePaintData = new List<PaintData>();
    private System.DateTime startServerDate;
    private float totalDuration;
    private int currentRound;

    private float answerPartAnchorPosY;
    private bool prevIsDisplayingInput;

    /// <summary>
    /// Blocks a second submission in the same round; Show clears it.
    /// </summary>
    private bool confirmed = false;

    public void OnConfirmInput()
    {
        if (confirmed)
        {
            return;
        }

        confirmed = true;
        if (string.IsNullOrEmpty(answerInput.text))
        {
            SimpleAlertView.Show(2, "不可以不回答！", false);
            // An empty answer clears the guard again so the player can type and retry.
            confirmed = false;
            return;
        }

        NetworkManager.TryGetMyPlayerInfo(out var myInfo);
        // Starts from the player's current shared flags so only the round-confirm bit changes;
        // without player info it starts from the default mask.
        UserSharedBooleanMask mask = myInfo == null ? default(UserSharedBooleanMask) : (UserSharedBooleanMask) myInfo.CustomPlayerStatus;
        mask[UserSharedBooleanType.RoundConfirm] = true;
        StartCoroutine(NetworkManager.ChangePlayerProperties(mask));
        StartCoroutine(SendAnswerToServer(answerInput.text));
        waitingView.Show(UserSharedBooleanType.RoundConfirm);
    }

    IEnumerator SendAnswerToServer(string answer)
    {
        // Answers are cut to their first 128 characters, e.g. a 200-character answer is sent as
        // 128.
        if (answer.Length > 128)
        {
            answer = answer.Substring(0, 128);
        }

        yield return NetworkManager.SendToServer(NetworkCommand.PlayerConfirmAnswer.Get(answer, currentRound), 1, null, null, 0f);
    }

    #region Unity

    void Awake()
    {
        // The answer part's resting height, restored when the keyboard closes and on disable.
        answerPartAnchorPosY = answerPart.anchoredPosition.y;
    }

    private void OnEnable()
    {
        mask.RequireMask();
        // Makes the next Update compare against a closed keyboard.
        prevIsDisplayingInput = false;
    }

    private void OnDisable()
    {
        prevIsDisplayingInput = false;
        mask.ReleaseMask();
        cachePaintData.Clear();
        answerPart.DOKill();
        // Puts back the layout the keyboard handling may have moved, so the next showing starts at
        // rest.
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
        // Empty entries and offline senders get their own caption; any other state presents the
        // picture as the sender's work.
        if (state == GameStateJson.eConfirmState.NullOnLine || state == GameStateJson.eConfirmState.None)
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
        DisposeCacheData();
        // The index comes from a generator seeded with confirmSeed, so every client given the same
        // seed picks the same fallback texture; the global random state is saved and restored so
        // other users of UnityEngine.Random are unaffected.
        if (state == GameStateJson.eConfirmState.NullOffLine)
        {
            RefreshTimer();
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
                    paintData.FromJson(json, Unity.Collections.Allocator.Persistent);
                    cachePaintData.Add(paintData);
                }
            }
            // The timer is refreshed before the awaited restore so the bar is current while it
            // runs.
            RefreshTimer();
            yield return paintView.RestoreDataIntoRTAsync(cachePaintData, rt, false);
            // Segments are freed right after drawing; the render texture keeps the picture.
            DisposeCacheData();
        }

        // A fade already running is not started again.
        if (!isFadingIn)
        {
            yield return FadeIn(0, 0.25f, true);
        }
    }

    public IEnumerator Hide()
    {
        waitingView.Hide();
        // Only an active view not already fading out is faded.
        if (!isFadingOut && gameObject.activeSelf)
        {
            yield return FadeOut(0, 0.25f, true);
        }
    }

    void RefreshTimer()
    {
        // Example: 12 s into a 60 s window the bar fills to 48/60 = 0.8; before the start t is
        // clamped to 0 and the bar stays full.
        float t = (float) (NetworkManager.GetCurrentServerUTC() - startServerDate).TotalSeconds;
        t = Mathf.Clamp(t, 0, totalDuration);
        float remain = totalDuration - t;
        remainTimeSlider.fillAmount = remain / totalDuration;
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
        // Acts only when keyboard visibility changes, so the tweens are not restarted every frame.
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
                // Converts the point at the keyboard's height above the screen bottom into this
                // view's local space; the answer part goes 18 units above it while the drawing
                // fades out.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(
                    (RectTransform) transform,
                    new Vector2(0, inputArea.height),
                    Camera.main,
                    out var localPoint);
                paintPart.DOFade(0, 0.25f);
                answerPart.DOAnchorPosY(localPoint.y + 18, 0.25f).SetEase(Ease.OutBounce);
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
