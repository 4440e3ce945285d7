/// <summary>
/// Index of a leaderboard tab in LeaderBoard's board array.
/// </summary>
public enum BoardType
{
    Main = 0,
    Month = 1,
    Weakly = 2
}
