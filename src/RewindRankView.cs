/*
 * Shows the final ranking. Sorts the score map by score, gives tied scores the same rank, and
 * reorders the sibling hierarchy so each player row sits under its rank header. The back button
 * sets the player's shared back-to-room flag, then asks the server to return to the room. The
 * waiting view it shows is hidden on fade out or disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;

/// <summary>
/// Final ranking; number1..number4 are rank headers with each player row placed after its header.
/// </summary>
public class RewindRankView : FadeableView
{
    /// <summary>
    /// Rows are placed by sibling index relative to these headers, so headers and rank nodes must
    /// share one parent.
    /// </summary>
    public Transform number1;
    public Transform number2;
    public Transform number3;
    public Transform number4;

    public UserWaitingView waitingView;
    /// <summary>
    /// Fixed pool of rows. Scores beyond its count are not shown.
    /// </summary>
    public List<RewardRankNode> rankNodes;

    private void OnDisable()
    {
        waitingView.Hide();
    }

    public void OnBackClicked()
    {
        // Stays visible until FadeOut or OnDisable hides it.
        waitingView.Show(UserSharedBooleanType.BackToRoom);
        StartCoroutine(BackToRoomProcess());
    }

    private IEnumerator BackToRoomProcess()
    {
        var mask = new UserSharedBooleanMask
        {
            [UserSharedBooleanType.BackToRoom] = true
        };
        
        // Sets the shared back-to-room flag before asking the server to return.
        yield return NetworkManager.ChangePlayerProperties(mask);
        // Not yielded; the command is sent without waiting for a reply.
        NetworkManager.SendToServer(NetworkCommand.BackToRoom.Get());
    }
    
    public override IEnumerator FadeOut(float delay = 0, float duration = 0.25f, bool disableEventSystem = false)
    {
        waitingView.Hide();
        yield return base.FadeOut(delay, duration, disableEventSystem);
    }

    public override IEnumerator OnAboutToFadeIn(GameStateJson state)
    {
        // Pooled list, returned at the end of this method.
        var scores = CollectionPool<List<GameStateJson.Score>, GameStateJson.Score>.Get();
        if (state.Scores != null)
        {
            foreach (var kvp in state.Scores)
            {
                scores.Add(new GameStateJson.Score
                {
                    player = kvp.Key,
                    score = kvp.Value,
                });
            }
        }

        if (scores.Count > 0)
        {
            // Descending by score.
            scores.Sort((first, second) => -first.score.CompareTo(second.score));
        }

        var shownCount = Mathf.Min(scores.Count, rankNodes.Count);
        int rank = 0;
        // Equal scores share a rank: 10,10,7 gives ranks 1,1,2.
        int lastScore = int.MaxValue;
        
        // Restores header order 1,2,3,4 at the top before rows are inserted after them.
        number4.SetAsFirstSibling();
        number3.SetAsFirstSibling();
        number2.SetAsFirstSibling();
        number1.SetAsFirstSibling();
        
        for (int i = 0; i < shownCount; i++)
        {
            var score = scores[i];
            // Because the list is descending, the rank only rises when a strictly lower score
            // appears.
            if (score.score < lastScore)
            {
                rank++;
                lastScore = score.score;
            }
            
            Transform numberTransform;
            switch (rank)
            {
                case 1:
                    numberTransform = number1;
                    break;
                case 2:
                    numberTransform = number2;
                    break;
                case 3:
                    numberTransform = number3;
                    break;
                // Every rank from 4 up shares the fourth header.
                default:
                    numberTransform = number4;
                    break;
            }
            numberTransform.gameObject.SetActive(true);
            
            var rankNode = rankNodes[i];
            // The result of the lookup is ignored; roomPlayer is passed as found or left at its
            // default.
            NetworkManager.TryFindPlayerInfo(score.player, out var roomPlayer);
            rankNode.SyncPlayerInfo(roomPlayer, score.score);
            
            // Ranks beyond 3 are appended at the end, under the fourth header.
            if (rank > 3)
            {
                // Appending keeps rows of rank 4 and above in sorted order.
                rankNode.transform.SetAsLastSibling();
            }
            else
            {
                // Each row is inserted right after its header. For tied rows A then B at rank 1, B
                // lands at the header's index + 1 and pushes A below it.
                rankNode.transform.SetSiblingIndex(numberTransform.GetSiblingIndex() + 1);
            }
            rankNode.gameObject.SetActive(true);
        }
                
        for (int i = shownCount; i < rankNodes.Count; i++)
        {
            rankNodes[i].gameObject.SetActive(false);
        }

        // Hides headers for ranks nobody reached; rank is the highest rank assigned, 0 when there
        // are no scores.
        if (rank < 4) number4.gameObject.SetActive(false);
        if (rank < 3) number3.gameObject.SetActive(false);
        if (rank < 2) number2.gameObject.SetActive(false);
        // For example, scores 10,10,7 give rank 2, so number3 and number4 are hidden.
        if (rank < 1) number1.gameObject.SetActive(false);
        
        CollectionPool<List<GameStateJson.Score>, GameStateJson.Score>.Release(scores);
        // All work is synchronous; the coroutine ends without waiting.
        yield break;
    }
}
