/*
 * A resource pickup that pops out of a spot, arcs sideways and grants its reward once used. Start
 * draws the icon, registers the item in ResourceManager's collectable list and begins a looping
 * pulse. Update drives a two-phase arc, keeps the collider on the sprite, and marks the item Used
 * after DelayBeforeUse seconds when AutoUse is set, or on a raycast hit. Using it swaps the pulse
 * for a short squash tween; once that tween reports completion, Activate applies the reward by
 * mType, credits objectives and achievements, removes the item from the list and destroys it.
 * PrepareSerialization and Deserialize carry quantity, type and last position through saving.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CollectableItem : BaseConsumable
{
    /// <summary>
    /// Objective source credited on activation. minEmbellish and maxEmbellish share the values of
    /// embelish01 (3) and embelish06 (8), so the range test in SetValues covers exactly the six
    /// embellish events.
    /// </summary>
    public enum ObjectiveEvent
	{
		None,
		Bank,
		Market,
		embelish01,
		embelish02,
		embelish03,
		embelish04,
		embelish05,
		embelish06,
		
		minEmbellish = 3,
		maxEmbellish = 8
	}
    protected int mQuantity = 0;
    protected Vector2 mPosition = Vector2.zero;
    protected Vector2 mOffset = Vector2.zero;

	/// <summary>
	/// Chooses the reward, icon, feedback sprite and sound. Its ToString name is what
	/// PrepareSerialization stores and GetResourceType parses back.
	/// </summary>
	public ResourceType mType;
	
	private ObjectiveEvent mEvent = ObjectiveEvent.None;

	/// <summary>
	/// Sprite center from the latest frame that had a sprite. It is the spot for the feedback in
	/// Activate and the position that gets saved.
	/// </summary>
	private Vector2 mLastPosition = Vector2.zero;
	
	private float SizeX;
	private float SizeY;
	
	public bool AddToBank = false;
	
    /// <summary>
    /// Phase 1 runs first and hands over to phase 2. A deserialized item has both cleared, so it
    /// stays where it was saved.
    /// </summary>
    public bool TweenPhase1 = true;
    public bool TweenPhase2 = false;

    /// <summary>
    /// Set only once, by auto-use or a tap. It blocks a second use and makes Update wait for the
    /// squash tween to finish before calling Activate.
    /// </summary>
    public bool Used = false;
    public float TweenStartedTime = 0;
	
	public bool AutoUse = true;
	public float TweenSpeed = 0.5f;
	/// <summary>
	/// Seconds before AutoUse fires; Start overwrites it with the COLLECTABLE_DELAY config value.
	/// </summary>
	public float DelayBeforeUse;

	/// <summary>
	/// Copies filled by PrepareSerialization. Call it right before serializing, or these fields
	/// keep the values from the previous call.
	/// </summary>
	[SimpleAttribute]
	int			mSerializeQuantity = 0;
	[SimpleAttribute]
	string		mSerializeStringType = string.Empty;
	[Vector2Attribute]
	Vector2		mSerializePosition = Vector2.zero;
	
    /// <summary>
    /// Horizontal direction of the arc, +1 or -1, chosen in RandomizeSide.
    /// </summary>
    int rdm = 1;
	
	public int Quantity
	{
		get{ return mQuantity;}
		set{mQuantity = value;}
	}
	
	public Vector2 Position
	{
		get{ return mPosition;}
		set{mPosition = value;}
	}
	
	public Vector2 Offset
	{
		get{ return mOffset;}
		set{mOffset = value;}
	}
	
	public ObjectiveEvent mObjectiveEvent
	{
		get{ return mEvent;}
		set{mEvent = value;}
	}
	
	/// <summary>
	/// Saves mLastPosition rather than mPosition, so a restored item reappears where its sprite was
	/// in the last frame, not at its spawn point.
	/// </summary>
	public void PrepareSerialization()
	{
		mSerializeStringType = mType.ToString();
		mSerializeQuantity = mQuantity;
		mSerializePosition = mLastPosition;
	}
	
	/// <summary>
	/// Expects Fields[1..3] as "key=value" entries: quantity, type, and position as "x|y". A
	/// missing '=' or '|' throws; an unknown type becomes Food.
	/// </summary>
	public static new void Deserialize(string[] Fields)
	{
		// Field 3 such as "key=12.5|40" gives (12.5, 40). Position and quantity are parsed before
		// the GameObject exists, so a malformed value there throws without leaving an empty object
		// behind.
		string[] posAsString = Fields[3].Split('=')[1].Split('|');
		Vector2 value = new Vector2(float.Parse( posAsString[0]) , float.Parse( posAsString[1]));
		int val = int.Parse(Fields[1].Split('=')[1]);
		
		// Values are set here, before Unity runs Start on the new component, because Start spawns
		// the sprite at mPosition. The offset is zero and CreateCollectableFromSerialize clears
		// the arc phases.
		GameObject AgentGO = new GameObject();
		CollectableItem pItem = AgentGO.AddComponent<CollectableItem>();
		    pItem.CreateCollectableFromSerialize(val,value,Vector2.zero, GetResourceType(Fields[2].Split('=')[1]));
	}
	
    void Start()
    {
		DelayBeforeUse = GlobalConfig.GetOrCreate().GetIntValue("COLLECTABLE_DELAY");
		// A duration of 0 becomes -1, which Update treats as no fading at all.
		if(mDuration == 0)
		{
			mDuration = -1f;
		}
		
        SpawnSprite(GetIconSprite(), mPosition, new Vector2(50f, 50f));
        CreateBoxCollider();

		mStartedTime = Time.time;
		
		// Activate removes the item from this list again.
		ResourceManager.Instance().GetCollectables().Add(this);
		
        RandomizeSide();

        addStartingTween();
    }
    
    void RandomizeSide()
    {
        // Random.Range on ints excludes 100, so 0 to 50 (51 values) give +1 and 51 to 99 (49
        // values) give -1.
        int tRdm = UnityEngine.Random.Range(0, 100);

        if (tRdm < 51)
            rdm = 1;
        if (tRdm >= 51)
            rdm = -1;
    }
    
  
	void Update()
	{
	    mSprite.Transform();
		
        if(TweenPhase1)
        {
            // Phase 1 moves X linearly in the chosen direction while Y follows a bouncing ease;
            // the sprite goes to mPosition plus (offset.x * tMoveX * rdm, -offset.y * tMoveY).
            // Once the Y value drops below -1, phase 2 takes over with its own start time.
            float tMoveY = Equations.ChangeFloat(Time.time - mStartedTime + 0.5f, 0, 1,0.75f,Ease.EaseInBounce);
            float tMoveX = Equations.ChangeFloat(Time.time - mStartedTime,0,1,0.5f,Ease.Linear);
            if(mSprite != null)
                mSprite.SetCenterPosition(mPosition + new Vector2(mOffset.x* tMoveX*rdm , -mOffset.y * tMoveY));
            if (tMoveY < -1.0f)
            {
                TweenPhase1 = false;
                TweenPhase2 = true;
                TweenStartedTime = Time.time;
            }
        }
        if (TweenPhase2)
        {
            // Phase 2 starts from mPosition shifted by the whole offset and adds a smaller bounce
            // at one fifth of the offset. For example, an offset of (-30, 20) scales the tween
            // values by 6 and 4. Its Y uses TweenStartedTime, while X still uses mStartedTime.
            float tMovePhase2Y = Equations.ChangeFloat(Time.time - TweenStartedTime + 0.5f, 0, 2, 0.75f, Ease.EaseInBounce);
            float tMoveX = Equations.ChangeFloat(Time.time - mStartedTime, 0, 1, 0.5f, Ease.Linear);
            if(mSprite != null)
                mSprite.SetCenterPosition(mPosition + new Vector2(mOffset.x * rdm, mOffset.y) + new Vector2((mOffset.x/5) * (float)rdm * tMoveX, -(mOffset.y/5) * tMovePhase2Y));
            if (tMovePhase2Y < -1.0f)
            {
                TweenPhase2 = false;
            }
        }
        if(mSprite != null)
        {
            // The collider follows the sprite each frame, using the sprite's Y negated and fixed
            // depths for both collider and sprite.
            collider.GetComponent<BoxCollider>().center = new Vector3(mSprite.GetCenterPosition().x, -mSprite.GetCenterPosition().y, -800);
            mSprite.SetZ(-600);
        }

		// After DelayBeforeUse seconds the item is used without a tap and metrics receive true; a
		// tap sends false instead.
		if(AutoUse && Time.time - mStartedTime > DelayBeforeUse && !Used && !Used)
		{
			Used = true;
            addFinalTween();
			InGameMetrics.Instance().EventOnCollectable(true , Time.time - mStartedTime);
		}

		if (mDuration != -1f)
		{
			UpdateDuration();
		}
	    if (mSprite != null)
	        mLastPosition = mSprite.GetCenterPosition();
		// Activate waits for the tween on the sprite to complete. addFinalTween has already
		// replaced the looping pulse, so the flag read here belongs to the squash tween.
		if(Used && mSprite.GetGameObject().GetComponent<UnityTween>().mTweenCompleted)
		{
			Activate();
		}

		base.Update();
	}
	
	private void UpdateDuration()
	{
		// Fading starts at two thirds of mDuration and speeds up from nine tenths. With mDuration
		// 9, the icon blinks from 6 s and switches to TweenSpeed 0.2 at 8.1 s. The eased value is
		// made positive and used as the alpha of a black tint.
		if(Time.time - mStartedTime >= mDuration - (mDuration / 3))
		{
			float tResult = Equations.ChangeFloat(Time.time - mStartedTime,0 , 1, TweenSpeed, Ease.EaseOutSine);
			
			if(tResult < 0)
			{
				tResult = -tResult;
			}
			
			mSprite.SetColor(new Color(0 , 0, 0, tResult));
		}
		
		if(Time.time - mStartedTime >= mDuration - (mDuration / 10))
		{
			TweenSpeed = 0.2f;
		}
	}
	
	public void OnHitByRayCast(int nbHits)
	{
		if(!Used)
		{
			InGameMetrics.Instance().EventOnCollectable( false, Time.time - mStartedTime);
			Used = true;
            addFinalTween();
		}
	}
	
	/// <summary>
	/// Order: leave the collectable list, apply the reward, then play the sound and show the
	/// "+quantity" feedback at mLastPosition.
	/// </summary>
	private void Activate()
	{
		ResourceManager.Instance().GetCollectables().Remove(this);
		
		SetValues();
		
		AudioManager.PlayOneShotSFX(GetSFX());
        ResourceAddedFeedback.CreateFeedback(mLastPosition, GetEffectSprite(), "+" + mQuantity);

        if (AddToBank)
        {
            // Integer division: a quantity of 7 gives 3 to the smokers, and 1 gives 0.
            BuildingManager.Instance().AddGoldToSmokers(mQuantity/2);
        }
        
		Destroy();
	}
	
	private string GetIconSprite()
	{
		// Worker icons follow the current spruce type; types not listed get an empty name.
		switch (mType)
		{
		case ResourceType.Priest:
			return "icon_big_create_woman";
		case ResourceType.Worker:
			if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
				return "icon_big_create_man";
			else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
				return "icon_big_create_brown_mamoth";
			else 
				return "icon_big_create_trice";
		case ResourceType.Food:
			return "icon_collect_gold";
		case ResourceType.Stone:
			return "icon_collect_stone";
		case ResourceType.SpruceFirstSet:
			return "icon_big_upgrade_mamoth";
		case ResourceType.SpruceSecondSet:
			return "icon_big_upgrade_trice_ostrish";
		default:
			return "";
		}
	}
	
    private string GetEffectSprite()
    {
        switch (mType)
        {
            case ResourceType.Priest:
                return "icon_count_woman";
            case ResourceType.Worker:
                if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
                    return "icon_count_man";
                else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                    return "icon_count_brown_mamoth";
                else
                    return "icon_count_trice";
            case ResourceType.Food:
                return "icon_count_steak";
            case ResourceType.Stone:
                return "icon_count_rock";
            case ResourceType.SpruceFirstSet:
                return "top_icon_brown_mamoth";
            case ResourceType.SpruceSecondSet:
                return "top_icon_triceratops";
            default:
                return "";
        }
    }

    private static Dictionary<string, int> BonusCount;
	/// <summary>
	/// Quantity is ignored for the two spruce types, which change every character instead.
	/// Objectives and the GoldFromTrees achievement are credited with mQuantity whatever the type.
	/// </summary>
	private void SetValues()
	{
		switch (mType)
		{
		case ResourceType.Priest:
			ResourceManager.Instance().ChangeTotalPriest(mQuantity);
			break;
		case ResourceType.Worker:
            ResourceManager.Instance().ChangeTrainedBuilder(mQuantity);
			break;
		case ResourceType.Food:
			ResourceManager.Instance().ChangeFoodRessource(mQuantity);
			break;
		case ResourceType.Stone:
			ResourceManager.Instance().ChangeStoneRessource(mQuantity);
			break;
		case ResourceType.SpruceFirstSet:
			CharacterManager.Instance().SpruceAllCharacters(SpruceType.SpruceType_FirstSet);
			break;
		case ResourceType.SpruceSecondSet:
			CharacterManager.Instance().SpruceAllCharacters(SpruceType.SpruceType_SecondSet);
			break;
		}
		
		RegisterObjective();
		if(mEvent >= ObjectiveEvent.minEmbellish && mEvent <= ObjectiveEvent.maxEmbellish)
		{
			AchievementManager.Instance.Get<CountAchievement>("GoldFromTrees").AddToCount(mQuantity);
		}
	}
	
	private void RegisterObjective()
	{
		// Forwards mQuantity to the objective handler that matches mEvent; None does nothing.
		switch (mEvent)
		{
			case ObjectiveEvent.Bank:
				ObjectiveEventManager.Instance().OnEventXGoldFromTemple(mQuantity);
				break;
		
			case ObjectiveEvent.Market:
				ObjectiveEventManager.Instance().OnEventXGoldFromMarket(mQuantity);
				break;
				
			case ObjectiveEvent.embelish01:
				ObjectiveEventManager.Instance().OnEventXGoldFromEmbellish01(mQuantity);
				break;
				
			case ObjectiveEvent.embelish02:
				ObjectiveEventManager.Instance().OnEventXGoldFromEmbellish02(mQuantity);	
				break;
				
			case ObjectiveEvent.embelish03:
				ObjectiveEventManager.Instance().OnEventXGoldFromEmbellish03(mQuantity);	
				break;
				
			case ObjectiveEvent.embelish04:
				ObjectiveEventManager.Instance().OnEventXGoldFromEmbellish04(mQuantity);	
				break;
				
			case ObjectiveEvent.embelish05:
				ObjectiveEventManager.Instance().OnEventXGoldFromEmbellish05(mQuantity);
				break;
				
			case ObjectiveEvent.embelish06:
				ObjectiveEventManager.Instance().OnEventXGoldFromEmbellish06(mQuantity);
				break;
		}
	}
	
	private string GetSFX()
	{
		switch (mType)
		{
		case ResourceType.Priest:
			return "008_priest_training_complete";
		case ResourceType.Worker:
			return "007_worker_training_completed";
		case ResourceType.Food:
			return "018_money_gained";
		case ResourceType.Stone:
			return "019_stone_gained";
		case ResourceType.SpruceFirstSet:
			return "075_mount_1_completed";
		case ResourceType.SpruceSecondSet:
			return "082_mount_2_completed";
		default:
			return "";
		}
	}
	
	private static ResourceType GetResourceType(string stringType)
	{
		// Matching is case-sensitive, so "food" falls to the default like any other unlisted
		// string.
		switch (stringType)
		{
		case "Food":
			return ResourceType.Food;
		case "Stone":
			return ResourceType.Stone;
		case "Worker":
			return ResourceType.Worker;
		case "Priest":
			return ResourceType.Priest;
		case "SpruceFirstSet":
			return ResourceType.SpruceFirstSet;
		case "SpruceSecondSet":
			return ResourceType.SpruceSecondSet;
		default:
			return ResourceType.Food;
		}
	}
    public void SetCollectable(int value, Vector2 pos,Vector2 Offset , ResourceType type)
    {
        // Spawn points with Y above 537.6 ignore the caller's offset and use (-30, 20) instead.
        if (pos.y > 537.6f)
        {
            Offset = new Vector2(-30, 20);
        }
        mQuantity = value;

        Position = pos;
        mOffset = Offset;
        mType = type;
    }
	
	

	public void CreateCollectableFromSerialize(int value, Vector2 pos,Vector2 Offset , ResourceType type)
	{
        // Clearing both arc phases keeps the restored item at its saved position with no pop-out
        // motion.
        SetCollectable(value, pos, Offset, type);
        TweenPhase1 = false;
        TweenPhase2 = false;
	}

	public void SetObjectiveEvent(ObjectiveEvent eventType)
	{
		// Same effect as setting the mObjectiveEvent property.
		mEvent = eventType;
	}

    private void addFinalTween()
    {
        // The existing UnityTween (the looping pulse) is removed with DestroyImmediate, because
        // Unity's deferred Destroy would leave it attached for this frame and GetComponent could
        // still return it. The new tween squashes to 1.5 x 0.75, then stretches to 0.75 x 1.5,
        // 0.05 s each, without looping.
        if (mSprite.GetGameObject().GetComponent<UnityTween>())
            DestroyImmediate(mSprite.GetGameObject().GetComponent<UnityTween>());
        UnityTween tTween = mSprite.GetGameObject().AddComponent<UnityTween>();
        tTween.scales = new TweenScaleObject[2];
        TweenScaleObject tSObject = new TweenScaleObject();

        tSObject.delay = 0;
        tSObject.ease = Ease.EaseOutSine;
        tSObject.totalTime = 0.05f;
        tSObject.tweenValue.x = 1.5f;
        tSObject.tweenValue.y = 0.75f;
        tSObject.tweenValue.z = 0.0f;
        
        tTween.scales[0] = tSObject;

        tSObject = new TweenScaleObject();

        tSObject.delay = 0.05f;
        tSObject.ease = Ease.EaseOutSine;
        tSObject.totalTime = 0.05f;
        tSObject.tweenValue.x = 0.75f;
        tSObject.tweenValue.y = 1.5f;
        tSObject.tweenValue.z = 0.0f;

        tTween.scales[1] = tSObject;

        tTween.Start();
    }

    private void addStartingTween()
    {
        // Grows to 1.2 over 0.5 s, returns to 1 over the next 0.5 s, and loops until addFinalTween
        // replaces it.
        UnityTween tTween = mSprite.GetGameObject().AddComponent<UnityTween>();
        tTween.scales = new TweenScaleObject[2];
        TweenScaleObject tSObject = new TweenScaleObject();

        tSObject.delay = 0;
        tSObject.ease = Ease.EaseOutSine;
        tSObject.totalTime = 0.5f;
        tSObject.tweenValue.x = 1.2f;
        tSObject.tweenValue.y = 1.2f;
        tSObject.tweenValue.z = 0.0f;

        tTween.scales[0] = tSObject;

        tSObject = new TweenScaleObject();

        tSObject.delay = 0.5f;
        tSObject.ease = Ease.EaseOutSine;
        tSObject.totalTime = 0.5f;
        tSObject.tweenValue.x = 1f;
        tSObject.tweenValue.y = 1f;
        tSObject.tweenValue.z = 0.0f;

        tTween.scales[1] = tSObject;

        tTween.loopArray = true;

        tTween.Start();
    }
}
