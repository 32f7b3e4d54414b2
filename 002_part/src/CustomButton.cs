using System;
using UnityEngine;

/// <summary>
/// A collider button of a prefab (ModalScreen's buttons): OnClick fires when it is clicked, through
/// the game's raycast (OnHitByRayCast) or the engine's own mouse click (OnMouseDown).
/// </summary>
public class CustomButton : MonoBehaviour
{
	public event Action OnClick;

	private int mLastClickFrame = -1;

	private void OnHitByRayCast()
	{
		Click();
	}

	private void OnMouseDown()
	{
		Click();
	}

	private void Click()
	{
		// Both routes may report the same press.
		if (mLastClickFrame == Time.frameCount)
		{
			return;
		}
		mLastClickFrame = Time.frameCount;
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
