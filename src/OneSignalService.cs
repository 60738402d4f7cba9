/*
 * Starts OneSignal push notifications only when the PlayerPrefs key "GDPR" equals 1, and then
 * shows notifications as system notifications even while the app is in focus.
 */
using UnityEngine;

public class OneSignalService : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (PlayerPrefs.GetInt("GDPR",0) == 1) {
            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
                .HandleNotificationOpened(HandleNotificationOpened)
                .EndInit();

            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
        }
	}

  static void HandleNotificationOpened(OSNotificationOpenedResult result)
  {
  }
}
