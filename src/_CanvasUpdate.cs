/*
 * Keeps this Canvas's worldCamera in line with the UI manager's VR flag: null in VR, and the 2D
 * main camera's Camera otherwise.
 */
using UnityEngine;

public class _CanvasUpdate : MonoBehaviour
{
	public static _CanvasUpdate instance;

	private Canvas myCanvas;

	void Awake()
	{
		instance = this;
		myCanvas = GetComponent<Canvas>();
	}

	/// <summary>
	/// Aggiornamento della camera della UI in base al tipo di camera.
	/// </summary>
	public void UpdateCamera(bool _isVR)
	{
		if (_isVR)
		{
			try
			{
				myCanvas.worldCamera = null;
			}
			catch (System.Exception)
			{
			}
		}
		else
		{
			try
			{
				myCanvas.worldCamera = UI_Mgr.instance.goMainCamera2D.GetComponent<Camera>();
			}
			catch (System.Exception)
			{
			}
		}
	}

	/// <summary>
	/// Update checks this every frame, so the camera is restored even if UpdateCamera was never
	/// called or its assignment threw and the exception was swallowed.
	/// </summary>
	void Update()
	{
		if (UI_Mgr.instance._isVR)
		{
			if (myCanvas.worldCamera != null)
			{
				myCanvas.worldCamera = null;
			}
		}
		else
		{
			if (myCanvas.worldCamera == null)
			{
				myCanvas.worldCamera = UI_Mgr.instance.goMainCamera2D.GetComponent<Camera>();
			}
		}
	}
}
