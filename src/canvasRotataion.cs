using UnityEngine;

public class canvasRotataion : MonoBehaviour {

    public enum RotationAxes { XandY, onlyX, onlyY }

    public RotationAxes axes = RotationAxes.onlyX;

    public GameObject[] goRestrictions;
    public Transform target;
    public bool stayVisible;
    float angleY;

    bool rotationEnabled = true;

    // Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

        if(UI_Mgr.instance._isVR) {

            // Target follows the active camera each frame so switching between VR and flat mode
            // needs no extra setup.
            target = UI_Mgr.instance.goMainCameraVR.transform;

        }else {

            target = UI_Mgr.instance.goMainCamera2D.transform;

        }

        rotationEnabled = true;
        if(goRestrictions != null && goRestrictions.Length > 0 && UI_Mgr.instance._isVR) {

            foreach(GameObject go in goRestrictions) {

                if(go != null && go.activeSelf) {

                    // While any restriction object is active in VR, rotation is disabled.
                    rotationEnabled = false;

                }

            }

        }

        if(!rotationEnabled && stayVisible) {

            // Keeps the canvas yaw within 50 degrees either side of the VR camera, measured across
            // 0/360, easing toward that range at a rate of 5 per second.
            angleY = Mathf.LerpAngle(angleY, UI_Mgr.instance.goMainCameraVR.transform.localEulerAngles.y + Mathf.Clamp(Mathf.DeltaAngle(UI_Mgr.instance.goMainCameraVR.transform.localEulerAngles.y, transform.localEulerAngles.y), -50, 50), Time.deltaTime * 5);

            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, angleY, 0);
            return;
        
        }else if(!rotationEnabled) {

            return;

        }

        // onlyX copies the target's yaw (y), onlyY copies its pitch (x); the enum names refer to
        // the axis of motion, not the Euler component.
        transform.localEulerAngles = new Vector3(axes == RotationAxes.onlyY || axes == RotationAxes.XandY ? target.eulerAngles.x : transform.localEulerAngles.x, axes == RotationAxes.onlyX || axes == RotationAxes.XandY ? target.eulerAngles.y : transform.localEulerAngles.y, transform.localEulerAngles.z);

	}
}
