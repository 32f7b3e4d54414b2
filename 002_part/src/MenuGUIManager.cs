/*
 * Builds the menu's static sprites and two eye animations, then drives them each frame from
 * Update. Update also checks a timer started in the constructor and fires endOfAnimation once when
 * its time is zero or more, then clears it. Update must be called every frame for the eyes to
 * blink and the callback to fire.
 */
using UnityEngine;

public class MenuGUIManager
{
	private const int toutiZ = -805;

	MenuGUIAnimatedObject mToutiEyeAnimation;
	MenuGUIAnimatedObject mHapouEyeAnimation;

	Sprite mWindowBottom;
	Sprite mMenuBG;

    Sprite mPersoBody;
	Sprite mLogoSprite;
    Sprite mAnimalSkin;

	Timer timer;

	//	End of Animation Callback
	public delegate void EndOfAnimation();
	public EndOfAnimation endOfAnimation = null;
	
	public MenuGUIManager()
	{
		CreateSprites();

		// Started here so Update can read it from the first frame.
		timer = new Timer();
		timer.resetTime();
		timer.startTime();
	}
	
	private void CreateSprites()
	{
        //  Constant DrawLayers/Z
        Vector2 universalScale = new Vector2(32, 64);

        mWindowBottom = SpriteSet.InstanciateSprite("left");
        mWindowBottom.hidden = false;
        mWindowBottom.SetCenterPosition(new Vector2(300, 655));
        mWindowBottom.SetDrawLayer((int)MenuDrawLayers.BACKGROUNDS);
        mWindowBottom.SetZ(-740);

        mMenuBG = SpriteSet.InstanciateSprite("menu_bg");
        mMenuBG.hidden = false;
        mMenuBG.SetPosition(new Vector2(664, 67));
        mMenuBG.SetDrawLayer((int)MenuDrawLayers.MENU_BG);
        mMenuBG.SetZ(-780);

		mLogoSprite = SpriteSet.InstanciateSprite("logo");
		mLogoSprite.hidden = false;
		mLogoSprite.SetPosition(new Vector2(255, 80));
		mLogoSprite.SetDrawLayer((int)MenuDrawLayers.BACKGROUNDS);
		mLogoSprite.SetZ(-750);

		//	Perso
		CreatePersoSpritesAndAnim();
	}
	
	void CreatePersoSpritesAndAnim()
	{
		//	Creation du body
		mPersoBody = SpriteSet.InstanciateSprite("body_hapou_touti");
        mPersoBody.hidden = false;
        mPersoBody.SetCenterPosition(new Vector2(562, 476));
        mPersoBody.SetDrawLayer((int)MenuDrawLayers.PPAL_PERSO);
        mPersoBody.SetZ(toutiZ);

		//	Eye animation
		mToutiEyeAnimation = new MenuGUIAnimatedObject();
        // Both eye objects sit at Z toutiZ + 5, which is -800, against the body's -805.
        mToutiEyeAnimation.Init("anim_eyes_touti".ToString(), new Vector2(560.6f, 244.6f), (int)MenuDrawLayers.PPAL_PERSO, toutiZ + 5);
        // Replays the blink every 5 to 9 whole seconds, redrawn after each one.
        mToutiEyeAnimation.AddSpriteAnimation("_default", 5, 10);
		
		//	Eye animation
		mHapouEyeAnimation = new MenuGUIAnimatedObject();
        mHapouEyeAnimation.Init("anim_eyes_hapou".ToString(), new Vector2(597f, 511), (int)MenuDrawLayers.PPAL_PERSO , toutiZ + 5);
        mHapouEyeAnimation.AddSpriteAnimation("_default", 5, 10);
    }

	public void Update()
	{
		mWindowBottom.Transform();
		mPersoBody.Transform();
		mToutiEyeAnimation.Update();
		mHapouEyeAnimation.Update();

		timer.Update();
		// The callback is cleared after its call, so it fires at most once per assignment; one
		// assigned later fires on the next Update while the time stays at zero or more.
		if(timer.getTime() >= 0 && endOfAnimation != null)
		{
			endOfAnimation.Invoke();
			endOfAnimation = null;
		}
	}
}
