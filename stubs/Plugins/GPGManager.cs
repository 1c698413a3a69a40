// Stands in for Prime31's GPGManager: the Google Play Games sign-in events.
using System;

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
    public static event Action<string> authenticationFailedEvent;
    /// <summary>
    /// Nothing in this stub raises this event.
    /// </summary>
    public static event Action userSignedOutEvent;

    internal static void authenticationSucceeded(string playerId)
    {
        if (authenticationSucceededEvent != null) authenticationSucceededEvent(playerId);
    }

    internal static void authenticationFailed(string error)
    {
        if (authenticationFailedEvent != null) authenticationFailedEvent(error);
    }
}
