using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The room chat: system lines, the other players' lines with their names, and the player's own
/// lines sent from the input field. Only the latest maxLines lines are kept.
/// </summary>
public class ChatView : FadeableView
{
    /// <summary>Inactive row cloned for every line.</summary>
    public TextMeshProUGUI lineTemplate;
    /// <summary>Parent of the rows, the oldest first.</summary>
    public Transform content;
    public TMP_InputField input;
    public int maxLines = 50;
    /// <summary>Longer messages are cut before they are sent.</summary>
    public int maxMessageLength = 64;

    private readonly List<TextMeshProUGUI> lines = new List<TextMeshProUGUI>();

    public IReadOnlyList<TextMeshProUGUI> Lines => lines;

    public void AddSystemMessage(string message)
    {
        AddLine($"<color=#FFB23F>[系统] {message}</color>");
    }

    public void OnNewMessageArrival(string playerId, string text)
    {
        AddLine($"<color=#7FC8FF>{UserInfo.GetPlayerName(playerId)}</color>: {text}");
    }

    public void ClearChats()
    {
        foreach (var line in lines)
        {
            if (line != null)
            {
                Destroy(line.gameObject);
            }
        }

        lines.Clear();
    }

    /// <summary>The send button (and the input's submit).</summary>
    public void OnSendClicked()
    {
        string message = input.text?.Trim();
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        if (!NetworkManager.TryGetCurrentRoom(out _))
        {
            SimpleAlertView.Show(2f, "不在房间中，无法发送");
            return;
        }

        if (message.Length > maxMessageLength)
        {
            message = message.Substring(0, maxMessageLength);
        }

        // Chat goes to the others only, so the player's own line is added here.
        NetworkManager.SendChat(message);
        string myName = NetworkManager.TryGetMyPlayerInfo(out var me) ? UserInfo.GetPlayerName(me) : UserInfo.userCustomName;
        AddLine($"<color=#8CE07A>{myName}</color>: {message}");
        input.text = string.Empty;
    }

    private void AddLine(string text)
    {
        TextMeshProUGUI line;
        if (lines.Count >= maxLines)
        {
            // The oldest row is reused as the newest.
            line = lines[0];
            lines.RemoveAt(0);
            line.transform.SetAsLastSibling();
        }
        else
        {
            line = Instantiate(lineTemplate.gameObject, content).GetComponent<TextMeshProUGUI>();
        }

        line.gameObject.SetActive(true);
        line.text = text;
        lines.Add(line);
    }
}
