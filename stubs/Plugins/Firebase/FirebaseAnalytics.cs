// Stand-in for the Firebase Analytics SDK: events, user id and screens are printed while collection is enabled, nothing is sent.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";
        public const string EventJoinGroup = "join_group";
        public const string EventSelectContent = "select_content";
        public const string ParameterGroupId = "group_id";

        // A fresh process collects until told otherwise.
        internal static bool collectionEnabled = true;

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            // The setting lives only in memory for this process, unlike Firebase, which persists
            // it across app sessions.
            collectionEnabled = enabled;
            Debug.Log("[Firebase] analytics collection " + (enabled ? "enabled" : "disabled"));
        }

        public static void LogEvent(string name)
        {
            Print("event " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Print("event " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void SetUserId(string userId)
        {
            Print("user id " + userId);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Print("screen " + screenName + " (" + screenClass + ")");
        }

        private static void Print(string what)
        {
            if (collectionEnabled)
                Debug.Log("[Firebase] " + what);
        }
    }
}
