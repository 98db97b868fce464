// Stand-in for the push-notification plug-in: Init keeps the handler, and Deliver (the host's
// `push TEXT` command) hands it a notification as if one arrived while the game runs.
using System.Collections.Generic;

public static class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    static NotificationReceived handler;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived notificationDelegate) =>
        handler = notificationDelegate;

    // False when nobody called Init yet.
    public static bool Deliver(string message)
    {
        if (handler == null) return false;
        handler(message, new Dictionary<string, object>(), true);
        return true;
    }
}
