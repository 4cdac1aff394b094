using System.Collections;

/// <summary>
/// The privacy consent asked on the first start; the startup waits until confirmClicked is set.
/// </summary>
public class FirstPrivacyWindow : FadeableView
{
    [System.NonSerialized] public bool confirmClicked;

    public override IEnumerator FadeIn(float delay = 0, float duration = 0.25f, bool restoreEventSystem = false)
    {
        confirmClicked = false;
        yield return base.FadeIn(delay, duration, restoreEventSystem);
    }

    /// <summary>The confirm button.</summary>
    public void OnConfirmClicked()
    {
        confirmClicked = true;
    }
}
