/*
 * Turns raycast hits and mouse release into button messages. A hit reports this button upward as
 * selected, and each button that receives the selection checks whether it is the one chosen. The
 * chosen button starts a hold timer. While it is pushed, releasing over it sends OnButtonClicked,
 * and holding for 0.5 seconds sends OnButtonInfo. This component's own OnButtonInfo resets the
 * timer, so info repeats every half second while held.
 */
using UnityEngine;

public class RadioButtonGeneric : MonoBehaviour
{
	private const float BUTTON_INFO_TRIGGER_TIME = 0.5f;

	private bool mPushed;

	public bool ButtonIsVisible = true;

	private Timer mHoldTimer = new Timer();

	private void Start()
	{
		Init();
	}

	private void Init()
	{
		SetBoxColliderPosition();
		SetVisible(ButtonIsVisible);
		SendMessage("OnButtonInit", SendMessageOptions.DontRequireReceiver);
	}

	private void SetBoxColliderPosition()
	{
		UpdateColliderSize();
	}

	/// <summary>
	/// Only ensures a BoxCollider exists so raycasts can hit the object; its size is not changed.
	/// </summary>
	public void UpdateColliderSize()
	{
		BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			boxCollider = base.gameObject.AddComponent<BoxCollider>();
		}
	}

	private void Update()
	{
		// Hiding the button cancels any press, so no click or info message follows while it is
		// invisible.
		if (!ButtonIsVisible)
		{
			mPushed = false;
		}
		if (!mPushed)
		{
			return;
		}
		mHoldTimer.Update();
		// Any release ends the press with OnButtonQuit, but only a release inside the bounds
		// counts as a click.
		if (Input.GetMouseButtonUp(0))
		{
			mHoldTimer.stopTime();
			mHoldTimer.resetTime();
			SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
			if (InputIsOverButton())
			{
				SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (mHoldTimer.getTime() >= 0.5f)
		{
			SendMessage("OnButtonInfo", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetVisible(bool val)
	{
		ButtonIsVisible = val;
	}

	private void OnHitByRayCast()
	{
		if (ButtonIsVisible)
		{
			SendMessageUpwards("RadioButtonIsSelected", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void RadioButtonIsSelected(object obj)
	{
		// Another button was chosen: cancel this one's press and tell its receivers it was
		// unselected.
		if (obj as RadioButtonGeneric != this)
		{
			mPushed = false;
			mHoldTimer.stopTime();
			mHoldTimer.resetTime();
			SendMessage("OnButtonUnselected", SendMessageOptions.DontRequireReceiver);
			return;
		}
		// OnButtonSelected fires only on the first selection; repeated hits just restart the hold
		// timer.
		if (!mPushed)
		{
			SendMessage("OnButtonSelected", SendMessageOptions.DontRequireReceiver);
		}
		mPushed = true;
		mHoldTimer.resetTime();
		mHoldTimer.startTime();
	}

	private void OnButtonInfo()
	{
		mHoldTimer.stopTime();
		mHoldTimer.resetTime();
	}

	private bool InputIsOverButton()
	{
		// Example: a button at x 100 with scale x 20 accepts pointer x from 80 to 120.
		Camera mainCamera = Camera.mainCamera;
		Vector3 vector = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCamera.nearClipPlane));
		// The pointer's y is flipped into screen space, and so is the button's world y (placed at
		// minus its screen y). The transform's scale is treated as the half-size of the hit box.
		vector.y = 0f - vector.y;
		if (vector.x >= base.gameObject.transform.position.x - base.gameObject.transform.localScale.x && vector.x <= base.gameObject.transform.position.x + base.gameObject.transform.localScale.x && vector.y >= 0f - base.gameObject.transform.position.y - base.gameObject.transform.localScale.y && vector.y <= 0f - base.gameObject.transform.position.y + base.gameObject.transform.localScale.y)
		{
			return true;
		}
		return false;
	}
}
