/*
 * Caches each room's players, online and departed, so a player's name and profile stay findable
 * after they leave, and persists the current room's cache in PlayerPrefs. Saving happens when
 * focus is lost and on destroy; loading happens at Start and when focus returns. Join events only
 * queue a room and player pair, which Update resolves against the current room's player list,
 * while leave events move the player from the online map into the left-users list. The static
 * entry points reach the instance set in Start and do nothing, or return false, when none exists.
 */
using com.unity.mgobe;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
public class RoomDataPersistentCache : MonoBehaviour
{
    private readonly Dictionary<string, RoomDataCache> roomData = new Dictionary<string, RoomDataCache>();
    private readonly object locker = new object();
    /// <summary>
    /// Joins waiting for Update, as room ID and player ID pairs; the list object itself serves as
    /// their lock.
    /// </summary>
    private List<(string roomID, string userID)> pendingJoins = new List<(string roomID, string userID)>();

    static RoomDataPersistentCache instance = null;

    /// <summary>
    /// Only one room is saved under this key; each Save overwrites the last.
    /// </summary>
    private const string key = "last_save";

    /// <summary>
    /// Saving on focus loss and reloading on return keeps the left-users list across a suspension
    /// of the app.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            Load();
        }
        else
        {
            Save();
        }
    }

    private void Start()
    {
        instance = this;
        NetworkManager.onJoinRoom += OnUserJoinRoom;
        NetworkManager.onLeaveRoom += OnUserLeftRoom;
        Load();
    }

    private void OnDestroy()
    {
        instance = null;
        NetworkManager.onJoinRoom -= OnUserJoinRoom;
        NetworkManager.onLeaveRoom -= OnUserLeftRoom;
        Save();
    }

    private void Load()
    {
        string value = PlayerPrefs.GetString(key, string.Empty);
        if (!string.IsNullOrEmpty(value))
        {
            try
            {
                // Only roomID and leftUsers survive; the onlineUsers dictionary is JsonIgnore, so it
                // comes back empty and the live room's online users are kept.
                RoomDataCache cache = JsonConvert.DeserializeObject<RoomDataCache>(value);

                lock (locker)
                {
                    if (roomData.TryGetValue(cache.roomID, out var live))
                    {
                        cache.onlineUsers = live.onlineUsers;
                    }

                    // The loaded cache replaces any in-memory entry for its room, so the saved
                    // leftUsers list wins over the live one.
                    roomData[cache.roomID] = cache;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    private void Save()
    {
        lock (locker)           //防止意外崩溃无法保存
        {
            // Nothing is written unless the current room has a cache; the earlier save then stays
            // in PlayerPrefs.
            if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null
                && roomData.TryGetValue(room.RoomInfo.Id, out var cache))
            {
                PlayerPrefs.SetString(key, cache.ToJson());
                PlayerPrefs.Save();
            }
        }
    }

    private void OnUserLeftRoom(LeaveRoomBst obj)
    {
        lock (locker)
        {
            if (roomData.TryGetValue(obj.RoomInfo.Id, out var cache))
            {
                //用户离开，则从缓存里面挪到过期用户组里面，如果已经存在，则替换为最新的
                cache.PushUserIntoLeftCache(obj.LeavePlayerId);
            }
        }
        // Dropping the queued join means a join and a leave within one frame never reach the
        // online users.
        lock (pendingJoins)      //清除该标记
        {
            pendingJoins.Remove((obj.RoomInfo.Id, obj.LeavePlayerId));
        }
    }

    private void OnUserJoinRoom(JoinRoomBst obj)
    {
        lock (pendingJoins)
        {
            pendingJoins.Add((obj.RoomInfo.Id, obj.JoinPlayerId));
        }
    }


    /// <summary>
    /// Looks in the room's online users first, then its left users; an unknown room or player gives
    /// false and a default value.
    /// </summary>
    private bool TryFindUser(string roomID, string playerID, out UserCache userCache)
    {
        lock (locker)
        {
            if (roomData.TryGetValue(roomID, out var cache) && cache.TryFindUserInsideCache(playerID, out userCache))
            {
                return true;
            }

            userCache = default;
            return false;
        }
    }

    private void InsertRoomIntoCache(RoomInfo roomInfo)
    {
        lock (locker)
        {
            if (!roomData.TryGetValue(roomInfo.Id, out var cache))
            {
                cache = new RoomDataCache(roomInfo.Id, 32);
                roomData.Add(roomInfo.Id, cache);
            }

            // The online set is rebuilt from the full player list while left users are kept.
            cache.ClearOnlineUsers();
            foreach (var playerInfo in roomInfo.PlayerList)
            {
                cache.AddUserIntoCache(playerInfo);
            }
        }
    }

    /// <summary>
    /// False whenever no instance is alive, as before Start or after destroy.
    /// </summary>
    public static bool TryFindUserFromCache(string roomID, string playerID, out UserCache userCache)
    {
        if (instance == null)
        {
            userCache = default;
            return false;
        }

        return instance.TryFindUser(roomID, playerID, out userCache );
    }

    public static void InsertCurrentRoomIntoCache(Room room)
    {
        if (instance == null)
        {
            return;
        }

        if (room?.RoomInfo == null)
        {
            return;
        }

        instance.InsertRoomIntoCache(room.RoomInfo);
    }

    private void Update()
    {
        lock (pendingJoins)
        {
            if (pendingJoins.Count > 0)
            {
                RoomInfo roomInfo = null;
                if (NetworkManager.TryGetCurrentRoom(out var room) && room != null && room.RoomInfo != null)
                {
                    roomInfo = room.RoomInfo;
                }

                if (roomInfo != null)
                {
                    foreach (var entry in pendingJoins)
                    {
                        // Joins for any other room are skipped and then lost at the Clear below,
                        // as are players no longer in the player list.
                        if (entry.roomID != roomInfo.Id)
                        {
                            continue;
                        }

                        // A room first seen through a join gets a new cache presized for 32 left
                        // users.
                        if (!roomData.ContainsKey(entry.roomID))
                        {
                            roomData.Add(entry.roomID, new RoomDataCache(entry.roomID, 32));
                        }

                        foreach (var playerInfo in roomInfo.PlayerList)
                        {
                            if (playerInfo.Id == entry.userID)
                            {
                                roomData[entry.roomID].AddUserIntoCache(playerInfo);
                                break;
                            }
                        }
                    }
                }
                pendingJoins.Clear();
            }
        }
    }

    [Serializable]
    public class RoomDataCache
    {
        public string roomID;

        [JsonIgnore]
        public Dictionary<string, UserCache> onlineUsers;  //不用json储存，节约储存空间并且保存越久，缓存内容会越不准确(直接重新生成)
        public List<UserCache> leftUsers;           //过期用户组，给用户新creat room后让他快速重新加入

        /// <summary>
        /// capacity only presizes leftUsers; it does not cap it.
        /// </summary>
        public RoomDataCache(string id, int capacity)
        {
            roomID = id;
            onlineUsers = new Dictionary<string, UserCache>(16);
            leftUsers = new List<UserCache>(capacity);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// An online match wins over a left one; a user in neither gives false.
        /// </summary>
        public bool TryFindUserInsideCache(string userID, out UserCache userData)
        {
            if (onlineUsers != null)
            {
                if (onlineUsers.TryGetValue(userID, out userData))
                {
                    return true;
                }
            }

            if (leftUsers != null)
            {
                foreach (var leftUser in leftUsers)
                {
                    if (leftUser.id == userID)
                    {
                        userData = leftUser;
                        return true;
                    }
                }
            }


            userData = default;
            return false;
        }

        public void AddUserIntoCache(PlayerInfo info)
        {
            if(info == null)
            {
                return;
            }

            if (onlineUsers == null)
            {
                onlineUsers = new Dictionary<string, UserCache>(16);
            }
            // A second join with the same ID overwrites the entry; CustomProfile is parsed as
            // UserProperties JSON, and a parse failure throws to the caller.
            onlineUsers[info.Id] = new UserCache {
                id = info.Id, name = info.Name, property = JsonConvert.DeserializeObject<UserProperties>(info.CustomProfile)
            };
        }

        public void ClearOnlineUsers()
        {
            // Throws if onlineUsers is null; a loaded cache has one, made by the constructor.
            onlineUsers.Clear();
        }

        public void PushUserIntoLeftCache(string userID)
        {
            if (userID == null)
            {
                return;
            }

            // A user absent from onlineUsers is ignored, so leftUsers changes only for users seen
            // online.
            if (onlineUsers != null && onlineUsers.TryGetValue(userID, out var userCache))
            {
                if (leftUsers == null)
                {
                    leftUsers = new List<UserCache>(32);
                }
                // Dropping any older entry first keeps one per user, with the newest at the end.
                leftUsers.RemoveAll(u => u.id == userID);
                // Once 32 are kept the oldest entry is evicted (the list's capacity is no guide: a
                // loaded list grows to 4, 8, 16...).
                if(leftUsers.Count >= 32)
                {
                    leftUsers.RemoveAt(0);
                }
                leftUsers.Add(userCache);
                onlineUsers.Remove(userID);
            }
        }
    }


    /// <summary>
    /// Copied by value into onlineUsers and leftUsers, so moving a user between them carries the
    /// name and profile along.
    /// </summary>
    [Serializable]
    public struct UserCache
    {
        public string id;
        public string name;
        public UserProperties property;
    }
}
