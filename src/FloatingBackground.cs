/*
 * Reference-counted switches for the background: callers pair RequireDisable with RequireEnable
 * and RequireLightMode with ReleaseLightMode, and only the first request or the last release of
 * each pair tweens the image, the group alpha and the camera's background color.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FloatingBackground : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public RawImage rawImage;
    public Camera mainCamera;

    /// <summary>
    /// Count of open disable requests; zero means the image is meant to be shown.
    /// </summary>
    private int disableMask = 0;
    /// <summary>
    /// Starts at one, so light mode is on until a ReleaseLightMode brings it to zero, which means
    /// dimmed.
    /// </summary>
    private int lightMask = 1;

    public void RequireDisable()
    {
        if (disableMask == 0)
        {
            rawImage.DOKill();
            if (rawImage.enabled)
            {
                mainCamera.DOColor(Color.white, 0.25f);
                rawImage.DOFade(0, 0.25f).OnComplete(() =>
                {
                    if (rawImage != null)
                    {
                        rawImage.enabled = false;
                    }
                });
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
                // The camera color follows the light mode: gray while dimmed (lightMask 0), white
                // otherwise.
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
            mainCamera.DOColor(Color.white, 0.75f);
        }
        lightMask++;
    }

    public void ReleaseLightMode()
    {
        // Only the release that takes the count from one to zero dims, fading the group to 0.25
        // alpha and the camera to gray over 0.75 s.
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
