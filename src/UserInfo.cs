/*
 * Keeps the local user's display name, description, word-list selection and profile properties in
 * static fields, shared by all code that uses this class. Awake fills the name and list defaults,
 * and GetProperty can roll a new icon seed into the stored properties. The lookup methods resolve
 * another player's name, icon seed or external ID in a fixed order: first NetworkManager's live
 * player info, then the persistent room cache for the current room ID. If neither has the player,
 * they fall back to a fixed placeholder name or the raw ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.m3839.sdk.bean;
using Newtonsoft.Json;
using com.unity.mgobe;

public class UserInfo : MonoBehaviour
{
    public static string userCustomName;
    public static string userCustomDesc;
    public static List<string> dictionarySelection;

    static UserProperties userProperty;

    public static void SetHYKBInfo(HykbUser user)
    {
        // A null user is ignored, and the name and ID set earlier stay as they are.
        if (user != null)
        {
            userCustomName = user.getNick();
            userProperty.hykbID = user.getUserId();
        }
    }

    /// <summary>
    /// A null ID skips both lookups and returns the placeholder. The room cache is searched only
    /// when a current room with RoomInfo exists.
    /// </summary>
    public static string GetPlayerName(string playerID)
    {
        if (playerID != null)
        {
            if (NetworkManager.TryFindPlayerInfo(playerID, out var info))
            {
                return GetPlayerName(info);
            }
            else if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null && RoomDataPersistentCache.TryFindUserFromCache(room.RoomInfo.Id, playerID, out var user))
            {
                return user.name;
            }
        }
        return "未知玩家(已退房)";
    }




    public static (string name, int seed) GetPlayerNameAndIconSeed(string playerID)
    {
        if (playerID != null)
        {
            if (NetworkManager.TryFindPlayerInfo(playerID, out var info))
            {
                string name = GetPlayerName(info);
                try
                {
                    // The seed is parsed from the player's CustomProfile JSON. A parse failure is
                    // logged, and the name is still returned with seed -1.
                    int seed = JsonConvert.DeserializeObject<UserProperties>(info.CustomProfile).userIconSeed;
                    return (name, seed);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    return (name, -1);
                }
            }
            else if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null && RoomDataPersistentCache.TryFindUserFromCache(room.RoomInfo.Id, playerID, out var user))
            {
                return (user.name, user.property.userIconSeed);
            }
        }
        return ("未知玩家(已退房)", -1);
    }

    public static string GetHYKBID(string playerID)
    {
        // In the Editor, the player ID is returned unchanged and no profile is parsed.
        if(Application.isEditor)
        {
            return playerID;
        }
        if (playerID != null)
        {
            if (NetworkManager.TryFindPlayerInfo(playerID, out var info))
            {
                // This parse is not wrapped in try/catch, so a malformed profile throws to the
                // caller.
                return JsonConvert.DeserializeObject<UserProperties>(info.CustomProfile).hykbID;
            }
            else if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null && RoomDataPersistentCache.TryFindUserFromCache(room.RoomInfo.Id, playerID, out var user))
            {
                return user.property.hykbID;
            }
        }
        return playerID;
    }

    public static string GetPlayerName(PlayerInfo info)
    {
        if(info!=null)
        {
            return info.Name;
        }

        return "未知玩家(已退房)";
    }

    private void Awake()
    {
        dictionarySelection = new List<string>() { "默认随机词库" };
        // Random.Range excludes the upper bound, and the "00000" format pads to five digits.
        // Examples: 42 becomes "00042" and -7 becomes "-00007".
        userCustomName = UnityEngine.Random.Range(-65535, 65535).ToString("00000");
        userCustomDesc = "";
    }

    public static UserProperties GetProperty(bool randomNew = true)
    {
        // The new seed is written into the stored properties, so a later call with randomNew false
        // returns that same seed.
        if (randomNew) userProperty.userIconSeed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        return userProperty;
    }
}
