/*
 * Runs the consent screen: the stored GDPR flag turns analytics collection on or off. Once a
 * choice is made, or was accepted earlier, scene 1 loads behind the splash panel.
 */
using Firebase.Analytics;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class scene_mgr : MonoBehaviour {

	public GameObject pnlSplash;

	public void OnBtn_Activate(){
		PlayerPrefs.SetInt ("GDPR", 1);
		FirebaseAnalytics.SetAnalyticsCollectionEnabled (true);
		LoadApp ();
	}

	public void OnBtn_DeActivate(){
		PlayerPrefs.DeleteKey("GDPR");
		FirebaseAnalytics.SetAnalyticsCollectionEnabled (false);
		LoadApp ();
	}

	void LoadApp ( ) {
		pnlSplash.SetActive (true);
		SceneManager.LoadScene (1);
	}

	IEnumerator Start () {
		if ( Application.isEditor ) {
            // In the editor the stored choice is cleared, so the prompt shows on every run.
            PlayerPrefs.DeleteKey("GDPR");
		}
		yield return new WaitForEndOfFrame ();
		if ( PlayerPrefs.GetInt("GDPR", 0) == 1 ) {
			LoadApp ();
		} else {
			pnlSplash.SetActive (false);
		}

	}

	void Update () {
	}

}
