// Stand-in for the Tapsell ad SDK (TapsellDeveloper, DeveloperCtaInterface): there are no ads
// here, so every check answers "connected and available" and every show answers "shown" with the
// award that was asked for. Callbacks are called at once.
using System;

public class TapsellDeveloper
{
    private static TapsellDeveloper instance;

    public static TapsellDeveloper getInstance()
    {
        if (instance == null)
        {
            instance = new TapsellDeveloper();
        }
        return instance;
    }

    public void setKey(string key)
    {
    }
}

public class DeveloperCtaInterface
{
    private static DeveloperCtaInterface instance;

    public static DeveloperCtaInterface getInstance()
    {
        if (instance == null)
        {
            instance = new DeveloperCtaInterface();
        }
        return instance;
    }

    /// <summary>
    /// onResult(connected, available).
    /// </summary>
    public void checkCtaAvailability(int type, int minAward, bool isCached, Action<bool, bool> onResult)
    {
        onResult(true, true);
    }

    /// <summary>
    /// onDone(connected, available, award).
    /// </summary>
    public void showNewCta(int type, int minAward, Action<bool, bool, int> onDone)
    {
        onDone(true, true, minAward);
    }
}
