/*
 * Runs a thief that leaves a hideout building, walks to a target building, steals during a timed
 * action and then carries the gold to a randomly chosen hideout. Nested action and state classes
 * supply the per-frame behaviour: stepping out, whistling pauses, being grabbed and shaken with
 * the mouse, and fading out. While the thief is dragged, each counted shake returns part of the
 * carried gold, and the fifth shake returns the rest and ends the catch. Hideout spawners are
 * locked with this character's ID on dispatch and on escape, and unlocked when the thief vanishes.
 * ThiefDisapear starts a tornado sprite and an alpha tween; when the tornado finishes,
 * ThiefDisapearCompleted applies whatever payload is still undelivered and makes the character
 * invisible.
 */
using System;
using UnityEngine;

public class ThiefCharacter : Character
{
    /// <summary>
    /// Empty base that groups the thief's action types under ActionType.
    /// </summary>
    public abstract class ThiefActionType : ActionType
    {
    }

    /// <summary>
    /// Steal action: callbacks for dispatch, arrival, waiting and release, each of which casts the
    /// sender to ThiefCharacter.
    /// </summary>
    public class CharacterAction_Thief_Steal : ThiefActionType
    {    
        public override int Type {get {return (int)CharacterAction.Thief_Steal; }}

        /// <summary>
        /// Only plays a sound and records a "Succeed" thief metric; no gold moves here.
        /// </summary>
        public override void EndOfPathReached(Character sender)
        {   
            AudioManager.PlayOneShotSFX("057_thief_happy");
            InGameMetrics.Instance().EventOnThief("Succeed");
        }

        public override void FreeCharacter(Character sender)
        {
            ThiefCharacter characterToFreeze = sender as ThiefCharacter;
            // Release goes through ThiefDisapear, so spawner locks are cleared and the fade-out
            // starts.
            characterToFreeze.ThiefDisapear();
        }

        public override void BeginDispatch(Character sender)
        {
			ThiefCharacter characterToFreeze = sender as ThiefCharacter;
			Building.ThiefSpawnerFunctionnality functionnality;
			// Only when the source has a spawner functionality does the payload become an income
			// of its GoldPossesed, and shakes and returned gold reset to zero for the new trip.
			if(Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(characterToFreeze.mSource.BuildingFunctionnality,out functionnality))
			{
		        // This income is what ThiefDisapearCompleted applies if the thief vanishes before
		        // stealing, reduced by what shakes gave back.
		        characterToFreeze.Payload = new IncomePayload(functionnality.GoldPossesed,0);
		        characterToFreeze.mShakeCount = 0;
		        characterToFreeze.mAmountBack = 0;
			}
        }

        public override void UpdateActionDuration(Character sender)
        {
			ThiefCharacter characterToFreeze = sender as ThiefCharacter;
            // The source's building info must be a ThiefBuildingInfo, or the explicit cast throws.
            characterToFreeze.mActionDuration = ((ThiefBuildingInfo)characterToFreeze.mSource.GetBuildingInfo()).TimeToStealInSeconds;
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
            // Only character ID 0 acts: at a main building or bank it starts Burglary and leaves
            // BigBrother's suspect list; anywhere else it goes into the disappear state with the
            // NoLuck animation.
            ThiefCharacter thiefCharacter = sender as ThiefCharacter;

            //Main Character
            if (thiefCharacter.mCharacterID == 0)
            {
                //redirect to safe and retrieve all possessed gold
                if (thiefCharacter.mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.MainBuilding
                    || thiefCharacter.mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Bank)
                {
                    thiefCharacter.mDestination.StartAction(Building.BuildingAction.Burglary);
                    BigBrother.Instance().RemoveCharacterToSuspectList(sender);
                }
                //just disapear
                else
                {
                    // Restarting the delay timer lets CharacterStateThiefDisapear count
                    // TIME_BEFORE_FADEOUT_ANIMATION (2.5) from now before calling ThiefDisapear.
                    thiefCharacter.mDelayTimer.resetTime();
                    thiefCharacter.mDelayTimer.startTime();
                    thiefCharacter.State = new ThiefCharacter.CharacterStateThiefDisapear();
                    thiefCharacter.PlayAnim(AnimationAction.Thief_NoLuck, CharacterDirection.Bottom, false);
                }
            }
            // The sprite is hidden for every character ID, not just ID 0.
            thiefCharacter.mSprite.hidden = true;
        }
    }

    /// <summary>
    /// State with no overrides of its own.
    /// </summary>
    public class CharacterStateSteal : CharacterState
    {
    
    }
    
    /// <summary>
    /// State entered from OnHitByRayCast: while dragged, shaking returns gold; after release, the
    /// thief stays frozen until a timeout.
    /// </summary>
    public class CharacterStateGetCaught : CharacterState
    {
        private static void ClampThiefPosOutofGUI(ThiefCharacter sender)
        {
            float posX = sender.Position.x;
            float posY = sender.Position.y;
            float minX = 0;
            float minY = 100;
            // Bounds are x from 0 to 1024 minus sprite width and y from 100 to 658 minus sprite
            // height, the maxima passed through Offset3_2X/Y with extra offsets; for a sprite 64
            // wide, maxX is Offset3_2X(960, -64).
            float maxX = Extensions.Offset3_2X(1024 - sender.mSprite.width, -64);
            float maxY = Extensions.Offset3_2Y(658 - sender.mSprite.height, -128);
            posX = Mathf.Clamp(posX, minX, maxX);
            posY = Mathf.Clamp(posY, minY, maxY);
            sender.Position = new Vector2(posX, posY);
        }

