/*
 * Tests whether the device can play a 4K video. Two seconds after start it opens a clip from
 * StreamingAssets, and the player's finished or error event decides the outcome. The single
 * instance is reachable through the static field, and other code can poll isDone and then read
 * isCompatible.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using RenderHeads.Media.AVProVideo;

public class Video4K_Mgr : MonoBehaviour {

	public static Video4K_Mgr instance;
	public bool isDone;
	public bool isCompatible;

	public MediaPlayer _mediaPlayer;
	void Awake () {
		// A second copy destroys its own object, leaving the first one as the instance.
		if ( instance != null ) {
			Destroy (this.gameObject);
		} else {
			instance = this;
		}
		isDone = false;
		isCompatible = false;
	}

	// Use this for initialization
	void Start () {
		_mediaPlayer.Events.AddListener (OnVideoEvent);
		Invoke ("CheckVideo4KCompatibility", 2.0f);
	}

	void CheckVideo4KCompatibility ( ) {
		_mediaPlayer.OpenVideoFromFile (MediaPlayer.FileLocation.RelativeToStreamingAssetsFolder, "Video4k.mp4", true);
		Debug.Log ("<color=green>[4K] VERIFICO COMPATIBILITA'</color>");
	}

	// Update is called once per frame
	void Update () {
	}

	public void OnVideoEvent ( MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode errorCode ) {
		// Other event types are ignored, so isDone stays false until playback either finishes or
		// fails.
		switch ( et ) {
			case MediaPlayerEvent.EventType.FinishedPlaying:
				isCompatible = true;
				isDone = true;
				Debug.Log ("<color=green>[4K] VERIFICATO OK</color>");
				StartCoroutine ( SendDeviceInfo ( ) );
				break;
			case MediaPlayerEvent.EventType.Error:
				isCompatible = false;
				isDone = true;
				Debug.Log ("<color=orange>[4K] NON COMPATIBILE</color>");
				StartCoroutine ( SendDeviceInfo ( ) );
				break;

		}

	}

	IEnumerator SendDeviceInfo ( ) {
		Debug.Log ("<color=blue>Il device " + SystemInfo.deviceModel + (isCompatible ? " " : " NON ") + "è COMPATIBILE</color>");
		yield return null;
	}

}
