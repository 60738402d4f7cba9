/*
 * Sends Firebase Analytics events for login, area selection, video playback and downloads, through
 * a static instance set in Awake. Every method first reads the PlayerPrefs key "GDPR", which
 * defaults to 0, and does nothing unless it holds 1. Consent must therefore be stored before Start
 * runs, or the login event is skipped for that run. Each call logs a colored console message, a
 * join-group event with a fixed description, and a screen name. The two video-source methods then
 * hand off to OnSelectedVideo.
 */
using UnityEngine;
using Firebase.Analytics;

public class FireBase_Analytics : MonoBehaviour {

    public static FireBase_Analytics instance;

    private string projectname = "YOUR_FIREBASE_PROJECT_ID";
    private string SHA1 = "YOUR_SIGNING_CERTIFICATE_SHA1";

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
        
        if(PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            Debug.Log("<color=orange>FIREBASE: Inviato il Login</color>");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLogin);
            // The user id sent with later events is the device's unique identifier from
            // SystemInfo.
            FirebaseAnalytics.SetUserId(SystemInfo.deviceUniqueIdentifier);
            FirebaseAnalytics.SetCurrentScreen("Login", "Login");
        }
    }

    public void OnSelectedAPT(string _APT)
    {
        if (PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            Debug.Log("<color=orange>FIREBASE: Entrato nell'APT: " + _APT + "</color>");
            // The group id parameter carries a fixed description, not _APT; the selected name
            // reaches Firebase only as the screen class.
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventJoinGroup, FirebaseAnalytics.ParameterGroupId, "Selezionata una APT");
            FirebaseAnalytics.SetCurrentScreen("APT", _APT);
        }
    }

    public void OnSelectedVideoStreaming(string _video)
    {
        if (PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            Debug.Log("<color=orange>FIREBASE: Avviato il video streaming: " + _video + "</color>");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventJoinGroup, FirebaseAnalytics.ParameterGroupId, "Selezionato un video streaming");
            FirebaseAnalytics.SetCurrentScreen("VIDEO_STREAMING", _video);
            // Custom event name, with EventSelectContent used as the parameter name and the video
            // name as its value.
            FirebaseAnalytics.LogEvent("Multimedia_content_streaming", FirebaseAnalytics.EventSelectContent, _video);
            // OnSelectedVideo repeats the same consent check and logs its own events, so one
            // streaming selection sends two join-group events and two content events, and the
            // screen ends as VIDEO.
            OnSelectedVideo(_video);
        }
    }

    public void OnSelectedVideoLocal(string _video)
    {
        if (PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            Debug.Log("<color=orange>FIREBASE: Avviato il video locale: " + _video + "</color>");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventJoinGroup, FirebaseAnalytics.ParameterGroupId, "Selezionato un video local");
            FirebaseAnalytics.SetCurrentScreen("VIDEO_LOCAL", _video);
            FirebaseAnalytics.LogEvent("Multimedia_content_local", FirebaseAnalytics.EventSelectContent, _video);
            OnSelectedVideo(_video);
        }
    }

    public void OnSelectedVideo(string _video)
    {
        if (PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            Debug.Log("<color=orange>FIREBASE: Avviato il video: " + _video + "</color>");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventJoinGroup, FirebaseAnalytics.ParameterGroupId, "Selezionato un video");
            FirebaseAnalytics.SetCurrentScreen("VIDEO", _video);
            FirebaseAnalytics.LogEvent("Multimedia_content", FirebaseAnalytics.EventSelectContent, _video);
        }
    }

    public void OnDownloadVideo(string _video)
    {
        if (PlayerPrefs.GetInt("GDPR", 0) == 1)
        {
            Debug.Log("<color=orange>FIREBASE: Avviato un download: " + _video + "</color>");
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventJoinGroup, FirebaseAnalytics.ParameterGroupId, "Download di un video");
            FirebaseAnalytics.SetCurrentScreen("DOWNLOAD VIDEO", _video);
        }
    }
}
