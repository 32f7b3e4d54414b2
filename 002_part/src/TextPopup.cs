/*
 * A tooltip showing a localized title and a body text wrapped to 268 units on the tooltip
 * background. It follows the same pattern as ResourcePopup: call Init once, then SetPosition, the
 * text setters and ShowPopup. Showing it sends the TooltipAppeared scenario trigger and records a
 * metrics event.
 */
using System;
using UnityEngine;

public class TextPopup : MonoBehaviour
{	
	private bool mIsVisible;
	private Sprite mBackgroundSprite;
	private TextMesh mTitleText;
	private TextMesh mText;
	
	private Vector2 mScreenPosition = Vector2.zero;

	// Use this for initialization
	public void Init()
	{
		mBackgroundSprite = SpriteSet.InstanciateSprite("tooltip");
		mBackgroundSprite.SetDrawLayer(3);

		GameObject textTileObject = (GameObject)GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
		mTitleText = textTileObject.GetComponent<TextMesh>();
		
		GameObject textObject = (GameObject)GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
		mText = textObject.GetComponent<TextMesh>();

		SetPosition(new Vector2(2048, 2048));
		ShowPopup(false);
	}
	
	/// <summary>
	/// Uses the same right-edge clamp as ResourcePopup. The body sits 40 units below the title, and
	/// both text meshes take y negated.
	/// </summary>
	public void SetPosition(Vector2 pos)
	{
		//check to see if it would render completely out of the screen
		if (pos.x + 288 + 10 > Extensions.Offset3_2X(1024, -32))
		{
			//move over to se if it fits
			pos.x = Extensions.Offset3_2X(726, -32);
		}
		mScreenPosition = pos;				

		mBackgroundSprite.SetPosition(mScreenPosition);
		mBackgroundSprite.SetZ(-720);

		mTitleText.transform.position = new Vector3(mScreenPosition.x + 15, -mScreenPosition.y, -730);
		mText.transform.position = new Vector3(mScreenPosition.x + 15, -(mScreenPosition.y +40), -730);
	}
	
	// Called from parent script
	public void ShowPopup(bool isVisible)
	{
		// The early return means the trigger and metric fire once for each hidden-to-shown change.
		if(mIsVisible == isVisible) 
		{
			return;
		}
		
		mIsVisible = isVisible;
		mBackgroundSprite.hidden = !isVisible;
		mTitleText.renderer.enabled = isVisible;
		mText.renderer.enabled = isVisible;

		if (isVisible) {
			ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.TooltipAppeared ());
			InGameMetrics.Instance().EventOnToolTipsShown();
		}
	}

	public void SetTitle(string localeID)
	{
		StringSizePair local = LocalizationManager.GetLocalizedText(localeID);
		mTitleText.text = local.str;
		mTitleText.gameObject.transform.localScale = new Vector3(1, 1, 1) * (float)local.FontScale();
	}
	
	public void SetText(string localeID)
	{
		StringSizePair local = LocalizationManager.GetLocalizedText(localeID);
		mText.text = local.str;
		mText.gameObject.transform.localScale = new Vector3(1, 1, 1) * (float)local.FontScale();
		// Wraps after scaling, so the line breaks take the localized font scale into account.
		StringUtils.WrapText(mText, 268);
	}
	
	// Set number to the title. Title must include "%%"
	public void SetTitleWithNumericalValue(string localeID, int number)
	{
		StringSizePair local = LocalizationManager.GetLocalizedText(localeID);
		mTitleText.text = local.str;
		mTitleText.text = mTitleText.text.Replace("%%", number.ToString());
		mTitleText.gameObject.transform.localScale = new Vector3(1, 1, 1) * (float)local.FontScale();
	}
}
