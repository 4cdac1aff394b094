using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The shared dark mask behind dialogs. Each requester requires it and releases it once; it shows
/// while any requester remains. A requester that gives its dialog's transform gets the mask just
/// behind that dialog; the mask then follows the latest remaining such dialog, or goes back to its
/// own place in the scene.
/// </summary>
public class DialogMasks : MonoBehaviour
{
    /// <summary>The mask object: a full-screen image that blocks clicks to what lies behind.</summary>
    public CanvasGroup mask;

    // One entry per requirement, null for those given without a dialog.
    private readonly List<Transform> requesters = new List<Transform>();
    private Transform homeParent;
    private int homeIndex;
    private bool homeKnown;

    public int RequireCount => requesters.Count;

    public void RequireMask()
    {
        RequireMask(null);
    }

    public void ReleaseMask()
    {
        ReleaseMask(null);
    }

    public void RequireMask(Transform dialog)
    {
        if (!homeKnown)
        {
            homeKnown = true;
            homeParent = mask.transform.parent;
            homeIndex = mask.transform.GetSiblingIndex();
        }

        requesters.Add(dialog);
        Place();
        if (!mask.gameObject.activeSelf)
        {
            mask.DOKill();
            mask.alpha = 0;
            mask.gameObject.SetActive(true);
            mask.DOFade(1, 0.2f);
        }
    }

    public void ReleaseMask(Transform dialog)
    {
        int index = requesters.LastIndexOf(dialog);
        if (index < 0)
        {
            Debug.LogWarning("[DialogMasks] 释放了未请求的遮罩");
            return;
        }

        requesters.RemoveAt(index);
        // Called from OnDisable too, when the scene may be going away.
        if (this == null || mask == null)
        {
            return;
        }

        if (requesters.Count == 0)
        {
            mask.DOKill();
            mask.gameObject.SetActive(false);
            return;
        }

        Place();
    }

    private void Place()
    {
        Transform dialog = null;
        for (int i = requesters.Count - 1; i >= 0 && dialog == null; i--)
        {
            dialog = requesters[i];
        }

        var self = mask.transform;
        if (dialog == null)
        {
            if (homeParent != null)
            {
                if (self.parent != homeParent)
                {
                    self.SetParent(homeParent, false);
                }

                self.SetSiblingIndex(Mathf.Min(homeIndex, homeParent.childCount - 1));
            }

            return;
        }

        if (self.parent != dialog.parent)
        {
            self.SetParent(dialog.parent, false);
        }

        // Taking the mask out first moves a dialog after it one place up.
        int target = dialog.GetSiblingIndex();
        self.SetSiblingIndex(self.GetSiblingIndex() < target ? target - 1 : target);
    }
}
