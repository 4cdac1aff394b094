/*
 * A round banner that slides in from the left with the round number and question and shows a
 * countdown bar measured against server time. When the countdown ends, or after Hide, Update
 * slides it out and deactivates it. While the object is enabled it holds one request on the dialog
 * mask, given back when the countdown ends or on disable.
 */
using System;
using DG.Tweening;
using UnityEngine;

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

    /// <summary>
    /// Null means no countdown is running; Show plays the entrance only in that case.
    /// </summary>
    private DateTime? startServerUTC;
    private float duration;
    private bool m_maskOn = false;


    /// <summary>
    /// Only a change of value calls the mask, so require and release stay paired even when both
    /// Update and OnDisable turn it off.
    /// </summary>
    private bool MaskOn
    {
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
        // A second Show while a countdown runs only updates the texts and restarts the timer,
        // without replaying the entrance.
        if (startServerUTC == null)
        {
            // Completing leftover tweens first lets a pending exit's deactivation run before the
            // object is activated again.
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
            // A zero duration makes the next RefreshTime return true, so Update runs the same exit
            // as a finished countdown.
            duration = 0;
        }
    }

    void Update()
    {
        if (startServerUTC != null)
        {
            if (RefreshTime())
            {
                MaskOn = false;
                startServerUTC = null;
                duration = 0;
                canvasGroup.DOKill();
                transform.DOKill();
                canvasGroup.DOFade(0, 0.25f).SetDelay(0.2f);
                transform.DOMoveX(1000, 0.5f).SetEase(Ease.InFlash).OnComplete(() =>
                {
                    if (gameObject != null)
                    {
                        gameObject.SetActive(false);
                    }
                });
            }
        }
    }

    bool RefreshTime()
    {
        // Example: 1 s after the start with a duration of 3, t is 1 and the bar is filled to 2/3;
        // the result turns true at 3 s.
        float t = (float) (NetworkManager.GetCurrentServerUTC() - startServerUTC.Value).TotalSeconds;
        t = Mathf.Clamp(t, 0, duration);
        float remain = duration - t;
        progressBar.fillAmount = remain / duration;
        return t >= duration;
    }
}
