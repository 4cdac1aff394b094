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

    // Bumped by every fade, so a fade that was overtaken by a newer one stops touching the view.
    private int fadeVersion;
    private bool holdsEventSystem;

    // The whole EventSystem is held off by a count, as fades of several views can overlap.
    private static int eventSystemHolds;
    private static EventSystem heldEventSystem;
    private static bool heldWasEnabled;

    /// <summary>
    /// Activates the view and fades its alpha to 1. The view's own input is off until the fade
    /// ends; with restoreEventSystem the whole EventSystem is off too and is turned back on at the
    /// end (unless it was already off when the fade began).
    /// </summary>
    public virtual IEnumerator FadeIn(float delay = 0, float duration = 0.25f, bool restoreEventSystem = false)
    {
        var group = Group;
        if (group != null && !gameObject.activeSelf)
        {
            group.alpha = 0;
        }

        gameObject.SetActive(true);
        yield return Fade(true, delay, duration, restoreEventSystem);
    }

    /// <summary>
    /// Fades the view's alpha to 0 and deactivates it; a view already hidden ends at once. With
    /// disableEventSystem the whole EventSystem is off while the fade runs.
    /// </summary>
    public virtual IEnumerator FadeOut(float delay = 0, float duration = 0.25f, bool disableEventSystem = false)
    {
        if (gameObject.activeSelf)
        {
            yield return Fade(false, delay, duration, disableEventSystem);
        }
    }

    /// <summary>Runs before the view fades in, to fill it from the state. Nothing by default.</summary>
    public virtual IEnumerator OnAboutToFadeInt(GameStateJson state)
    {
        yield break;
    }

    /// <summary>Runs on every state switch that targets this view. Nothing by default.</summary>
    public virtual IEnumerator OnMyStateChanged(GameStateJson state)
    {
        yield break;
    }

    private CanvasGroup Group => canvasGroup != null ? canvasGroup : (canvasGroup = GetComponent<CanvasGroup>());

    /// <summary>
    /// Everything that ends the fade runs in the tween's callback, not in the coroutine: the
    /// coroutine may be one of this view's own, which stops when the view deactivates itself, or
    /// another object's that stops early; the view still reaches its final state.
    /// </summary>
    private IEnumerator Fade(bool fadeIn, float delay, float duration, bool holdEventSystem)
    {
        int version = ++fadeVersion;
        isFadingIn = fadeIn;
        isFadingOut = !fadeIn;
        ReleaseEventSystem();
        if (holdEventSystem)
        {
            HoldEventSystem();
        }

        var group = Group;
        if (group == null)
        {
            EndFade(version, fadeIn);
            yield break;
        }

        group.DOKill();
        group.interactable = false;
        group.blocksRaycasts = false;
        group.DOFade(fadeIn ? 1 : 0, Mathf.Max(0, duration)).SetDelay(Mathf.Max(0, delay))
            .OnComplete(() => EndFade(version, fadeIn));
        while (this != null && version == fadeVersion && (isFadingIn || isFadingOut))
        {
            yield return null;
        }
    }

    private void EndFade(int version, bool fadeIn)
    {
        if (this == null || version != fadeVersion)
        {
            return;
        }

        isFadingIn = isFadingOut = false;
        ReleaseEventSystem();
        var group = Group;
        if (group != null)
        {
            // Also on after a fade-out, ready for the next show.
            group.interactable = true;
            group.blocksRaycasts = true;
        }

        if (!fadeIn)
        {
            // Last, since it stops this view's own coroutines.
            gameObject.SetActive(false);
        }
    }

    private void HoldEventSystem()
    {
        // A held EventSystem that was destroyed (the scene went away) ends the old holds.
        if (eventSystemHolds > 0 && heldEventSystem == null)
        {
            eventSystemHolds = 0;
        }

        holdsEventSystem = true;
        if (eventSystemHolds++ == 0)
        {
            heldEventSystem = EventSystem.current;
            heldWasEnabled = heldEventSystem != null && heldEventSystem.enabled;
            if (heldEventSystem != null)
            {
                heldEventSystem.enabled = false;
            }
        }
    }

    private void ReleaseEventSystem()
    {
        if (!holdsEventSystem)
        {
            return;
        }

        holdsEventSystem = false;
        if (eventSystemHolds > 0 && --eventSystemHolds == 0)
        {
            // Only turned back on when the first hold turned it off: whoever else switched it off
            // keeps it off.
            if (heldEventSystem != null && heldWasEnabled)
            {
                heldEventSystem.enabled = true;
            }

            heldEventSystem = null;
        }
    }
}
