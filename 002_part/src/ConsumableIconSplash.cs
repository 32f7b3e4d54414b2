/*
 * Shows a bonus indicator. The icon appears large at screen center (512, 384) and fades in over
 * TweenDuration, then slides into the "bar_bonus" background, which has itself slid in by 75
 * units, and is swapped for its "_small" variant. InitTimer starts a countdown measured from
 * ConsumablesManager's UsedBonus start time: past half the icon blinks, near the end a warning
 * sound plays and blinking speeds up, and at the end ClosePanel slides the bar back and destroys
 * the object. RestoreFromSerial, called before Start, skips the large icon and places the small
 * one once the bar has arrived.
 */
using UnityEngine;

public class ConsumableIconSplash : MonoBehaviour 
{
	private Sprite mIconSprite;
	private Sprite mBackgroundSprite;
	private UnityTween mTween;
	public  string 	 spriteName;
	
	private float mStartedTime;
	private float mBonusStartedTime;
	private float TweenDuration = 0.75f;
	private float TranslationDuration = 0.75f;
	/// <summary>
	/// A value of -1 means no countdown; InitTimer sets the real duration.
	/// </summary>
	private float mDuration = -1;
	
	private bool mIsTweenCompleted = false;
	/// <summary>
	/// Set by RestoreFromSerial; it must be true before Start runs for the large icon to be
	/// skipped.
	/// </summary>
	private bool Restored = false;
	private bool spawned = false;
	private float TweenSpeed = 0.5f;

	private Vector2	 StartingScale;
	private ResourceGUI			Res;
	// Use this for initialization
	
