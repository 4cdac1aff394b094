/*
 * Shows the rewind stage, where the round's starter picks the best painting and then everyone sees
 * the result. Each state change refills the slots from PaintsOwner, in order, using cached render
 * textures. Owners with no cached texture are gathered in a pooled list. If more than 1.5 s of the
 * stage remain, the view waits for those caches and fills the slots again. Update keeps the timer
 * bars and the confirm button current. Confirming sends one vote and blocks repeats until the next
 * state change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

public class RewindChooseView : FadeableView
{
    public ConnectionCircle circle;
    /// <summary>
    /// Shared by ConfirmToServer and OnDisable so the loading circle is released only once,
    /// whichever finishes first.
    /// </summary>
    private bool isCircling;
    public GameStateController stateController;
    public List<RewindChooseNode> paints;
    public GameObject waitingStatus;
    public Image waitingBar;
    public GameObject rewardStatus;
    public Image rewardBar;
    public GameObject rewardedStatus;
    public Image rewardProgress;
    public Button rewardButton;

    public TextMeshProUGUI rewardedUserNameText;
    
    public TextMeshProUGUI loopText;
    public TextMeshProUGUI questionText;

    public ToggleGroup paintToggles;
    public GridLayoutGroup layout;

    /// <summary>
    /// Set while a vote is being sent. It stays true after sending and is reset by each state
    /// change, so one vote is allowed per state.
    /// </summary>
    private bool rewarded;
    private DateTime startUTC;
    private float duration;

    private void OnDisable()
    {
        if (isCircling)
        {
            isCircling = false;
            circle.ReleaseCircle();
        }
        stateController.ClearRewindPaintCache();
        layout.DOKill(true);
    }

    public override IEnumerator OnAboutToFadeIn(GameStateJson state)
    {
        rewarded = false;
        
        questionText.text = state.Question;
        loopText.text = $"{state.NowLoop}/{state.TotalLoop}";
        startUTC = state.StartUTC;
        duration = state.TotalTickTime;
        // Wide spacing here makes the first OnMyStateChanged tween the grid in from far apart.
        layout.spacing = new Vector2(120f, 1000f);
        RefreshTimer();

        yield break;
    }

    public override IEnumerator OnMyStateChanged(GameStateJson state)
    {
        rewarded = false;
        
        questionText.text = state.Question;
        loopText.text = $"{state.NowLoop}/{state.TotalLoop}";
        startUTC = state.StartUTC;
        duration = state.TotalTickTime;
        
        // Distance from the resting spacing of (26, 26). From the fade-in value (120, 1000) it is
        // (94, 974), magnitude about 978, so the grid bounces into place. If it is already within
        // 10, the grid shakes instead.
        var layoutSpacing = layout.spacing - new Vector2(26f, 26f);
        if (layoutSpacing.magnitude > 10)
        {
            layout.DOKill();
            DOTween.To(() => layout.spacing, x => layout.spacing = x, new Vector2(26f, 26f), 0.5f)
                .SetEase(Ease.OutBounce)
                .SetTarget(layout);
        }
        else
        {
            // Completes any running tween first so the shake starts from the final spacing.
            layout.DOKill(true);
            DOTween.Shake(() => layout.spacing, x => layout.spacing = x, 0.25f, 10f, 10, 90f).SetTarget(layout);
        }
        
        // Collects owners whose painting is not cached yet. It is returned to the pool at the end.
        var requirePlayers = CollectionPool<List<string>, string>.Get();
        if (state.Stage == GameStateJson.GameState.OwnerRating)
        {
            rewardedStatus.SetActive(false);
            // Only the starter gets clickable slots and the reward controls; everyone else sees
            // the waiting bar.
            if (NetworkManager.IsMe(state.StartPlayerID))
            {
                rewardStatus.SetActive(true);
                waitingStatus.SetActive(false);
                FillPaints(state, true, requirePlayers);
            }
            else
            {
                rewardStatus.SetActive(false);
                waitingStatus.SetActive(true);
                FillPaints(state, false, requirePlayers);
            }
        }
        else if (state.Stage == GameStateJson.GameState.OwnerRatingConfirm)
        {
            SoundController.PlaySound(SoundController.SoundType.RewardCelebrate);
            rewardStatus.SetActive(false);
            waitingStatus.SetActive(false);
            rewardedStatus.SetActive(true);
            
            rewardedUserNameText.text = $"<size=50><color=#888888>{UserInfo.GetPlayerName(state.CurRate)}</color></size><br>的大作获得本轮最佳";
            FillRewardPaints(state, state.CurRate, requirePlayers);
        }
        RefreshTimer();

        if (requirePlayers.Count > 0)
        {
            // The caches are fetched only when more than 1.5 s of the stage remain.
            if (GetRemainStageTime() > 1.5f)
            {
                // After the caches arrive, the slots are filled again with the same branch as
                // above so the new textures appear.
                yield return stateController.MakeSureRewindCacheExist(requirePlayers);
                if (state.Stage == GameStateJson.GameState.OwnerRating)
                {
                    if (NetworkManager.IsMe(state.StartPlayerID))
                    {
                        FillPaints(state, true, requirePlayers);
                    }
                    else
                    {
                        FillPaints(state, false, requirePlayers);
                    }
                }
                else if (state.Stage == GameStateJson.GameState.OwnerRatingConfirm)
                {
                    FillRewardPaints(state, state.CurRate, requirePlayers);
                }
            }
        }
        CollectionPool<List<string>, string>.Release(requirePlayers);
    }
    
    private void Update()
    {
        // Confirm is only possible while some slot is toggled on.
        rewardButton.interactable = paintToggles.AnyTogglesOn();
        RefreshTimer();
    }

    private float GetRemainStageTime()
    {
        // Elapsed time is clamped to [0, duration], so the result runs from duration down to 0.
        var elapsed = (float)(NetworkManager.GetCurrentServerUTC() - startUTC).TotalSeconds;
        elapsed = Mathf.Clamp(elapsed, 0, duration);
        return duration - elapsed;
    }

    private void RefreshTimer()
    {
        var elapsed = (float)(NetworkManager.GetCurrentServerUTC() - startUTC).TotalSeconds;
        elapsed = Mathf.Clamp(elapsed, 0, duration);
        var remain = duration - elapsed;

        // All three bars show the remaining fraction, e.g. duration 30 with 12 s elapsed gives 18
        // / 30 = 0.6.
        waitingBar.fillAmount = rewardBar.fillAmount = rewardProgress.fillAmount = remain / duration;
    }

    public void OnConfirmButtonClicked()
    {
        // Ignores further clicks while a vote is in progress or already sent.
        if (rewarded) return;
        
        rewarded = true;
        string selectedID = null;
        foreach (var node in paints)
        {
            if (node.interactionButton.isOn)
            {
                selectedID = node.representingID;
                break;
            }
        }
        // Both rejections clear rewarded so the player can pick again.
        if (selectedID == null)
        {
            Debug.LogWarning("不能给空玩家");
            rewarded = false;
            return;
        }
        if (NetworkManager.IsMe(selectedID))
        {
            SimpleAlertView.Show(2f, "不能给自己投票！");
            rewarded = false;
            return;
        }

        StartCoroutine(ConfirmToServer(selectedID));
    }

    private IEnumerator ConfirmToServer(string selectedID)
    {
        circle.RequireCircle();
        isCircling = true;
        // The loading circle stays up until the send coroutine finishes.
        yield return NetworkManager.SendToServer(NetworkCommand.OwnerVote.Get(selectedID), 3, null);
        if (isCircling)
        {
            isCircling = false;
            circle.ReleaseCircle();
        }
    }

    private void FillPaints(GameStateJson state, bool isStarter, List<string> lostCacheOfPlayers)
    {
        var paintsCount = state.PaintsOwner?.Length ?? 0;
        // Binds the first count slots to owners in order. Any extra owners beyond the slot count
        // are not shown.
        var count = Mathf.Min(paintsCount, paints.Count);
        for (int i = 0; i < count; i++)
        {
            paints[i].interactionButton.isOn = false;
            var owner = state.PaintsOwner[i];
            paints[i].SetRT(
                owner, 
                stateController.FetchRewindCache(owner, out var found),
                isStarter,
                NetworkManager.IsMe(owner)
                );
            
            if (!found) lostCacheOfPlayers.Add(owner);
        }

        // Leftover slots are cleared, so they show the unknown icon and cannot be selected.
        for (int i = count; i < paints.Count; i++)
        {
            paints[i].interactionButton.isOn = false;
            paints[i].SetRT(null, null, false, false);
        }
    }
    
    /// <summary>
    /// Same as FillPaints, but no slot is clickable and the slot whose owner matches rewardedID
    /// gets the reward badge.
    /// </summary>
    private void FillRewardPaints(GameStateJson state, string rewardedID, List<string> lostCacheOfPlayers)
    {
        var paintsCount = state.PaintsOwner?.Length ?? 0;
        var count = Mathf.Min(paintsCount, paints.Count);
        for (int i = 0; i < count; i++)
        {
            paints[i].interactionButton.isOn = false;
            var owner = state.PaintsOwner[i];
            paints[i].SetRT(
                owner, 
                stateController.FetchRewindCache(owner, out var found),
                false,
                NetworkManager.IsMe(owner)
                );
            if (!found) lostCacheOfPlayers.Add(owner);
            if (owner == rewardedID)
            {
                paints[i].MarkAsReward();
            }
        }

        for (int i = count; i < paints.Count; i++)
        {
            paints[i].interactionButton.isOn = false;
            paints[i].SetRT(null, null, false, false);
        }
    }
}
