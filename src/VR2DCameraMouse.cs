/*
 * Turns this object by mouse or touch drag and by the gyroscope, and each Update writes a roll of
 * 0. The UI state read from UI_Mgr decides whether pitch is locked to 0 and whether any input is
 * read at all.
 */
using UnityEngine;

public class VR2DCameraMouse : MonoBehaviour {

    Vector3 posX0;
    Vector3 transformRotX0;
    float dPosX;

    Vector3 posY0;
    Vector3 transformRotY0;
    float dPosY;

    Vector3 _localEulerAngles;

    /// <summary>
    /// While any of these objects is active, Update returns before drag or gyro input is applied.
    /// </summary>
    public GameObject[] goExculder;

    public TMPro.TextMeshProUGUI txtLog;

    public bool lockVertical = true;

    void Start()
    {
        Input.gyro.enabled = true;
    }

    public void Recenter()
    {
        transform.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Restores the rotation saved by OnDisable; before any disable the saved value is zero, so the
    /// first enable resets to zero rotation.
    /// </summary>
    private void OnEnable()
    {
        transform.localEulerAngles = _localEulerAngles;
    }

    private void OnDisable()
    {
        _localEulerAngles = transform.localEulerAngles;
    }
    
    /// <summary>
    /// Drag is measured from the press point: a full screen width gives 360° of yaw and a full
    /// height gives 90° of pitch, so 270 px on a 1080 px wide screen gives 90°. Gyro rates under
    /// 0.01 in magnitude are ignored and the rest are subtracted once per frame. With the lock on,
    /// pitch is forced to 0 after everything else.
    /// </summary>
    void Update()
    {
        if(UI_Mgr.instance._uiState == "hall" || UI_Mgr.instance._uiState == "hallgallery")
        {
            lockVertical = true;
        }
        else
        {
            lockVertical = false;
        }

        if (UI_Mgr.instance._uiState == "qrcode")
            return;

        foreach(GameObject g in goExculder)
        {
            if (g.activeSelf)
                return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            transformRotX0 = this.transform.localEulerAngles;
            posX0 = Input.mousePosition;

            transformRotY0 = this.transform.localEulerAngles;
            posY0 = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            dPosX = (posX0 - Input.mousePosition).x / Screen.width * 360f;
            this.transform.localEulerAngles = new Vector3(0, transformRotX0.y + dPosX, 0);

            dPosY = (-posY0 + Input.mousePosition).y / Screen.height * 90f;
            this.transform.localEulerAngles = new Vector3(transformRotY0.x + dPosY, this.transform.localEulerAngles.y, 0);
        }

        //INCLINAZIONE TELEFONO
        this.transform.localEulerAngles = new Vector3(
            lockVertical ? 0 : this.transform.localEulerAngles.x - (Mathf.Abs(Input.gyro.rotationRateUnbiased.x) > .01f ? Input.gyro.rotationRateUnbiased.x : 0),
            this.transform.localEulerAngles.y - (Mathf.Abs(Input.gyro.rotationRateUnbiased.y) > .01f ? Input.gyro.rotationRateUnbiased.y : 0)
            , 0);

        if (txtLog != null)
            txtLog.text = Input.gyro.rotationRateUnbiased.x + "\n" + (Mathf.Abs(Input.gyro.rotationRateUnbiased.x) > .01f ? Input.gyro.rotationRateUnbiased.x : 0)
                + "\n" + Input.gyro.rotationRate.y;
    }
}
