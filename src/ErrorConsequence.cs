using System;

/// <summary>
/// What the player may do about an error; the caller combines the choices it can act on.
/// </summary>
[Flags]
public enum ErrorConsequence
{
    None = 0,
    /// <summary>The caller sends the request again at once if the player asks (OutResult.shouldAutomaticRetry).</summary>
    CanRetryAutomatically = 1,
    /// <summary>The caller gives up; the player may try the action again by hand.</summary>
    CanRetryManually = 2,
    /// <summary>The player may choose to quit the game (OutResult.shouldQuitGame).</summary>
    QuitGame = 4,
}
