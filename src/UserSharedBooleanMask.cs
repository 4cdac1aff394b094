using System;

/// <summary>
/// Flags every player shares with the room through the MGOBE CustomPlayerStatus. The value is the
/// bit index, so the order is part of what the clients agree on: only add new flags at the end.
/// </summary>
public enum UserSharedBooleanType
{
    IsReady = 0,
    RoundConfirm = 1,
    Voted = 2,
    IsVoteUp = 3,
    BackToRoom = 4,
}

/// <summary>
/// The player's shared flags packed into the bits of a ulong (the MGOBE CustomPlayerStatus).
/// A default mask has every flag off.
/// </summary>
[Serializable]
public struct UserSharedBooleanMask
{
    public ulong bits;

    public bool this[UserSharedBooleanType type]
    {
        get => (bits & Bit(type)) != 0;
        set => bits = value ? bits | Bit(type) : bits & ~Bit(type);
    }

    private static ulong Bit(UserSharedBooleanType type) => 1UL << (int)type;

    public static explicit operator ulong(UserSharedBooleanMask mask) => mask.bits;

    public static explicit operator UserSharedBooleanMask(ulong bits) => new UserSharedBooleanMask { bits = bits };
}
