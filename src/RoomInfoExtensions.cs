using System;
using com.unity.mgobe;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class RoomInfoExtensions
{
    /// <summary>
    /// The game version a room was made for: the "version" entry (any case) of the room's custom
    /// properties JSON. 0 when the room has no properties, no such entry, or they cannot be read.
    /// </summary>
    public static int GetRoomVersion(this RoomInfo info)
    {
        if (info == null || string.IsNullOrEmpty(info.CustomProperties))
        {
            return 0;
        }

        try
        {
            var token = JObject.Parse(info.CustomProperties).GetValue("version", StringComparison.OrdinalIgnoreCase);
            // Accepts 2 as well as "2"; anything else (a fraction, an object, null) counts as none.
            return token != null && (token.Type == JTokenType.Integer || token.Type == JTokenType.String) &&
                   int.TryParse(token.ToString(), out int version) ? version : 0;
        }
        catch (JsonException)
        {
            return 0;
        }
    }
}
