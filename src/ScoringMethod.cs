/// <summary>
/// How a game is scored: Standard starts at 0 and adds a time bonus on winning, Vegas starts each
/// game at -52, and cumulative Vegas carries the score over from game to game.
/// </summary>
public enum ScoringMethod
{
    STANDARD,
    VEGAS,
    VEGAS_CUMULATIVE,
}
