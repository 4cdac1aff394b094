/// <summary>
/// Values shared by the game's network code.
/// </summary>
public static class Constants
{
    /// <summary>
    /// DateTime ticks of 1970-01-01 00:00:00 UTC: server times in ms since 1970 become DateTimes as
    /// ms * TimeSpan.TicksPerMillisecond + TickFrom1970.
    /// </summary>
    public const long TickFrom1970 = 621355968000000000L;

    /// <summary>MGOBE room type of the rooms that are listed and matched.</summary>
    public const string PublicGameMode = "DrawGamePublic";

    /// <summary>MGOBE room type of the rooms joined only by their code.</summary>
    public const string PrivateGameMode = "DrawGamePrivate";
}
