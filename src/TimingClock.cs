using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A countdown against the server clock, for example the few seconds before a ready room starts.
/// <see cref="timingUsage"/> names what it counts down to, and is cleared when it ends.
/// </summary>
public class TimingClock : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI secondsText;
    public Image progress;

    [NonSerialized] public string timingUsage;

    private DateTime startServerUTC;
    private float duration;
    private bool running;
    private int lastShownSeconds = -1;

    /// <summary>
    /// Starts (or restarts) the countdown of <paramref name="seconds"/> from the server time
    /// <paramref name="start"/>. A countdown already over, or of no length, ends at once.
    /// </summary>
    public void Show(string usage, string text, DateTime start, float seconds)
    {
        if (this == null)
        {
            return;
        }

        timingUsage = usage;
        titleText.text = text;
        startServerUTC = start;
        duration = seconds;
        if (!running && RemainingSeconds() > 0)
        {
            running = true;
            lastShownSeconds = -1;
            canvasGroup.DOKill();
            transform.DOKill(true);
            gameObject.SetActive(true);
            canvasGroup.alpha = 0;
            canvasGroup.DOFade(1, 0.2f);
            transform.localScale = new Vector3(0.5f, 0.5f, 1);
            transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutSine);
        }

        Refresh();
    }

    private void Update()
    {
        if (running)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        float remain = RemainingSeconds();
        if (remain <= 0)
        {
            End();
            return;
        }

        remain = Mathf.Min(remain, duration);
        progress.fillAmount = remain / duration;
        // Whole seconds left, rounded up: 2.3 s shows 3, and the tick sounds once per change.
        int shown = Mathf.CeilToInt(remain);
        if (shown != lastShownSeconds)
        {
            lastShownSeconds = shown;
            secondsText.text = shown.ToString();
            SoundController.PlaySound(SoundController.SoundType.ClockTicking);
        }
    }

    private float RemainingSeconds()
    {
        return duration <= 0 ? 0 : duration - (float)(NetworkManager.GetCurrentServerUTC() - startServerUTC).TotalSeconds;
    }

    private void End()
    {
        Debug.Log($"倒计时结束: {timingUsage}");
        running = false;
        timingUsage = null;
        progress.fillAmount = 0;
        secondsText.text = string.Empty;
        canvasGroup.DOKill();
        if (!gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
            return;
        }

        canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
        {
            // Unless a new countdown began during the fade.
            if (this != null && !running)
            {
                gameObject.SetActive(false);
            }
        });
    }
}
