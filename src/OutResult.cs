/// <summary>
/// Holds two flags a caller can set: automatic retry and quitting the game.
/// </summary>
public class OutResult
{
    public bool shouldAutomaticRetry;
    public bool shouldQuitGame;
}
