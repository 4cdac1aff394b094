using System;

/// <summary>
/// A player's public profile, stored as JSON in the MGOBE player's CustomProfile when the player
/// creates or joins a room, and read back by everyone in the room.
/// </summary>
[Serializable]
public struct UserProperties
{
    /// <summary>The platform (HYKB) account id, used for reports.</summary>
    public string hykbID;

    /// <summary>Seed of the player's avatar; see <see cref="RandomSample.GenerateCharacter"/>.</summary>
    public int userIconSeed;
}
