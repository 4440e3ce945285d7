/// <summary>
/// Ad type passed to the ad SDK as its int value.
/// </summary>
public enum AddType
{
    VIDEO_PLAY = 3
}
