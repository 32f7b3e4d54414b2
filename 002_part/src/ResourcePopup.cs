/*
 * A tooltip popup that lists resource costs and productions, each as an icon with a number, under
 * a localized title on a background sprite. Init creates one icon slot and one text mesh per
 * ResourceItem and registers for scenario events. Callers then fill it with ResetValue, SetTitle
 * and SetValue, move it with SetPosition and toggle it with ShowPopup. Every frame, Update
 * recolours the cost numbers against the player's current stock and reapplies the layout and
 * visibility. Cost items are laid out on a first row with a minus icon, and production items on a
 * second row with a plus icon.
 */
using System;
using UnityEngine;

public class ResourcePopup : MonoBehaviour
{
	/// <summary>
	/// The order of this enum drives the layout. UpdateItemPosition treats StoneCost through
	/// PriestSecondSpruceUpCost as costs, GoldProduction through PriestSecondSpruceUpProduction and
	/// everything from FirstSetSpruce on as production. ResourceItemCount must stay last because it
	/// sizes every per-item array.
	/// </summary>
	public enum ResourceItem	{
		StoneCost,
		GoldCost,
		WorkerCost,
		WorkerFirstSpruceUpCost,
		WorkerSecondSpruceUpCost,
		PriestCost,
		PriestFirstSpruceUpCost,
		PriestSecondSpruceUpCost,
		JoyCost,
		GoldProduction,
		StoneProduction,
		JoyProduction,
		WorkerProduction,
		WorkerFirstSpruceUpProduction,
		WorkerSecondSpruceUpProduction,
		PriestProduction,
		PriestFirstSpruceUpProduction,
		PriestSecondSpruceUpProduction,
		FirstSetSpruce,
		SecondSetSpruce,
		StoneEggProduction,
		FoodEggProduction,
		SlowEggProduction,
		FastEggProduction,
		ResourceItemCount
	};
	
	/// <summary>
	/// The shown state as last applied by ShowPopup. Update reads it to keep icons in step.
	/// </summary>
	private bool mIsVisible;
	private Sprite mBackgroundSprite;
	private Sprite mSeparatorSprite;
	private Sprite mPlusSprite;	// Red plus on the left
	private Sprite mMinusSprite;	// Green minus on the left
	/// <summary>
	/// The four arrays below are indexed by (int)ResourceItem. A sprite entry stays null when its
	/// feature flag is off, and every loop skips null entries.
	/// </summary>
	private Sprite[] mResourceSprite;
	private TextMesh[] mResourceText;
	private bool[] mIsResourceDisplayed;
	private int[] mResourceValue;
	private TextMesh mTitleText;
	private Vector2 mScreenPosition = Vector2.zero;

	/// <summary>
	/// The screen size seen on the previous Update. Both start at 0, so the first Update counts as
	/// a resize.
	/// </summary>
	float lastW;
	float lastH;

