/*
 * Sends the scenario a NextButtonClicked trigger. It does so at once from the button callback, or
 * one frame later when other code sets the static ContinueOnNextFrame flag, which Update then
 * handles. A set ActionTrigerred flag cancels one deferred trigger and is then cleared. After the
 * application regains focus, Update does nothing until the end of that frame.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ContinueScript : MonoBehaviour
{
	public static bool ContinueOnNextFrame = false;
	private Camera mCamera;
	public static bool ActionTrigerred;
	public static bool ClickingOnMenu;
	private Rect mSkipButtonBound = default(Rect);
	private bool IsEnable = true;

	private void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			// Update returns early until this coroutine resumes at the end of the frame.
			StartCoroutine(delayAction());
		}
	}

	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		// Ignored while paused. Unlike ContinueOnNextFrame, this sends the trigger without waiting
		// a frame.
		if (!PauseManager.Instance().IsPauseActivated())
		{
			ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.NextButtonClicked());
		}
	}

	public void SetSkipButtonBound(Rect bound)
	{
		mSkipButtonBound = bound;
	}

	private void Start()
	{
		mCamera = GameObject.Find("AutoAdjustingCamera").GetComponent<Camera>();
	}

	private void Update()
	{
		if (!IsEnable)
		{
			return;
		}
		// Each deferred request is used once. If ActionTrigerred is set, that flag is cleared
		// instead of sending, and ContinueOnNextFrame is reset either way.
		if (ContinueOnNextFrame)
		{
			if (!ActionTrigerred)
			{
				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.NextButtonClicked());
			}
			else
			{
				ActionTrigerred = false;
			}
			ContinueOnNextFrame = false;
		}
		// ClickingOnMenu is cleared on each frame with no active pause and a scenario that can
		// continue.
		if (!PauseManager.Instance().IsPauseActivated() && ScenarioManager.ScenarioCanContinue)
		{
			ClickingOnMenu = false;
		}
	}

	private Vector2 GetMouseToScreenPosition()
	{
		Camera main = Camera.mainCamera;
		Vector2 vector = (Vector2)main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, main.nearClipPlane));
		return new Vector2(vector.x, 0f - vector.y);
	}

	private IEnumerator delayAction()
	{
		IsEnable = false;
		yield return new WaitForEndOfFrame();
		IsEnable = true;
	}
}
