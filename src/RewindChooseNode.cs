/*
 * One painting slot in the rewind voting grid. SetRT binds it to a user and a render texture, or
 * to nothing when the texture is null, which shows the unknown icon. The toggle drives the
 * selection shadow. MarkAsReward pops in the reward badge with a bounce tween, and OnDisable kills
 * that tween.
 */
using DG.Tweening;
using LeTai.TrueShadow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewindChooseNode : MonoBehaviour
{
    public RawImage rawImage;
    public Toggle interactionButton;
    public Image rewarded;
    public Image unknownIcon;
    public TrueShadow selectedShadow;
    public TextMeshProUGUI yoursText;

    /// <summary>
    /// User ID shown in this slot. RewindChooseView reads it when the vote is confirmed.
    /// </summary>
    public string representingID;

    private void OnEnable()
    {
        selectedShadow.enabled = false;
    }
    
    private void OnDisable()
    {
        // Stops a running badge tween so it cannot resume when the slot is reused.
        rewarded.rectTransform.DOKill();
        selectedShadow.enabled = false;
    }

    public void MarkAsReward()
    {
        rewarded.enabled = true;
        // Scales from zero to full size over 0.25 s with a bounce ease.
        rewarded.rectTransform.localScale = Vector3.zero;
        rewarded.rectTransform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.OutBounce);
    }

    public void SetRT(string userID, RenderTexture rt, bool clickable, bool isMine)
    {
        representingID = userID;
        // The badge is hidden on each rebind. Only MarkAsReward shows it again.
        rewarded.enabled = false;
            
        if (rt == null)
        {
            rawImage.texture = null;
            unknownIcon.enabled = true;
            // A slot with no painting can never be selected, whatever clickable says.
            interactionButton.interactable = false;
            yoursText.enabled = false;
        }
        else
        {
            yoursText.enabled = isMine;
                
            rawImage.texture = rt;
            unknownIcon.enabled = false;
            interactionButton.interactable = clickable;
        }
    }

    public void OnToggleValueChanged(bool isOn)
    {
        selectedShadow.enabled = isOn;
    }
}
