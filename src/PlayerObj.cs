/// <summary>
/// JSON shape of one leaderboard row.
/// </summary>
public class PlayerObj
{
    public int rank;
    public string name;
    public int score;
}