	void Start () 
	{
		Vector2 vvv = new Vector2(32, 64);
		Res = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
		SpawnBackground("bar_bonus", new Vector2(-2, 270) , vvv,-700 - 14);
		if(!Restored)
		{
			SpawnSprite(spriteName, new Vector2(512, 384));
			SetAlphaTween(mIconSprite, TweenDuration);
			mStartedTime = Time.time;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if(mIconSprite != null)
		{
			UpdateBonusIcon();
		}
		
		// On the restored path, the small icon is placed on the bar once, after the bar's slide-in
		// tween completes.
		if(Restored && mBackgroundSprite.GetGameObject().GetComponent<UnityTween>().mTweenCompleted && !spawned)
		{
			spawned = true;
			SpawnSprite(spriteName +"_small", new Vector2(mBackgroundSprite.GetCenterPosition().x, mBackgroundSprite.GetCenterPosition().y));
		}
		
		// With mDuration 10, blinking starts after 5 s and the warning at 9 s plays once, because
		// TweenSpeed is then 0.2. After 10 s the final sound plays, mDuration returns to -1 so
		// this block stops, and the panel closes.
		if(mDuration != -1 && mIconSprite != null)
		{
			if(Time.time - ConsumablesManager.Instance().UsedBonus.StartedTime > mDuration / 2)
			{
				float tResult = Equations.ChangeFloat(Time.time - ConsumablesManager.Instance().UsedBonus.StartedTime,0 , 1, TweenSpeed, Ease.EaseInOutSine);
				
				if(tResult < 0)
				{
					tResult = -tResult;
				}
				
				mIconSprite.SetColor(new Color(0 , 0, 0, tResult));
			}
			
			if(Time.time - ConsumablesManager.Instance().UsedBonus.StartedTime >= mDuration - (mDuration / 10))
			{
				if(TweenSpeed != 0.2f)
				{
					AudioManager.PlayOneShotSFX("038_bonus_running_out_Option1");
					TweenSpeed = 0.2f;
				}
			}
		
			if(Time.time - ConsumablesManager.Instance().UsedBonus.StartedTime > mDuration)
			{
				AudioManager.PlayOneShotSFX("038_bonus_running_out");
				mDuration = -1;
				ClosePanel();
			}
		}
	}
	
	public void ClosePanel()
	{
		if(mIconSprite != null)
		{
			mIconSprite.FreeSprite();	
			mIconSprite = null;
		}
		
		// The icon is freed before this check, so it goes even when the bar's GameObject is
		// already gone.
		if(mBackgroundSprite.GetGameObject() == null)
			return;
		
		UnityTween tTween = mBackgroundSprite.GetGameObject().AddComponent<UnityTween>();
		tTween.positions = new TweenPositionObject[1];
		
		TweenPositionObject tPObject = new TweenPositionObject();

		tPObject.delay = 0;
		tPObject.ease = Ease.EaseOutSine;
		tPObject.totalTime = 1;
		tPObject.tweenValue.x = mBackgroundSprite.GetCenterPosition().x;
		// Moves the bar back by the 75 units it slid in. CloseCompleted then destroys this
		// GameObject, whose OnDestroy frees the remaining sprites.
		tPObject.tweenValue.y = - mBackgroundSprite.GetCenterPosition().y + 75;
		tPObject.tweenValue.z = mBackgroundSprite.GetZ();
		tPObject.tweenUpdateDelegate = mBackgroundSprite.Transform;
		tPObject.tweenCompleteDelegate = CloseCompleted;
		tTween.positions[0] = tPObject;
		
		tTween.loopArray = false;
		
		tTween.Start();
	}
	
	public void CloseCompleted()
	{
		Object.Destroy(gameObject);
	}
	public void SpawnSprite(string spriteName, Vector2 position)
	{
		mIconSprite = SpriteSet.InstanciateSprite(spriteName);
	    // Records the sprite's native size so UpdateBonusIcon can shrink it from there.
	    StartingScale =  new Vector2(mIconSprite.width, mIconSprite.height);
        mIconSprite.SetSizeXY(StartingScale.x, StartingScale.y);
		
		mIconSprite.SetCenterPosition(position);
		mIconSprite.SetZ(-810);
	}
	
	public void RestoreFromSerial()
	{
		Res = GameObject.Find("ResourceGUI").GetComponent<ResourceGUI>();
		 mStartedTime = Time.time;
		 Restored = true;
	}
	
	public void SpawnBackground(string spriteName, Vector2 position, Vector2 offset, float zIndex)
	{
		mBackgroundSprite = SpriteSet.InstanciateSprite(spriteName);
		mBackgroundSprite.SetPosition(position.x, position.y, offset);
		mBackgroundSprite.SetZ(zIndex);
		mBackgroundSprite.SetDrawLayer(-1);
		
		UnityTween tTween = mBackgroundSprite.GetGameObject().AddComponent<UnityTween>();
		tTween.positions = new TweenPositionObject[1];
		
		TweenPositionObject tPObject = new TweenPositionObject();

		tPObject.delay = 0;
		tPObject.ease = Ease.EaseOutSine;
		tPObject.totalTime = 1;
		tPObject.tweenValue.x = mBackgroundSprite.GetCenterPosition().x;
		// Slides the bar in by 75 units over one second; the restored path waits for this tween to
		// complete.
		tPObject.tweenValue.y = - mBackgroundSprite.GetCenterPosition().y - 75;
		tPObject.tweenValue.z = zIndex;
		tPObject.tweenUpdateDelegate = mBackgroundSprite.Transform;
		tTween.positions[0] = tPObject;
		
		tTween.loopArray = false;
		
		tTween.Start();
	}
	
	
	protected void SetAlphaTween(Sprite sprite, float duration)
	{
		mTween = gameObject.AddComponent<UnityTween>();
		
		TweenSpriteAlphaObject tVector = null;
		
		mTween.spriteAlphas = new TweenSpriteAlphaObject[1];
		
		// Alpha starts at 0 to match the tween's start value.
		mIconSprite.SetColor(new Color(0,0,0,0));
		tVector = new TweenSpriteAlphaObject(sprite);
		tVector.ease = Ease.Linear;
		tVector.startValue = 0;
		tVector.tweenValue = 1;
		tVector.totalTime = duration;
		mTween.spriteAlphas[0] = tVector;
	
		mTween.Start();

	}

	private void UpdateBonusIcon()
	{
		// During the slide, the icon moves from (512, 384) toward the bar and loses 162 * tResult
		// in width and height; halfway it is 81 smaller on each axis. When the value reaches 1,
		// the large icon is swapped for the small variant only once, guarded by mIsTweenCompleted.
		if(Time.time - mStartedTime > TweenDuration && !Restored)
		{
			float tResult = Equations.ChangeFloat(Time.time - mStartedTime - TweenDuration,0 , 0.75f, TranslationDuration, Ease.Linear);

			if(tResult >= 1)
			{
				tResult = 1;
				
				if(!mIsTweenCompleted)
				{
					mIsTweenCompleted = true;
					
					// (512, 384) plus (bar center + (2, 0) - (512, 384)) is simply the bar center
					// shifted 2 in X.
					Vector2 tVector = new Vector2(mBackgroundSprite.GetCenterPosition().x + 2, mBackgroundSprite.GetCenterPosition().y);
					tVector-= new Vector2(512 , 384);
					mIconSprite.FreeSprite();
					SpawnSprite(spriteName+"_small",new Vector2(512f, 384f) +tVector);
				}
			}
			else
			{
					
					Vector2 tVector = new Vector2(mBackgroundSprite.GetCenterPosition().x + 2, mBackgroundSprite.GetCenterPosition().y);
					tVector -= (new Vector2(512 , 384));
					Vector2 centralPosition = new Vector2(512f, 384f);
					
					mIconSprite.SetCenterPosition(centralPosition + (tVector) * tResult);
					mIconSprite.SetZ(-850);
					mIconSprite.SetSizeXY(StartingScale.x - 162*tResult, StartingScale.y - 162*tResult);
			}
		}
	}
	
	public void InitTimer(float duration)
	{
		mDuration = duration;
	}

	void OnDestroy()
	{
		if(mIconSprite != null)
		{
			mIconSprite.FreeSprite();	
			mIconSprite = null;
		}
		if(mBackgroundSprite != null)
		{
			// The background is freed here whether or not the icon still exists.
			mBackgroundSprite.FreeSprite();
			mBackgroundSprite = null;
		}
	}
}
