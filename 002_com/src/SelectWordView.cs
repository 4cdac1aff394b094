using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The choosing stage: one button per offered word and a bar of the time left. The first pick is
/// sent to the server, marks the player's RoundConfirm flag and shows who is still choosing.
/// </summary>
public class SelectWordView : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public UserWaitingView waitingView;
    /// <summary>Button i calls OnWordClicked(i) and shows its word in wordTexts[i].</summary>
    public List<Button> wordButtons;
    public List<TextMeshProUGUI> wordTexts;
    public Image timeBar;

    private string[] words;
    private DateTime startServerUTC;
    private float duration;
    private bool picked;
    private bool hiding;
    // Counts the showings, so a fade-out overtaken by a new showing does not deactivate it.
    private int showingId;

    public bool HasPicked => picked;

    public IEnumerator Show(string[] words, DateTime start, float seconds)
    {
        words ??= Array.Empty<string>();
        // The same choice sent again (for example a state refresh) keeps a pick already made.
        bool sameShowing = gameObject.activeSelf && !hiding && start == startServerUTC &&
                           this.words != null && string.Join("\n", this.words) == string.Join("\n", words);
        this.words = words;
        startServerUTC = start;
        duration = seconds;
        showingId++;
        if (words.Length > wordButtons.Count)
        {
            Debug.LogWarning($"[SelectWordView] 只能显示{wordButtons.Count}个词语, 收到了{words.Length}个");
        }

        if (!sameShowing)
        {
            picked = false;
        }

        for (int i = 0; i < wordButtons.Count; i++)
        {
            bool has = i < words.Length;
            wordButtons[i].gameObject.SetActive(has);
            wordTexts[i].text = has ? words[i] : string.Empty;
        }

        RefreshTimer();
        if (picked)
        {
            waitingView.Show(UserSharedBooleanType.RoundConfirm);
        }

        if (!gameObject.activeSelf || hiding)
        {
            hiding = false;
            canvasGroup.DOKill();
            if (!gameObject.activeSelf)
            {
                canvasGroup.alpha = 0;
                gameObject.SetActive(true);
            }

            SoundController.PlaySound(SoundController.SoundType.WindowShow);
            yield return canvasGroup.DOFade(1, 0.25f).WaitForCompletion();
        }
    }

    public IEnumerator Hide()
    {
        if (this == null || !gameObject.activeSelf || hiding)
        {
            yield break;
        }

        hiding = true;
        int id = showingId;
        if (picked)
        {
            waitingView.Hide();
        }

        foreach (var button in wordButtons)
        {
            button.interactable = false;
        }

        canvasGroup.DOKill();
        yield return canvasGroup.DOFade(0, 0.25f).WaitForCompletion();
        if (id == showingId && this != null)
        {
            hiding = false;
            picked = false;
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The handler of the word buttons. Only the first pick of a showing counts, and none after the
    /// time is up (the server then picks).
    /// </summary>
    public void OnWordClicked(int index)
    {
        if (picked || hiding || words == null || index < 0 || index >= words.Length || RefreshTimer() <= 0)
        {
            return;
        }

        picked = true;
        RefreshTimer();
        Debug.Log($"选择了第{index}个词语: {words[index]}");
        SoundController.PlaySound(SoundController.SoundType.ButtonChoose);
        waitingView.Show(UserSharedBooleanType.RoundConfirm);
        StartCoroutine(SendChoice(index, showingId));
    }

    private IEnumerator SendChoice(int index, int id)
    {
        // The flag is set before the choice goes out: the server may end the stage on the last
        // choice, and the flags are cleared after the next stage is shown.
        NetworkManager.TryGetMyPlayerInfo(out var myInfo);
        UserSharedBooleanMask mask = myInfo == null ? default : (UserSharedBooleanMask)myInfo.CustomPlayerStatus;
        mask[UserSharedBooleanType.RoundConfirm] = true;
        yield return NetworkManager.ChangePlayerProperties(mask, true);

        bool sent = false;
        yield return NetworkManager.SendToServer(NetworkCommand.PlayerChooseWord.Get(index), 2, null, _ => sent = true, 0f);
        if (!sent && id == showingId && !hiding)
        {
            // Not delivered: the player may pick again while there is time.
            picked = false;
            waitingView.Hide();
            RefreshTimer();
            SimpleAlertView.Show(2f, "选择没有送达，请重新选择", false);
        }
    }

    private void Update()
    {
        if (!hiding)
        {
            RefreshTimer();
        }
    }

    /// <summary>
    /// Fills the time bar and returns the seconds left; the buttons lock when the time is up.
    /// </summary>
    private float RefreshTimer()
    {
        float remain = duration <= 0 ? 0 : Mathf.Clamp(duration - (float)(NetworkManager.GetCurrentServerUTC() - startServerUTC).TotalSeconds, 0, duration);
        timeBar.fillAmount = duration <= 0 ? 0 : remain / duration;
        for (int i = 0; i < wordButtons.Count; i++)
        {
            wordButtons[i].interactable = !picked && remain > 0 && words != null && i < words.Length;
        }

        return remain;
    }
}
