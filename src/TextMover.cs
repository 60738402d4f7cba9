/*
 * Drags this object each frame by the first touch's movement, so a sliding finger moves it in the
 * screen plane.
 */
using UnityEngine;

public class TextMover : MonoBehaviour {
	[ SerializeField] float speed = 30.0f;
	void Update ( ) {
		float h, v;
		GetMobile (out h, out v);
		// The pixel delta is scaled by speed and frame time; for example, a 2-pixel move at speed
		// 30 over 0.016 s shifts the object about 0.96 units.
		transform.position += new Vector3 (h, v) * speed * Time.deltaTime;
	}

	void GetMobile ( out float h, out float v )
	{
		if ( Input.touchCount > 0 )
		{
			if ( Input.GetTouch ( 0 ).phase == TouchPhase.Moved ) {
				Vector2 deltaPosition = Input.GetTouch ( 0 ).deltaPosition;
				h = deltaPosition.x;
				v = deltaPosition.y;
				return;
			}

		}

		h = v = 0;
	}
	void GetDesktop ( out float h, out float v )
	{
		h = Input.GetAxis ( "Horizontal" );
		v = Input.GetAxis ( "Vertical" );
	}

}