	// Use this for initialization
	public void Init()
	{
		// Must run first, because the sprite assignments below write into these arrays.
		InitArray();

		mBackgroundSprite = SpriteSet.InstanciateSprite("tooltip");
		mBackgroundSprite.SetDrawLayer(3);

		mSeparatorSprite = SpriteSet.InstanciateSprite("tooltip_separate");
		mSeparatorSprite.SetDrawLayer(4);

		mPlusSprite = SpriteSet.InstanciateSprite("icon_tooltip_plus_normal");
		mPlusSprite.SetDrawLayer(5);
		mMinusSprite = SpriteSet.InstanciateSprite("icon_tooltip_moins_normal");
		mMinusSprite.SetDrawLayer(5);

		mResourceSprite[(int)ResourceItem.WorkerCost] = SpriteSet.InstanciateSprite("icon_tooltip_man_normal");
		mResourceSprite[(int)ResourceItem.JoyCost] = SpriteSet.InstanciateSprite("top_icon_civilization");
		mResourceSprite[(int)ResourceItem.WorkerFirstSpruceUpCost] = SpriteSet.InstanciateSprite("icon_tooltip_brown_mammoth_normal");
		mResourceSprite[(int)ResourceItem.WorkerSecondSpruceUpCost] = SpriteSet.InstanciateSprite("icon_tooltip_triceratop_normal");
		mResourceSprite[(int)ResourceItem.PriestCost] = SpriteSet.InstanciateSprite("icon_tooltip_woman_normal");
		if (ConfigSwitcher.FeatureFlags.SpruceUpPriest) {
			mResourceSprite[(int)ResourceItem.PriestFirstSpruceUpCost] = SpriteSet.InstanciateSprite("icon_tooltip_white_mammoth_normal");
			mResourceSprite[(int)ResourceItem.PriestSecondSpruceUpCost] = SpriteSet.InstanciateSprite("icon_tooltip_ostrich_normal");
		}

		mResourceSprite[(int)ResourceItem.StoneCost] = SpriteSet.InstanciateSprite("icon_tooltip_stone_normal");
		mResourceSprite[(int)ResourceItem.GoldCost] = SpriteSet.InstanciateSprite("icon_tooltip_steak_normal");
		mResourceSprite[(int)ResourceItem.GoldProduction] = SpriteSet.InstanciateSprite("icon_tooltip_steak_normal");
		mResourceSprite[(int)ResourceItem.StoneProduction] = SpriteSet.InstanciateSprite("icon_tooltip_stone_normal");
		mResourceSprite[(int)ResourceItem.JoyProduction] = SpriteSet.InstanciateSprite("top_icon_civilization");
		mResourceSprite[(int)ResourceItem.WorkerProduction] = SpriteSet.InstanciateSprite("icon_tooltip_man_normal");
		mResourceSprite[(int)ResourceItem.WorkerFirstSpruceUpProduction] = SpriteSet.InstanciateSprite("icon_tooltip_brown_mammoth_normal");
		mResourceSprite[(int)ResourceItem.WorkerSecondSpruceUpProduction] = SpriteSet.InstanciateSprite("icon_tooltip_triceratop_normal");
		mResourceSprite[(int)ResourceItem.PriestProduction] = SpriteSet.InstanciateSprite("icon_tooltip_woman_normal");
		if (ConfigSwitcher.FeatureFlags.SpruceUpPriest) {
			mResourceSprite[(int)ResourceItem.PriestFirstSpruceUpProduction] = SpriteSet.InstanciateSprite("icon_tooltip_white_mammoth_normal");
			mResourceSprite[(int)ResourceItem.PriestSecondSpruceUpProduction] = SpriteSet.InstanciateSprite("icon_tooltip_ostrich_normal");
		}
		mResourceSprite[(int)ResourceItem.FirstSetSpruce] = SpriteSet.InstanciateSprite("icon_tooltip_upgrade_mamoth_normal");
		mResourceSprite[(int)ResourceItem.SecondSetSpruce] = SpriteSet.InstanciateSprite("icon_tooltip_upgrade_trice_ostrish_normal");
		if (ConfigSwitcher.FeatureFlags.UseEgg) {
			mResourceSprite[(int)ResourceItem.StoneEggProduction] = SpriteSet.InstanciateSprite("icon_tooltip_stone_egg_normal");
			mResourceSprite[(int)ResourceItem.FoodEggProduction] = SpriteSet.InstanciateSprite("icon_tooltip_food_egg_normal");
			mResourceSprite[(int)ResourceItem.SlowEggProduction] = SpriteSet.InstanciateSprite("icon_tooltip_slow_egg_normal");
			mResourceSprite[(int)ResourceItem.FastEggProduction] = SpriteSet.InstanciateSprite("icon_tooltip_fast_egg_normal");
		}

		// Resource icons start hidden. Which ones appear later depends on mIsResourceDisplayed.
		foreach(Sprite s in mResourceSprite)
		{
			if(s != null)
			{
				s.SetDrawLayer(5);
				s.hidden = true;
			}
		}
		
		// A text mesh is made for every item, even where no sprite exists, so UpdateColor and
		// SetValue can index mResourceText without null checks.
		for(int i = 0; i < (int)ResourceItem.ResourceItemCount; i++)
		{
			GameObject textobject = (GameObject)GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
			mResourceText[i] = textobject.GetComponent<TextMesh>();
			mResourceText[i].transform.localScale = new Vector3(0.28f, 0.28f, 1);	
		}

		GameObject textTileObject = (GameObject)GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
		mTitleText = textTileObject.GetComponent<TextMesh>();

		SetPosition(new Vector2(2048,2048));
		ShowPopup(false);
		
		ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
	}

