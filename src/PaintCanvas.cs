/*
 * The drawing view of a round: on enable it restores the last used pen, thickness and color, and
 * on disable saves them, so the choices carry from round to round. SetTime starts the countdown,
 * with the round banner in its first 10 s, and Update refreshes the timer each frame; when time
 * runs out a non-empty drawing is submitted. Submission turns the painting into JSON segments,
 * sends them in order with the confirm flag on the last, then sets the player's round-confirm bit
 * unless a fade is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TeldaVel.DrawingAndColoring.Logic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Pool;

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

    /// <summary>
    /// Tool choices kept between rounds: indexes into pens and sizes, and the color as 8-bit RGB.
    /// </summary>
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
        // Clamping turns a saved -1 (tool not found in the list) or an index past the end into a
        // valid entry.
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
        // Only the gradient's start color is kept; e.g. a channel of 0.5 becomes 127.5 and is
        // truncated to 127.
        var color = gradient.Evaluate(0);
        currentPaintSave.colorR = (byte) (color.r * 255);
        currentPaintSave.colorG = (byte) (color.g * 255);
        currentPaintSave.colorB = (byte) (color.b * 255);
        // IndexOf gives -1 for a tool not in the list; OnEnable clamps that to the first entry.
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
        var sinceStart = NetworkManager.GetCurrentServerUTC() - startTime;
        // The banner shows only when fewer than 10 s have passed since the start, so a late join
        // skips it; its own countdown is 3 s.
        if (sinceStart.TotalSeconds < 10)
        {
            alertView.Show(round, question, startTime, 3f);
        }

        // forceUpdate writes the text even when it already matches.
        RefreshTimer(true, out _);
    }

    void RefreshTimer(bool forceUpdate, out float remainTime)
    {
        float t = (float) (NetworkManager.GetCurrentServerUTC() - paintStartTime).TotalSeconds;
        t = Mathf.Clamp(t, 0, paintDuration);
        remainTime = paintDuration - t;
        // Example: 10.4 s left rounds to 10, inside the alert range; 10.6 s rounds to 11 and stays
        // gray.
        int intRemain = Mathf.RoundToInt(remainTime);
        string newValue = intRemain.ToString();
        this.timingCircle.fillAmount = remainTime / paintDuration;
        if (intRemain <= 10f)
        {
            // The alert sound plays only on the frame the color switches, not every frame.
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

        // Time-out acts once per round: confirmed is set even for an empty drawing, which is then
        // not sent.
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
        // Asks the game manager, when present, to clear its current shape before the view hides.
        if (GameManager.instance != null)
        {
            GameManager.instance.CleanCurrentShapeScreen();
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
        // Only a true argument does anything; an empty drawing is refused with an alert before the
        // once-per-round guard, so the alert can show again.
        if (userConfirmed)
        {
            if (paintView.IsPaintGraphEmpty())
            {
                SimpleAlertView.Show(2, "请勿交白卷！");
                return;
            }
            SoundController.PlaySound(SoundController.SoundType.ButtonUpload);
            // The upload sound plays even for a repeated press; only the first press sends.
            if (confirmed)
            {
                return;
            }
            confirmed = true;
            StartCoroutine(ConfirmPaint(true));

            waitingView.Show(UserSharedBooleanType.RoundConfirm);
        }
    }

    /// <summary>
    /// The same path as SendPaintToServer without the button sound, with a log line.
    /// </summary>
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
        // The pooled list is borrowed and returned within this step; each segment is serialized
        // and disposed at once, so only the strings outlive it.
        var paintData = CollectionPool<List<PaintData>, PaintData>.Get();
        paintView.CurrentPaintToData(paintData, Allocator.TempJob);
        var jsonBuffer = new List<string>(paintData.Count);
        foreach (var data in paintData)
        {
            jsonBuffer.Add(data.ToJson());
            data.Dispose();
        }
        CollectionPool<List<PaintData>, PaintData>.Release(paintData);
        for (int i = 0; i < jsonBuffer.Count; i++)
        {
            // Only the last segment carries the confirm flag; e.g. three segments with userConfirm
            // true are sent with false, false, true, each awaited in order.
            bool lastSegment = i == jsonBuffer.Count - 1;
            string paint = jsonBuffer[i];
            yield return NetworkManager.SendToServer(NetworkCommand.PlayerConfirmPaint.Get(paint, currentRound, userConfirm && lastSegment), 2, null, null, 0f);
        }

        // The shared confirm bit is set only when the view is not fading; a submission that
        // finishes during a fade skips it.
        if (!isFadingOut && !isFadingIn)
        {
            NetworkManager.TryGetMyPlayerInfo(out var myInfo);
            // Starts from the current shared flags so only the round-confirm bit changes.
            UserSharedBooleanMask mask = myInfo == null ? default(UserSharedBooleanMask) : (UserSharedBooleanMask) myInfo.CustomPlayerStatus;
            mask[UserSharedBooleanType.RoundConfirm] = true;
            yield return NetworkManager.ChangePlayerProperties(mask);
        }
    }
}
