/*
 * Shows the default camera on a RawImage and, while scanning, tries every three seconds to read a
 * QR code from the frame. A found code is sent to UI_Mgr as the gallery code. Update also turns
 * and mirrors the RawImage so the picture matches the camera's reported rotation and vertical
 * mirroring.
 */
using Antares.QRCode;
using System;
using UnityEngine;
using UnityEngine.UI;

public class WebcamTextureFix : MonoBehaviour {

    public static WebcamTextureFix instance;

    Texture2D qrCodeImage;
    WebCamTexture wct;
    public RawImage rawimage;
    Texture2D snap;

    private bool scan = false;
    public string _decodedString;
    private float timeToScan = 3f;

    private void Awake()
    {
        instance = this;

        wct = new WebCamTexture();
        rawimage.texture = wct;
        rawimage.material.mainTexture = wct;
    }

    public void StartCamera()
    {
        _decodedString = string.Empty;
        if (wct == null)
            wct = new WebCamTexture();
        if (!wct.isPlaying)
        {
            wct.Play();
        }

        scan = true;
    }
    public void StopCamera()
    {
        scan = false;
        if (wct.isPlaying)
            wct.Stop();
    }

    void CatchQrCode()
    {
        // Skips the attempt when the camera has stopped, for example after a code was already
        // found.
        if (!wct.isPlaying)
            return;
        snap = new Texture2D(wct.width, wct.height);
        snap.SetPixels(wct.GetPixels());
        snap.Apply();

        try
        {
            _decodedString = QRCodeProcessor.Decode(snap).Text;
            Debug.Log(_decodedString);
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
            Debug.Log("Nessun riconoscimento");
        }
        // The snapshot isn't destroyed directly; dropping the reference and unloading unused
        // assets releases it. This runs after every attempt, whether a code was found or not.
        snap = null;
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    // Update is called once per frame
    void Update () {
        if (wct == null || !wct.isPlaying)
            return;
        // waiting for info
        if (wct.width < 100)
        {
            // Until the camera reports its real size the width stays small, so rotation and
            // scanning wait for a width of at least 100.
            Debug.Log("Still waiting another frame for correct info..." + wct.width);
            return;
        }

        int rotationAngle = wct.videoRotationAngle;
        int flipAngle = -rotationAngle;
       // The image is turned against the reported angle, plus a half turn when mirrored: an angle
       // of 90 gives -90, or 90 if mirrored.
       if (wct.videoVerticallyMirrored)
        {
            flipAngle = flipAngle + 180;
        }
        if (rawimage != null)
            rawimage.transform.localEulerAngles = new Vector3(0, 0, flipAngle);
        
        // A uvRect of (1, 0, -1, 1) samples the texture right to left, mirroring it horizontally.
        if (wct.videoVerticallyMirrored)
        {
            if (rawimage != null)
                rawimage.uvRect = new Rect(1f, 0f, -1f, 1f); //If you want to flip the uvRect do (1, 0, -1, 1)
        }
        else
        {
            if (rawimage != null)
                rawimage.uvRect = new Rect(0, 0, 1, 1);
        }

        if (scan)
        {
            if (timeToScan > 0)
            {
                timeToScan -= Time.deltaTime;
                if (timeToScan <= 0)
                {
                    timeToScan = 3;
                    CatchQrCode();
                }
            }
        }
    }
}
