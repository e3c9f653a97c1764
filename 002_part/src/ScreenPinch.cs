/*
 * Two-finger pinch over the whole screen: the city camera's zoom. It is EL_PinchScale (the pinch
 * reading, Enable, the limits and the easing) kept on an object of its own under the
 * SceneManager, so it lasts from scene to scene; the scale it reaches narrows the main camera's
 * field of view in the scenes that have the city's camera axis (tag CameraAxis), and does nothing
 * elsewhere. The upload dialog turns it off with Enable while it is open.
 */
using UnityEngine;

// 画面ピンチ（街のカメラのズーム）
public class ScreenPinch : EL_PinchScale
{
	private const string CAMERA_AXIS_TAG = "CameraAxis";

	// ズームしているカメラと、その元の画角
	private Camera mCamera;
	private float mFieldOfView;

	private void LateUpdate()
	{
		if (GameObject.FindWithTag(CAMERA_AXIS_TAG) == null)
		{
			mCamera = null;
			return;
		}
		Camera aCamera = Camera.main;
		if (aCamera == null)
		{
			return;
		}
		if (aCamera != mCamera)
		{
			mCamera = aCamera;
			mFieldOfView = aCamera.fieldOfView;
		}
		// EL_PinchScale has just put the pinch scale on this object.
		aCamera.fieldOfView = mFieldOfView / transform.localScale.x;
	}
}
