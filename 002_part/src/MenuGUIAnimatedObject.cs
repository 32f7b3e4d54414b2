/*
 * Wraps one animated sprite and a list of timed triggers that either replay a named sprite
 * animation or restart a UnityTween component, optionally playing a one-shot sound when they fire.
 * Init must run first, because every Add method and Update use the sprite it creates. Each Add
 * call builds a MenuAnimation timer and registers a UnityTween under a caller-chosen ID in a
 * shared dictionary, so calls with the same ID append entries to one component. Equal frequency
 * bounds of zero or less mean endless: the effect starts at once and its timer never restarts it.
 * Update must run each frame to advance the timers and transform the sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuGUIAnimatedObject
{
	private Sprite mSprite;
	private int mZIndex;
	/// <summary>
	/// Set only by the pivot overload of AddRotationAnimation; when non-null, SetParent and
	/// GetGameObject act on it instead of the sprite, because the sprite then hangs beneath it.
	/// </summary>
	private GameObject mPivotObject;
	
	/// <summary>
	/// Timers walked by Update every frame; endless sprite loops added through AddSpriteAnimation
	/// keep no entry here.
	/// </summary>
	public List<MenuAnimation> mAnimationArray = new List<MenuAnimation>();
	
	/// <summary>
	/// One UnityTween per caller-chosen ID; several Add calls with the same ID append to that one
	/// component's arrays, so those entries start and stop together.
	/// </summary>
	private Dictionary<int, UnityTween> mTweenArray = new Dictionary<int, UnityTween>();

    private Vector2 mInitialPosition = Vector2.zero;

	public Dictionary<int, UnityTween> TweenArray
	{
		get
		{
			return mTweenArray;
		}
	}

    public Sprite sprite
    {
        get
        {
            return mSprite;
        }
    }

	public void Init(string spriteName, Vector2 pos, int drawLayer, int zIndex)
	{
		// Must run before any other method, since all of them use mSprite; the sprite is created
		// visible and placed by its center.
		mInitialPosition = pos;		
		mZIndex = zIndex;
		mSprite = SpriteSet.InstanciateAnimatedSprite(spriteName);
		mSprite.hidden = false;
		mSprite.SetCenterPosition(mInitialPosition);
		mSprite.SetDrawLayer(drawLayer);
		mSprite.SetZ(mZIndex);
	}

	public void Init(string spriteName, Vector2 pos, int drawLayer, int zIndex, Vector3 initialRotation)
	{
		Init(spriteName, pos, drawLayer, zIndex);
		
		// Sets world Euler angles on the sprite's client transform once the base Init has created
		// it.
		mSprite.client.transform.eulerAngles = initialRotation;
	}

	public void Update()
	{
		// Each timer gains this frame's deltaTime; once it reaches its randomly drawn threshold it
		// is re-rolled and its effect fires once.
		foreach(MenuAnimation av in mAnimationArray)
		{
	        av.Update();

	        if (av.IsTimeReached())
	        {
	            av.Reset();

	            // Endless tweens were started when added and keep running, so only one-shot tweens
	            // are re-enabled and restarted here; the lookup needs the ID registered by the Add
	            // call.
	            if (av.IsTweenAnimation && av.HasTweenComponent && !av.IsTweenLoop)
	            {
					mTweenArray[av.TweenComponentID].enabled = true;	
	                mTweenArray[av.TweenComponentID].Start();
	                if (!string.IsNullOrEmpty(av.SoundName))
	                {
	                    AudioManager.PlayOneShotSFX(av.SoundName);
	                }
	            }
	            else if (!string.IsNullOrEmpty(av.AnimationName))
	            {
	                // Passes false where the endless case in AddSpriteAnimation passes true.
	                mSprite.PlayAnim(av.AnimationName, false);
	                if (!string.IsNullOrEmpty(av.SoundName))
	                {
	                    AudioManager.PlayOneShotSFX(av.SoundName);
	                }
	            }
	        }
    	}
    	
		// Apart from the update delegate set on translation tweens, this is the only place the
		// class calls the sprite's Transform, so callers rely on Update for it.
		mSprite.Transform();
	}

	public void AddSpriteAnimation(string animationName, int minFrequency, int maxFrequency)
	{
        // Bounds equal and zero or less, e.g. (-1, -1), mean endless: the animation plays at once
        // and no timer is kept. Otherwise, e.g. (5, 10), a timer replays it every 5 to 9 whole
        // seconds.
        if (minFrequency == maxFrequency && minFrequency <= 0)
        {
            mSprite.PlayAnim(animationName, true);
        }
        else
        {
            MenuAnimation av = new MenuAnimation();
            av.Init(animationName, minFrequency, maxFrequency);

            mAnimationArray.Add(av);
        }
    }

	/// <summary>
	/// Only the first call for an ID adds a UnityTween to tweenObject and marks its MenuAnimation;
	/// later calls with that ID reuse the stored component and leave HasTweenComponent false on
	/// their own MenuAnimation.
	/// </summary>
	private void InitTweenComponent(MenuAnimation av, GameObject tweenObject)
	{
		if(!mTweenArray.ContainsKey(av.TweenComponentID))
		{
			mTweenArray[av.TweenComponentID] = tweenObject.AddComponent<UnityTween>();
			av.HasTweenComponent = true;
		}
	}

	public void AddAlphaAnimation(int tweenComponentID, float alphaFinalValue, float tweenDelay, float tweenTotalTime, Ease easeEffect, int minFrequency, int maxFrequency)
	{		
		MenuAnimation av = new MenuAnimation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);				
		
		InitTweenComponent(av, mSprite.GetGameObject());
									
		TweenSpriteAlphaObject[] spriteAlphaArray = mTweenArray[av.TweenComponentID].spriteAlphas;

		// Grows the existing alpha array by one and writes the new entry into the last slot,
		// keeping earlier entries for this ID; e.g. two entries become three, with index 2 taking
		// the new one.
		if(spriteAlphaArray.Length > 0)
		{
			spriteAlphaArray = (TweenSpriteAlphaObject[])ResizeArray(spriteAlphaArray, spriteAlphaArray.Length + 1);
		}
		else
		{
			spriteAlphaArray = new TweenSpriteAlphaObject[1];
		}

		TweenSpriteAlphaObject spriteAlphaObject  = new TweenSpriteAlphaObject(mSprite);
		spriteAlphaObject.delay = tweenDelay;
		spriteAlphaObject.ease = easeEffect;
		spriteAlphaObject.totalTime = tweenTotalTime;
		spriteAlphaObject.tweenValue = alphaFinalValue;
		spriteAlphaArray[spriteAlphaArray.Length - 1] = spriteAlphaObject;
		
		mTweenArray[av.TweenComponentID].spriteAlphas = spriteAlphaArray;
		
		// Same endless rule as AddSpriteAnimation: (-1, -1) starts the tween now with loopArray
		// set and flags the MenuAnimation so Update never restarts it; any other range leaves it
		// disabled until the timer fires. Because the component is shared per ID, the latest Add
		// call decides enabled and loopArray for all its entries.
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{		
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}
		
		mAnimationArray.Add(av);
	}
	
	public void AddAlphaAnimation(int tweenComponentID, float alphaFinalValue, float tweenDelay, float tweenTotalTime, Ease easeEffect)
	{
		// Passing -1, -1 selects the endless case.
		AddAlphaAnimation(tweenComponentID, alphaFinalValue, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
	}

	public void AddRotationAnimation(int tweenComponentID, Vector3 finalRotationValues, float tweenDelay, float tweenTotalTime, Ease easeEffect, int minFrequency, int maxFrequency, Vector2 pivotPosition)
    {
		// Builds a pivot at the sprite's position and Z, puts it between the sprite and its old
		// parent, then offsets the sprite by (-pivot.x, pivot.y) so turning the pivot swings the
		// sprite around that point; e.g. pivotPosition (10, 20) puts the sprite at local (-10, 20,
		// 0).
		mPivotObject = new GameObject("SpriteRotation" + tweenComponentID.ToString());
		mPivotObject.transform.position = mSprite.GetPosition();
		mPivotObject.transform.position += new Vector3(0, 0, mSprite.GetZ());
		mPivotObject.transform.parent = mSprite.client.transform.parent.transform;
		mSprite.client.transform.parent = mPivotObject.transform;
		mSprite.client.transform.localPosition = new Vector3(-pivotPosition.x, pivotPosition.y, 0);
		MenuAnimation av = new MenuAnimation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);				
		
		// The tween goes on the pivot, not the sprite, so the rotation turns the whole offset
		// arrangement.
		InitTweenComponent(av, mPivotObject);
									
		TweenRotationObject[] rotationArray = mTweenArray[av.TweenComponentID].rotations;

		if(rotationArray.Length > 0)
		{
			rotationArray = (TweenRotationObject[])ResizeArray(rotationArray, rotationArray.Length + 1);
		}
		else
		{
			rotationArray = new TweenRotationObject[1];
		}

		TweenRotationObject rotationObject = new TweenRotationObject();
		rotationObject.delay = tweenDelay;
		rotationObject.ease = easeEffect;
		rotationObject.totalTime = tweenTotalTime;
		rotationObject.tweenValue = finalRotationValues;
		rotationArray[rotationArray.Length - 1] = rotationObject;
		
		mTweenArray[av.TweenComponentID].rotations = rotationArray;
		
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;	
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}
		
		mAnimationArray.Add(av);
    }
    /// <summary>
    /// Rotates the sprite's own GameObject with no pivot; otherwise it follows the same append and
    /// endless rules as the pivot overload.
    /// </summary>
    public void AddRotationAnimation(int tweenComponentID, Vector3 finalRotationValues, float tweenDelay, float tweenTotalTime, Ease easeEffect, int minFrequency, int maxFrequency)
    {
		MenuAnimation av = new MenuAnimation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);				
		
		InitTweenComponent(av, mSprite.GetGameObject());
									
		TweenRotationObject[] rotationArray = mTweenArray[av.TweenComponentID].rotations;

		if(rotationArray.Length > 0)
		{
			rotationArray = (TweenRotationObject[])ResizeArray(rotationArray, rotationArray.Length + 1);
		}
		else
		{
			rotationArray = new TweenRotationObject[1];
		}

		TweenRotationObject rotationObject = new TweenRotationObject();
		rotationObject.delay = tweenDelay;
		rotationObject.ease = easeEffect;
		rotationObject.totalTime = tweenTotalTime;
		rotationObject.tweenValue = finalRotationValues;
		rotationArray[rotationArray.Length - 1] = rotationObject;
		
		mTweenArray[av.TweenComponentID].rotations = rotationArray;
		
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;	
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}
		
		mAnimationArray.Add(av);
    }
    
    public void AddRotationAnimation(int tweenComponentID, Vector3 finalRotationValues, float tweenDelay, float tweenTotalTime, Ease easeEffect)
    {
    	AddRotationAnimation(tweenComponentID, finalRotationValues, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
    }

	/// <summary>
	/// Same append and endless rules as AddAlphaAnimation, with the final scale as the tween
	/// target.
	/// </summary>
	public void AddScaleAnimation(int tweenComponentID, Vector3 finalScaleValues, float tweenDelay, float tweenTotalTime, Ease easeEffect, int minFrequency, int maxFrequency)
    {
		MenuAnimation av = new MenuAnimation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);				
		
		InitTweenComponent(av, mSprite.GetGameObject());
									
		TweenScaleObject[] scaleArray = mTweenArray[av.TweenComponentID].scales;

		if(scaleArray.Length > 0)
		{
			scaleArray = (TweenScaleObject[])ResizeArray(scaleArray, scaleArray.Length + 1);
		}
		else
		{
			scaleArray = new TweenScaleObject[1];
		}

		TweenScaleObject scaleObject = new TweenScaleObject();
		scaleObject.delay = tweenDelay;
		scaleObject.ease = easeEffect;
		scaleObject.totalTime = tweenTotalTime;
		scaleObject.tweenValue = finalScaleValues;
		scaleArray[scaleArray.Length - 1] = scaleObject;
		
		mTweenArray[av.TweenComponentID].scales = scaleArray;
		
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}
		
		mAnimationArray.Add(av);
    }

	public void AddScaleAnimation(int tweenComponentID, Vector3 finalScaleValues, float tweenDelay, float tweenTotalTime, Ease easeEffect)
    {
    	AddScaleAnimation(tweenComponentID, finalScaleValues, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
    }
        
	public void AddTranslationAnimation(int tweenComponentID, Vector2 translation, float tweenDelay, float tweenTotalTime, Ease easeEffect, int minFrequency, int maxFrequency)
    {
		MenuAnimation av = new MenuAnimation();
		av.Init(tweenComponentID, minFrequency, maxFrequency);
		
		InitTweenComponent(av, mSprite.GetGameObject());
									
		TweenPositionObject[] positionArray = mTweenArray[av.TweenComponentID].positions;

		if(positionArray.Length > 0)
		{
			positionArray = (TweenPositionObject[])ResizeArray(positionArray, positionArray.Length + 1);
		}
		else
		{
			positionArray = new TweenPositionObject[1];
		}

		TweenPositionObject positionObject = new TweenPositionObject();
		positionObject.delay = tweenDelay;
		positionObject.ease = easeEffect;
		positionObject.totalTime = tweenTotalTime;
        // The target is fixed now from the current center: x adds the offset, y is the negated
        // sum, z keeps the sprite's Z; e.g. center (100, 50) and translation (10, 20) give (110,
        // -70, Z). Later moves of the sprite do not change it.
        positionObject.tweenValue = new Vector3(mSprite.GetCenterPosition().x + translation.x, -(mSprite.GetCenterPosition().y + translation.y), mSprite.GetZ());

		// Has the sprite's Transform called during the tween, so the movement is applied without
		// waiting for Update.
		positionObject.tweenUpdateDelegate = mSprite.Transform;
		
		positionArray[positionArray.Length - 1] = positionObject;

		mTweenArray[av.TweenComponentID].positions = positionArray;
		
		if(minFrequency == maxFrequency && minFrequency <= 0)
		{
			mTweenArray[av.TweenComponentID].enabled = true;
			mTweenArray[av.TweenComponentID].loopArray = true;
			mTweenArray[av.TweenComponentID].Start();
			av.IsTweenLoop = true;
		}
		else
		{
			mTweenArray[av.TweenComponentID].enabled = false;
			mTweenArray[av.TweenComponentID].loopArray = false;
		}

		mAnimationArray.Add(av);
    }
    
	public void AddTranslationAnimation(int tweenComponentID, Vector3 translation, float tweenDelay, float tweenTotalTime, Ease easeEffect)
    {
    	// Only x and y are used; the cast to Vector2 drops z.
    	AddTranslationAnimation(tweenComponentID, (Vector2)translation, tweenDelay, tweenTotalTime, easeEffect, -1, -1);
    }
	
	/// <summary>
	/// Copies the first min(old, new) elements into a fresh array of the same element type; extra
	/// slots keep their default value, so callers fill the last slot themselves.
	/// </summary>
	private static System.Array ResizeArray(System.Array oldArray, int newSize)
	{
		int oldSize = oldArray.Length;
		System.Type elementType = oldArray.GetType().GetElementType();
		System.Array newArray = System.Array.CreateInstance(elementType, newSize);
		int preserveLength = System.Math.Min(oldSize, newSize);
		if (preserveLength > 0)
		{
			System.Array.Copy(oldArray, newArray, preserveLength);
		}
		
		return newArray; 
	}

	/// <summary>
	/// Once a pivot exists the sprite is its child, so the pivot is moved instead to keep the
	/// rotation setup intact.
	/// </summary>
	public void SetParent(GameObject parent)
	{	
		if(mPivotObject ==  null)
		{
			mSprite.client.transform.parent = parent.transform;
		}
		else
		{
			mPivotObject.transform.parent = parent.transform;
		}
	}	
		
	public GameObject GetGameObject()
	{
		if(mPivotObject == null)
		{
			return mSprite.GetGameObject();
		}
		else
		{
			return mPivotObject;
		}
	}
	
	/// <summary>
	/// Only position tweens are reached: tweenID must be registered and arrayIndex must lie within
	/// its positions array, e.g. 0 for the first AddTranslationAnimation with that ID.
	/// </summary>
	public void SetTweenCompleteDelegate(int tweenID, int arrayIndex, BaseTweenObject.TweenCompleteDelegate del)
	{
        mTweenArray[tweenID].positions[arrayIndex].SetTweenCompleteDelegate(del);
    }

	public void StopAnimation(string animName)
	{
		// Stops whatever animation the sprite is playing.
		mSprite.StopAnim();
	}
    
    /// <summary>
    /// Attaches the sound to every MenuAnimation already added with this tween ID, so call it after
    /// the Add method; the sound plays in Update only when a timed trigger fires, never for endless
    /// tweens.
    /// </summary>
    public void PlaySoundOnAnimStart(int tweenID, string soundName)
    {
    	foreach(MenuAnimation av in mAnimationArray)
		{
			if(av.TweenComponentID == tweenID)
			{
				av.SoundName = soundName;
			}
		}
    }
    
    /// <summary>
    /// Matches sprite animations by name; an endless AddSpriteAnimation keeps no MenuAnimation, so
    /// nothing matches it.
    /// </summary>
    public void PlaySoundOnAnimStart(string animName, string soundName)
    {
		foreach(MenuAnimation av in mAnimationArray)
		{
			if(av.AnimationName == animName)
			{
				av.SoundName = soundName;
			}
		}
	}

	/// <summary>
	/// Timer for one trigger, holding either a sprite animation name or a tween ID plus a random
	/// delay redrawn on each Reset.
	/// </summary>
	public class MenuAnimation
	{
		public enum AnimationType
		{
			Sprite,
			Tween,
			None
		}
		
		private string mAnimationName;
		private int mTweenComponentID = -1;
		
		private AnimationType mAnimationType = AnimationType.None;
		
		private bool mHasTweenComponent = false;
		private bool mIsTweenLoop = false;

		private string mSoundName = null;
		
		private int mMinFrequency;
		private int mMaxFrequency;
		/// <summary>
		/// Whole seconds from Random.Range(min, max), which excludes max, so (5, 10) yields 5 to 9;
		/// equal bounds yield that value, so (-1, -1) gives -1 and the time is reached every frame.
		/// </summary>
		private int mNextTrigger;
		/// <summary>
		/// Seconds summed from Time.deltaTime since the last Reset.
		/// </summary>
		private float mReferenceTime;
		/// <summary>
		/// Makes the next IsTimeReached return true once regardless of elapsed time; it clears
		/// itself.
		/// </summary>
		public bool ForceAnim = false;
		
		public MenuAnimation()
		{			
		}
		
		/// <summary>
		/// Shared tail of both typed overloads; draws the first delay.
		/// </summary>
		public void Init(int minFrequency, int maxFrequency)
		{
			mMinFrequency = minFrequency;
			mMaxFrequency = maxFrequency;
			Reset();
		}
		
		public void Init(string animationName, int minFrequency, int maxFrequency)
		{
            mAnimationName = animationName;
			mAnimationType = AnimationType.Sprite;
			Init(minFrequency, maxFrequency);
		}

		public void Init(int tweenComponentID, int minFrequency, int maxFrequency)
		{
			mTweenComponentID = tweenComponentID;
			mAnimationType = AnimationType.Tween;
			Init(minFrequency, maxFrequency);
		}

		public void Reset()
		{
			mNextTrigger = Random.Range(mMinFrequency, mMaxFrequency);
			mReferenceTime = 0.0f;
		}

		public void Update()
		{
			mReferenceTime += Time.deltaTime;
		}
		
		public bool IsTimeReached()
		{
            if (mReferenceTime >= mNextTrigger || ForceAnim)
            {
                ForceAnim = false;
                return true;
            }

            return false;
        }
        
        public string AnimationName
        {
        	get
        	{
        		return mAnimationName;
        	}
        	set
        	{
        		mAnimationName = value;
        	}
        }
        
        public string SoundName
        {
        	get { return mSoundName; }
        	set { mSoundName = value; }
        }
        
        public bool IsTweenAnimation
        {
        	get
        	{
        		return mAnimationType == AnimationType.Tween;
        	}
        }
        
        public bool IsSpriteAnimation
        {
        	get
        	{
        		return mAnimationType == AnimationType.Sprite;
        	}
        }
        
        public int TweenComponentID
        {
        	get
        	{
        		return mTweenComponentID;
        	}
        	set
        	{
        		mTweenComponentID = value;
        	}
        }
        
        public bool HasTweenComponent
        {
        	get
        	{
        		return mHasTweenComponent;
        	}
        	set
        	{
        		mHasTweenComponent = value;
        	}
        }
        
        public bool IsTweenLoop
        {
        	get
        	{
        		return mIsTweenLoop;
        	}
        	set
        	{
        		mIsTweenLoop = value;
        	}
        }
	}
}
