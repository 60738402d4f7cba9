/*
 * Downloads a video file to the app's persistent data folder when the scene starts, and logs
 * progress and the result through the web client's events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Xml.Serialization;
using UnityEngine;

public class main : MonoBehaviour {

	private bool isDownloading;

	private float progressDownload;
	private float progressPercent;

	public string uri = "https://media.example/videos/sample_1497367879.mp4";

	void Start ()
	{
		StartCoroutine (DownloadContentNet());
	}

	public IEnumerator DownloadContentNet ()
	{
		UnityEngine.Debug.Log ("<color=orange>DOWNLOAD CONTENT</color>");
		isDownloading = true;
		var client = new WebClient ();
		client.DownloadFileCompleted += Completed;
		client.DownloadProgressChanged += ProgressChanged;
		client.DownloadFileAsync(new System.Uri (uri), Application.persistentDataPath + "/video.mp4");
		// The coroutine ends here; the transfer runs on in the background and reports back only
		// through the two handlers.
		yield return null;
	}

	void ProgressChanged (object sender, DownloadProgressChangedEventArgs e)
	{
		progressPercent = e.ProgressPercentage;
		// Gives a fraction from 0 to 1, so 5 of 20 MB yields 0.25; without a positive total size
		// it stays 0.
		progressDownload = e.TotalBytesToReceive > 0 ? (float)e.BytesReceived / e.TotalBytesToReceive : 0;
		Debug.Log ("ProgressChanged " + progressPercent + " ** " + progressDownload);
	}

	void Completed (object sender, AsyncCompletedEventArgs e)
	{
		// The client is disposed whether or not the download succeeded.
		isDownloading = false;
		((WebClient)sender).Dispose();
		if (e.Cancelled || e.Error != null)
		{
			Debug.LogError ("<color=red>DOWNLOAD FALLITO</color> " + e.Error);
			return;
		}
		Debug.Log ("<color=orange>FILE CREATO CON SUCCESSO</color>");
	}

	void Update () {
	}
}