        /// <summary>
        /// Nothing to rebuild here; ThiefCharacter.Restore re-adds the collider.
        /// </summary>
        public override void Restore(Character sender)
        {

        }

        public override void UpdateStateSpecific(Character sender)
        {
            ThiefCharacter thiefCharacter = sender as ThiefCharacter;

            // mDragged is set by OnHitByRayCast and cleared only when the left button is released.
            if (thiefCharacter.mDragged)
            {
                // On release, shakes reset and the thief snaps back to its grab point. The
                // character timer restarts so the frozen countdown in the else branch starts from
                // this moment.
                if (Input.GetMouseButtonUp(0))
                {
                    thiefCharacter.mShakeCount = 0;
                    thiefCharacter.mDragged = false;
                    thiefCharacter.CenterPosition = thiefCharacter.mOriginPosition;
                    thiefCharacter.mCharacterTimer.resetTime();
                    thiefCharacter.mCharacterTimer.startTime();
                    thiefCharacter.PlayAnim(AnimationAction.Thief_Caught, CharacterDirection.Bottom, true);
                }
                else
                {
                    // The catch offset shrinks toward zero by a fraction of Time.deltaTime*10,
                    // clamped to 1. At 60 fps each frame removes about a sixth of what remains, so
                    // the thief slides under the cursor.
                    thiefCharacter.mCatchOffset = Vector2.Lerp(thiefCharacter.mCatchOffset, Vector2.zero, Mathf.Clamp01(Time.deltaTime * 10));

                    // The extra 25 units on y are the same shift that OnHitByRayCast removes when
                    // it computes the catch offset.
                    thiefCharacter.CenterPosition = GetMouseToScreenPosition() + thiefCharacter.mCatchOffset + new Vector2(0, 25);

                    // Clamping after placement keeps the thief inside the allowed area, even when
                    // the cursor is outside it.
                    ClampThiefPosOutofGUI(thiefCharacter);

                    // Shakes are counted until there are five; at five, the else branch ends the
                    // catch.
                    if (thiefCharacter.mShakeCount < 5)
                    {
                        // Measured from the reference point, which is the grab point or the
                        // position at the last counted shake.
                        float distSqr = (thiefCharacter.mReferencedPosition - thiefCharacter.CenterPosition).sqrMagnitude;

                        // Moving past 10 units (100 squared) plays the shake animation even when
                        // no shake is counted.
                        if (distSqr > 100.0f)
                        {
                            thiefCharacter.PlayAnim(AnimationAction.Thief_Shake, CharacterDirection.Bottom, true);
                        }
						// A shake counts on a 200-unit move, or on a 50-unit move when
						// IsShakingOppositDirection finds the thief heading back toward the
						// previous reference; right after a grab the sentinel makes 50 units
						// enough.
						if (distSqr >= 200.0f*200.0f || (distSqr >= 50.0f*50.0f && thiefCharacter.IsShakingOppositDirection()))
                        {
							// The metric and sound fire only on the first counted shake of a grab.
							if(thiefCharacter.mShakeCount == 0)
							{
								MetricsGathering.RecordAction(MetricsGathering.PlayerActions.Thief_Shaked);
								AudioManager.PlayOneShotSFX("052_thief_shake");
							}
                            thiefCharacter.mShakeCount++;

                            // Advancing both reference points means the next shake is measured
                            // from here and its direction is compared with this one.
                            thiefCharacter.mPreviousReferencedPosition = thiefCharacter.mReferencedPosition;
                            thiefCharacter.mReferencedPosition = thiefCharacter.CenterPosition;

                            IncomePayload RemainingIncome = sender.Payload as IncomePayload;
                            ExpensePayload RemainingExpense = sender.Payload as ExpensePayload;
                            // The remaining gold is the payload's Gold less mAmountBack, read as
                            // an income before a theft and as an expense after one.
                            int remainingToGive = (RemainingIncome == null) ? RemainingExpense.Gold - thiefCharacter.mAmountBack : RemainingIncome.Gold - thiefCharacter.mAmountBack;
                            if (remainingToGive > 0)
                            {
                                AudioManager.PlayOneShotSFX("055_thief_loot");
                                ResourceAddedFeedback.CreateFeedback(thiefCharacter.CenterPosition, "top_icon_steak", string.Empty);
                                IncomePayload H = null;
                                // Shakes 1 to 4 each return a fifth of what is still held (integer
                                // division) and shake 5 returns all the rest; for 100 gold that is
                                // 20, 16, 12, 10 and then 42.
                                if (thiefCharacter.mShakeCount == 5)
                                    H = new IncomePayload(remainingToGive, 0);
                                else
                                    H = new IncomePayload(remainingToGive / 5, 0);

                                
                                    
                                
                                // The running total is shown as "+" feedback and, for an
                                // undelivered income, subtracted in ThiefDisapearCompleted.
                                thiefCharacter.mAmountBack += H.Gold;
                                // The metric fires only for income payloads, meaning gold
                                // recovered before the theft completed.
                                if(RemainingIncome != null)
                                    InGameMetrics.Instance().EventOnGetMoneyFromThief(H.Gold);
                                // Returned gold goes back as income in both cases.
                                H.Apply();
                            }
                        }
                    }
                    else
                    {

                        // Destroying the payload after the fifth shake keeps it from being applied
                        // again at the end of the fade.
                        thiefCharacter.Payload.Destroy();
                        thiefCharacter.CenterPosition = GetMouseToScreenPosition() + thiefCharacter.mCatchOffset + new Vector2(0, 25);
                        thiefCharacter.ThiefDisapear();
                        ObjectiveEventManager.Instance().OnEventSaberToothCleared();
                        // StoleMoney chooses between the "CaughtAfter" and "CaughtBefore" metrics.
                        if(thiefCharacter.StoleMoney)
                            InGameMetrics.Instance().EventOnThief("CaughtAfter");
                        else
                            InGameMetrics.Instance().EventOnThief("CaughtBefore");
                    }
                }
            }
            else
            {
                // While not dragged, the thief is held at the grab point in the caught animation
                // with its shake count zeroed, and only the timer advances.
                thiefCharacter.CenterPosition = thiefCharacter.mOriginPosition;
                thiefCharacter.PlayAnim(AnimationAction.Thief_Caught, CharacterDirection.Bottom, true);
                thiefCharacter.mShakeCount = 0;
                thiefCharacter.mCharacterTimer.Update();

                // Once the timer reaches TimeToGetBackMoneyInSeconds, the thief vanishes with
                // whatever payload it still holds.
                if (thiefCharacter.mCharacterTimer.getTime() >= ((ThiefBuildingInfo)thiefCharacter.mSource.GetBuildingInfo()).TimeToGetBackMoneyInSeconds)
                {
                    //Finish
                    thiefCharacter.mDelayTimer.resetTime();
                    thiefCharacter.mDelayTimer.startTime();
                    thiefCharacter.ThiefDisapear();
                }
            }
        }
    }

