/*
 * Shows the rating screen that follows a rewind: the final painting or final answer of a round, a
 * countdown bar, and one vote icon per room player, and lets the local player vote once.
 * OnAboutToFadeIn reads the game state, waits for the controller to cache the rewound picture when
 * the round ended with a painting, and then fills the view through one of the two SetInfo
 * overloads. A vote hides the other button, slides the chosen one to the centre, stores Voted and
 * IsVoteUp in the player's shared status and then notifies the server. Status or network-state
 * events only set a dirty flag. Update redraws the voting icons once per flagged frame and
 * recalculates the timer every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

public class RewindRateView : FadeableView
{
    public GameStateController stateController;

    public TextMeshProUGUI roundText;
    public TextMeshProUGUI questionText;
    public GameObject paint;
    public RawImage paintRT;
    public TextMeshProUGUI answerText;
    public TextMeshProUGUI finalUserNameText;

    public List<Image> votingIcons;
    public Image progressBar;
    public Image voteUpButton;
    public Image voteDownButton;
    public Sprite voteDownIcon;
    public Sprite voteUpIcon;
    public Sprite voteDownButtonOnIcon;
    public Sprite voteUpButtonOnIcon;

    /// <summary>
    /// Server-time start of the voting window, set in SetBasicInfo together with totalDuration.
    /// RefreshTimer measures elapsed time from it.
    /// </summary>
    private DateTime startServerUTC;
    private float totalDuration;

    /// <summary>
    /// Set by votes, status events and SetInfo, so Update rebuilds the voting icons at most once
    /// per frame however many events arrived.
    /// </summary>
    private bool dirty = false;

    /// <summary>
    /// Hiding the opposite button and turning off raycasts on the chosen one leaves nothing to
    /// click until OnEnable resets them, so each showing of the view allows one vote.
    /// </summary>
    public void OnVoteClicked(bool voteUp)
    {
        dirty = true;

        if (voteUp)
        {
            SoundController.PlaySound(SoundController.SoundType.VoteUp);
            voteDownButton.gameObject.SetActive(false);

            voteUpButton.overrideSprite = voteUpButtonOnIcon;
            voteUpButton.raycastTarget = false;
            
            // Killing without completing drops any running slide, so the new 0.25 s move to x = 0
            // starts from where the button is now.
            voteUpButton.rectTransform.DOKill(false);
            voteUpButton.rectTransform.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutCubic).SetTarget(voteUpButton.rectTransform);
        }
        else
        {
            SoundController.PlaySound(SoundController.SoundType.VoteDown);
            voteUpButton.gameObject.SetActive(false);
            
            voteDownButton.overrideSprite = voteDownButtonOnIcon;
            voteDownButton.raycastTarget = false;
            
            voteDownButton.rectTransform.DOKill(false);
            voteDownButton.rectTransform.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutCubic).SetTarget(voteDownButton.rectTransform);
        }

        // A coroutine is used because the property change is yielded on before the vote command is
        // sent.
        StartCoroutine(ChangePropertyProcess(voteUp));
    }

    /// <summary>
    /// The mask sets Voted and carries the choice in IsVoteUp. RefreshVotingBar reads these same
    /// two flags from every player's status to draw the icons.
    /// </summary>
    private IEnumerator ChangePropertyProcess(bool isVoteUp)
    {
        UserSharedBooleanMask userBoolMask = new UserSharedBooleanMask();
        userBoolMask[UserSharedBooleanType.Voted] = true;
        userBoolMask[UserSharedBooleanType.IsVoteUp] = isVoteUp;

        yield return NetworkManager.ChangePlayerProperties(userBoolMask, true);
        // The server message goes out only after the yield above resumes.
        NetworkManager.SendToServer(NetworkCommand.PlayerVote.Get(isVoteUp));
    }

    /// <summary>
    /// Each time the view is shown, both buttons return to their unvoted look: visible, clickable,
    /// default sprite and at x = ±156, the positions the vote slide moves away from.
    /// </summary>
    private void OnEnable()
    {
        NetworkManager.onPlayerCustomStatusChanged += OnStatusChanged;
        NetworkManager.onPlayerNetworkStatusChanged += OnNetworkChanged;
        
        voteUpButton.gameObject.SetActive(true);
        voteDownButton.gameObject.SetActive(true);

        voteUpButton.raycastTarget = true;
        voteDownButton.raycastTarget = true;

        voteUpButton.overrideSprite = null;
        voteDownButton.overrideSprite = null;

        var anchoredPos = voteUpButton.rectTransform.anchoredPosition;
        anchoredPos.x = 156f;
        voteUpButton.rectTransform.anchoredPosition = anchoredPos;

        anchoredPos = voteDownButton.rectTransform.anchoredPosition;
        anchoredPos.x = -156f;
        voteDownButton.rectTransform.anchoredPosition = anchoredPos;
    }

    /// <summary>
    /// Unsubscribes the handlers added in OnEnable and stops any slide still running, so a hidden
    /// view no longer reacts or animates.
    /// </summary>
    private void OnDisable()
    {
        NetworkManager.onPlayerCustomStatusChanged -= OnStatusChanged;
        NetworkManager.onPlayerNetworkStatusChanged -= OnNetworkChanged;

        voteUpButton.rectTransform.DOKill(false);
        voteDownButton.rectTransform.DOKill(false);
    }

    private void OnStatusChanged(com.unity.mgobe.ChangeCustomPlayerStatusBst obj)
    {
        dirty = true;
    }

    private void OnNetworkChanged(com.unity.mgobe.ChangePlayerNetworkStateBst obj)
    {
        dirty = true;
    }

    /// <summary>
    /// The painting variant shows the paint object with the given render texture and hides the
    /// answer text. RefreshTimer runs at once so the bar has the right fill before the next Update.
    /// </summary>
    public void SetInfo(int round, int totalRound, string question, DateTime startUTC, float duration, com.unity.mgobe.PlayerInfo finalPlayerInfo, RenderTexture picture)
    {
        dirty = true;
        
        // A null player info falls back to a fixed placeholder name instead of throwing.
        SetBasicInfo(round, totalRound, question, startUTC, duration, finalPlayerInfo?.Name ?? "未知玩家", true);
        RefreshTimer();
        
        paint.SetActive(true);
        answerText.gameObject.SetActive(false);
        paintRT.texture = picture;
    }

    /// <summary>
    /// The answer variant hides the painting and shows the answer below a smaller grey heading.
    /// </summary>
    public void SetInfo(int round, int totalRound, string question, DateTime startUTC, float duration, com.unity.mgobe.PlayerInfo finalPlayerInfo, string answer)
    {
        dirty = true;
        
        SetBasicInfo(round, totalRound, question, startUTC, duration, finalPlayerInfo?.Name ?? "未知玩家", false);
        RefreshTimer();
        
        paint.SetActive(false);
        answerText.gameObject.SetActive(true);

        answerText.text = "<size=75%><color=#BABABA>最终回答</color></size><br>" + answer;
    }

    /// <summary>
    /// Stores the timer window and writes the round as round/total, e.g. 3/8. The caption's wording
    /// depends on isPaint.
    /// </summary>
    private void SetBasicInfo(int round, int totalRound, string question, DateTime startUTC, float duration, string playerName, bool isPaint)
    {
        questionText.text = question;
        roundText.text = $"{round}/{totalRound}";
        startServerUTC = startUTC;
        totalDuration = duration;
        finalUserNameText.text = isPaint ? $"来自<color=#888888>{playerName}</color>的最终绘画" : $"来自<color=#888888>{playerName}</color>的最终回答";
    }

    public override IEnumerator OnAboutToFadeIn(GameStateJson state)
    {
        // The return value is ignored, so info is passed on whether or not the player was found.
        // The null check in SetInfo covers a missing entry.
        NetworkManager.TryFindPlayerInfo(state.ThisPlayerID, out var info);

        if (state.EndWithPainting)
        {
            // A pooled list names the single player whose picture must be cached. It is released
            // after the wait and before FetchRewindCache reads the cache.
            var requirePlayers = CollectionPool<List<string>, string>.Get();
            requirePlayers.Add(state.ThisPlayerID);
            
            yield return stateController.MakeSureRewindCacheExist(requirePlayers);
            
            CollectionPool<List<string>, string>.Release(requirePlayers);
            
            SetInfo(state.NowLoop, state.TotalLoop, state.Question, state.StartUTC, state.TotalTickTime, info, stateController.FetchRewindCache(state.ThisPlayerID, false));
        }
        else
        {
            SetInfo(state.NowLoop, state.TotalLoop, state.Question, state.StartUTC, state.TotalTickTime, info, state.FinalAnswer);
        }
    }

    private void Update()
    {
        if (dirty)
        {
            dirty = false;
            // The flag is cleared even while fading out, so events that arrive during a fade-out
            // do not cause a later redraw.
            if (!isFadingOut)
            {
                RefreshVotingBar();
            }
        }
        // The timer is refreshed every frame regardless of the flag, because it follows server
        // time.
        RefreshTimer();
    }

    /// <summary>
    /// Matches player i in the room list to icon i. Players beyond the icon count get no icon, and
    /// icons beyond the player count are hidden; e.g. 5 players and 8 icons update icons 0–4 and
    /// disable 5–7. With no current room nothing changes.
    /// </summary>
    private void RefreshVotingBar()
    {
        if (NetworkManager.TryGetCurrentRoom(out var room))
        {
            var roomInfoPlayers = room.RoomInfo.PlayerList;
            var count = roomInfoPlayers.Count;
            count = Mathf.Min(count, votingIcons.Count);
            
            for (int i = 0; i < count; i++)
            {
                // Each status is cast to the mask that ChangePropertyProcess writes. A voter gets
                // the up or down sprite, and a non-voter gets the icon's default sprite.
                var playerVoteInfo = (UserSharedBooleanMask)roomInfoPlayers[i].CustomPlayerStatus;
                if (playerVoteInfo[UserSharedBooleanType.Voted])
                {
                    votingIcons[i].enabled = true;
                    votingIcons[i].overrideSprite = playerVoteInfo[UserSharedBooleanType.IsVoteUp] ? voteUpIcon : voteDownIcon;
                }
                else
                {
                    votingIcons[i].enabled = true;
                    votingIcons[i].overrideSprite = null;
                }
            }

            for (int i = count; i < votingIcons.Count; i++)
            {
                votingIcons[i].enabled = false;
            }
        }
    }

    /// <summary>
    /// The fill runs from 1 to 0 as server time passes. For a 30 s window 12 s in, elapsed is 12,
    /// 18 remain and the fill is 0.6. Clamping keeps the fill within 0–1 before the start and after
    /// the end.
    /// </summary>
    private void RefreshTimer()
    {
        var elapsed = (float)(NetworkManager.GetCurrentServerUTC() - startServerUTC).TotalSeconds;
        elapsed = Mathf.Clamp(elapsed, 0, totalDuration);

        var remains = totalDuration - elapsed;
        progressBar.fillAmount = remains / totalDuration;
    }
}
