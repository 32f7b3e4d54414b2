using UnityEngine;

/// <summary>
/// Slides the social panel (this object and its children) between its placed, closed position and
/// that position plus OpenOffset.
/// </summary>
public class SocialPanelScroller : MonoBehaviour
{
	public Vector3 OpenOffset = new Vector3(0f, 100f, 0f);
	public float Duration = 0.3f;

	private Vector3 mClosedPosition;
	private bool mOpen = false;
	// 0 closed, 1 open.
	private float mAmount = 0f;

	private void Awake()
	{
		mClosedPosition = transform.localPosition;
	}

	public void TogglePanel()
	{
		mOpen = !mOpen;
	}

	private void Update()
	{
		float target = mOpen ? 1f : 0f;
		if (mAmount != target)
		{
			mAmount = Duration > 0f ? Mathf.MoveTowards(mAmount, target, Time.deltaTime / Duration) : target;
			transform.localPosition = mClosedPosition + OpenOffset * mAmount;
		}
	}
}
