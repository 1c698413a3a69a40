// Stands in for Prime31's Etcetera for Android: local notifications get increasing ids and are logged; the review prompt is logged, nothing is shown.
using UnityEngine;

public static class EtceteraAndroid
{
    private static int _lastNotificationId;
    private static int _launchesSincePrompt;

    public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
    {
        _lastNotificationId++;
        Debug.Log(string.Format("Notification {0} scheduled in {1}s: {2} - {3} ({4})", _lastNotificationId, secondsFromNow, title, subtitle, extraData));
        return _lastNotificationId;
    }

    public static void cancelNotification(int notificationId)
    {
        Debug.Log("Notification " + notificationId + " cancelled");
    }

    public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
    {
        _launchesSincePrompt++;
        if (_launchesSincePrompt >= launchesUntilPrompt)
        {
            _launchesSincePrompt = 0;
            Debug.Log("Review prompt: " + title + " - " + message);
        }
    }
}
