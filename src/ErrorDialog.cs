using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The modal question dialog: a message with up to two buttons. Questions asked while one is open
/// wait in line and are shown one after another, so every asker gets its answer. It is also the
/// error handler the network calls take.
/// </summary>
public class ErrorDialog : MonoBehaviour, IErrorHandler
{
    public TextMeshProUGUI messageText;
    public Button yesButton;
    public TextMeshProUGUI yesText;
    public Button noButton;
    public TextMeshProUGUI noText;
    public DialogMasks mask;

    private class Question
    {
        public string text, yesText, noText, url;
        public Action<bool> onAnswer;
    }

    private readonly Queue<Question> waiting = new Queue<Question>();
    private Question current;
    private bool maskHeld;

    /// <summary>The message on screen, null when the dialog is closed.</summary>
    public string CurrentText => current?.text;

    /// <summary>
    /// Asks a question. A null button text hides that button; with a url, yes also opens it.
    /// onAnswer gets true for yes, false for no.
    /// </summary>
    public void Show(string text, string yesText, string noText, Action<bool> onAnswer, string url = null)
    {
        waiting.Enqueue(new Question { text = text, yesText = yesText, noText = noText, url = url, onAnswer = onAnswer });
        if (current == null)
        {
            ShowNext();
        }
    }

    public void OnYesClicked()
    {
        Answer(true);
    }

    /// <summary>The no button; also called by code to close the open question.</summary>
    public void OnNoClicked()
    {
        Answer(false);
    }

    public bool IsValid()
    {
        return this != null && messageText != null;
    }

    public IEnumerator DisplayErrorToUser(int errCode, string message, ErrorConsequence consequence, OutResult outResult = null)
    {
        bool retry = (consequence & ErrorConsequence.CanRetryAutomatically) != 0;
        bool quit = (consequence & ErrorConsequence.QuitGame) != 0;
        // Yes is the strongest choice allowed: retry, else quit, else only acknowledge (a manual
        // retry is the player's own next try). No then quits, or cancels.
        string yes = retry ? "重试" : quit ? "退出游戏" : "确定";
        string no = retry && quit ? "退出游戏" : retry || quit ? "取消" : null;

        bool answered = false, choice = false;
        Show($"[{errCode}]<br>{message}", yes, no, isYes =>
        {
            answered = true;
            choice = isYes;
        });
        while (!answered && this != null)
        {
            yield return null;
        }

        if (outResult != null)
        {
            outResult.shouldAutomaticRetry = answered && retry && choice;
            outResult.shouldQuitGame = answered && quit && (retry ? !choice : choice);
        }
    }

    private void Answer(bool yes)
    {
        var question = current;
        if (question == null)
        {
            return;
        }

        if (yes && !string.IsNullOrEmpty(question.url))
        {
            Application.OpenURL(question.url);
        }

        // The next question (or the close) comes first, so an answer that asks again is queued
        // behind the ones already waiting.
        ShowNext();
        question.onAnswer?.Invoke(yes);
    }

    private void ShowNext()
    {
        if (waiting.Count == 0)
        {
            current = null;
            if (maskHeld && mask != null)
            {
                mask.ReleaseMask(transform);
            }

            maskHeld = false;
            gameObject.SetActive(false);
            return;
        }

        current = waiting.Dequeue();
        messageText.text = current.text;
        SetButton(yesButton, yesText, current.yesText);
        SetButton(noButton, noText, current.noText);
        gameObject.SetActive(true);
        if (!maskHeld && mask != null)
        {
            maskHeld = true;
            mask.RequireMask(transform);
        }

        Debug.Log("[ErrorDialog] " + current.text);
    }

    private static void SetButton(Button button, TextMeshProUGUI label, string text)
    {
        if (button == null)
        {
            return;
        }

        button.gameObject.SetActive(text != null);
        if (label != null && text != null)
        {
            label.text = text;
        }
    }
}
