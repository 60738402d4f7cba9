/*
 * Shows the default camera on this object's renderer and, while scanning, tries every second to
 * read a QR code from the current frame. A decoded code goes to UI_Mgr as the gallery code and
 * opens the gallery, which also stops the camera. While scanning, the object's scale also switches
 * between normal and mirrored every five seconds.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Antares.QRCode;

public class WebcamGrab : MonoBehaviour {

    public static WebcamGrab instance;

    Texture2D qrCodeImage;
    WebCamTexture webcamTexture;
    WebCamDevice[] devices;

    Quaternion baseRotation;
    Vector3 baseScale;
    /// <summary>
    /// Negates x and z, which mirrors the image and flips the facing; Update tells the two states
    /// apart by the sign of z.
    /// </summary>
    Vector3 baseScaleFlipped;

    private bool scan = false;
    public string _decodedString;
    private float timeToScan = 1f;
    private float timeToFlip = 5f;

    void Awake()
    {
        instance = this;

        webcamTexture = new WebCamTexture();
        Renderer renderer = GetComponent<Renderer>();
        renderer.material.mainTexture = webcamTexture;

        baseRotation = transform.localRotation;
        baseScale = transform.localScale;
        baseScaleFlipped = new Vector3(-transform.localScale.x, transform.localScale.y, -transform.localScale.z);
    }


    public void StartCamera()
    {
        _decodedString = string.Empty;
        if (webcamTexture == null)
            webcamTexture = new WebCamTexture();

        webcamTexture.Play();
        if (!webcamTexture.isPlaying)
        {
            webcamTexture.Play();
        }

        scan = true;
    }

    /// <summary>
    /// Also ends scanning, so no stale frame is decoded after the camera stops.
    /// </summary>
    public void StopCamera()
    {
        scan = false;
        if(webcamTexture.isPlaying)
            webcamTexture.Stop();
    }

    void CatchQrCode()
    {
        // A new texture sized to the current camera frame is made on every attempt and destroyed
        // after it.
        Texture2D snap = new Texture2D(webcamTexture.width, webcamTexture.height);
        snap.SetPixels(webcamTexture.GetPixels());
        snap.Apply();

        try
        {
            _decodedString =  QRCodeProcessor.Decode(snap).Text;
            Debug.Log(_decodedString);
            // Keeps only the text after the last colon, so "gallery:AB12" gives "AB12". Text
            // without a colon stays whole. Text ending in a colon leaves an empty string, so
            // scanning goes on.
            _decodedString = _decodedString.Split(':')[_decodedString.Split(':').Length - 1];
            if (!string.IsNullOrEmpty(_decodedString))
            {
                Debug.Log(_decodedString);
                UI_Mgr.instance._galleryCode = _decodedString;
                UI_Mgr.instance.GoToGallery();
                StopCamera();
                scan = false;
            }
        }
        catch (Exception)
        {
            // Any exception during decoding lands here, including one from reading Text if no
            // result object comes back. The next attempt comes a second later.
            Debug.Log("Nessun riconoscimento");
        }
        Destroy(snap);
    }

    // Update is called once per frame
    void Update () {
        if (webcamTexture == null)
            return;


        // Applied every frame, even when not scanning, so the object follows the camera's reported
        // rotation.
        transform.localRotation = baseRotation * Quaternion.AngleAxis(webcamTexture.videoRotationAngle, Vector3.up);

        if (scan)
        {
            // Each countdown restarts only when it reaches zero, and keeps its current count while
            // scanning is off.
            if (timeToScan > 0)
            {
                timeToScan -= Time.deltaTime;
                if (timeToScan <= 0)
                {
                    timeToScan = 1;
                    CatchQrCode();
                }
            }

            if (timeToFlip > 0)
            {
                timeToFlip -= Time.deltaTime;
                if (timeToFlip <= 0)
                {
                    timeToFlip = 5;
                    if(transform.localScale.z > 0)
                        transform.localScale = baseScaleFlipped;
                    else
                        transform.localScale = baseScale;
                }
            }
        }
    }
}
