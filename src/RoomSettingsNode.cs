/*
 * Provides a left/right picker over a list of values. SetDataSourceAndIndex copies the options and
 * selects the given one, the arrow buttons step one place without wrapping, and every change
 * redraws the label and disables the arrow at either end. Ints are shown through an optional
 * format string. Other values use ToString, and a case-insensitive "default" is shown as a fixed
 * localized name.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoomSettingsNode : MonoBehaviour
{
    public TextMeshProUGUI text;
    public Button leftButton;
    public Button rightButton;
    public Image bg;

    public string formatIfDataIsInt;
    
    /// <summary>
    /// Kept out of serialization, so it is only set at run time through SetDataSourceAndIndex.
    /// </summary>
    [NonSerialized]
    public List<System.Object> dataSource;
    
    [NonSerialized]
    public int currentDataIndex;

    //数据
    public object GetCurrentData()
    {
        return dataSource[currentDataIndex];
    }

    /// <summary>
    /// A value not found in the list selects index 0. The options are copied into this node's own
    /// list, so later changes to the _data list do not affect the picker.
    /// </summary>
    public void SetDataSourceAndIndex(List<System.Object> _data, System.Object nowData)
    {
        int nowIndex = _data.IndexOf(nowData);
        if (nowIndex < 0 || nowIndex >= _data.Count)
        {
            nowIndex = 0;
        }
        currentDataIndex = nowIndex;
        dataSource ??= new List<object>();

        dataSource.Clear();
        dataSource.AddRange(_data);

        OnIndexChanged();
    }

    /// <summary>
    /// Must follow SetDataSourceAndIndex, or it throws. An unknown value falls back to the first
    /// option.
    /// </summary>
    public void SetIndex(System.Object nowData)
    {
        if (dataSource == null)
        {
            throw new InvalidOperationException("必须先设置DataSource，才能调用SetIndex方法");
        }
        
        
        int nowIndex = dataSource.IndexOf(nowData);
        if (nowIndex < 0 || nowIndex >= dataSource.Count)
        {
            nowIndex = 0;
        }
        currentDataIndex = nowIndex;
        
        OnIndexChanged();
    }
    
    /// <summary>
    /// At index 0 nothing happens, so the jump only plays on a real move. DOKill(true) first
    /// completes any running jump, so localPosition is back at rest when the new jump reads it.
    /// </summary>
    public void OnLeftClicked()
    {
        var nextIndex = currentDataIndex - 1;
        if (nextIndex < 0)
        {
            nextIndex = 0;
        }

        if (nextIndex != currentDataIndex)
        {
            text.transform.DOKill(true);
            text.transform.DOLocalJump(text.transform.localPosition, 50, 1, 0.25f);
            currentDataIndex = nextIndex;
            OnIndexChanged();
        }
    }

    /// <summary>
    /// Mirrors OnLeftClicked, stopping at the last index.
    /// </summary>
    public void OnRightClicked()
    {
        var nextIndex = currentDataIndex + 1;
        if (nextIndex >= dataSource.Count)
        {
            nextIndex = dataSource.Count - 1;
        }

        if (nextIndex != currentDataIndex)
        {
            text.transform.DOKill(true);
            text.transform.DOLocalJump(text.transform.localPosition, 50, 1, 0.25f);
            currentDataIndex = nextIndex;
            OnIndexChanged();
        }
    }

    private void OnIndexChanged()
    {
        if (currentDataIndex == -1)
        {
            text.text = "数据不正确";
            leftButton.interactable = false;
            rightButton.interactable = false;
        }
        else
        {
            leftButton.interactable = currentDataIndex > 0;
            rightButton.interactable = currentDataIndex < dataSource.Count - 1;
            var data = dataSource[currentDataIndex];
            if (data is int intData)
            {
                // Example: with the format "{0}s" and the value 60, the label reads 60s; with an
                // empty format it reads just 60.
                text.text = string.IsNullOrEmpty(formatIfDataIsInt) ? intData.ToString() : string.Format(formatIfDataIsInt, intData);
            }
            else
            {
                // Not int
                text.text = data.ToString();
                //替换特殊词库的名字
                if (text.text.Equals("Default", StringComparison.InvariantCultureIgnoreCase))
                {
                    text.text = "默认随机词库";
                }
            }
        }
    }
}