	/// <summary>
	/// Held while the crocodile step-out animation plays; StepOutComplete moves the thief on to
	/// running.
	/// </summary>
	public class CharacterStateStepOut : CharacterState
	{
		public override void UpdateStateSpecific(Character sender)
		{

		}
	}

	/// <summary>
	/// Short whistling pause started by DoNearCharacterAction.
	/// </summary>
	public class CharacterStateThiefIdle : CharacterState
	{
		public override void UpdateStateSpecific(Character sender)
		{
            ThiefCharacter thief = sender as ThiefCharacter;
            thief.mCharacterTimer.Update();
            // After THIEF_IDLE_MINIMUM_TIME (2) on the character timer, the thief goes back to the
            // state saved in PreviousState. The timer restarts so the interval in
            // DoNearCharacterAction counts from the end of the pause.
            if (thief.mCharacterTimer.getTime() >= THIEF_IDLE_MINIMUM_TIME)
			{
                thief.State = thief.PreviousState;
                thief.PlayMovementAnimation(true);
                thief.mCharacterTimer.resetTime();
                thief.mCharacterTimer.startTime();
			}
		}
		public override void Restore(Character sender) { }
	}

    /// <summary>
    /// Wait before the fade: after TIME_BEFORE_FADEOUT_ANIMATION on the delay timer, ThiefDisapear
    /// is called once.
    /// </summary>
    public class CharacterStateThiefDisapear : CharacterState
    {
        public override void UpdateStateSpecific(Character sender)
        {
            ThiefCharacter characterToAnim = sender as ThiefCharacter;

            characterToAnim.mSprite.Transform();
            // ThiefDisapear itself puts the thief in this state, and the trigger flag stops it
            // from starting the fade a second time.
            if (!characterToAnim.mThiefFadeoutAnimationTriggered && characterToAnim.mDelayTimer.getTime() > TIME_BEFORE_FADEOUT_ANIMATION)
            {
                characterToAnim.ThiefDisapear();
            }
        }
    }

    private const float ACCELEROMETER_UPDATE_INTERVAL = 1.0f / 60.0f;
    private const float LOWPASS_KERNEL_WIDTH_IN_SECONDS = 1.0f;
    /// <summary>
    /// Evaluates to (1/60)/1, about 0.0167.
    /// </summary>
    private const float LOWPASS_FILTER_FACTOR = ACCELEROMETER_UPDATE_INTERVAL / LOWPASS_KERNEL_WIDTH_IN_SECONDS; // tweakable
    /// <summary>
    /// Compared against mDelayTimer.
    /// </summary>
    private const float TIME_BEFORE_FADEOUT_ANIMATION = 2.5f;

    /// <summary>
    /// Radius passed to CharacterManager.IsPositionNearAnyCharacter.
    /// </summary>
    private const int THIEF_IDLE_RADIUS = 10000;
    /// <summary>
    /// Both idle values are compared against mCharacterTimer: 2 for the pause length and 5 for the
    /// gap between pauses.
    /// </summary>
    private const int THIEF_IDLE_MINIMUM_TIME = 2;
	private const int THIEF_IDLE_MINIMUM_INTERVAL = 5;
    
