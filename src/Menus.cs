/// <summary>
/// The screens GameManager moves between; currentMenu holds the one showing.
/// </summary>
public enum Menus
{
    Main,
    ChooseTable,
    Gamplay,
    Hint,
    Purchase,
    Leaderborad
}
