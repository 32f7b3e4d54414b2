using UnityEngine;

/// <summary>
/// A screen mask whose opening of pixelSize is centred on targetPosition: the object is scaled from
/// its placed size by pixelSize over the size it started with. AutoAdjustingCamera moves pixelSize
/// from originalSize toward TargetSize; 3000 is past the screen.
/// </summary>
public class ScreenMask : MonoBehaviour
{
	public float pixelSize = 1000f;
	public float originalSize;
	public float TargetSize;
	public Vector3 targetPosition;

	private Vector3 mBaseScale;
	private float mBaseSize;

	private void Awake()
	{
		mBaseScale = transform.localScale;
		mBaseSize = pixelSize;
		targetPosition = transform.position;
	}

	private void LateUpdate()
	{
		transform.position = new Vector3(targetPosition.x, targetPosition.y, transform.position.z);
		if (mBaseSize > 0f)
		{
			transform.localScale = mBaseScale * (pixelSize / mBaseSize);
		}
	}
}