	public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
	{
		// Only Misc targets named "tooltip", "tooltip_minus" or "tooltip_plus" point a tutorial
		// animation at this popup. Other events are ignored.
		ScenarioManager.ScenarioAnimationTarget.Misc miscAnimTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
		if(miscAnimTarget == null)
		{
			return;
		}
		if (miscAnimTarget.Target == "tooltip")
		{
			TutorialAnimation tutorialAnim = ScenarioManager.TutorialAnimation;
			Vector3 tileTextPos = mTitleText.transform.position;
			// Text transforms store y negated, as SetPosition writes them, so y is flipped back to
			// screen space before the offset is added.
			tileTextPos.y = -tileTextPos.y;
			tutorialAnim.DisplayTutorialAnimation(tileTextPos + new Vector3(-45, 12,0), scenarioEvent.AnimType);
		}
		else if(miscAnimTarget.Target == "tooltip_minus")
		{
			TutorialAnimation tutorialAnim = ScenarioManager.TutorialAnimation;
			tutorialAnim.DisplayTutorialAnimation(mMinusSprite.GetPosition() + new Vector2(-45, 5), scenarioEvent.AnimType);
		}	
		else if(miscAnimTarget.Target == "tooltip_plus")
		{
			TutorialAnimation tutorialAnim = ScenarioManager.TutorialAnimation;
			tutorialAnim.DisplayTutorialAnimation(mPlusSprite.GetPosition() + new Vector2(-45,10), scenarioEvent.AnimType);
		}
		
	}
	       
	// Initialize array for resources
	void InitArray()
	{
		mResourceSprite = new Sprite[(int)ResourceItem.ResourceItemCount];
		mResourceText = new TextMesh[(int)ResourceItem.ResourceItemCount];
		mIsResourceDisplayed = new bool[(int)ResourceItem.ResourceItemCount];
		mResourceValue = new int[(int)ResourceItem.ResourceItemCount];
	}
	
	/// <summary>
	/// Places every part relative to pos, in screen coordinates with y growing downward. If the
	/// 288-wide popup plus a 10 margin would pass Offset3_2X(1024,-32), x is replaced with
	/// Offset3_2X(726,-32). The text meshes get world positions with y negated.
	/// </summary>
	public void SetPosition(Vector2 pos)
	{
		//check to see if it would render completely out of the screen
		if(pos.x  +288+10 > Extensions.Offset3_2X(1024,-32)){
			//move over to se if it fits
			pos.x= Extensions.Offset3_2X(726,-32);
			
		}
		mScreenPosition = pos;				
					
		mBackgroundSprite.SetPosition(mScreenPosition);
		mBackgroundSprite.SetZ(-720);
		
		mSeparatorSprite.SetPosition(mScreenPosition + new Vector2(6, 60));
		mSeparatorSprite.SetZ(-720);
		
		mMinusSprite.SetPosition(mScreenPosition + new Vector2(15, 45));
		mMinusSprite.SetZ(-720);
		
		mPlusSprite.SetPosition(mScreenPosition + new Vector2(15, 70));
		mPlusSprite.SetZ(-720);
		
		mTitleText.transform.position = new Vector3(mScreenPosition.x + 18 , -mScreenPosition.y - 3, -730);
		UpdateItemPosition();
	}
	
