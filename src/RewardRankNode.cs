/*
 * Shows one ranking entry: a generated head, a player name and a cup count. A null PlayerInfo
 * gives an empty head and a placeholder name. Otherwise the head is seeded from userIconSeed in
 * the player's JSON custom profile.
 */
using com.unity.mgobe;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;

public class RewardRankNode : MonoBehaviour
{
    public RandomSample head;
    public TextMeshProUGUI cupText;
    public TextMeshProUGUI nameText;

    public void SyncPlayerInfo(PlayerInfo info, int cupCount)
    {
        if (info == null)
        {
            head.Empty();
            cupText.text = $"x{cupCount}";
            nameText.text = "未知玩家";
        }
        else
        {
            // CustomProfile is JSON that is expected to hold a UserProperties object.
            var props = JsonConvert.DeserializeObject<UserProperties>(info.CustomProfile);
            head.GenerateCharacter(props.userIconSeed);
            nameText.text = UserInfo.GetPlayerName(info);
            cupText.text = $"x{cupCount}";
        }
    }
}
