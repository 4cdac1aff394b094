using DG.Tweening;
using UnityEngine;

/// <summary>
/// A window with one agreement's text (user agreement or privacy policy), opened from the links of
/// the start menu's privacy bar and closed by its button.
/// </summary>
public class AgreementWindows : MonoBehaviour
{
    public CanvasGroup canvasGroup;

    public void Show()
    {
        canvasGroup.DOKill();
        canvasGroup.alpha = 0;
        gameObject.SetActive(true);
        canvasGroup.DOFade(1, 0.25f);
    }

    public void Hide()
    {
        canvasGroup.DOKill();
        gameObject.SetActive(false);
    }

    /// <summary>The close button.</summary>
    public void OnCloseClicked()
    {
        Hide();
    }
}
