using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// A short message shown on top of everything for some seconds. Show may be called from any
/// thread (network callbacks included); the scene's instance shows the queued alerts one after
/// another from ShowCache, which UIViewTransitionManager calls every frame, so the alert's own
/// object may stay inactive while nothing is shown.
/// </summary>
public class SimpleAlertView : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public TextMeshProUGUI text;

    private static readonly object locker = new object();
    private static readonly Queue<(float seconds, string text)> cache = new Queue<(float seconds, string text)>();
    private static bool cutCurrent;

    private bool showing;
    private float remaining;

    /// <summary>
    /// Queues an alert shown for the given seconds.
    /// <para>
    /// urgent, as read from the callers: only the two alerts the network raises while the player
    /// is busy with something else pass true (removed from the room, connection to the server
    /// lost). The same "removed" text shown at startup, once its dialog has closed and
    /// nothing else waits, leaves it out, and the hints that answer the player's own clicks pass
    /// false or leave it out. After such news the older alerts are stale, so an urgent alert drops
    /// the waiting ones and cuts the one on screen short.
    /// </para>
    /// </summary>
    public static void Show(float seconds, string text, bool urgent = false)
    {
        lock (locker)
        {
            if (urgent)
            {
                cache.Clear();
                cutCurrent = true;
            }

            cache.Enqueue((seconds, text));
        }
    }

    /// <summary>Shows the next queued alert once the current one's time is up.</summary>
    public void ShowCache()
    {
        (float seconds, string text) next;
        lock (locker)
        {
            if (showing)
            {
                remaining -= Time.unscaledDeltaTime;
                if (remaining > 0 && !cutCurrent)
                {
                    return;
                }
            }

            cutCurrent = false;
            if (cache.Count == 0)
            {
                if (showing)
                {
                    showing = false;
                    canvasGroup.DOKill();
                    canvasGroup.DOFade(0, 0.2f).OnComplete(() =>
                    {
                        if (this != null && !showing)
                        {
                            gameObject.SetActive(false);
                        }
                    });
                }

                return;
            }

            next = cache.Dequeue();
        }

        showing = true;
        remaining = next.seconds;
        text.text = next.text;
        Debug.Log("[Alert] " + next.text);
        canvasGroup.DOKill();
        if (!gameObject.activeSelf)
        {
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);
        }

        canvasGroup.DOFade(1, 0.2f);
    }
}
