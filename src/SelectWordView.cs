using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The choosing stage: one button per offered word and a bar of the time left. The first pick is
/// sent to the server, marks the player's RoundConfirm flag and shows who is still choosing.
/// </summary>
public class SelectWordView : FadeableView
{
    public UserWaitingView waitingView;
    /// <summary>Button i calls OnWordClicked(i) and shows its word in wordTexts[i].</summary>
    public List<Button> wordButtons;
    public List<TextMeshProUGUI> wordTexts;
    public Image timeBar;

    private DateTime startServerUTC;
    private float duration;
    private bool picked;

    public IEnumerator Show(string[] words, DateTime start, float seconds)
    {
        startServerUTC = start;
        duration = seconds;
        picked = false;
        for (int i = 0; i < wordButtons.Count; i++)
        {
            bool hasWord = words != null && i < words.Length;
            wordButtons[i].gameObject.SetActive(hasWord);
            wordTexts[i].text = hasWord ? words[i] : string.Empty;
        }

        RefreshTimer();
        SoundController.PlaySound(SoundController.SoundType.WindowShow);
        yield return FadeIn(0, 0.25f);
    }

    public IEnumerator Hide()
    {
        if (this == null || !gameObject.activeSelf)
        {
            yield break;
        }

        waitingView.Hide();
        yield return FadeOut(0, 0.25f);
    }

    /// <summary>The handler of the word buttons: only the first pick counts, and none after the time is up.</summary>
    public void OnWordClicked(int index)
    {
        if (picked || RefreshTimer() <= 0)
        {
            return;
        }

        picked = true;
        RefreshTimer();
        SoundController.PlaySound(SoundController.SoundType.ButtonChoose);
        waitingView.Show(UserSharedBooleanType.RoundConfirm);
        StartCoroutine(SendChoice(index));
    }

    private IEnumerator SendChoice(int index)
    {
        // The flag is set before the choice goes out: the server may end the stage on the last
        // choice, and the flags are cleared after the next stage is shown.
        NetworkManager.TryGetMyPlayerInfo(out var myInfo);
        UserSharedBooleanMask mask = myInfo == null ? default : (UserSharedBooleanMask)myInfo.CustomPlayerStatus;
        mask[UserSharedBooleanType.RoundConfirm] = true;
        yield return NetworkManager.ChangePlayerProperties(mask, true);
        yield return NetworkManager.SendToServer(NetworkCommand.PlayerChooseWord.Get(index), 2, null);
    }

    private void Update()
    {
        RefreshTimer();
    }

    /// <summary>Fills the time bar and returns the seconds left; the buttons lock once picked or when the time is up.</summary>
    private float RefreshTimer()
    {
        float remain = Mathf.Clamp(duration - (float)(NetworkManager.GetCurrentServerUTC() - startServerUTC).TotalSeconds, 0, duration);
        timeBar.fillAmount = duration > 0 ? remain / duration : 0;
        foreach (var button in wordButtons)
        {
            button.interactable = !picked && remain > 0;
        }

        return remain;
    }
}
