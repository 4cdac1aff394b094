/*
 * Shows the user or privacy agreement window when a click on the bar lands on a TextMeshPro link
 * with the matching ID.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class PrivacyBar : MonoBehaviour, IPointerClickHandler
{
    public TextMeshProUGUI text;
    public AgreementWindows privacyWindow;
    public AgreementWindows userWindow;

    public void OnPointerClick(PointerEventData eventData)
    {
        int iIntersectingLink =
            TMP_TextUtilities.FindIntersectingLink(text, eventData.position, null);

        // -1 means the click hit no link; link IDs other than "user" and "privacy" do nothing.
        if (iIntersectingLink != -1)
        {
            // The index returned above selects the link's entry in linkInfo, and == compares its
            // ID case-sensitively, so "User" would match neither branch.
            var arLinks = text.textInfo.linkInfo;
            if (arLinks[iIntersectingLink].GetLinkID() == "user")
            {
                userWindow.Show();
            }
            else if (arLinks[iIntersectingLink].GetLinkID() == "privacy")
            {
                privacyWindow.Show();
            }
        }
    }
}
