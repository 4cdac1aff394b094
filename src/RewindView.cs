/*
 * Builds the rewind timeline one entry per state change. Each call to OnMyStateChanged fills and
 * activates the first inactive RewindNode with a choice, answer or painting, then scrolls the list
 * to the bottom. For painting entries the controller caches the picture first, from the submitted
 * paint or from a fallback seed when the confirm state is NullOffLine, and the node then reads it
 * from that cache. OnDisable hides every node and resets the scroll, so the next showing starts
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewindView : FadeableView
{
    public List<RewindNode> rewindNodes;

    public TextMeshProUGUI currentRoundText;

    public GameStateController controller;

    public ScrollRect scrollRect;

    /// <summary>
    /// Re-enables interaction on the canvas group and puts the scroll back to the bottom, ready for
    /// a fresh sequence.
    /// </summary>
    private void OnDisable()
    {
        scrollRect.DOKill(false);
        canvasGroup.interactable = true;
        ClearAll();
        scrollRect.verticalNormalizedPosition = 0;
    }

    public void ClearAll()
    {
        foreach (var node in rewindNodes)
        {
            node.gameObject.SetActive(false);
        }
    }

    public override IEnumerator OnMyStateChanged(GameStateJson state)
    {
        string thisPlayerID = state.ThisPlayerID;
        GameStateJson.Rewinding rewindState = state.RewindingType;

        int loop = state.NowLoop;
        int totalLoop = state.TotalLoop;

        int round = state.NowRound;
        
        // The cache must be filled before the loop below, because the Paint branch reads it with
        // FetchRewindCache.
        if (rewindState == GameStateJson.Rewinding.Paint)
        {
            if (state.ConfirmState == GameStateJson.eConfirmState.NullOffLine)
            {
                yield return controller.AddFallbackRewindCache(thisPlayerID, state.ConfirmSeed);
            }
            else
            {
                yield return controller.AddRewindPaintCache(thisPlayerID, state.Paint);
            }
        }

        currentRoundText.text = $"{loop}/{totalLoop}";

        // Only the first inactive node is used per call. If every node is already active, nothing
        // is added, but the scroll still runs.
        for (int i = 0; i < rewindNodes.Count; i++)
        {
            if (!rewindNodes[i].isActiveAndEnabled)
            {
                if (rewindState == GameStateJson.Rewinding.Choose)
                {
                    rewindNodes[i].SetInfo(round, thisPlayerID, true, state.Text, state.ConfirmState);
                }
                else if (rewindState == GameStateJson.Rewinding.Answer)
                {
                    rewindNodes[i].SetInfo(round, thisPlayerID, false, state.Answer, state.ConfirmState);
                }
                else if (rewindState == GameStateJson.Rewinding.Paint)
                {
                    rewindNodes[i].SetInfo(round, thisPlayerID, state.Question, controller.FetchRewindCache(thisPlayerID, false), state.ConfirmState);
                }
                else
                {
                    rewindNodes[i].SetInfo(round, thisPlayerID, true, "未知BUG", state.ConfirmState);
                }
                
                rewindNodes[i].gameObject.SetActive(true);
                SoundController.PlaySound(SoundController.SoundType.RewindPopup);
                break;
            }
        }

        // A vertical normalized position of 0 is the bottom of the ScrollRect, so the list slides
        // to the newest entry in 0.2 s.
        var targetPos = scrollRect.normalizedPosition;
        targetPos.y = 0;
        scrollRect.DOKill(false);
        scrollRect.DONormalizedPos(targetPos, 0.2f);
    }
}
