/// <summary>
/// Holds a user id in a single public integer field.
/// </summary>
public class SignUpClass
{
    public int userId;
}
