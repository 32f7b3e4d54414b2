/*
 * Base component for timed bonuses. It saves and restores a bonus as '&'-separated text, expires
 * the bonus after its duration, and holds the sprites, effects and sound that subclasses create.
 * Subclasses call base.Start from their own Start, which runs Init and restarts the clock, and
 * then register themselves in the shared bonus dictionary. Their Destroy overrides remove that
 * registration before base.Destroy frees shared resources and the GameObject. Deserialize rebuilds
 * a bonus from split text, makes it the manager's UsedBonus and recreates its icon, leaving the
 * rest of the setup to the new component's Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BaseConsumable : MonoBehaviour
{
    protected float mStartedTime = Time.time;

    /// <summary>
    /// Seconds the bonus lasts. Init turns 0 into -1, which Update treats as never expiring.
    /// </summary>
    protected float mDuration = 0;
    protected float mFactor = 0;
    protected int mQuantity = 0;

    /// <summary>
    /// Shared dictionary fetched in Init. Subclasses add their BonusType key on start and remove it
    /// on destroy.
    /// </summary>
    protected Dictionary<ConsumablesManager.BonusType, float> BonusDictionary;
    protected UnityTween mTween;
    protected Sprite mSprite;
    protected Sprite mEffectSprite;
    protected string mAnimationName;
    protected GameObject mGlowParticules;
    protected GameObject mFlashEffect;
    protected GameObject mCameraEffect;
    protected Vector2 mPosition = Vector2.zero;
    public ConsumableIconSplash mIcon;
    protected AudioSource mLoopingSound;

    public bool AutoUse = false;
    public bool Consumed = false;
    /// <summary>
    /// When true, Start skips the screen flash effect.
    /// </summary>
    public bool RestoredFromSerial = false;

    public float Duration
    {
        get
        {
            return mDuration;
        }
        set{
            mDuration = value;
        }
    }

    public float Factor
    {
        get
        {
            return mFactor;
        }
        set{
            mFactor = value;
        }
    }

    public float StartedTime
    {
        get
        {
            return mStartedTime;
        }
        set
        {
            mStartedTime = value;
        }
    }

    public int Quantity
    {
        get
        {
            return mQuantity;
        }
        set
        {
            mQuantity = value;
        }
    }

    public Vector2 Position
    {
        get { return mPosition; }
        set { mPosition = value; }
    }

    /// <summary>
    /// Fields are joined with a trailing '&amp;': 0 type name, 1 Consumed, 2 Factor, 3 seconds
    /// left, 4 Quantity, 5 and 6 position. Deserialize reads the same indices, and subclasses may
    /// append more after index 6.
    /// </summary>
    public virtual string Serialize()
    {
        string Serialized = string.Empty;
        Serialized += this.GetType().ToString()+"&";
        Serialized += Consumed+"&";
        Serialized += Factor + "&";
        // Writes the remaining time, not the full duration: a 30 s bonus started at 10 s and saved
        // at 25 s writes 15.
        Serialized += (Duration - (Time.time - mStartedTime)) + "&";
        Serialized += Quantity+ "&";
        Serialized += Position.x + "&";
        Serialized += Position.y + "&";

        return Serialized;
    }

    /// <summary>
    /// Expects the saved string already split on '&amp;'. Each type restores only the fields it
    /// uses. The new component's Start runs later, so Init and the subclass setup happen after
    /// these values are set.
    /// </summary>
    public static void Deserialize(string[] Serial)
    {
        GameObject ConsumableGameObject = new GameObject();

        switch( Serial[0])
        {
            case "AddGoldConsumable":
                AddGoldConsumable AGC = ConsumableGameObject.AddComponent<AddGoldConsumable>();
                AGC.Consumed = bool.Parse(Serial[1]);
                AGC.Quantity = int.Parse(Serial[4]);
                ConsumablesManager.Instance().UsedBonus = AGC;
                break;
            case "AddStoneConsumable":
                AddStoneConsumable ASC = ConsumableGameObject.AddComponent<AddStoneConsumable>();
                ASC.Consumed = bool.Parse(Serial[1]);
                ASC.Quantity = int.Parse(Serial[4]);
                ConsumablesManager.Instance().UsedBonus = ASC;
                break;
            case "GrowthConsumable":
                GrowthConsumable GC = ConsumableGameObject.AddComponent<GrowthConsumable>();
                GC.Factor = float.Parse(Serial[2]);
                ConsumablesManager.Instance().UsedBonus = GC;
                break;
            case "RentConsumable":
                RentConsumable RC = ConsumableGameObject.AddComponent<RentConsumable>();
                RC.Factor = float.Parse(Serial[2]);
                ConsumablesManager.Instance().UsedBonus = RC;
                break;
            case "RunningSpeedConsumable":
                RunningSpeedConsumable RSC = ConsumableGameObject.AddComponent<RunningSpeedConsumable>();
                RSC.Factor = float.Parse(Serial[2]);
                ConsumablesManager.Instance().UsedBonus = RSC;
                break;
            case "TimePauseConsumable":
                TimePauseConsumable TPC = ConsumableGameObject.AddComponent<TimePauseConsumable>();
                TPC.Duration = float.Parse(Serial[3]);
                ConsumablesManager.Instance().UsedBonus = TPC;
                break;
            case "MagnifyingGlassBonus":
                MagnifyingGlassBonus MGB = ConsumableGameObject.AddComponent<MagnifyingGlassBonus>();
                MGB.Duration = float.Parse(Serial[3]);
                ConsumablesManager.Instance().UsedBonus = MGB;
                break;
            case "ShowHiddenBonus":
                ShowHiddenBonus SHB = ConsumableGameObject.AddComponent<ShowHiddenBonus>();
                SHB.Duration = float.Parse(Serial[3]);
                // Index 8 holds the '|'-led list that ShowHiddenBonus.Serialize writes after the
                // count at index 7. It is restored here, before Start reads that list to spawn the
                // hidden items.
                Debug.Log(Serial[8]);
                SHB.RestoreListFormSerial(Serial[8].Split('|'));
                ConsumablesManager.Instance().UsedBonus = SHB;
                break;
            default:
                Debug.LogError("Unkown bonus : "+Serial[0]);
                break;
        }


        // The icon is rebuilt separately and named by the restored component's GetSpriteName.
        GameObject iconGO = new GameObject("ConsumableIcon");
        ConsumablesManager.Instance().BonusIcon = iconGO.AddComponent<ConsumableIconSplash>();
        ConsumablesManager.Instance().BonusIcon.spriteName = ConsumableGameObject.GetComponent<BaseConsumable>().GetSpriteName();
        ConsumablesManager.Instance().BonusIcon.RestoreFromSerial();
    }

	/// <summary>
	/// Init runs before the clock restarts, so a restored remaining duration counts from now. The
	/// icon timer receives the duration after Init's 0-to-minus-1 conversion.
	/// </summary>
	protected void Start()
    {
        Init();
        mStartedTime = Time.time;

        if (!RestoredFromSerial)
            mFlashEffect = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ScreenFlashEffect")) as GameObject;

        if (ConsumablesManager.Instance().BonusIcon != null)
            ConsumablesManager.Instance().BonusIcon.InitTimer(mDuration);

    }

    public virtual string GetSpriteName()
    {

        return string.Empty;
    }

    protected void Init()
    {
        Rename();
        BonusDictionary = ConsumablesManager.GetBonusDictionary();
        transform.position = Vector3.zero;

        // 0 means no duration was set. -1 is the sentinel that Update skips, so such a bonus stays
        // until something else destroys it.
        if(mDuration == 0)
            mDuration = -1;
    }


	protected void Update () 
    {
	    // Example: a bonus with duration 10 started at time 5 is destroyed on the first frame
	    // after time 15.
	    if(mDuration != -1 && Time.time - mStartedTime > mDuration)
        {
            Destroy();
        }

        // Once the effect animation is no longer playing, its sprite is freed.
        if(mEffectSprite != null && !mEffectSprite.IsAnimPlaying(mAnimationName)) {
            mEffectSprite.FreeSprite();
        }
	}

    /// <summary>
    /// Releases everything the bonus may have created, each item behind a null check so a partly
    /// built bonus can still be destroyed, and then destroys the GameObject itself.
    /// </summary>
    public virtual void Destroy()
    {
        if (mCameraEffect != null)
        {
            Destroy(mCameraEffect);
        }

        if (mSprite != null) {
            mSprite.FreeSprite();
            mSprite = null;
        }

        if(mEffectSprite != null) {
            mEffectSprite.FreeSprite();
            mEffectSprite = null; 
        }

        if (mIcon != null)
            mIcon.ClosePanel();

        if (mGlowParticules != null)
            Destroy(mGlowParticules);

        if(mLoopingSound != null)
            AudioManager.StopSFX(mLoopingSound);


        Destroy(this.gameObject);
    }

    public virtual void SpawnSprite(string spriteName, Vector2 position, Vector2 Size)
    {
        mSprite = SpriteSet.InstanciateSprite(spriteName);

        mSprite.SetSizeXY(Size.x, Size.y);
        // A zero position means no placement was given, so the sprite goes at an offset of (-20,
        // 75) from the main building's center.
        if (position != Vector2.zero)
        {
            mSprite.SetCenterPosition(position);
        }
        else
        {
            mSprite.SetCenterPosition(BuildingManager.GetMainBuilding().GetCenterPositionWithOffset2() + new Vector2(-20, 75));
        }
        mSprite.SetDrawLayer(-1);
        mSprite.SetZ(-799);
    }

    /// <summary>
    /// Fades the sprite in linearly from alpha 0 to alpha 1 over duration seconds. Each call
    /// replaces mTween with a new component.
    /// </summary>
    protected void SetAlphaTween(Sprite sprite, float duration)
    {
            mTween = gameObject.AddComponent<UnityTween>();
            TweenSpriteAlphaObject tempSpriteObj = null;
            mTween.spriteAlphas = new TweenSpriteAlphaObject[1];
            sprite.SetColor(new Color(0, 0, 0, 0));
            tempSpriteObj = new TweenSpriteAlphaObject(sprite);
            tempSpriteObj.ease = Ease.Linear;
            tempSpriteObj.startValue = 0;
            tempSpriteObj.tweenValue = 1;
            tempSpriteObj.totalTime = duration;
            mTween.spriteAlphas[0] = tempSpriteObj;
            mTween.Start();
    }

    /// <summary>
    /// Requires mSprite, because the effect is placed on that sprite's center.
    /// </summary>
    protected void InstanciateAnimationEffect(string effectName, string animationName)
    {
        mAnimationName = animationName;
        mEffectSprite = SpriteSet.InstanciateAnimatedSprite(effectName);
        mEffectSprite.SetCenterPosition(mSprite.GetCenterPosition());
        mEffectSprite.SetZ(-800);
        mEffectSprite.PlayAnim(animationName, false);
    }

    protected void CreateBoxCollider()
    {
        // A 75 by 75 box at the sprite's center gives the bonus a hit area. The y value is negated
        // to map the sprite position into transform space, as the tween code in other bonuses also
        // does.
        gameObject.AddComponent<BoxCollider>().size = new Vector3(75, 75, 1);
        collider.GetComponent<BoxCollider>().center = new Vector3(mSprite.GetCenterPosition().x , - mSprite.GetCenterPosition().y, -800);
    }

    protected void Rename()
    {
        name = string.Empty;
        name = this.ToString();
    }

    /// <summary>
    /// Routes Unity's own destruction through the overridable Destroy, so subclass cleanup runs
    /// even when the object is destroyed elsewhere.
    /// </summary>
    void OnDestroy()
    {
        Destroy();
    }
}