    /// <summary>
    /// These three fields are recorded by OnHitByRayCast the first time the thief is grabbed out of
    /// a state other than GetCaught.
    /// </summary>
    [SimpleAttribute]
    protected AnimationAction mBeforeCatchAnimationAction;
    [SimpleAttribute]
    protected string mStateBeforeCatch = string.Empty;
    [SimpleAttribute]
    protected CharacterDirection mBeforeCatchDirection = CharacterDirection.Notdefined;
    /// <summary>
    /// Set by TimedActionFinished after a steal.
    /// </summary>
    protected bool StoleMoney = false;

    /// <summary>
    /// The cursor-to-thief offset at grab time, shrunk to zero while the thief is dragged.
    /// </summary>
    protected Vector2 mCatchOffset = Vector2.zero;
    [Vector2Attribute]
    private Vector2 mOriginPosition = Vector2.zero;
    [Vector2Attribute]
    private Vector2 mReferencedPosition = Vector2.zero;
    [Vector2Attribute]
    private Vector2 mPreviousReferencedPosition = new Vector2(1025,1025);

    private BoxCollider mBoxCollider = null;

    [SimpleAttribute]
    private bool mDragged = false;

    [SimpleAttribute]
    private int mShakeCount = 0;

    /// <summary>
    /// Created by ThiefDisapear and freed in ThiefDisapearCompleted.
    /// </summary>
    private Sprite mTornadoSprite = null;

    /// <summary>
    /// Cleared in BeginDispatch and set by ThiefDisapear, so each trip fades at most once.
    /// </summary>
    [SimpleAttribute]
    private bool mThiefFadeoutAnimationTriggered = false;

    /// <summary>
    /// Gold returned by shakes during the current trip.
    /// </summary>
    [SimpleAttribute]
    public int mAmountBack = 0;

    [SimpleAttribute]
    private ThiefBuildingInfo.ThiefSkin mCharacterSkin = ThiefBuildingInfo.ThiefSkin.None;

    public ThiefCharacter() : base()
    {

    }

    public override void Start()
    {
        base.Start();
        // Both the normal and the loaded speed come from the same THIEF_SPEED config value.
        mSpeed = GlobalConfig.GetOrCreate().GetIntValue("THIEF_SPEED");
        mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("THIEF_SPEED");
    }

    protected override void PlayAnim(AnimationAction Action, CharacterDirection Direction, bool Loop)
    { 
        PlayAnim(Action, Direction, Loop, false);
        // Shake animations take the sprite out of ZManager and pin its Z at -715; every other
        // animation registers it again.
        if ((Action == AnimationAction.Thief_Shake)||(Action == AnimationAction.Thief_Shake_Charged))
        {
            // The Z offset can't be known in advance since it depends on the number of thieves (or the presence of other objects in the area)
            ZManager.RemoveObject(mSprite.GetGameObject());
            mSprite.SetZ(-715);
        }
        else
        {
            ZManager.AddGameObject(mSprite.GetGameObject(), mSprite);
        }
    }

    public bool Dragged
    {
        get
        {
            return mDragged;
        }
    }
    /// <summary>
    /// Binds the thief's animations to the sprite set for the current skin; only the crocodile gets
    /// a step-out animation.
    /// </summary>
    protected override void InitAnimationHelper(SpruceType SpruceType, ref CharacterAnimationBindingHelper AnimationHelper)
    {
        AnimationHelper.ResetHelper();
        Sprite spriteAnim = null;
        if (mCharacterSkin == ThiefBuildingInfo.ThiefSkin.None)
            mCharacterSkin = ThiefBuildingInfo.ThiefSkin.Normal;
        switch (mCharacterSkin)
        {
            case ThiefBuildingInfo.ThiefSkin.Normal:
				spriteAnim = SpriteSet.InstanciateAnimatedSprite("thief", true); 
                break;
            case ThiefBuildingInfo.ThiefSkin.Tree:
                spriteAnim = SpriteSet.InstanciateAnimatedSprite("thief_bush", true);
                break;
            case ThiefBuildingInfo.ThiefSkin.Camel:
                spriteAnim = SpriteSet.InstanciateAnimatedSprite("thief_camel", true);
                break;
            case ThiefBuildingInfo.ThiefSkin.Croco:
                spriteAnim = SpriteSet.InstanciateAnimatedSprite("thief_crocodile", true);
                AnimationHelper.AddAnimationAction(AnimationAction.Thief_StepOut, "hideout", spriteAnim, 7);
                break;
            // A skin outside the four handled values returns with the helper reset and no sprite
            // bound.
            default:
                return;
        }
        
        spriteAnim.hidden = true;
        AnimationHelper.AddAnimationAction(AnimationAction.Thief_Walk, "walk", spriteAnim, 15);
        AnimationHelper.AddAnimationAction(AnimationAction.Thief_NoLuck, "dejected", spriteAnim, 8);
        AnimationHelper.AddAnimationAction(AnimationAction.Thief_Caught, "freeze", spriteAnim, 8);
        AnimationHelper.AddAnimationAction(AnimationAction.Thief_Shake, "shake", spriteAnim, 8);
        AnimationHelper.AddAnimationAction(AnimationAction.Thief_Whistle, AnimationGroup.Thief_Idle_Whistle, "whistle", spriteAnim, 8);
        AnimationHelper.AddAnimationToGroup(AnimationAction.Generic_Idle, AnimationGroup.Thief_Idle_Whistle);
        mAnimationHelper.SetDefaultAnimationAndDirection(AnimationAction.Generic_Idle, CharacterDirection.Bottom);
        mAnimationHelper.InitDefaultSprite(ref mSprite);
    }
	
