/// <summary>
/// Ad type passed to the ad SDK as its int value. VIDEO_PLAY is 3, the type that
/// GameManager.ShowAdd shows after a VIDEO_PLAY check.
/// </summary>
public enum AddType
{
    VIDEO_PLAY = 3
}
