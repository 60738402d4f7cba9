/*
 * Turns an Image around Z while its alpha is not zero. With step set, the angle drops by 30
 * degrees each time the accumulated time reaches rotationSpeedTh, giving a ticking spin; otherwise
 * it eases toward angle plus speed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotateUI : MonoBehaviour
{
	public enum RotationAxes { AxesX = 0, AxesY = 1, AxesZ = 2 }
	public RotationAxes axes = RotationAxes.AxesY;

	public float speed = 1;
	float rotationSpeed;
	float angle = 30;
	bool step = true;
	float rotationSpeedTh = 0.05f;

	Image myImage;

	void Awake()
	{
		myImage = GetComponent<Image>();
	}

	void FixedUpdate()
	{
		if (myImage.color.a == 0)
			return;
		
		if (step)
		{
			rotationSpeed += Time.deltaTime;
			if (rotationSpeed >= rotationSpeedTh)
			{
				rotationSpeed = 0;
				angle -= 30;
			}
		}
		else
		{
			angle = Mathf.LerpAngle(transform.eulerAngles.z, angle + speed, Time.deltaTime);
		}
		transform.eulerAngles = new Vector3 (0, 0, angle);
	}
}
