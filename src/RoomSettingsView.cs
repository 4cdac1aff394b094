using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The room rules dialog, used to create a room and, in a room, to show or change its rules. It is
/// opened by its caller (UIViewTransitionManager.OpenRoomSettings) and closes itself on an answer.
/// </summary>
public class RoomSettingsView : MonoBehaviour
{
    public UIViewTransitionManager transitionManager;
    public TextMeshProUGUI titleText;
    public TextMeshProUGUI confirmText;

    public RoomSettingsNode paintTimeNode;
    public RoomSettingsNode dictionaryNode;
    public RoomSettingsNode roundNode;
    public RoomSettingsNode loopNode;
    public RoomSettingsNode publicNode;

    [Header("Choices")]
    public int[] paintTimes = { 30, 45, 60, 90, 120, 180 };
    public int[] maxRounds = { 4, 6, 8, 10, 12, 14, 16 };
    public int[] loops = { 1, 2, 3 };

    // The room's key of the built-in dictionary, and the name the dictionary list gives it.
    private const string DefaultDictKey = "default";
    private const string DefaultDictName = "默认随机词库";
    private const string PublicText = "公开房间";
    private const string PrivateText = "私密房间";

    private Action<bool, bool, DrawGameRoomCustomProperties> onResult;
    private bool editable;
    private bool prevIsPublic;
    private DrawGameRoomCustomProperties prevProps;

    /// <summary>
    /// Fills the nodes with <paramref name="props"/> and waits for the player's answer, given once
    /// to <paramref name="result"/> as (confirmed, isPublic, properties). Values the lists lack
    /// are added to them, so any room's rules come back unchanged.
    /// </summary>
    public void SyncSettings(bool inRoom, bool editable, bool isPublic, DrawGameRoomCustomProperties props,
        Action<bool, bool, DrawGameRoomCustomProperties> result)
    {
        // A caller still waiting is answered first, as cancelled.
        onResult?.Invoke(false, prevIsPublic, prevProps);
        onResult = result;
        this.editable = editable;
        prevIsPublic = isPublic;
        prevProps = props;

        titleText.text = inRoom ? "房间设置" : "创建房间";
        confirmText.text = !inRoom ? "创建" : editable ? "保存" : "关闭";

        paintTimeNode.SetDataSourceAndIndex(IntChoices(paintTimes, props.paintTime), props.paintTime);
        roundNode.SetDataSourceAndIndex(IntChoices(maxRounds, props.maxRound), props.maxRound);
        loopNode.SetDataSourceAndIndex(IntChoices(loops, props.loop), props.loop);
        dictionaryNode.SetDataSourceAndIndex(DictionaryChoices(props.dictName), DictKey(props.dictName));
        publicNode.SetDataSourceAndIndex(new List<object> { PublicText, PrivateText }, isPublic ? PublicText : PrivateText);

        if (!editable)
        {
            foreach (var node in new[] { paintTimeNode, dictionaryNode, roundNode, loopNode, publicNode })
            {
                node.leftButton.interactable = false;
                node.rightButton.interactable = false;
            }
        }
    }

    public void OnConfirmClicked()
    {
        if (onResult == null)
        {
            return;
        }

        SoundController.PlaySound(SoundController.SoundType.ButtonConfirm);
        if (!editable)
        {
            Answer(true, prevIsPublic, prevProps);
            return;
        }

        Answer(true, publicNode.currentDataIndex == 0, new DrawGameRoomCustomProperties
        {
            paintTime = (int)paintTimeNode.GetCurrentData(),
            dictName = (string)dictionaryNode.GetCurrentData(),
            maxRound = (int)roundNode.GetCurrentData(),
            loop = (int)loopNode.GetCurrentData(),
        });
    }

    public void OnCancelClicked()
    {
        if (onResult == null)
        {
            return;
        }

        SoundController.PlaySound(SoundController.SoundType.ButtonBack);
        Answer(false, prevIsPublic, prevProps);
    }

    private void Answer(bool confirmed, bool isPublic, DrawGameRoomCustomProperties props)
    {
        var callback = onResult;
        onResult = null;
        transitionManager.CloseRoomSettings();
        callback(confirmed, isPublic, props);
    }

    private static List<object> IntChoices(int[] choices, int current)
    {
        var list = new List<int>(choices);
        if (!list.Contains(current))
        {
            list.Add(current);
            list.Sort();
        }

        return list.ConvertAll(x => (object)x);
    }

    /// <summary>
    /// The room stores "default" for the built-in dictionary, which the dictionary list names
    /// 默认随机词库 (and the node shows "default" under that name again).
    /// </summary>
    private static string DictKey(string name)
    {
        return string.IsNullOrEmpty(name) || name == DefaultDictName ||
               name.Equals(DefaultDictKey, StringComparison.OrdinalIgnoreCase) ? DefaultDictKey : name;
    }

    private static List<object> DictionaryChoices(string current)
    {
        var list = new List<object> { DefaultDictKey };
        foreach (var name in (IEnumerable<string>)UserInfo.dictionarySelection ?? Array.Empty<string>())
        {
            var key = DictKey(name);
            if (!list.Contains(key))
            {
                list.Add(key);
            }
        }

        if (!list.Contains(DictKey(current)))
        {
            list.Add(DictKey(current));
        }

        return list;
    }
}
