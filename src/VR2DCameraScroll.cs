/*
 * Rotates a camera rig by drag and gyroscope, split over two transforms: yaw on this object and
 * pitch on pivotCamera2D. The axes setting picks which of the two a drag changes. The gyro terms
 * apply to this object every frame regardless of that setting.
 */
using UnityEngine;

public class VR2DCameraScroll : MonoBehaviour {
    public enum RotationAxes {MouseXAndY = 0,MouseX = 1,MouseY = 2}
    public RotationAxes axes = RotationAxes.MouseXAndY;

    Vector3 pos0;
    Vector3 transformRot0;
    float dPosX;

    public Transform pivotCamera2D;
    public Transform camera;

    Vector3 posY0;
    Vector3 transformRotY0;
    float dPosY;
    
    void Start()
    {
        Input.gyro.enabled = true;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (axes == RotationAxes.MouseXAndY || axes == RotationAxes.MouseX)
            {
                transformRot0 = this.transform.localEulerAngles;
                pos0 = Input.mousePosition;
            }

            if(axes == RotationAxes.MouseXAndY || axes == RotationAxes.MouseY)
            {
                transformRotY0 = pivotCamera2D.localEulerAngles;
                posY0 = Input.mousePosition;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if(axes == RotationAxes.MouseXAndY || axes == RotationAxes.MouseX)
            {
                dPosX = (pos0 - Input.mousePosition).x / Screen.width * 360f;
                // Resets this object's pitch to 0 on each drag frame, before the gyro term below
                // is added again.
                this.transform.localEulerAngles = new Vector3(0, transformRot0.y + dPosX, 0);
            }

            if(axes == RotationAxes.MouseXAndY || axes == RotationAxes.MouseY)
            {
                dPosY = (-posY0 + Input.mousePosition).y / Screen.height * 90f;
                pivotCamera2D.localEulerAngles = new Vector3(transformRotY0.x + dPosY, pivotCamera2D.localEulerAngles.y, 0);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Euler angles come back in the 0–360 range, so values above 90 are shifted to
            // negative: 350 becomes -10.
            dPosY = pivotCamera2D.localEulerAngles.x;
            if (dPosY > 90)
                dPosY = dPosY - 360;
        }

        // Rates are applied once per frame as read, with the x rate doubled before it is
        // subtracted from pitch.
        this.transform.localEulerAngles = new Vector3(this.transform.localEulerAngles.x - Input.gyro.rotationRateUnbiased.x * 2,
            this.transform.localEulerAngles.y - Input.gyro.rotationRateUnbiased.y, 0);
    }
}
