using UnityEngine;

/// <summary>
/// A My City side border that stays put on screen: it keeps the offset from the camera it had when
/// the camera was given, so it follows the camera when MetaGoalGUI moves it.
/// </summary>
public class RectangleScript : MonoBehaviour
{
	private Camera mCamera = null;
	private Vector3 mOffset;

	public new Camera camera
	{
		get { return mCamera; }
		set
		{
			mCamera = value;
			if (mCamera != null)
			{
				mOffset = transform.position - mCamera.transform.position;
			}
		}
	}

	private void LateUpdate()
	{
		if (mCamera != null)
		{
			transform.position = mCamera.transform.position + mOffset;
		}
	}
}
