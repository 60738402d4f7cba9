// Stand-in for the OneSignal push notification SDK: start-up is printed, no push service is reached.
using UnityEngine;

public class OSNotificationOpenedResult
{
}

public class OneSignal
{
    public enum OSInFocusDisplayOption
    {
        None,
        InAppAlert,
        Notification
    }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public static OSInFocusDisplayOption inFocusDisplayType = OSInFocusDisplayOption.InAppAlert;

    public static UnityBuilder StartInit(string appId)
    {
        return new UnityBuilder(appId);
    }

    public class UnityBuilder
    {
        private readonly string appId;

        internal UnityBuilder(string appId)
        {
            this.appId = appId;
        }

        /// <summary>No notification is ever opened here, so the handler is never called.</summary>
        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            return this;
        }

        public void EndInit()
        {
            Debug.Log("[OneSignal] started with app id " + appId);
        }
    }
}
