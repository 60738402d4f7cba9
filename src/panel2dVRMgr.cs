/*
 * Every frame, moves this object to local z distanceVR in VR or distance2D otherwise, keeping x
 * and y.
 */
using UnityEngine;

public class panel2dVRMgr : MonoBehaviour {

    public float distanceVR = 240f;
    public float distance2D = 190f;

	void Update () {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, UI_Mgr.instance._isVR ? distanceVR : distance2D);

	}

}