	protected override void UpdateCharacterSkin()
	{
        Building.ThiefSpawnerFunctionnality buildingFonctionnality = null;
		// Only a source with a spawner functionality can change the skin, and animations are
		// rebuilt only when the random pick differs.
		if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(mSource.BuildingFunctionnality, out buildingFonctionnality))
		{
			 ThiefBuildingInfo.ThiefSkin newSkin =buildingFonctionnality.GetRandomSkin();
			if(newSkin != mCharacterSkin)
			{
				mCharacterSkin = newSkin; 
				InitAnimationHelper();
			}
		}
	}

    public override CharacterType GetCharacterType()
    {
        return CharacterType.CharacterType_Thief;
    }

    protected override void BeginDispatch()
    {
        // Clearing the flag allows a fresh fade on this trip.
        mThiefFadeoutAnimationTriggered = false;

        Building.ThiefSpawnerFunctionnality buildingFonctionnality;
        if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(mSource.BuildingFunctionnality, out buildingFonctionnality))
        {
            // The lock holds this character's ID until TimedActionFinished or ThiefDisapear clears
            // it.
            buildingFonctionnality.SpawnerLockedByCharacterID = mCharacterID;
        }
        ScenarioManager.RegisterLock(OnScenarioLock);
    }

    /// <summary>
    /// A None unlock from the scenario makes the thief vanish.
    /// </summary>
    public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
    {
        if (unlock is ScenarioManager.ScenarioUnlocked.None)
        {
            ThiefDisapear();
        }
    }
    
	protected override bool CustomDispatchAction(int sourceBuildingID)
	{
        // Returns false for any action other than steal.
        if (!(Action is CharacterAction_Thief_Steal))
            return false;

		if(ConfigSwitcher.FeatureFlags.UseThiefSkin)
			UpdateCharacterSkin();
		InGameMetrics.Instance().EventOnThiefSpawned(mCharacterSkin);

		AddBoxCollider();
		PlayAnim(AnimationAction.Thief_Whistle, CharacterDirection.Bottom, false);

		Building thiefHideout = BuildingManager.Instance().GetBuildingByID(sourceBuildingID);
		// The thief starts at the screen position of the hideout's grid cell.
		CenterPosition = Grid.ToScreenSpace(thiefHideout.GridPos);

		if(mCharacterSkin == ThiefBuildingInfo.ThiefSkin.Croco)
		{
            State = new CharacterStateStepOut();
            Building.ThiefSpawnerFunctionnality buildingFonctionnality;
            if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(thiefHideout.BuildingFunctionnality, out buildingFonctionnality))
			{	
				string fromWhichSide = buildingFonctionnality.SpawningFrom.ToLower();
				
				// The side is compared in lowercase, and the thief faces the opposite direction
				// (bottom gives Top). Any other value logs a warning and the thief runs without
				// stepping out.
				switch (fromWhichSide)
				{
					case "bottom":
                        PlayAnim(AnimationAction.Thief_StepOut, CharacterDirection.Top, false);
						State = new CharacterStateStepOut();
                        mSprite.SetAnimCompleteDelegate(StepOutComplete);
						break;
					case "top":
						PlayAnim(AnimationAction.Thief_StepOut, CharacterDirection.Bottom, false);
						State = new CharacterStateStepOut();
                        mSprite.SetAnimCompleteDelegate(StepOutComplete);
						break;
					case "left":
						PlayAnim(AnimationAction.Thief_StepOut, CharacterDirection.Right, false);
						State = new CharacterStateStepOut();
                        mSprite.SetAnimCompleteDelegate(StepOutComplete);
						break;
					case "right":
						PlayAnim(AnimationAction.Thief_StepOut, CharacterDirection.Left, false);
						State = new CharacterStateStepOut();
                        mSprite.SetAnimCompleteDelegate(StepOutComplete);
						break;
					default :
						Debug.LogWarning("ThiefCharacter: Invalid spawning from direction! This direction : [" + buildingFonctionnality.SpawningFrom + "] isn't supported!");
						State = new CharacterStateRunning();
						break;
				}
			}
		}
		else
			State = new CharacterStateRunning();
		return true;
	}

    /// <summary>
    /// The collider is half the sprite's size. Because the game object is moved to the origin, the
    /// collider center can be given directly as the thief's x and negated sprite center y.
    /// </summary>
    void AddBoxCollider()
    {
        //Setting up BoxCollider for scenario interaction
        mBoxCollider = gameObject.AddComponent<BoxCollider>();
        mBoxCollider.size = new Vector3(mSprite.width / 2, mSprite.height / 2, 1);
        gameObject.transform.position = Vector3.zero;
        mBoxCollider.center = new Vector3(CenterPosition.x, -mSprite.GetCenterPosition().y, 1);
    }

    protected override void CancelActionSpecific()
    {

    }

    protected override void UpdateDance()
    {
        ThiefDisapear();
    }

    protected override void UpdateCollisionBox()
    {
        // Keeps the collider following the thief, using the sprite's Z as depth.
        if (mSprite != null && mBoxCollider != null)
        {
            mBoxCollider.center = new Vector3(this.CenterPosition.x, -mSprite.GetCenterPosition().y, mSprite.GetZ());
        }
    }

    /// <summary>
    /// After a steal, the thief drops its income payload, releases the source lock and escapes to a
    /// random hideout of the same kind (underwater stays underwater). That hideout is locked, and
    /// the thief carries an expense payload.
    /// </summary>
    protected override void TimedActionFinished()
    {
        if (Action is CharacterAction_Thief_Steal)
        {
            StoleMoney = true;
            Building.ThiefSpawnerFunctionnality thiefFunctionnality;
            Building.ThiefSpawnerFunctionnality escapeFunctionnality;
            if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(mSource.BuildingFunctionnality, out thiefFunctionnality))
            {

                Payload.Destroy();
                mSprite.hidden = false;
                int maxGold = thiefFunctionnality.MaximumGoldStolen;

                if (thiefFunctionnality.SpawnerLockedByCharacterID == mCharacterID)
                    thiefFunctionnality.SpawnerLockedByCharacterID = -1;
                                      
                if(thiefFunctionnality.GetOwner().GetBuildingInfo().buildingTypeID == BuildingTypeID.Thief_Hideout_Underwater)
                    mSource = BuildingManager.Instance().GetRandomThiefHideout(mSource,BuildingTypeID.Thief_Hideout_Underwater);
                else
                    mSource = BuildingManager.Instance().GetRandomThiefHideout(mSource, BuildingTypeID.None);

                Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(mSource.BuildingFunctionnality, out escapeFunctionnality);
                escapeFunctionnality.SpawnerLockedByCharacterID = mCharacterID;

                mPath = CalculatePathToDestination(mDestinationLocation, mSource.GetLocation());

                // The first path node is replaced with the thief's current position less mOffset,
                // so it leaves from where it stands.
                mPath[0] = new RouteEngine.Location("CurrentPos", CenterPosition - mOffset);
                
                if (mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Bank)
                {
                    Building.BankingFunctionnality buildingFunct;
                    if (Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(mDestination.BuildingFunctionnality, out buildingFunct))
                    {
                        // The theft is capped at MaximumGoldStolen, where 0 means no cap; with a
                        // cap of 50, a total of 120 gives 50 and a total of 30 gives 30.
                        if(maxGold != 0 && buildingFunct.CurrentBankGoldTotal > maxGold)
                            Payload = new SmokerExpensePayload(mDestination, maxGold, 0);
                        else
                            Payload = new SmokerExpensePayload(mDestination, buildingFunct.CurrentBankGoldTotal, 0);
                    }
                }
                else
                {
                    if (maxGold != 0 && ResourceManager.Instance().GetGold() > maxGold)
                        Payload = new ExpensePayload(maxGold, 0, EggType.None);
                    else
                        Payload = new ExpensePayload(ResourceManager.Instance().GetGold(), 0, EggType.None);
                }

                // When the expense did not charge, the thief plays NoLuck and fades after the
                // delay; otherwise it shows the stolen amount and runs to its escape hideout.
                if (!Payload.IsCharged)
                {
                    mDelayTimer.resetTime();
                    mDelayTimer.startTime();
                    State = new CharacterStateThiefDisapear();
                    PlayAnim(AnimationAction.Thief_NoLuck, CharacterDirection.Bottom, false);
                }
                else
                {
					ExpensePayload payload = Payload as ExpensePayload;
                    AudioManager.PlayOneShotSFX("056_thief_stole");
					ResourceAddedFeedback.CreateFeedback(mDestination.GetCenterPositionWithOffset2(), "icon_count_stolen_steak", "-"+payload.Gold);
                    if (mDestination.GetBuildingInfo().buildingTypeID == BuildingTypeID.Bank)
                    {
                        Building.BankingFunctionnality buildingFunct;
                        if (Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(mDestination.BuildingFunctionnality, out buildingFunct))
                        {
                            buildingFunct.UpdateSmokerContentText();
                        }
                    }
                    State = new CharacterStateRunning_Backhome();
                }
            }
        }
        else
        {
            // Any other action paths to the main building instead.
            mPath = CalculatePathToDestination(mDestinationLocation, Character.GetMainBuildingLocation());
            mPath[0] = new RouteEngine.Location("CurrentPos", CenterPosition - mOffset);
            State = new CharacterStateRunning_Backhome();
        }
    }

    protected override void FreeCharacter()
    {
        // The collider goes before the action's release callback, which for a steal is
        // ThiefDisapear.
        Destroy(mBoxCollider);
        Action.FreeCharacter(this);
    }

    protected override void DoNearCharacterAction()
    {
        mCharacterTimer.Update();
        // A pause starts only after at least 5 on the timer, with another character within
        // THIEF_IDLE_RADIUS, and outside CharacterStateIdle. The current state is kept in
        // PreviousState so it can be resumed.
        if (mCharacterTimer.getTime() >= THIEF_IDLE_MINIMUM_INTERVAL 
            && CharacterManager.Instance().IsPositionNearAnyCharacter(CenterPosition, THIEF_IDLE_RADIUS) 
            && !(State is CharacterStateIdle))
        {
            mCharacterTimer.resetTime();
            mCharacterTimer.startTime();
            PreviousState = State;
            State = new CharacterStateThiefIdle();
            PlayWhistlingSound();
            PlayAnimRandom(AnimationAction.Thief_Whistle, CharacterDirection.Bottom);
        }
    }

    private void PlayWhistlingSound()
    {
        if (mCharacterSkin == ThiefBuildingInfo.ThiefSkin.Camel)
        {
            // The integer overload of Random.Range excludes its maximum, so this yields 0 to 3 and
            // every case is reachable.
            switch (UnityEngine.Random.Range(0, 4))
            {
                case 0:
                    AudioManager.PlayOneShotSFX("077_thief_camel_whistle_V1");
                    break;
                case 1:
                    AudioManager.PlayOneShotSFX("078_thief_camel_whistle_V2");
                    break;
                case 2:
                    AudioManager.PlayOneShotSFX("079_thief_camel_whistle_V3");
                    break;
                case 3:
                    AudioManager.PlayOneShotSFX("080_thief_camel_whistle_V4");
                    break;
            }

        }
        else if (mCharacterSkin == ThiefBuildingInfo.ThiefSkin.Croco)
        {
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    AudioManager.PlayOneShotSFX("065_thief_croc_idle_v1");
                    break;
                case 1:
                    AudioManager.PlayOneShotSFX("066_thief_croc_idle_v2");
                    break;
            }
        }
        else
        {
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0:
                    AudioManager.PlayOneShotSFX("053_thief_idle_v1");
                    break;
                case 1:
                    AudioManager.PlayOneShotSFX("054_thief_idle_v2");
                    break;
            }
        }
	}
	
    protected override bool WaitAtDestination(Building destination)
    {
        // The thief waits, whistling, while the destination's state family is not Idle; it returns
        // false once the destination is idle.
        if ((destination.CurrentState.BuildingStateFamilyID != Building.BuildingStateFamilyID.Idle))
        {
            PlayAnimRandom(AnimationAction.Thief_Whistle, CharacterDirection.Bottom);
            return true;
        }
        return false;
    }
	
	
	protected override AnimationAction GetMovementAnimationAction()
    {
        return AnimationAction.Thief_Walk;
    }

    private void OnHitByRayCast()
    {
        // Grabs are ignored while invisible, in action or fading.
        if (!(State is CharacterStateInvisible) && !(State is CharacterStateInAction) && !(State is CharacterStateThiefDisapear))
        {
            // Only the first grab restarts the timer and plays the freeze sound; grabbing again
            // while frozen keeps the current countdown.
            if (!(State is CharacterStateGetCaught))
            {
                mCharacterTimer.resetTime();
                mCharacterTimer.startTime();
                AudioManager.PlayOneShotSFX("051_thief_freeze");
            }
            
            string stateStr = State.GetType().ToString();
            // The pre-catch state is saved only when leaving a different state, so a re-grab does
            // not overwrite it.
            if(!stateStr.Contains("CharacterStateGetCaught"))
            {
                mStateBeforeCatch = stateStr;
                mBeforeCatchDirection = mCurrentAnimationActionDirection;
                mBeforeCatchAnimationAction = mCurrentAnimationAction;
            }

            State = new CharacterStateGetCaught();
            PlayAnim(AnimationAction.Thief_Caught, CharacterDirection.Bottom, true);
            mOriginPosition = CenterPosition;
            mReferencedPosition = mOriginPosition;
            // Resetting to the sentinel makes the first shake of this grab count at 50 units.
            mPreviousReferencedPosition = new Vector2(1025,1025);
            // The offset leaves out the 25 units that UpdateStateSpecific adds back, so on the
            // first dragged frame the thief stays where it was before sliding toward the cursor.
            mCatchOffset = CenterPosition - (GetMouseToScreenPosition() + new Vector2(0, 25));
            CenterPosition = GetMouseToScreenPosition() + mCatchOffset;
            mDragged = true;
        }
    }

    void StepOutComplete()
    {
        // The callback is unhooked first, and the thief switches to running only if it is still
        // stepping out.
        mSprite.SetAnimCompleteDelegate(null);
        if (State is CharacterStateStepOut)
        {
            State = new CharacterStateRunning();
        }
    }

    private void ThiefDisapear()
    {
        Building.ThiefSpawnerFunctionnality thiefFunctionnality;
        Building.ThiefSpawnerFunctionnality escapeFunctionnality;
        // Locks on the source and the destination are cleared only if this character's ID holds
        // them.
        if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(mSource.BuildingFunctionnality, out thiefFunctionnality))
        {
            if (thiefFunctionnality.SpawnerLockedByCharacterID == mCharacterID)
                thiefFunctionnality.SpawnerLockedByCharacterID = -1;
        }
        if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(mDestination.BuildingFunctionnality, out escapeFunctionnality))
        {
            if (escapeFunctionnality.SpawnerLockedByCharacterID == mCharacterID)
                escapeFunctionnality.SpawnerLockedByCharacterID = -1;
        }

        // A celebrating thief keeps its state.
        if (!(State is CharacterStateCelebrate))
            State = new CharacterStateThiefDisapear();

        // The tornado and tween start only on the first call, and ThiefDisapearCompleted runs when
        // the tornado animation ends.
        if (!mThiefFadeoutAnimationTriggered)
        {
            mThiefFadeoutAnimationTriggered = true;

            mTornadoSprite = SpriteSet.InstanciateAnimatedSprite("kitten_disapear");
            // The tornado sits 5 units below the thief's center, with a Z one less than the
            // thief's.
            mTornadoSprite.SetCenterPosition(CenterPosition + new Vector2(0, 5) + mTornadoSprite.ReferencePointOffset);
            mTornadoSprite.SetZ(mSprite.GetZ() - 1);
            mTornadoSprite.hidden = false;
            mTornadoSprite.PlayAnim("_default", false);
            mTornadoSprite.SetAnimCompleteDelegate(ThiefDisapearCompleted);

            // The sprite fades linearly to alpha 0 over 0.4 seconds, and the tween is added only
            // if the sprite has none yet.
            if (mSprite.GetGameObject().GetComponent<UnityTween>() == null)
            {
                UnityTween unityTween = mSprite.GetGameObject().AddComponent<UnityTween>();
                unityTween.spriteAlphas = new TweenSpriteAlphaObject[1];
                TweenSpriteAlphaObject tweenAlpha = new TweenSpriteAlphaObject(mSprite);
                tweenAlpha.delay = 0f;
                tweenAlpha.ease = Ease.Linear;
                tweenAlpha.totalTime = 0.4f;
                tweenAlpha.tweenValue = 0f;
                unityTween.spriteAlphas[0] = tweenAlpha;
                unityTween.loopArray = false;
            }
        }
    }

    private void ThiefDisapearCompleted()
    {
        Destroy(mBoxCollider);
        if (mTornadoSprite != null)
        {
            mTornadoSprite.hidden = true;
            mTornadoSprite.FreeSprite();
            mTornadoSprite = null;
        }

        // What the thief still holds when it vanishes is applied now: before a theft, the hideout's
        // gold less what the shakes have returned; after one, the loss stays. After a full shake the
        // payload has been destroyed, and applying it is skipped.
        if (!Payload.IsDelivered)
        {
            IncomePayload held = Payload as IncomePayload;
            if (held != null && mAmountBack > 0)
                Payload = new IncomePayload(held.Gold - mAmountBack, held.Stones);
            Payload.Apply();
        }
        // Removing the tween and restoring alpha 1 leaves the sprite ready to be shown on a later
        // trip.
        Destroy(mSprite.GetGameObject().GetComponent<UnityTween>());
        mSprite.SetColor(new Color(0, 0, 0, 1));

        StopAnimation();

        mSprite.hidden = true;

        if(mAmountBack > 0)
			ResourceAddedFeedback.CreateFeedback(CenterPosition, "icon_count_steak", "+"+ mAmountBack);
		// The returned total is shown once and then reset.
		mAmountBack = 0;

        State = new CharacterStateInvisible();
    }

    /// <summary>
    /// Converts the cursor to world space at the camera's near plane and negates y to match the
    /// character positions used here.
    /// </summary>
    private static Vector2 GetMouseToScreenPosition()
    {
        Camera c = Camera.mainCamera;
        Vector2 retVector = c.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, c.nearClipPlane));
        return new Vector2(retVector.x, -retVector.y);
    }

    private bool IsShakingOppositDirection()
    {
        // Before any shake the sentinel counts as a match.
        if (mPreviousReferencedPosition == new Vector2(1025,1025))
            return true;

        Vector2 previousShakeVec = (mPreviousReferencedPosition - mReferencedPosition);
        Vector2 newShakeVec = (CenterPosition-mReferencedPosition);

        // Measures the angle between the direction back toward the previous reference and the
        // current movement. With references (0,0) and (200,0) and the thief at (150,10) it is
        // about 11 degrees, so the shake counts; a zero movement normalizes to zero, giving 90
        // degrees.
        float scalarProduct = Vector2.Dot(previousShakeVec.normalized, newShakeVec.normalized);
        float angle = Mathf.Acos(scalarProduct);

        if (Mathf.Rad2Deg * angle < 60)
            return true;
        return false;
    }

    /// <summary>
    /// Only hides the sprite; the state is not changed.
    /// </summary>
    public void LevelCompleted()
    {
        //hide this kitten
        mSprite.hidden = true;
    }

	public override void SpruceUpCharacter(SpruceType spruceToType)
    { }

	/// <summary>
	/// After loading, the collider is re-added unless the thief is inactive, and the step-out or
	/// fade-completion callback is hooked back on for the state being restored.
	/// </summary>
	public override void Restore()
    {
        if (!(State is CharacterStateInactive))
            AddBoxCollider();
        if (State is CharacterStateStepOut)
            mSprite.SetAnimCompleteDelegate(StepOutComplete);
        if (State is CharacterStateThiefDisapear)
            mSprite.SetAnimCompleteDelegate(ThiefDisapearCompleted);
        State.Restore(this);
    }
}
