/*
 * Tilts this transform from its starting rotation toward the mouse, up to range degrees per axis,
 * and smooths the normalized offset each frame.
 */
using UnityEngine;

public class TiltPanel : MonoBehaviour
{
	public Vector2 range = new Vector2(5f, 3f);

	private Transform mTrans;

	private Quaternion mStart;

	private Vector2 mRot = Vector2.zero;

	private void Start()
	{
		mTrans = transform;
		mStart = mTrans.localRotation;
	}

	private void Update()
	{
		var pos = Input.mousePosition;

		float halfWidth = Screen.width * 0.5f;
		float halfHeight = Screen.height * 0.5f;
		float x = Mathf.Clamp((pos.x - halfWidth) / halfWidth, -1f, 1f);
		float y = Mathf.Clamp((pos.y - halfHeight) / halfHeight, -1f, 1f);
		mRot = Vector2.Lerp(mRot, new Vector2(x, y), Time.deltaTime * 5f);
		// A cursor held at the right edge settles at x = 1, which gives 5 degrees of yaw with the
		// default range.
		mTrans.localRotation = mStart * Quaternion.Euler(-mRot.y * range.y, mRot.x * range.x, 0f);
	}
}
