using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the game's views: a view is shown by fading its CanvasGroup in and hidden by fading it
/// out and deactivating its GameObject. The view takes no input while a fade runs.
/// </summary>
public class FadeableView : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    [System.NonSerialized] public bool isFadingIn;
    [System.NonSerialized] public bool isFadingOut;

    /// <summary>
    /// Activates the view and fades its alpha to 1. With restoreEventSystem the whole EventSystem is
    /// off during the fade and back on at its end.
    /// </summary>
    public virtual IEnumerator FadeIn(float delay = 0, float duration = 0.25f, bool restoreEventSystem = false)
    {
        if (!gameObject.activeSelf)
        {
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);
        }

        isFadingIn = true;
        isFadingOut = false;
        yield return Fade(1, delay, duration, restoreEventSystem);
    }

    /// <summary>
    /// Fades the view's alpha to 0 and deactivates it; a view already hidden ends at once. With
    /// disableEventSystem the whole EventSystem is off while the fade runs.
    /// </summary>
    public virtual IEnumerator FadeOut(float delay = 0, float duration = 0.25f, bool disableEventSystem = false)
    {
        if (!gameObject.activeSelf)
        {
            yield break;
        }

        isFadingOut = true;
        isFadingIn = false;
        yield return Fade(0, delay, duration, disableEventSystem);
    }

    /// <summary>Runs before the view fades in, to fill it from the state. Nothing by default.</summary>
    public virtual IEnumerator OnAboutToFadeIn(GameStateJson state)
    {
        yield break;
    }

    /// <summary>Runs on every state switch that targets this view. Nothing by default.</summary>
    public virtual IEnumerator OnMyStateChanged(GameStateJson state)
    {
        yield break;
    }

    /// <summary>
    /// The end of the fade runs in the tween's callback, not in the coroutine: a fade-out stops this
    /// view's own coroutines when it deactivates the view, and a caller may stop early.
    /// </summary>
    private IEnumerator Fade(float alpha, float delay, float duration, bool holdEventSystem)
    {
        var events = holdEventSystem ? EventSystem.current : null;
        if (events != null)
        {
            events.enabled = false;
        }

        canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
        canvasGroup.DOKill();
        yield return canvasGroup.DOFade(alpha, duration).SetDelay(delay).OnComplete(() =>
        {
            isFadingIn = isFadingOut = false;
            canvasGroup.interactable = canvasGroup.blocksRaycasts = true;
            if (events != null)
            {
                events.enabled = true;
            }

            if (alpha == 0)
            {
                gameObject.SetActive(false);
            }
        }).WaitForCompletion();
    }
}
