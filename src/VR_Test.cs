/*
 * Each left click or tap switches the VR device between cardboard and none, then turns VR on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.VR;

public class VR_Test : MonoBehaviour {

	void Update () {
        if (Input.GetMouseButtonDown(0))
        {
            ToggleVR();
        }
	}

    void ToggleVR() {
        if ( VRSettings.loadedDeviceName == "cardboard" ) {
            StartCoroutine( LoadDevice("None") );
        } else {
            StartCoroutine( LoadDevice("cardboard") );
        }
    }

    IEnumerator LoadDevice (string newDevice) {
        VRSettings.LoadDeviceByName(newDevice);
        // A device load completes at the end of the frame, so enabling VR waits one frame.
        yield return null;
        VRSettings.enabled = true;
    }
}
