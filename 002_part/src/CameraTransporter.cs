/*
 * Carries the camera it sits on to a locator (an area's camera locator or the city's main one):
 * over TransportSeconds it eases from where it is to the locator's position and rotation, then
 * becomes the locator's child, so it follows the locator when that turns. The component is
 * enabled only while it is moving; StageController reads that as "the focus is changing".
 */
using UnityEngine;

// カメラをロケータまで運ぶ
public class CameraTransporter : MonoBehaviour
{
	// 運ぶのにかかる秒数
	public float TransportSeconds = 0.5f;

	private Transform mTransform;
	private Transform mTarget;
	private Vector3 mFromPosition;
	private Quaternion mFromRotation;
	private float mSeconds;

	void Awake()
	{
		mTransform = transform;
		enabled = false;
	}

	// ロケータへの移動を始める
	public void Transporting(Transform iTarget)
	{
		if (iTarget == null)
		{
			return;
		}
		mTarget = iTarget;
		mTransform.parent = null;
		mFromPosition = mTransform.position;
		mFromRotation = mTransform.rotation;
		mSeconds = 0.0f;
		enabled = true;

		if (TransportSeconds <= 0.0f)
		{
			Arrive();
		}
	}

	void Update()
	{
		if (mTarget == null)
		{
			enabled = false;
			return;
		}
		mSeconds += Time.deltaTime;
		float rate = Mathf.Clamp01(mSeconds / TransportSeconds);
		// Eases out: fast at first, slow on arrival.
		float ease = 1.0f - (1.0f - rate) * (1.0f - rate);
		mTransform.position = Vector3.Lerp(mFromPosition, mTarget.position, ease);
		mTransform.rotation = Quaternion.Lerp(mFromRotation, mTarget.rotation, ease);
		if (rate >= 1.0f)
		{
			Arrive();
		}
	}

	private void Arrive()
	{
		mTransform.parent = mTarget;
		mTransform.localPosition = Vector3.zero;
		mTransform.localRotation = Quaternion.identity;
		enabled = false;
	}
}
