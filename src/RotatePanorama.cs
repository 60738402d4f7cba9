using UnityEngine;

public class RotatePanorama : MonoBehaviour {

    public Transform goCamera;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // Follows whichever camera is live; the VR camera is used whenever the 2D camera is
        // inactive.
        goCamera = UI_Mgr.instance.goMainCamera2D.activeSelf ? UI_Mgr.instance.goMainCamera2D.transform : UI_Mgr.instance.goMainCameraVR.transform;

        // Copies only the yaw, so the panorama turns with the camera but never tilts or rolls.
        transform.localEulerAngles = new Vector3(0, goCamera.localEulerAngles.y, 0);
	}
}