	/// <summary>
	/// Lays out the displayed items in index order. A counter, index, sets the column at 121 units
	/// per item. Offset starts at -4 for the cost row. The first displayed production or spruce/egg
	/// item starts a new row: index resets to 0, offset becomes 33, and icons shift right by 3.
	/// Example: with StoneCost, GoldCost and GoldProduction displayed, the icons land at +(40,29),
	/// +(161,29) and +(43,66). The number for each sits at x+87+121*index. Index still advances for
	/// a displayed item whose sprite is null.
	/// </summary>
	private void UpdateItemPosition()
	{
		bool hasProduction = false;
		bool hasCost = false;
		int offset = -4;
		int rightOffset = 0;
		int index = 0;
		for(int i = 0; i < (int)ResourceItem.ResourceItemCount; i++)
		{
			if(mIsResourceDisplayed[i])
			{
				// Icon row change, production sprites have to start on a new row
				if(i >= (int)ResourceItem.GoldProduction && i <= (int)ResourceItem.PriestSecondSpruceUpProduction && offset == -4 ||
				   i >= (int)ResourceItem.FirstSetSpruce && offset == -4)
				{
                    index = 0;
					rightOffset = 3;
					offset = 33;
					hasProduction = true;
				}
				// Cost items precede production items in the enum, so offset is still -4 whenever
				// a cost item is reached. This sets hasCost for any displayed cost in that range;
				// JoyCost is outside the range and does not count.
				if(i >= (int)ResourceItem.StoneCost && i <= (int)ResourceItem.PriestSecondSpruceUpCost && offset == -4)
				{
					hasCost = true;
				}
				
				if(mResourceSprite[i] != null)
				{
					mResourceSprite[i].SetPosition(mScreenPosition + new Vector2(40+121*index + rightOffset, 33+offset));
					mResourceSprite[i].SetZ(-720);
					
					mResourceText[i].transform.position = new Vector3(mScreenPosition.x + 87 + 121*index, -(mScreenPosition.y + 35+offset), -730);
				}
				index++;
			}
		}
		
		// Show a plus icon on the left for production and a minus icon for cost
		if(!hasProduction)
		{
			mPlusSprite.hidden = true;
		}
		if(!hasCost)
		{
			mMinusSprite.hidden = true;
		}
	}
	
