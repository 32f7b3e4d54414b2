using UnityEngine;

/// <summary>
/// Keeps a camera at its rotation Euler, rolled half a turn when the device is held the other
/// landscape way up.
/// </summary>
public class iPhoneCameraAutoRotator : MonoBehaviour
{
	public Vector3 Euler;

	private void Awake()
	{
		Euler = transform.localEulerAngles;
	}

	private void LateUpdate()
	{
		float roll = OrientationBinding.applicationOrientation == DeviceOrientation.LandscapeRight ? 180f : 0f;
		transform.localRotation = Quaternion.Euler(Euler) * Quaternion.Euler(0f, 0f, roll);
	}
}
