/*
 * Turns the city camera with the finger: it sits beside the UserController with a ScreenScroll,
 * and each OnScroll(Vector2) turns the camera axis (tag CameraAxis unless set) about y by the
 * sideways velocity. SetEnable(false) stops it, for example while a dialog is over the city.
 */
using UnityEngine;

// 街のカメラ操作
public class CameraManager : MonoBehaviour
{
	private const string CAMERA_AXIS_TAG = "CameraAxis";

	// カメラの回転軸
	public Transform CameraAxis;

	// 速度1あたりの回転角度（度）
	public float RotateMagnification = 0.2f;

	private bool mIsEnable = true;

	void Start()
	{
		if (CameraAxis == null)
		{
			GameObject axis = GameObject.FindWithTag(CAMERA_AXIS_TAG);
			if (axis != null)
			{
				CameraAxis = axis.transform;
			}
		}
	}

	public void SetEnable(bool iEnable)
	{
		mIsEnable = iEnable;
		if (!iEnable)
		{
			ScreenScroll scroll = GetComponent<ScreenScroll>();
			if (scroll != null)
			{
				scroll.Stop();
			}
		}
	}

	private void OnScroll(Vector2 iVelocity)
	{
		if (!mIsEnable || CameraAxis == null)
		{
			return;
		}
		Vector3 angle = CameraAxis.localRotation.eulerAngles;
		angle.y += iVelocity.x * RotateMagnification;
		CameraAxis.localRotation = Quaternion.Euler(angle);
	}
}