	// Called from parent script
	public void ShowPopup(bool isVisible)
	{
		// Repeated calls with the same value return early, so the TooltipAppeared trigger fires
		// only on an actual hidden-to-shown change.
		if(mIsVisible == isVisible)
		{
			return;
		}
		
		mIsVisible = isVisible;
		mBackgroundSprite.hidden = !isVisible;
		mSeparatorSprite.hidden = !isVisible;
		mPlusSprite.hidden = !isVisible;
		mMinusSprite.hidden = !isVisible;
		mTitleText.renderer.enabled = isVisible;

		UpdateItemPosition();
		
		for(int i = 0; i < (int)ResourceItem.ResourceItemCount; i++)
		{
			if(mResourceSprite[i] != null)
			{
				// An item is shown only if the popup is visible and SetValue has marked the item
				// since the last ResetValue.
				mResourceSprite[i].hidden = !(isVisible && mIsResourceDisplayed[i]);
				mResourceText[i].renderer.enabled = (isVisible && mIsResourceDisplayed[i]);
			}
		}

		if (isVisible) {
			ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.TooltipAppeared ());
		}
	}
	
	// Set on/off
	public void SetValue(ResourceItem item, int value)
	{
		// Handle SpillUp Worker
		if(item == ResourceItem.WorkerCost)
		{
			if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
			{
				item = ResourceItem.WorkerFirstSpruceUpCost;
			}
			else if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
			{
				item = ResourceItem.WorkerSecondSpruceUpCost;
			}
		}
		if(item == ResourceItem.WorkerProduction)
		{
			if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
			{
				item = ResourceItem.WorkerFirstSpruceUpProduction;
			}
			else if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
			{
				item = ResourceItem.WorkerSecondSpruceUpProduction;
			}
		}
		
		// Handle SpillUp Priest
		if(item == ResourceItem.PriestCost && ConfigSwitcher.FeatureFlags.SpruceUpPriest)
		{
			if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
			{
				item = ResourceItem.PriestFirstSpruceUpCost;
			}
			else if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
			{
				item = ResourceItem.PriestSecondSpruceUpCost;
			}
     	}
		if(item == ResourceItem.PriestProduction && ConfigSwitcher.FeatureFlags.SpruceUpPriest )
		{
			if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
			{
				item = ResourceItem.PriestFirstSpruceUpProduction;
			}
			else if(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
			{
				item = ResourceItem.PriestSecondSpruceUpProduction;
			}
		}
		mResourceValue[(int)item] = value;
		// A negative value is stored but leaves the previous text unchanged, while the item is
		// still marked displayed.
		if (value >= 0)
		{
			mResourceText[(int)item].text = value.ToString();
			mResourceText[(int)item].renderer.material.color = GUIConstant.GREEN;  // by default
		}
		
		UpdateColor();
		mIsResourceDisplayed[(int)item] = true;
	}

	public void Update()
	{

		// A change in screen size hides the popup, and the caller must show it again.
		if (Screen.width != lastW || Screen.height != lastH)
		{
			ShowPopup(false);
		}

		UpdateColor();
		UpdateIcon();

		lastW = Screen.width;
		lastH = Screen.height;
	}

	// Color update (Red - can't buy, Green - can buy)
	void UpdateColor()
	{
		for(int i = 0; i < (int)ResourceItem.ResourceItemCount; i++)
		{
			mResourceText[i].renderer.material.color = GUIConstant.GREEN;  // by default
			switch((ResourceItem)i)
			{
				// Worker
				case ResourceItem.WorkerCost:
				case ResourceItem.WorkerFirstSpruceUpCost:
				case ResourceItem.WorkerSecondSpruceUpCost:
					if(ResourceManager.Instance().GetAvailableBuilders() < mResourceValue[i]
						|| (i == (int)ResourceItem.WorkerFirstSpruceUpCost && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_FirstSet)
						|| (i == (int)ResourceItem.WorkerSecondSpruceUpCost && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet))
					{
						mResourceText[i].renderer.material.color = GUIConstant.RED;
					}
					break;
				// Priest
				case ResourceItem.PriestCost:
				case ResourceItem.PriestFirstSpruceUpCost:
				case ResourceItem.PriestSecondSpruceUpCost:
					if(ResourceManager.Instance().GetAvailablePriests() < mResourceValue[i]
						|| (i == (int)ResourceItem.PriestFirstSpruceUpCost && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_FirstSet)
						|| (i == (int)ResourceItem.PriestSecondSpruceUpCost && CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet))
					{
						mResourceText[i].renderer.material.color = GUIConstant.RED;
					}
					break;
				// Stone
				case ResourceItem.StoneCost:
					if(ResourceManager.Instance().GetStone() < mResourceValue[i])
					{
						mResourceText[i].renderer.material.color = GUIConstant.RED;
					}
					break;
				// Gold
				case ResourceItem.GoldCost:
					if(ResourceManager.Instance().GetGold() < mResourceValue[i])
					{
						mResourceText[i].renderer.material.color = GUIConstant.RED;
					}
					break;
			}
		}
	}
	
	// Update icons if any ghosted icon still exist
	void UpdateIcon()
	{
		// suceptible to have incorrect position problem.
		bool tempIsVisible = mIsVisible;
		// Reapplies the layout and per-item visibility each frame without changing the shown
		// state.
		mPlusSprite.hidden = !tempIsVisible;
		mMinusSprite.hidden = !tempIsVisible;
		UpdateItemPosition();
		for(int i = 0; i < (int)ResourceItem.ResourceItemCount; i++)
		{
			if(mResourceSprite[i] != null)
			{
				mResourceSprite[i].hidden = !(tempIsVisible && mIsResourceDisplayed[i]);
				mResourceText[i].renderer.enabled = (tempIsVisible && mIsResourceDisplayed[i]);
			}
		}
	}

	public void SetTitle(string localeID)
	{
		StringSizePair local = LocalizationManager.GetLocalizedText(localeID);
		mTitleText.text = local.str;
		mTitleText.gameObject.transform.localScale = new Vector3(1, 1, 1) * (float)local.FontScale();
	}
	
	/// <summary>
	/// The localized string has "%%" replaced by number. For example, "Needs %%" with 5 becomes
	/// "Needs 5". The scale comes from the localized entry's FontScale.
	/// </summary>
	public void SetTitleWithNumericalValue(string localeID, int number)
	{
		StringSizePair local = LocalizationManager.GetLocalizedText(localeID);
		mTitleText.text = local.str;
		mTitleText.text = mTitleText.text.Replace("%%", number.ToString());
		mTitleText.gameObject.transform.localScale = new Vector3(1, 1, 1) * (float)local.FontScale();
	}

	/// <summary>
	/// Clears only the values and display flags. The texts keep their old strings until SetValue
	/// overwrites them.
	/// </summary>
	public void ResetValue()
	{
		for(int i = 0; i < (int)ResourceItem.ResourceItemCount; i++)
		{
			mResourceValue[i] = 0;
			mIsResourceDisplayed[i] = false;
		}
	}
}
