/*
 * Drives the on-map characters (workers, priests, thieves, mummies) that walk between buildings,
 * work at a destination and walk home. Each frame UpdateState refreshes speeds and timers, runs
 * the sprite cross-fade, then hands control to the current CharacterState object. That object
 * moves the character along mPath, counts down staggered delays and replaces itself by assigning
 * State, which also adds the character to or removes it from CharacterManager's active set.
 * ActionType objects carry the per-action rules, such as duration, end-of-path handling and final
 * offset. Dispatch must follow CreateCharacter and Enable, and states and actions are saved as
 * strings and rebuilt by their Deserialize methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract partial class Character : MonoBehaviour
{
    /// <summary>
    /// Stagger step in seconds between characters of one dispatched group. Running waits
    /// CHARACTER_DELAY * id before moving, and waiting and returning home wait CHARACTER_DELAY *
    /// (count - id - 1), so with 3 characters the waits are 0, 0.25 and 0.5 s. It is also the
    /// starting alpha of the main sprite during the spruce-up cross-fade.
    /// </summary>
    private const float CHARACTER_DELAY = 0.25f;
    /// <summary>
    /// Main animated sprite, created in InitCharacter by the animation helper. Position,
    /// CenterPosition and PlayAnim all read and write through it.
    /// </summary>
    protected Sprite mSprite;
    protected AnimationAction mCurrentAnimationAction;
    /// <summary>
    /// Non-null only while a spruce-up cross-fade runs. It drives mPendingSprite with the previous
    /// spruce type's animations so the old look can fade out under the new one.
    /// </summary>
    protected CharacterAnimationBindingHelper mSpruceAnimationHelper;
    [SingleReference]
    protected Building mSource;
    /// <summary>
    /// Resolved by ID in Dispatch and left null when the ID is unknown. Path calculation, eater
    /// handling and most state code read it.
    /// </summary>
    [SingleReference]
    protected Building mDestination;
    /// <summary>
    /// Position of this character inside its dispatched group (0-based). It scales every stagger
    /// delay, and only character 0 is made visible at the moment of dispatch.
    /// </summary>
    [Simple]
    protected int mCharacterID;
    /// <summary>
    /// Set by FlagForDance once a celebration slot is chosen. It lets UpdateState keep running
    /// after the level is completed.
    /// </summary>
    [Simple]
    private bool FlaggedForDance;
    /// <summary>
    /// Screen-space difference between grid cells (2,2) and (3,2), computed once in InitCharacter.
    /// PositionEater normalizes it to get the direction along which eaters are lined up beside a
    /// building.
    /// </summary>
    [Vector2]
    protected Vector2 mBottomRightVector;
    /// <summary>
    /// Size of the dispatched group, paired with mCharacterID in the reversed stagger formulas.
    /// </summary>
    [Simple]
    protected int mCharacterCount;
    /// <summary>
    /// Seconds spent working, accumulated by CharacterStateInAction once its stagger has passed and
    /// compared with mActionDuration. The ratio of the two also restores animation progress after
    /// loading.
    /// </summary>
    [Simple]
    protected float mActionTime;
    /// <summary>
    /// When set, the running state swaps to CharacterTalk as soon as mNextControlPoint reaches 1,
    /// meaning the first path point has been passed.
    /// </summary>
    [Simple]
    public bool CharacterTalking;
    [Simple]
    protected float mActionDuration;
    /// <summary>
    /// Set by states that cannot take a new dispatch immediately (returning home, delay, stun,
    /// talk). The running update and the delay and talk states later react to it by re-routing from
    /// the nearest road node.
    /// </summary>
    [Simple]
    protected bool mDispatchToNewDestination;
    [SingleReference]
    protected RouteEngine.Location mOriginLocation;
    [SingleReference]
    protected RouteEngine.Location mDestinationLocation;

    /// <summary>
    /// Route points in order. mNextControlPoint indexes the point being walked to, and a value
    /// equal to mPath.Count means the route is finished.
    /// </summary>
    protected List<RouteEngine.Location> mPath;
    [Simple]
    protected int mNextControlPoint;

    /// <summary>
    /// Looping work sound. Every path that stops or cancels work fades it out over 0.5 s and clears
    /// the reference.
    /// </summary>
    protected AudioSource mLoopingBuildSFX;

    /// <summary>
    /// True from SpruceUpCharacter until UpdateSpruceUpCrossFade completes its 0.5 s fade.
    /// </summary>
    protected bool mIsSprucingCrossFadeActive = false;
    protected Sprite mIdleAnimalSprite = null;
    protected Sprite mSplashSprite = null;
    /// <summary>
    /// Old-look copies shown during the cross-fade. Both are freed when it ends.
    /// </summary>
    protected Sprite mPendingSprite = null;
    protected Sprite mPendingIdleAnimalSprite = null;
    /// <summary>
    /// Looping movement sounds owned by this character. Each non-null one holds a unit of the
    /// shared mWalkSoundPlaying count.
    /// </summary>
    protected AudioSource mWalkingSound = null;
    protected AudioSource mRunningSound = null;

    protected GameObject mDustParticles;

    /// <summary>
    /// Shared across all characters: the number of looping walk and run sounds now playing.
    /// Playback starts only while it is below 3, and it is decremented only by the character that
    /// owns the stopped source.
    /// </summary>
    public static int mWalkSoundPlaying = 0;

    [Simple]
    protected bool mSerializeIsAnimLooping;
    [Simple]
    protected bool mSerializeSpriteHidden;

    [Simple]
    protected bool mRandomAnim = false;

    [SingleReference(typeof(EmptyPayload))]
    public IPayload mPayload = EmptyPayload.Instance;
    
    [Simple]
    public int DanceRank = -1;

    [Complex]
    protected Timer mDelayTimer = new Timer();

    [Simple]
    protected int mEaterID = -1;

    public abstract CharacterType GetCharacterType();
    protected abstract void CancelActionSpecific();
    protected abstract void UpdateCharacterSkin();
    protected abstract void UpdateDance();
    protected abstract void TimedActionFinished();
    protected abstract void FreeCharacter();
    protected abstract AnimationAction GetMovementAnimationAction();

    public int GetCharacterID()
    {
        return mCharacterID;
    }

    public int EaterID { get { return mEaterID; } }

    /// <summary>
    /// Reassigning warns when the current payload is charged but not delivered. A null value is
    /// stored as EmptyPayload.Instance, so CarriesStuff and other readers can use Payload without
    /// null checks.
    /// </summary>
    public IPayload Payload
    {
        get
        {
            return mPayload;
        }

        set
        {
            if (mPayload != null && !mPayload.IsDelivered && mPayload.IsCharged)
            {
                UnityEngine.Debug.LogWarning("Payload was dropped while not delivered!");
            }

            if (value == null)
            {
                mPayload = EmptyPayload.Instance;
            }
            else
            {
                mPayload = value;
            }
        }
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Reports the sprite centre minus the reference offset of the animation now playing, and the
    /// setter adds it back. This gives callers a position that does not jump when animations with
    /// different reference points are swapped.
    /// </summary>
    public Vector2 CenterPosition
    {
        get
        {
            return mSprite.GetCenterPosition() - mSpecificAnimationOffset;
        }

        protected set
        {
            mSprite.SetCenterPosition(value + mSpecificAnimationOffset);
        }
    }

    public Vector2 Position
    {
        get
        {
            return mSprite.GetPosition();
        }

        protected set
        {
            mSprite.SetPosition(value);
        }
    }

    /// <summary>
    /// Reassigning the same instance does nothing. Any other value triggers RefreshActive, so
    /// moving into or out of the invisible and unavailable states updates CharacterManager's active
    /// set and stops movement sounds.
    /// </summary>
    public CharacterState State
    {
        get
        {
            return _State;
        }

        protected set
        {
            if (value == _State)
                return;

            _State = value;
            RefreshActive();
        }
    }

    public CharacterState PreviousState
    {
        get
        {
            return _PreviousState;
        }

        set
        {
            _PreviousState = value;
        }
    }

    [SingleReference]
    protected CharacterState _State;

    [SingleReference]
    protected CharacterState _PreviousState;

    [SingleReference]
    protected ActionType Action;

    public ActionType.CharacterAction GetAction()
    {
        return (ActionType.CharacterAction)(Action.Type);
    }

    public bool CarriesStuff
    {
        get
        {
            return Payload.IsCharged;
        }
    }

    /// <summary>
    /// Walks backward from the point before the current target to index 1, returning the first
    /// point RouteEngine.Contains. Index 0 is never examined. Example: with mNextControlPoint 4 it
    /// checks points 3, 2 and 1 and, if none match, returns mOriginLocation.
    /// </summary>
    public RouteEngine.Location PrevLocation
    {
        get
        {
            for (int i = mNextControlPoint - 1; i > 0; i--)
            {
                if (RouteEngine.Contains(mPath[i]))
                {
                    return mPath[i];
                }
            }

            return mOriginLocation;
        }
    }

    [Simple]
    protected CharacterDirection mCurrentDirection = CharacterDirection.Bottom;
    protected readonly Vector2 mOffset = new Vector2(0 , 0);
    /// <summary>
    /// The (9999, 9999) value marks that no animation has been played yet. PlayAnim skips its
    /// offset correction while this value is still in place.
    /// </summary>
    protected Vector2 mSpecificAnimationOffset = new Vector2(9999.0f, 9999.0f);
    /// <summary>
    /// Default movement speeds in units per second, multiplied by frame time in
    /// PlayMovementAnimation. For workers and priests they are overwritten from config every frame
    /// by SetCurrentSpruceUpSpeed, while other types keep these values unless changed elsewhere.
    /// </summary>
    [Simple]
    protected int mSpeed = 180;
    [Simple]
    protected int mLoadedSpeed = 126;
    [Simple]
    protected int mCelebrateSpeed = 54;

    /// <summary>
    /// Direction of the animation now playing, and the last two directions seen when the running
    /// state passed path points. SetIdleAnimalPositionOffset reads the latter to know from which
    /// side the character arrived.
    /// </summary>
    protected CharacterDirection mCurrentAnimationActionDirection = CharacterDirection.Notdefined;
    protected CharacterDirection mLastDisplacementDirection = CharacterDirection.Notdefined;
    protected CharacterDirection mPreviousDisplacementDirection = CharacterDirection.Notdefined;
    protected CharacterAnimationBindingHelper mAnimationHelper = new CharacterAnimationBindingHelper();
    [Complex]
    protected Timer mCharacterTimer = new Timer();
    [Complex]
    protected Timer mSpruceUpTimer = new Timer();

    [Vector2]
    protected Vector2 mSerializeCenterPos = Vector2.zero;
    [Simple]
    protected string mSerializeAnimationActionPlayed = string.Empty;
    [Simple]
    protected string mSerializeAnimationActionDirection = string.Empty;
    [Simple]
    protected string mSerializeLastDisplacementDirection = string.Empty;
    [Simple]
    protected string mSerializePreviousDisplacementDirection = string.Empty;

    [Vector2]
    protected Vector2 mAnimalIdlePositionOffset = Vector2.zero;

    /// <summary>
    /// Resets both the live values and their serialized copies, so a save taken afterwards does not
    /// replay the cleared animation.
    /// </summary>
    public void ClearAnimationActions()
    {
        mCurrentAnimationAction = AnimationAction.None;
        mCurrentAnimationActionDirection = CharacterDirection.Notdefined;
        mSerializeAnimationActionDirection = CharacterDirection.Notdefined.ToString();
        mSerializeAnimationActionPlayed = AnimationAction.None.ToString();
    }

    /// <summary>
    /// Instantiates the character prefab under the CharacterContainer object and attaches the
    /// subclass matching the type. For an unknown type it logs an error and attaches no subclass
    /// component.
    /// </summary>
    public static Character CreateCharacter(CharacterType type, int index)
    {
        GameObject characterContainer = GameObject.Find("CharacterContainer");
        GameObject result = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Character")) as GameObject;
        result.transform.parent = characterContainer.transform;

        Character characterComponent = null;

        switch (type)
        {
            case CharacterType.CharacterType_Worker:
                characterComponent = result.AddComponent<WorkerCharacter>();
                characterComponent.name = "Worker_" + index; 
                break;
            case CharacterType.CharacterType_Priest:
                characterComponent = result.AddComponent<PriestCharacter>();
                characterComponent.name = "Priest" + index; 
                break;
            case CharacterType.CharacterType_Thief:
                characterComponent = result.AddComponent<ThiefCharacter>();
                characterComponent.name = "Thief" + index; 
                break;
            case CharacterType.CharacterType_Mummy:
                characterComponent = result.AddComponent<MummyCharacter>();
                characterComponent.name = "Mummy" + index; 
                break;
            default:
            UnityEngine.Debug.LogError("Unknown character type: " + type);
                break;
        }

        // Runs after AddComponent so that the abstract overrides called during setup, such as
        // InitAnimationHelper, resolve to the subclass.
        characterComponent.InitCharacter();

        return characterComponent;
    }

    /// <summary>
    /// Prepares a freshly created character: eater spacing vector, animation helper with a
    /// bottom-facing idle default, a hidden default sprite, both state slots set to unavailable and
    /// a no-op action. The character stays inactive until Enable is called.
    /// </summary>
    private void InitCharacter()
    {
        Vector2 a = Grid.Instance().GetScreenCenterPosition(2, 2);
        Vector2 b = Grid.Instance().GetScreenCenterPosition(3, 2);
        mBottomRightVector = a - b;

        InitAnimationHelper();

        mAnimationHelper.SetDefaultAnimationAndDirection(AnimationAction.Generic_Idle, CharacterDirection.Bottom);

        mAnimationHelper.InitDefaultSprite(ref mSprite);
        if (mSprite != null)
            mSprite.hidden = true;

        // Assigning through State triggers RefreshActive, which keeps the new character out of the
        // active set.
        State = new CharacterStateUnavailable();
        PreviousState = new CharacterStateUnavailable();
        Action = new CharacterAction_None();

        mOriginLocation = BuildingManager.GetMainBuildingLocation();
    }

    /// <summary>
    /// Chooses the spruce type the subclass builds its animations for. When the SpruceUpPriest flag
    /// is off, priests always use SpruceType_None, while every other case uses CharacterManager's
    /// current type.
    /// </summary>
    public void InitAnimationHelper()
    {
        if (!ConfigSwitcher.FeatureFlags.SpruceUpPriest)
        {
            if (GetCharacterType() == CharacterType.CharacterType_Priest)
            {
                InitAnimationHelper(SpruceType.SpruceType_None, ref mAnimationHelper);
            }
            else
            {
                InitAnimationHelper((SpruceType)CharacterManager.Instance().GetCurrentSpruceType(), ref mAnimationHelper);
            }
        }
        else
        {
            InitAnimationHelper((SpruceType)CharacterManager.Instance().GetCurrentSpruceType(), ref mAnimationHelper);
        }
       
    }

    protected abstract void InitAnimationHelper(SpruceType SpruceType, ref CharacterAnimationBindingHelper AnimationHelper);

    /// <summary>
    /// Moves an unavailable character to invisible so it can be dispatched. If it was already
    /// enabled an error is logged, but the state is reset to invisible anyway.
    /// </summary>
    public void Enable()
    {
        if (!(State is CharacterStateUnavailable))
        {
            UnityEngine.Debug.LogError("Character is already enabled!");
        }

        State = new CharacterStateInvisible();
    }

    /// <summary>
    /// Only acts when the destination has eater functionality; it then takes the next eater slot
    /// from it. The path must already be computed, because PositionEater rewrites its last two
    /// points. Gold extractors and stone extractors that are not rock slides keep their normal path
    /// ends.
    /// </summary>
    public void SetEater()
    {
        Building.EaterFunctionnality eaterFunctionnality = null;
        if (Building.BaseFunctionnality.GetThisFunctionnality(mDestination.BuildingFunctionnality, out eaterFunctionnality))
        {
            mEaterID = eaterFunctionnality.NewEaterDispatched();

            if (!(mDestination.GetBuildingInfo().isStoneExtractor && !mDestination.GetBuildingInfo().isRockSlide) && !mDestination.GetBuildingInfo().isGoldExtractor)
                PositionEater();
        }
    }

    /// <summary>
    /// Places eaters two by two on alternating sides of the building along mBottomRightVector.
    /// Example with 30-unit spacing: ids 0 and 1 get offset 0, id 2 gets +30, id 3 gets -30, id 4
    /// gets +60. The last two path points are both moved to that spot.
    /// </summary>
    private void PositionEater()
    {
        int distanceMult = mEaterID / 2;   // we want them two by two
        int sideMult = ((mEaterID % 2) == 0 ? +1 : -1);
        float offsetDist = distanceMult * sideMult * 30.0f;

        if (mPath.Count >= 2)
        {
            mPath[mPath.Count - 2] = new RouteEngine.Location("Eater_A_" + mEaterID, mDestination.Location.Position + (offsetDist * mBottomRightVector.normalized));
        }

        if (mPath.Count >= 1)
        {
            mPath[mPath.Count -1] = new RouteEngine.Location("Eater_B_" + mEaterID, mDestination.Location.Position + (offsetDist * mBottomRightVector.normalized));
        }
    }

    private void PositionEaterQuit()
    {
    }

    /// <summary>
    /// Eater mode is signalled only by mEaterID differing from -1. CancelEaterAction resets it to
    /// -1.
    /// </summary>
    public bool InEaterMode()
    {
        return mEaterID != -1;
    }

    public Building GetDestination()
    {
        return mDestination;
    }

    public RouteEngine.Location GetDestinationLocation()
    {
        return mDestinationLocation;
    }

    public Building GetOrigin()
    {
        return mSource;
    }

    public RouteEngine.Location GetOriginLocation()
    {
        return mOriginLocation;
    }

    /// <summary>
    /// Aborts the current job and sends the character home: subclass cleanup, removal from the
    /// suspect list, payload reverted and cleared, then a new path from the last reachable route
    /// point to the main building. Order matters: the path must be rebuilt before AdjustDirection,
    /// and mNextControlPoint is reset to 0 so walking starts at the new path's first point.
    /// </summary>
    public void CancelAction()
    {
        CancelActionSpecific();
        BigBrother.Instance().RemoveCharacterToSuspectList(this);
        Payload.Revert();
        Payload = null;

        RouteEngine.Location Loc = PrevLocation;
        mPath = CalculatePathToDestination(Loc, GetMainBuildingLocation());
        mNextControlPoint = 0;
        // A stunned character keeps its stun. Only the state it returns to afterwards is replaced,
        // so it runs home once the stun ends. Reassigning the same stun instance is a no-op in the
        // State setter.
        if (State is CharacterStunAction)
        {
            CharacterStunAction Sstate = State as CharacterStunAction;
            Sstate.mOldState = new CharacterStateRunning_Backhome();
            State = Sstate;
        }
        else
            State = new CharacterStateRunning_Backhome();

        AudioManager.FadeOutAndDestroySFX(mLoopingBuildSFX, 0.5f);
        mLoopingBuildSFX = null;

        AdjustDirection();
        InGameMetrics.Instance().EventOnActionCanceled();
    }

    /// <summary>
    /// Starts a looping walk sound if this character has none and fewer than 3 are playing across
    /// all characters. Workers pick a sound by spruce set and play nothing when unspruced, while
    /// priests with the SpruceUpPriest flag use the mRunningSound slot. Every start increments the
    /// shared counter so the matching Stop can release it.
    /// </summary>
    protected void PlayWalkingSound()
    {
        if (GetCharacterType() == CharacterType.CharacterType_Worker)
        {
            if (mWalkingSound == null && mWalkSoundPlaying < 3)
            {
                if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                {
                    mWalkingSound = AudioManager.PlayLoopingSFX("35_Camel_walk");
                    mWalkSoundPlaying++;
                }
                else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                {
                    mWalkingSound = AudioManager.PlayLoopingSFX("39_Elephant_walk");
                    mWalkSoundPlaying++;
                }
            }
        }
        if (ConfigSwitcher.FeatureFlags.SpruceUpPriest)
        {
            if (GetCharacterType() == CharacterType.CharacterType_Priest)
            {
                if (mRunningSound == null && mWalkSoundPlaying < 3)
                {
                    if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                    {
                        mRunningSound = AudioManager.PlayLoopingSFX("19_error_sound");
                        mWalkSoundPlaying++;
                    }
                    else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                    {
                        mRunningSound = AudioManager.PlayLoopingSFX("19_error_sound");
                        mWalkSoundPlaying++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same rules as PlayWalkingSound for the running loop, chosen while the character carries no
    /// charged payload. A worker that already owns a running loop does not start another one.
    /// </summary>
    protected void PlayRunningSound()
    {
        if (GetCharacterType() == CharacterType.CharacterType_Worker)
        {
            if (mRunningSound == null && mWalkSoundPlaying < 3)
            {
                if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                {
                    mRunningSound = AudioManager.PlayLoopingSFX("076_mount_1_run");
                    mWalkSoundPlaying++;
                }
                else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                {
                    mRunningSound = AudioManager.PlayLoopingSFX("084_mount_2_run");
                    mWalkSoundPlaying++;
                }
            }
        }

        if (ConfigSwitcher.FeatureFlags.SpruceUpPriest)
        {
            if (GetCharacterType() == CharacterType.CharacterType_Priest)
            {
                if (mRunningSound == null && mWalkSoundPlaying < 3)
                {
                    if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                    {
                        mRunningSound = AudioManager.PlayLoopingSFX("19_error_sound");
                        mWalkSoundPlaying++;
                    }
                    else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                    {
                        mRunningSound = AudioManager.PlayLoopingSFX("19_error_sound");
                        mWalkSoundPlaying++;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Releases this character's share of the shared counter only if it actually owns a walking
    /// loop, which keeps repeated stops from driving the count down twice.
    /// </summary>
    protected void StopWalkingSound()
    {
        if (mWalkingSound != null)
        {
            mWalkSoundPlaying--;
            AudioManager.StopSFX(mWalkingSound);
            mWalkingSound = null;
        }
    }

    protected void StopRunningSound()
    {
        if (mRunningSound != null)
        {
            mWalkSoundPlaying--;
            AudioManager.StopSFX(mRunningSound);
            mRunningSound = null;
        }
    }

    /// <summary>
    /// Cancels an eater job. If the character is still en route it returns home from its last
    /// reachable route point, otherwise from the destination itself. The current state's
    /// CancelEater runs before the eater id is cleared, so the building can release its own
    /// bookkeeping first.
    /// </summary>
    public void CancelEaterAction(bool isEnRoute)
    {
        CancelActionSpecific();

        RouteEngine.Location Loc = null;
        if (isEnRoute)
        {
            Loc = PrevLocation;
            mPath = CalculatePathToDestination(Loc, GetMainBuildingLocation());
        }
        else
        {
            Loc = mDestination.Location;
            mPath = CalculatePathToDestination(Loc, GetMainBuildingLocation());
            PositionEaterQuit();
        }

        State.CancelEater(this);

        mEaterID = -1;
        Payload.Revert();
        Payload = null;

        // An in-action state may hold one of the three shared working-sound slots, and
        // UpdateActionSound gives it back before the state is replaced.
        if (State is CharacterStateInAction)
            State.UpdateActionSound();

        mNextControlPoint = 0;
        State = new CharacterStateRunning_Backhome();

        AudioManager.FadeOutAndDestroySFX(mLoopingBuildSFX, 0.5f);
        mLoopingBuildSFX = null;

        AdjustDirection();
    }

    /// <summary>
    /// Re-aims the character after its path changes. It first skips points lying exactly on the
    /// current position, then looks past points sharing the target's grid cell. If the next
    /// distinct point lies more than 120 degrees away from the target (dot product below -0.5), the
    /// target is skipped. Example: at (0,0) with target (1,0) and next point (-1,0) the dot product
    /// is -1, so the character heads straight to (-1,0) instead of stepping forward and back.
    /// </summary>
    protected void AdjustDirection()
    {
        RouteEngine.Location currentLoc = new RouteEngine.Location("CurrentPosition", CenterPosition - mOffset);

        while (mNextControlPoint < mPath.Count)
        {
            if (currentLoc.Position == mPath[mNextControlPoint].Position)
            {
                mNextControlPoint++;
            }
            else
            {
                break;
            }
        }

        if (mNextControlPoint == mPath.Count)
        {
            return;
        }

        int iNextControlPoint = mNextControlPoint + 1;
        RouteEngine.Location target = mPath[mNextControlPoint];

        while (iNextControlPoint < mPath.Count)
        {
            RouteEngine.Location nextTarget = mPath[iNextControlPoint];

            if (target.GridCoord == nextTarget.GridCoord)
            {
                iNextControlPoint++;
            }
            else
            {
                Vector2 originToTargetCoord = target.GridCoord - currentLoc.GridCoord;
                Vector2 originToNextCoord = nextTarget.GridCoord - currentLoc.GridCoord;
                float angle = Vector2.Dot(originToNextCoord.normalized, originToTargetCoord.normalized);

                if (angle < -0.5)
                {
                    mNextControlPoint = iNextControlPoint;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Starts a new job. Timers, counters and the eater id are reset and the buildings are resolved
    /// by ID, then the subclass hook runs. The action then prepares itself and computes its
    /// duration, and finally the current state decides how to start: idle states compute a path and
    /// begin running, while busy states only set mDispatchToNewDestination.
    /// </summary>
    public void Dispatch(ActionType action, int sourceBuildingID, int destinationBuildingID, int workerID, int workerCount)
    {
        mCurrentDirection = CharacterDirection.Notdefined;
        mActionTime = 0;
        mActionDuration = 0;
        mNextControlPoint = 0;

        Action = action;
        mEaterID = -1;
        mCharacterID = workerID;
        mCharacterCount = workerCount;

        // Restarting the delay timer here anchors the stagger (CHARACTER_DELAY * id) measured by
        // the running state.
        mDelayTimer.resetTime();
        mDelayTimer.startTime();

        mSource = BuildingManager.Instance().GetBuildingByID(sourceBuildingID);
        mDestination = BuildingManager.Instance().GetBuildingByID(destinationBuildingID);

        // Runs before the null check on the destination, so subclass overrides must cope with a
        // null mDestination.
        BeginDispatch();

        if (mDestination == null)
        {
            UnityEngine.Debug.LogError("Unknown building ID (" + destinationBuildingID + ") => DispatchCharacter");
            return;
        }

        Action.BeginDispatch(this);
        Action.UpdateActionDuration(this);
        State.Dispatch(this, sourceBuildingID);
    }

    protected virtual void BeginDispatch()
    {
    }

    /// <summary>
    /// Returning true tells CharacterState.Dispatch that the subclass handled the start itself, so
    /// the switch to CharacterStateRunning is skipped.
    /// </summary>
    protected virtual bool CustomDispatchAction(int sourceBuildingID)
    {
        return false;
    }

    /// <summary>
    /// Besides returning the route, it records origin and destination for PrevLocation and the
    /// getters. It also lets the destination update its entry length for the current action before
    /// RouteEngine computes the path, so mDestination and Action must be set.
    /// </summary>
    protected List<RouteEngine.Location> CalculatePathToDestination(RouteEngine.Location origin, RouteEngine.Location destination)
    {
        mOriginLocation = origin;
        mDestinationLocation = destination;
        mDestination.UpdateConnectionEntryLengthByAction((ActionType.CharacterAction)Action.Type);
        return RouteEngine.CalculatePath(origin, destination);
    }

    protected static RouteEngine.Location GetBuildingAvailableLocation(Building building)
    {
        return building.GetAvailableLocation();
    }

    protected static RouteEngine.Location GetBuildingAvailableLocation(int buildingID)
    {
        return GetBuildingAvailableLocation(BuildingManager.Instance().GetBuildingByID(buildingID));
    }

    protected static RouteEngine.Location GetBuildingLocation(Building building)
    {
        return building.GetLocation();
    }

    protected static RouteEngine.Location GetBuildingLocation(int buildingID)
    {
        return GetBuildingLocation((BuildingManager.Instance().GetBuildingByID(buildingID)));
    }

    /// <summary>
    /// Takes the first building of type "mainbuilding" and returns null when there is none.
    /// GetMainBuildingLocation passes that null through.
    /// </summary>
    private static Building GetMainBuilding()
    {
        List<Building> mainBuildings = BuildingManager.Instance().GetBuildingsOfType("mainbuilding", false);
        if (mainBuildings.Count == 0)
        {
            return null;
        }
        return mainBuildings[0];
    }

    protected static RouteEngine.Location GetMainBuildingLocation()
    {
        Building mainBuilding = GetMainBuilding();

        if (mainBuilding == null)
        {
            return null;
        }

        return GetBuildingLocation(mainBuilding);
    }

    public void FlagForDance()
    {
        FlaggedForDance = true;
    }

    /// <summary>
    /// Per-frame entry point. Speeds are refreshed from config every frame so a speed bonus turning
    /// on or off applies at once. The delay timer ticks before any state reads it, and the
    /// cross-fade runs even after the level ends; only characters flagged for dancing keep updating
    /// their state afterwards.
    /// </summary>
    public void UpdateState()
    {
        SetCurrentSpruceUpSpeed((SpruceType)CharacterManager.Instance().GetCurrentSpruceType());

        mDelayTimer.Update();

        BeginUpdateState();

        if (mIsSprucingCrossFadeActive)
        {
            UpdateSpruceUpCrossFade();
        }

        // Once the level is completed, no more update is needed.
        if (ObjectiveManager.LevelCompleted && !FlaggedForDance)
            return;

        UpdateCollisionBox();
        State.UpdateStateSpecific(this);
    }

    /// <summary>
    /// Drives the 0.5 s spruce-up fade, starting its timer on the first call. Only alpha changes:
    /// the main sprite goes from 0.25 to 1 via 0.25 + 0.75 * t / 0.5, while the pending sprite goes
    /// from 1 to 0. Example: at t = 0.25 s the main sprite is at 0.625 and the pending one at 0.5.
    /// At the end the old-look sprites and helper are freed and the flag is cleared.
    /// </summary>
    private void UpdateSpruceUpCrossFade()
    {
        if (!mSpruceUpTimer.IsTimerRunning())
        {
            mSpruceUpTimer.resetTime();
            mSpruceUpTimer.startTime();
        }

        mSpruceUpTimer.Update();
        // hardcode 0.5 s
        if (mSpruceUpTimer.getTime() >= 0.5f)
        {
            // Swap the sprites
            if (mSpruceAnimationHelper != null)
                mSpruceAnimationHelper.ResetHelper();
            mSpruceAnimationHelper = null;
            mSpruceUpTimer.stopTime();
            mSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));

            if (mPendingSprite != null)
            {
                mPendingSprite.FreeSprite();
                mPendingSprite = null;
            }

            if (mIdleAnimalSprite != null)
                mIdleAnimalSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));

            if (mPendingIdleAnimalSprite != null)
            {
                mPendingIdleAnimalSprite.FreeSprite();
                mPendingIdleAnimalSprite = null;
            }

            mIsSprucingCrossFadeActive = false;
        }
        else
        {
            if (mSprite != null) mSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, Mathf.Clamp01(CHARACTER_DELAY + (0.75f *  mSpruceUpTimer.getTime() / 0.5f))));

            if (mPendingSprite != null)
            {
                mPendingSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f - Mathf.Clamp01(mSpruceUpTimer.getTime() / 0.5f)));
                // The pending sprite is not moved by movement code, so it is re-attached to the
                // logical position every frame, using its own reference offset.
                mPendingSprite.SetCenterPosition(CenterPosition + mPendingSprite.ReferencePointOffset);
            }

            if (mIdleAnimalSprite != null)
                mIdleAnimalSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, Mathf.Clamp01(CHARACTER_DELAY + (0.75f * mSpruceUpTimer.getTime() / 0.5f))));

            if (mPendingIdleAnimalSprite != null)
                mPendingIdleAnimalSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f - Mathf.Clamp01(mSpruceUpTimer.getTime() / 0.5f)));

        }
    }

    protected virtual void BeginUpdateState()
    {
    }

    public virtual void Restore()
    { }

    protected virtual void UpdateCollisionBox()
    {
    }

    protected virtual void DoNearCharacterAction()
    {
    }

    protected virtual bool WaitAtDestination(Building destination)
    {
        return false;
    }

    /// <summary>
    /// Convenience overloads. The three-argument form plays without random start, and
    /// PlayAnimRandom always loops with a random start.
    /// </summary>
    protected virtual void PlayAnim(AnimationAction Action, CharacterDirection Direction, bool Loop)
    {
        PlayAnim(Action, Direction, Loop, false);
    }

    protected void PlayAnimRandom(AnimationAction Action, CharacterDirection Direction)
    {
        PlayAnim(Action, Direction, true, true);
    }

    /// <summary>
    /// Switches animation while keeping the logical position stable. The sprite is hidden during
    /// the swap, and the position is corrected if the sprite's reference offset no longer matches
    /// the recorded one. Then CenterPosition is read with the old offset, the animation is played,
    /// the new offset is recorded and the position is written back through CenterPosition. During a
    /// cross-fade the pending sprite plays the same animation.
    /// </summary>
    protected void PlayAnim(AnimationAction Action, CharacterDirection Direction, bool Loop, bool Random)
    {
        mSprite.hidden = true;
        Vector2 prevPosition = new Vector2();

        if (mSpecificAnimationOffset != mSprite.ReferencePointOffset && !(State is CharacterStateInvisible) && mSpecificAnimationOffset != new Vector2(9999.0f, 9999.0f))
        {
            mSprite.SetCenterPosition(mSprite.GetCenterPosition() - (mSprite.ReferencePointOffset - mSpecificAnimationOffset));
        }

        mRandomAnim = Random;
        prevPosition = CenterPosition;

        // Stopping only when the action changes lets a mere direction change continue through the
        // helper without a forced stop.
        if (Action != mCurrentAnimationAction)
        {
            StopAnimation();
        }

        mCurrentAnimationActionDirection = Direction;
        mCurrentAnimationAction = Action;
        mAnimationHelper.PlayAnimationOnSprite(Action, Direction, Loop, Random, ref mSprite);
        if (mSpruceAnimationHelper != null)
        {
            if (mPendingSprite != null)
                mPendingSprite.hidden = true;

            mSpruceAnimationHelper.PlayAnimationOnSprite(Action, Direction, Loop, Random, ref mPendingSprite);
            mPendingSprite.hidden = false;

        } 
        mSpecificAnimationOffset = mSprite.ReferencePointOffset;

        CenterPosition = prevPosition;

        mSprite.hidden = false;
    }

    protected void StopAnimation()
    {
        if (mSprite != null)
        {
            mSprite.StopAnim();
        }
    }

    /// <summary>
    /// Steps toward the current target. GetDirection returns the normalized vector from target to
    /// current position, so subtracting it moves forward, and a zero time scale freezes movement.
    /// If the step would pass the target the character snaps onto it. Example: speed 180 and a 0.02
    /// s frame give a 3.6-unit step, so a target 2 units away is reached exactly. The animation is
    /// replayed only when the facing changes or forceUpdate is set.
    /// </summary>
    protected void PlayMovementAnimation(bool forceUpdate)
    {
        int speed = GetMovementSpeed();

        Vector2 dir = Vector2.zero;
        CharacterDirection dirAnim = CharacterDirection.Notdefined;
        bool bUpdateTarget = mNextControlPoint < mPath.Count;
        if (bUpdateTarget)
            dirAnim = GetDirection(CenterPosition - mOffset, mPath[mNextControlPoint].Position, out dir);

        Vector2 newPos = CenterPosition - dir * speed * Time.smoothDeltaTime * (Time.timeScale > 0.0f ? 1 : 0);

        if (bUpdateTarget && (newPos - CenterPosition).magnitude > (mPath[mNextControlPoint].Position - CenterPosition).magnitude)
            CenterPosition = mPath[mNextControlPoint].Position;
        else
            CenterPosition = newPos;

        if (dirAnim != mCurrentDirection || forceUpdate)
        {
            mCurrentDirection = dirAnim;
            PlayAnim(GetMovementAnimationAction(), mCurrentDirection, true);
        }
    }

    /// <summary>
    /// Celebrating characters use the celebrate speed, and characters walking home with a charged
    /// payload use the loaded speed. Everything else, including outbound trips, uses mSpeed.
    /// </summary>
    protected int GetMovementSpeed()
    {
        if (State is CharacterStateRunning_Celebrate)
            return mCelebrateSpeed;
        
        if(CarriesStuff && State is CharacterStateRunning_Backhome)
            return mLoadedSpeed;

        return mSpeed;
    }

    protected static CharacterDirection GetDirection(RouteEngine.Location point1, RouteEngine.Location point2, out Vector2 dir)
    {
        return GetDirection(point1.Position, point2.Position, out dir);
    }

    /// <summary>
    /// Classifies the move from point1 to point2 into one of four facings. The positions are
    /// unsheared into grid-aligned space first, because raw screen vectors do not line up with the
    /// isometric axes. The signs of iso1 - iso2 decide: x &gt; 0, y &lt; 0 gives Bottom, and x &lt;
    /// 0, y &lt; 0 gives Right. If either component is exactly zero the result is Notdefined, while
    /// dir is still the normalized screen-space vector.
    /// </summary>
    protected static CharacterDirection GetDirection(Vector2 point1, Vector2 point2, out Vector2 dir)
    {
        Vector2 iso1 = Grid.UnshearCoordinate(point1);
        Vector2 iso2 = Grid.UnshearCoordinate(point2);

        Vector2 res = iso1 - iso2;  // because of the isometric, the normalized vector are not representing the charater direction

        dir = point1 - point2;
        dir.Normalize();

        if (res.x > 0 && res.y > 0) 
            return CharacterDirection.Left;
        if (res.x > 0 && res.y < 0) 
            return CharacterDirection.Bottom;
        if (res.x < 0 && res.y > 0) 
            return CharacterDirection.Top;
        if (res.x < 0 && res.y < 0) 
            return CharacterDirection.Right;

        return CharacterDirection.Notdefined;
    }

    /// <summary>
    /// Frees both the live and the pending idle mount sprites, which lets states that leave a
    /// worksite drop any mount drawn beside the character.
    /// </summary>
    protected void RemoveAllIdleAnimals()
    {
        if (mIdleAnimalSprite != null)
        {
            mIdleAnimalSprite.FreeSprite();
            mIdleAnimalSprite = null;
        }
        if (mPendingIdleAnimalSprite != null)
        {
            mPendingIdleAnimalSprite.FreeSprite();
            mPendingIdleAnimalSprite = null;
        }

    }

    public bool IsSplashing()
    {
        return mCurrentAnimationAction == AnimationAction.Worker_Spit;
    }

    /// <summary>
    /// Switches the character to a new spruce look. Speeds and action durations are recomputed
    /// first, then the main helper is rebuilt for the current spruce type. For a non-None target a
    /// second helper is built for the previous type to drive the pending sprite. Priests are
    /// skipped unless the SpruceUpPriest flag is on.
    /// </summary>
    public virtual void SpruceUpCharacter(SpruceType spruceToType)
    {
        if(!ConfigSwitcher.FeatureFlags.SpruceUpPriest)
        {
            if (GetCharacterType() == CharacterType.CharacterType_Priest)
                return;
        }

        SetCurrentSpruceUpSpeed(spruceToType); 
        if(Action != null && mDestination != null)
        { 
            Action.UpdateActionDuration(this);
            mDestination.CurrentState.UpdateActionDuration();
        }
        mIsSprucingCrossFadeActive = true;
        Vector2 prevPos = CenterPosition;


        InitAnimationHelper();

        SpruceType PreviousSpruceType = (SpruceType)CharacterManager.Instance().GetPreviousSpruceType();

        if (spruceToType != SpruceType.SpruceType_None)
        {
            mSpruceAnimationHelper = new CharacterAnimationBindingHelper();
            InitAnimationHelper(PreviousSpruceType, ref mSpruceAnimationHelper);

            mSpruceAnimationHelper.SetDefaultAnimationAndDirection(mAnimationHelper.DefaultAnimationAction, mAnimationHelper.DefaultAnimationDirection);
            mSpruceAnimationHelper.InitDefaultSprite(ref mPendingSprite);

            if (!(State is CharacterStateInvisible) && !(State is CharacterStateUnavailable))
            {
                // A visible character caught mid-animation restarts both sprites on the same
                // animation at the same progress ratio, so the two looks stay frame-aligned while
                // fading. Stone and gold extractor destinations are left as they are.
                if (mCurrentAnimationAction != AnimationAction.None && mCurrentAnimationActionDirection != CharacterDirection.Notdefined && !mDestination.GetBuildingInfo().isStoneExtractor && !mDestination.GetBuildingInfo().isGoldExtractor)
                {
                    float Ratio = mSprite.GetAnimRatio();
                    mSprite.FreeSprite();
                    mAnimationHelper.PlayAnimationOnSprite(mCurrentAnimationAction, mCurrentAnimationActionDirection, true, false, ref mSprite);
                    mSprite.SetAnimRatio(Ratio);
                    mSpruceAnimationHelper.PlayAnimationOnSprite(mCurrentAnimationAction, mCurrentAnimationActionDirection, true, true, ref mPendingSprite);
                    mPendingSprite.SetAnimRatio(Ratio);
                    mSprite.SetCenterPosition(prevPos + mSprite.ReferencePointOffset);
                    mPendingSprite.SetCenterPosition(prevPos + mPendingSprite.ReferencePointOffset);
                    mSprite.hidden = false;
                }

                if (IsStateNeedIdleAnimal((ActionType.CharacterAction)Action.Type) && State is CharacterStateInAction)
                {
                    this.RemoveAllIdleAnimals();

                    // the idle animal won't play until the swap, but we create the new one, to avoid a flash during the cross fade.
                    AddIdleAnimal(ref mIdleAnimalSprite);
                    AddIdleAnimal(ref mPendingIdleAnimalSprite);

                    if (mIdleAnimalSprite != null) mIdleAnimalSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                    if (mPendingIdleAnimalSprite != null) mPendingIdleAnimalSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
                }
            }
            // The pending sprite copies the main sprite's visibility. The fade starts with the new
            // look fully transparent and the old look opaque, and UpdateSpruceUpCrossFade then
            // reverses them.
            mPendingSprite.hidden = mSprite.hidden;
            mSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
            mPendingSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f));
        }
    }     

    /// <summary>
    /// Loads walk and loaded speeds from config keys chosen by spruce set and character type. For
    /// the three listed spruce types the base values are reloaded before the speed bonus multiplies
    /// them, so calling this every frame does not stack the bonus. Example: with a factor of 1.5,
    /// 180 becomes 270, and fractions are truncated. Thieves and mummies are neither reloaded nor
    /// boosted.
    /// </summary>
    public void SetCurrentSpruceUpSpeed(SpruceType SpruceType)
    {
        switch (SpruceType)
        {
            case SpruceType.SpruceType_None:
                if (GetCharacterType() == CharacterType.CharacterType_Worker)
                {
                    mSpeed = GlobalConfig.GetOrCreate().GetIntValue("WORKER_SPEED");
                    mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("WORKER_LOADED_SPEED");
                }
                else if (GetCharacterType() == CharacterType.CharacterType_Priest)
                {
                    mSpeed = GlobalConfig.GetOrCreate().GetIntValue("PRIEST_SPEED");
                    mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("PRIEST_LOADED_SPEED");
                }
                break;
            case SpruceType.SpruceType_FirstSet:
                if (GetCharacterType() == CharacterType.CharacterType_Worker)
                {
                    mSpeed = GlobalConfig.GetOrCreate().GetIntValue("WORKERSET1_SPEED");
                    mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("WORKERSET1_LOADED_SPEED");
                }
                else if (GetCharacterType() == CharacterType.CharacterType_Priest)
                {
                    mSpeed = GlobalConfig.GetOrCreate().GetIntValue("PRIESTSET1_SPEED");
                    mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("PRIESTSET1_LOADED_SPEED");
                }
                break;
            case SpruceType.SpruceType_SecondSet:
                if (GetCharacterType() == CharacterType.CharacterType_Worker)
                {
                    mSpeed = GlobalConfig.GetOrCreate().GetIntValue("WORKERSET2_SPEED");
                    mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("WORKERSET2_LOADED_SPEED");
                }
                else if (GetCharacterType() == CharacterType.CharacterType_Priest)
                {
                    mSpeed = GlobalConfig.GetOrCreate().GetIntValue("PRIESTSET2_SPEED");
                    mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("PRIESTSET2_LOADED_SPEED");
                }
                break;
            default:
                break;
        }
        if (ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.SpeedBonus))
        {
            if (GetCharacterType() != CharacterType.CharacterType_Mummy && GetCharacterType() != CharacterType.CharacterType_Thief)
            {
                mSpeed = (int)(mSpeed * ConsumablesManager.Instance().GetBonusFactor(ConsumablesManager.BonusType.SpeedBonus));
                mLoadedSpeed = (int)(mLoadedSpeed * ConsumablesManager.Instance().GetBonusFactor(ConsumablesManager.BonusType.SpeedBonus));
            }
        }
    }

    /// <summary>
    /// Chooses where the mount's idle sprite sits relative to the worker, based on the working
    /// facing and the direction of arrival. If the destination has an entry offset for this action,
    /// the direction before the last one is used, since the last leg is that short entry. When the
    /// final leg is shorter than 50 units and came in sideways, the mount is shifted 50 units
    /// sideways and back along the leg's length. Otherwise it sits 50 units behind the facing, and
    /// SpruceType_None leaves the offset zero.
    /// </summary>
    protected virtual void SetIdleAnimalPositionOffset(SpruceType SpruceUpType)
    {
        float DistanceFromPreviousPosition = 9999.0f;
        CharacterDirection LastDirection = mLastDisplacementDirection;

        if (mDestination.GetEntryOffsetLength((ActionType.CharacterAction)Action.Type) > 0.0f)
        {
            LastDirection = mPreviousDisplacementDirection;
        }
        // With three or fewer path points, or no path, the distance stays 9999, which always
        // selects the fixed 50-unit placement below.
        if (mPath != null && mPath.Count > 2)
        {
            DistanceFromPreviousPosition = Vector2.Distance(mPath[mPath.Count - 2].Position, mPath[mPath.Count - 1].Position);
        }

        mAnimalIdlePositionOffset = Vector2.zero;

        switch (SpruceUpType)
        {
            case SpruceType.SpruceType_FirstSet:
            case SpruceType.SpruceType_SecondSet:
                switch (mCurrentAnimationActionDirection)
                {
                    case CharacterDirection.Bottom:
                        {
                            if (DistanceFromPreviousPosition < 50.0f)
                            {
                                if (LastDirection == CharacterDirection.Left)
                                {
                                    // Example: facing Bottom after arriving from the Left over a
                                    // 20-unit leg gives unshear(50, 0) + unshear(0, -1) * 20.
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(50.0f, 0.0f)) + (Grid.UnshearCoordinate(new Vector2(0.0f, -1.0f)) * DistanceFromPreviousPosition);
                                }
                                else if (LastDirection == CharacterDirection.Right)
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(-50.0f, 0.0f)) + (Grid.UnshearCoordinate(new Vector2(0.0f, -1.0f)) * DistanceFromPreviousPosition);
                                }
                                else
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, -50.0f));
                                }
                            }
                            else
                            {
                                mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, -50.0f));
                            }
                        }
                        break;

                    case CharacterDirection.Right:
                        {
                            if (DistanceFromPreviousPosition < 50.0f)
                            {
                                if (LastDirection == CharacterDirection.Bottom)
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, -50.0f)) + (Grid.UnshearCoordinate(new Vector2(-1.0f, 0.0f)) * DistanceFromPreviousPosition);
                                }
                                else if (LastDirection == CharacterDirection.Top)
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, -50.0f)) + (Grid.UnshearCoordinate(new Vector2(1.0f, 0.0f)) * DistanceFromPreviousPosition);
                                }
                                else
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(-50.0f, 0.0f));
                                }
                            }
                            else
                            {
                                mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(-50.0f, 0.0f));
                            }
                        }
                        break;

                    case CharacterDirection.Left:
                        {
                            if (DistanceFromPreviousPosition < 50.0f)
                            {
                                if (LastDirection == CharacterDirection.Bottom)
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, 50.0f)) + (Grid.UnshearCoordinate(new Vector2(-1.0f, 0.0f)) * DistanceFromPreviousPosition);
                                }
                                else if (LastDirection == CharacterDirection.Top)
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, 50.0f)) + (Grid.UnshearCoordinate(new Vector2(1.0f, 0.0f)) * DistanceFromPreviousPosition);
                                }
                                else
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(50.0f, 0.0f));
                                }
                            }
                            else
                            {
                                mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(50.0f, 0.0f));
                            }
                        }
                        break;

                    case CharacterDirection.Top:
                        {
                            if (DistanceFromPreviousPosition < 50.0f)
                            {
                                if (LastDirection == CharacterDirection.Left)
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(50.0f, 0.0f)) + (Grid.UnshearCoordinate(new Vector2(0.0f, 1.0f)) * DistanceFromPreviousPosition);
                                }
                                else if (LastDirection == CharacterDirection.Right)
                                {
                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(-50.0f, 0.0f)) + (Grid.UnshearCoordinate(new Vector2(0.0f, 1.0f) * DistanceFromPreviousPosition));
                                }
                                else
                                {

                                    mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, 50.0f));


                                }
                            }
                            else
                            {
                                mAnimalIdlePositionOffset = Grid.UnshearCoordinate(new Vector2(0.0f, 50.0f));
                            }
                        }
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Creates the live mount sprite. A second, pending mount is created only while a cross-fade
    /// runs and the current spruce type is at least SecondSet.
    /// </summary>
    protected void AddIdleAnimal()
    {
        SpruceType CurrentSpruceUpType = CharacterManager.Instance().GetCurrentSpruceType();
        AddIdleAnimal(ref mIdleAnimalSprite);
        if (mIsSprucingCrossFadeActive && CurrentSpruceUpType >= SpruceType.SpruceType_SecondSet)
        {
            AddIdleAnimal(ref mPendingIdleAnimalSprite);
        }
    }

    public virtual bool IsStateNeedIdleAnimal(ActionType.CharacterAction CharacterAction)
    {
        return false;
    }

    /// <summary>
    /// Replaces the given mount sprite with a new one from GetMountsprite, which is null in this
    /// base class. Its position starts from the character's logical position (sprite centre minus
    /// reference offset) plus the computed offset. The animation has to be started before
    /// positioning because the sprite's reference offset depends on it.
    /// </summary>
    protected void AddIdleAnimal(ref Sprite IdleAnimal)
    {
        if (IdleAnimal != null)
        {
            IdleAnimal.FreeSprite();
        }
        IdleAnimal = GetMountsprite();

        if (IdleAnimal != null)
        {
            SetIdleAnimalPositionOffset(CharacterManager.Instance().GetCurrentSpruceType());

            Vector2 IdleAnimalSpritePosition = mSprite.GetCenterPosition() - mSprite.ReferencePointOffset + mAnimalIdlePositionOffset;
            IdleAnimal.PlayAnimRandom("idle_treasure_bottom"); //must be called before SetCenterPosition in order to have the right offset
            IdleAnimal.SetCenterPosition(IdleAnimalSpritePosition + mIdleAnimalSprite.ReferencePointOffset);
        }
    }

    /// <summary>
    /// Like AddIdleAnimal but reuses the stored mAnimalIdlePositionOffset instead of recomputing
    /// it, so a loaded game places the mount where it was saved.
    /// </summary>
    protected void RestoreIdleAnimal(ref Sprite IdleAnimal)
    {
        IdleAnimal = GetMountsprite();

        if (IdleAnimal != null)
        {
            IdleAnimal.PlayAnimRandom("idle_treasure_bottom"); //must be called before SetCenterPosition in order to have the right offset
            IdleAnimal.SetCenterPosition(mSprite.GetCenterPosition() - mSprite.ReferencePointOffset + mAnimalIdlePositionOffset + mIdleAnimalSprite.ReferencePointOffset);
        }
    }

    protected virtual Sprite GetMountsprite()
    {
        return null;
    }

    public void RestorePath(RouteEngine.Location orig, RouteEngine.Location dest)
    {
        mPath = CalculatePathToDestination(orig, dest);
    }

    private void RestoreIdleAnimalIfNeeded()
    {
        // Only an in-action character whose action needs a mount, and that is not mid cross-fade,
        // gets its mount restored.
        if (IsStateNeedIdleAnimal((ActionType.CharacterAction)Action.Type) && !mIsSprucingCrossFadeActive && State is CharacterStateInAction)
        {
            RestoreIdleAnimal(ref mIdleAnimalSprite);
            if (mIdleAnimalSprite != null)
            {
                mIdleAnimalSprite.hidden = false;
            }
        }
    }

    /// <summary>
    /// Rebuilds runtime state after loading. The position is set before any animation replays
    /// because PlayAnim re-derives it, and enum fields are converted back from their saved names. A
    /// hidden sprite or the None action skips the replay, and animation progress is taken from work
    /// progress. Example: 3 s worked of a 6 s action resumes the animation at ratio 0.5.
    /// </summary>
    public void RestoreSerializedValues()
    {
        CenterPosition = mSerializeCenterPos;
        mCurrentAnimationAction = (AnimationAction)(int)TypeConverter.ConvertType(mSerializeAnimationActionPlayed, typeof(AnimationAction));
        mLastDisplacementDirection = (CharacterDirection)(int)TypeConverter.ConvertType(mSerializeLastDisplacementDirection, typeof(CharacterDirection));
        mPreviousDisplacementDirection = (CharacterDirection)(int)TypeConverter.ConvertType(mSerializePreviousDisplacementDirection, typeof(CharacterDirection));
        mCurrentAnimationActionDirection = (CharacterDirection)(int)TypeConverter.ConvertType(mSerializeAnimationActionDirection, typeof(CharacterDirection));

        if (mCurrentAnimationAction != AnimationAction.None && !mSerializeSpriteHidden)
        {
            // The saved looping flag is passed for both loop and random start.
            PlayAnim(mCurrentAnimationAction, mCurrentAnimationActionDirection, mSerializeIsAnimLooping, mSerializeIsAnimLooping);

            RestoreIdleAnimalIfNeeded();

            mSprite.SetAnimRatio(Mathf.Clamp01(mActionTime / mActionDuration));
        }
    }

    /// <summary>
    /// Must run before the character is saved. It turns enums into names and, when a sprite exists,
    /// captures visibility, looping and position.
    /// </summary>
    public void PrepareSerialization()
    {
        mSerializeAnimationActionPlayed = mCurrentAnimationAction.ToString();
        mSerializeAnimationActionDirection = mCurrentAnimationActionDirection.ToString();
        mSerializeLastDisplacementDirection = mLastDisplacementDirection.ToString();
        mSerializePreviousDisplacementDirection = mPreviousDisplacementDirection.ToString();

        if (mSprite != null)
        {
            mSerializeSpriteHidden = mSprite.hidden;
            mSerializeIsAnimLooping = mSprite.IsLooping;
            mSerializeCenterPos = CenterPosition;
        }
    }

    /// <summary>
    /// Builds a collectable for the payload's income. Gold takes precedence and is issued as the
    /// Food resource type, banked when the destination is a house; otherwise stones make a Stone
    /// collectable. Returns null when both amounts are zero.
    /// </summary>
    protected CollectableItem CreateCollectibleItem(IncomePayload incomePayload, Vector2 pos, Vector2 Offset)
    {
        if (incomePayload.Gold != 0)
        {
            GameObject go = new GameObject();
            go.AddComponent<CollectableItem>().SetCollectable(incomePayload.Gold, pos, Offset, ResourceType.Food);

            if (mDestination.GetBuildingInfo().IsHouse)
            {
                go.GetComponent<CollectableItem>().AddToBank = true;
            }

            return go.GetComponent<CollectableItem>();

        }
        else if (incomePayload.Stones != 0)
        {
            GameObject go = new GameObject();
            go.AddComponent<CollectableItem>().SetCollectable(incomePayload.Stones, pos, Offset, ResourceType.Stone);
            return go.GetComponent<CollectableItem>();
        }

        return null;
    }

    /// <summary>
    /// Wraps the current state in a stun, which keeps it and hands control back to it once the stun
    /// ends. It also adds one to the "WorkerStunned" count achievement.
    /// </summary>
    public void StunCharacter()
    {
        State = new CharacterStunAction(this, State);
        AchievementManager.Instance.Get<CountAchievement>("WorkerStunned").AddToCount(1);
    }

    /// <summary>
    /// Invisible and unavailable characters are treated as sleeping: they leave the active set and
    /// stop their movement loops. All other states join the active set.
    /// </summary>
    public void RefreshActive()
    {
        bool bSleeping = State is CharacterStateInvisible || State is CharacterStateUnavailable;
        if (bSleeping)
        {
            CharacterManager.RemoveActive(this);
            StopWalkingSound();
            StopRunningSound();
        }
        else
            CharacterManager.AddActive(this);
    }
}

public abstract partial class Character : MonoBehaviour
{
    /// <summary>
    /// Base of the per-job behaviour objects. Each subclass reports an integer code, and
    /// Deserialize maps codes back to classes.
    /// </summary>
    public abstract class ActionType
    {
        /// <summary>
        /// These integer values are what Serialize stores, so changing them breaks loading of
        /// existing saves.
        /// </summary>
        public enum CharacterAction
        {
            None = 0,
            Demolish = 1014,
            Build_Home_1 = 1001,
            Build_Home_2 = 1005,
            Build_Home_3 = 1009,
            Build_Home_4 = 10013,
            Build_MainBuilding = 1013,
            Build_Quarry = 1015,
            Build_Market = 1016,
            Build_Pyramid = 1017,
            Build_Bank = 1020,
            Build_Embellish01 = 1022,
            Build_Embellish02 = 1023,
            Build_Embellish03 = 1024,
            Build_Embellish04 = 1025,
            Build_Embellish05 = 1026,
            Build_Embellish06 = 1027,			
            Pay_Nomad = 3001,
            Trade_Dealer_Gold = 3002,
            Trade_Dealer_Stone = 3003,
            Demolish_Rock = 1030,
            Upgrade = 1031,
            DoActionOnEmbellish = 1032,

            Dig_Beartrap = 2001,
            Dig_Treasure = 2002,

            Collect_Object_building = 2501,
            EaterMode = 2502,
            Collect = 2503,
            Collect_Smoker = 2504,
            Harvest_Egg = 2505,
            PriestTrade_Level1 = 2506,
            PriestTrade_Level2 = 2507,
            PriestTrade_Level3 = 2508,
            WorkerTrade_Level1 = 2509,
            WorkerTrade_Level2 = 2510,
            WorkerTrade_Level3 = 2511,                     
            Thief_Steal = 2512,
            Mummy_Walk = 2513,
            Repair_Bridge = 6001,
            Remove_Crocodile = 7001,
            Activate_Port = 8001,
            Exchange_Port = 8002,
            Build_Food_Egg = 9001,
            Build_Stone_Egg = 9002,
            Build_Fast_Egg = 9003,
            Build_Slow_Egg = 9004,
            Stop_Fire_Camp = 9005,
            Stunned = 9006,
        }

        public abstract int Type { get; }

        public string Serialize()
        {
            return Type.ToString();
        }

        /// <summary>
        /// Converts the stored code back through TypeConverter and returns a fresh action of the
        /// matching class. Codes without a case here, such as Stunned, are logged and replaced by
        /// CharacterAction_None.
        /// </summary>
        public static object Deserialize(string s)
        {
            CharacterAction result = (CharacterAction)(int)TypeConverter.ConvertType(s, typeof(CharacterAction));
            switch (result)
            {
                case CharacterAction.Thief_Steal:
                    return new ThiefCharacter.CharacterAction_Thief_Steal();
                case CharacterAction.Demolish:
                    return new WorkerCharacter.CharacterAction_Demolish();
                case CharacterAction.EaterMode:
                    return new WorkerCharacter.CharacterAction_EaterMode();
                case CharacterAction.Build_Home_1:
                    return new WorkerCharacter.CharacterAction_Build_Home_1();
                case CharacterAction.Build_Home_2:
                    return new WorkerCharacter.CharacterAction_Build_Home_2();
                case CharacterAction.Build_Home_3:
                    return new WorkerCharacter.CharacterAction_Build_Home_3();
                case CharacterAction.Build_Home_4:
                    return new WorkerCharacter.CharacterAction_Build_Home_4();
                case CharacterAction.Build_MainBuilding:
                    return new WorkerCharacter.CharacterAction_Build_MainBuilding();
                case CharacterAction.Build_Quarry:
                    return new WorkerCharacter.CharacterAction_Build_Quarry();
                case CharacterAction.Build_Market:
                    return new WorkerCharacter.CharacterAction_Build_Market();
                case CharacterAction.Build_Pyramid:
                    return new WorkerCharacter.CharacterAction_Build_Pyramid();
                case CharacterAction.Build_Bank:
                    return new WorkerCharacter.CharacterAction_Build_Bank();
                case CharacterAction.Build_Embellish01:
                    return new WorkerCharacter.CharacterAction_Build_Embellish01();
                case CharacterAction.Build_Embellish02:
                    return new WorkerCharacter.CharacterAction_Build_Embellish02();
                case CharacterAction.Build_Embellish03:
                    return new WorkerCharacter.CharacterAction_Build_Embellish03();
                case CharacterAction.Build_Embellish04:
                    return new WorkerCharacter.CharacterAction_Build_Embellish04();
                case CharacterAction.Build_Embellish05:
                    return new WorkerCharacter.CharacterAction_Build_Embellish05();
                case CharacterAction.Build_Embellish06:
                    return new WorkerCharacter.CharacterAction_Build_Embellish06();
                case CharacterAction.Build_Food_Egg:
                    return new WorkerCharacter.CharacterAction_Build_Food_Egg();
                case CharacterAction.Build_Stone_Egg:
                    return new WorkerCharacter.CharacterAction_Build_Stone_Egg();
                case CharacterAction.Build_Fast_Egg:
                    return new WorkerCharacter.CharacterAction_Build_Fast_Egg();
                case CharacterAction.Build_Slow_Egg:
                    return new WorkerCharacter.CharacterAction_Build_Slow_Egg();
                case CharacterAction.Demolish_Rock:
                    return new WorkerCharacter.CharacterAction_Demolish_Rock();
                case CharacterAction.Upgrade:
                    return new WorkerCharacter.CharacterAction_Upgrade();
                case CharacterAction.DoActionOnEmbellish:
                    return new WorkerCharacter.CharacterAction_DoActionOnEmbellish();
                case CharacterAction.WorkerTrade_Level1:
                    return new WorkerCharacter.CharacterAction_WorkerTrade_Level1();
                case CharacterAction.WorkerTrade_Level2:
                    return new WorkerCharacter.CharacterAction_WorkerTrade_Level2();
                case CharacterAction.WorkerTrade_Level3:
                    return new WorkerCharacter.CharacterAction_WorkerTrade_Level3();
                case CharacterAction.Dig_Beartrap:
                    return new WorkerCharacter.CharacterAction_Dig_Bearplant();
                case CharacterAction.Dig_Treasure:
                    return new WorkerCharacter.CharacterAction_Dig_Treasure();
                case CharacterAction.Collect_Object_building:
                    return new WorkerCharacter.CharacterAction_Collect_Object_Building();
                case CharacterAction.Repair_Bridge:
                    return new WorkerCharacter.CharacterAction_Repair_Bridge();
                case CharacterAction.Remove_Crocodile:
                    return new WorkerCharacter.CharacterAction_Remove_Crocodile();
                case CharacterAction.Harvest_Egg:
                    return new PriestCharacter.CharacterAction_HarvestEgg();
                case CharacterAction.Collect:
                    return new PriestCharacter.CharacterAction_Collect();
                case CharacterAction.Pay_Nomad:
                    return new PriestCharacter.CharacterAction_Pay_Nomad();
                case CharacterAction.Collect_Smoker:
                    return new PriestCharacter.CharacterAction_Collect_Smoker();
                case CharacterAction.PriestTrade_Level1:
                    return new PriestCharacter.CharacterAction_PriestTrade_Level1();
                case CharacterAction.PriestTrade_Level2:
                    return new PriestCharacter.CharacterAction_PriestTrade_Level2();
                case CharacterAction.PriestTrade_Level3:
                    return new PriestCharacter.CharacterAction_PriestTrade_Level3();
                case CharacterAction.Activate_Port:
                    return new PriestCharacter.CharacterAction_Priest_ActivatePort();
                case CharacterAction.Exchange_Port:
                    return new PriestCharacter.CharacterAction_Priest_ExchangePort();
                case CharacterAction.Trade_Dealer_Stone:
                    return new PriestCharacter.CharacterAction_Trade_Dealer_Stone();
                case CharacterAction.Trade_Dealer_Gold:
                    return new PriestCharacter.CharacterAction_Trade_Dealer_Gold();
                case CharacterAction.None:
                    return new CharacterAction_None();
                case CharacterAction.Stop_Fire_Camp:
                    return new PriestCharacter.CharacterAction_Fire_camp();
                case CharacterAction.Mummy_Walk:
                    return new MummyCharacter.Character_Action_Mummy_Walk();
                default:
                UnityEngine.Debug.LogError("Unknown Action Type : " + s);
                return new CharacterAction_None();
            }
        }

        /// <summary>
        /// Used by CharacterStateRunning.AdjustPathPosition to shift the final path point according
        /// to the facing of the last leg. The base action adds no shift.
        /// </summary>
        public virtual Vector2 GetPositionOffset(CharacterDirection dirAnim)
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Default arrival handling: the character becomes invisible and its sprites are hidden. An
        /// empty payload ends here. Any other payload is cleared, and one that is not an
        /// IncomePayload is logged first.
        /// </summary>
        public virtual void EndOfPathReached(Character sender)
        {
            sender.StopAnimation();
            sender.State = new CharacterStateInvisible();
            sender.mSprite.hidden = true;
            if (sender.mPendingSprite != null)
                sender.mPendingSprite.hidden = true;

            if (sender.Payload is EmptyPayload)
                return;

            IncomePayload DestinationPayload = sender.Payload as IncomePayload;

            if (DestinationPayload == null)
            {
                UnityEngine.Debug.LogError(sender.Payload);
            }

            sender.Payload = null;
        }

        protected virtual void AddGold(Building mainBuilding, int gold)
        {
            mainBuilding.FoodChanged(gold, true);
        }

        public virtual void FreeCharacter(Character sender)
        {
        }

        public virtual void BeginDispatch(Character sender)
        {
        }

        /// <summary>
        /// Work time equals the destination's pending TimeToBuildInSeconds times the character-type
        /// speedup. Example: 10 s with a factor of 0.5 gives 5 s.
        /// </summary>
        public virtual void UpdateActionDuration(Character sender)
        {
            sender.mActionDuration = sender.mDestination.GetPendingBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }


        public virtual void UpdateWaitingCharacter(Character sender)
        {
        }

        /// <summary>
        /// Adds a mount beside the character only for actions that need one and only while working.
        /// </summary>
        public void AddAnimalIfNeeded(Character sender)
        {
            if (sender.IsStateNeedIdleAnimal((ActionType.CharacterAction)sender.Action.Type) && sender.State is CharacterStateInAction)
            {
                sender.AddIdleAnimal();
            }
        }
    }

    public class CharacterAction_None : ActionType
    {
        public override int Type
        {
            get { return (int)CharacterAction.None; }
        }
    }
}

public abstract partial class Character : MonoBehaviour
{
    /// <summary>
    /// Base of the movement and work states. The default UpdateStateSpecific stops movement sounds,
    /// and subclasses override the hooks they need.
    /// </summary>
    public abstract class CharacterState
    {
        public virtual string Serialize()
        {
            // For these nested classes the runtime type name takes the form Outer+Inner, which is
            // the form GetStateClass splits apart.
            return GetType().ToString();
        }

        public static object Deserialize(string s)
        {
            return GetStateClass(s);
        }

        /// <summary>
        /// Picks the inner class name after the first '+'. A stun state's saved form carries its
        /// wrapped state as two more parts, which are rebuilt recursively. Unknown names are logged
        /// and become CharacterStateInvisible.
        /// </summary>
        public static object GetStateClass(string s)
        {
            string[] ss = s.Split('+');

            switch (ss[1])
            {
                case "CharacterStateUnavailable":
                    return new CharacterStateUnavailable();
                case "CharacterStateInvisible":
                    return new CharacterStateInvisible();
                case "CharacterStateIdle":
                    return new CharacterStateIdle();
                case "CharacterStateCelebrate":
                    return new CharacterStateCelebrate();
                case "CharacterStateWaitingWorker":
                    return new CharacterStateWaitingWorker();
                case "CharacterStateInAction":
                    return new CharacterStateInAction();
                case "CharacterStateRunning":
                    return new CharacterStateRunning();
                case "CharacterStateRunning_Backhome":
                    return new CharacterStateRunning_Backhome();
                case "CharacterDelayAction":
                    return new CharacterDelayAction();
                case "CharacterStunAction":
                    return new CharacterStunAction(GetStateClass(ss[2] + "+" + ss[3]));
                case "CharacterTalk":
                    return new CharacterTalk();
                case "CharacterStateSteal":
                    return new ThiefCharacter.CharacterStateSteal();
                case "CharacterStateGetCaught":
                    return new ThiefCharacter.CharacterStateGetCaught();
                case "CharacterStateStepOut":
                    return new ThiefCharacter.CharacterStateStepOut();
                case "CharacterStateThiefIdle":
                    return new ThiefCharacter.CharacterStateThiefIdle();
                case "CharacterStateThiefDisapear":
                    return new ThiefCharacter.CharacterStateThiefDisapear();
                case "Character_State_Mummy_Hit":
                    return new MummyCharacter.Character_State_Mummy_Hit();
                default:
                UnityEngine.Debug.LogWarning("Unknown State : " + s);
                return new CharacterStateInvisible();
            }
        }

        public virtual void UpdateActionSound()
        {
        }

        public virtual void Restore(Character sender)
        { }

        /// <summary>
        /// Tells the destination's eater functionality, if any, that one eating dispatch was
        /// cancelled.
        /// </summary>
        public virtual void CancelEater(Character sender)
        {
            Building.EaterFunctionnality eaterFunctionnality = null;
            if (Building.BaseFunctionnality.GetThisFunctionnality(sender.mDestination.BuildingFunctionnality, out eaterFunctionnality))
                eaterFunctionnality.CancelEatingDispatch();
        }

        /// <summary>
        /// Standing states call this base to silence movement loops. The running states do not call
        /// it, since they keep these sounds playing.
        /// </summary>
        public virtual void UpdateStateSpecific(Character sender)
        {
            sender.StopWalkingSound();
            sender.StopRunningSound();
        }

        public virtual void EndOfPathReached(Character sender)
        {
            sender.FreeCharacter();
            sender.Action.EndOfPathReached(sender);
        }

        /// <summary>
        /// Default start of a job: compute the path from the source building to the destination and
        /// put the character on its first point. Unless the subclass handles dispatch itself, the
        /// state becomes running. Only character 0 is shown now; the others are unhidden by the
        /// running update once their stagger has passed.
        /// </summary>
        public virtual void Dispatch(Character sender, int sourceBuildingID)
        {
            if (sender.mSprite != null)
            {
                sender.mPath = sender.CalculatePathToDestination(Character.GetBuildingLocation(sourceBuildingID), Character.GetBuildingLocation(sender.mDestination));

                if (sender.mPath.Count != 0)
                {
                    sender.CenterPosition = sender.mPath[0].Position + sender.mOffset;
                }
            }

            if (!sender.CustomDispatchAction(sourceBuildingID))
            {
                sender.State = new CharacterStateRunning();
            }

            if (sender.mCharacterID == 0)
            { 
                sender.mSprite.hidden = false;
                if (sender.mPendingSprite != null) 
                    sender.mPendingSprite.hidden = false; 
            }
        }

        /// <summary>
        /// Switches to celebrating in place, fades out any work loop and starts the dance. The
        /// return value is reported to the caller.
        /// </summary>
        public virtual bool LevelCompleted(Character sender)
        {
            sender.State = new CharacterStateCelebrate();

            if (sender.mLoopingBuildSFX != null)
            {
                AudioManager.FadeOutAndDestroySFX(sender.mLoopingBuildSFX, 0.5f);
                sender.mLoopingBuildSFX = null;
            }

            sender.UpdateDance();
            return true;
        }
    }

    public class CharacterStateInactive : CharacterState
    {
        /// <summary>
        /// Gives an idle character a place to celebrate. Up to three passes run over the houses,
        /// main building and bank, and each pass accepts a building whose dispatched count is at
        /// most min(MaxCelebrate, pass). Example: pass 0 takes only buildings with nobody yet, pass
        /// 1 allows one, so characters spread out before doubling up. On levels 3 and below every
        /// building is skipped and the character celebrates where it is.
        /// </summary>
        public override bool LevelCompleted(Character sender)
        {
            CharacterManager.Instance().CancelSpruceUp();

            for (int priority = 0; priority < 3; ++priority)
            {
                foreach (Building b in BuildingManager.Instance().GetBuildings())
                {
                    if (LoadLevelHelper.ParamObject.mLevelToLoad <= 3)
                        continue;

                    if (!ShouldSpawnFromBuilding(b, sender))
                        continue;

                    if (b.GetDispatchedCharacter() > Math.Min(b.MaxCelebrate, priority))
                        continue;

                    sender.State = new CharacterStateRunning_Celebrate(sender, b);
                    sender.FlagForDance();

                    // Ignore other characters for this frame
                    return false;
                }
            }

            sender.State = new CharacterStateCelebrate();
            sender.FlagForDance();
            return false;
        }

        private static bool ShouldSpawnFromBuilding(Building b, Character sender)
        {
            return b.GetBuildingInfo().IsHouse || b.GetBuildingInfo().buildingTypeID == BuildingTypeID.MainBuilding || b.GetBuildingInfo().buildingTypeID == BuildingTypeID.Bank;
        }
    }

    public class CharacterStateUnavailable : CharacterStateInactive
    {
    }

    public class CharacterStateInvisible : CharacterStateInactive
    {
    }

    public class CharacterStateIdle : CharacterState
    {
    }

    public class CharacterStateCelebrate : CharacterState
    {
        public override bool LevelCompleted(Character sender)
        {
            return false;
        }
    }
}

public abstract partial class Character : MonoBehaviour
{
    public class CharacterStateWaitingWorker : CharacterState
    {
        /// <summary>
        /// After arrival, waits CHARACTER_DELAY * (count - id - 1) on the timer restarted at
        /// arrival, then starts working at an integer position. Example: in a group of 3, id 0
        /// waits 0.5 s and id 2 starts at once.
        /// </summary>
        public override void UpdateStateSpecific(Character sender)
        {
            base.UpdateStateSpecific(sender);

            if (sender.mDelayTimer.getTime() > CHARACTER_DELAY * (sender.mCharacterCount - sender.mCharacterID - 1))
            {
                sender.State = new CharacterStateInAction();

                Vector2 pos = sender.CenterPosition;
                sender.CenterPosition = new Vector2(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y));

                sender.Action.UpdateWaitingCharacter(sender);
            }
        }
    }
}

public abstract partial class Character : MonoBehaviour
{
    public class CharacterStateInAction : CharacterState
    {
        /// <summary>
        /// True when this state instance holds one of the 3 shared working-sound slots counted by
        /// WorkingCharacter.
        /// </summary>
        private bool mPlaySound;

        private Sprite mSplashSprite;

        /// <summary>
        /// Index into the current sound set, rotated after each hit. mSoundJustPlayed makes each
        /// frame-triggered sound fire once per time the animation reaches its frame.
        /// </summary>
        private int mNextSound = 0;
        private bool mSoundJustPlayed = false;
        public static int WorkingCharacter = 0;

        private static readonly string[] mOpenTreasureSounds = {"040_worker_opening_treasure"};

        private static readonly string[] mBuildSounds = {"023_Working_hammer_V1", "024_Working_hammer_V2", "025_Working_hammer_V3"};
        private static readonly string[] mMountedBuildSounds = {"023_Working_hammer_V1", "024_Working_hammer_V2", "025_Working_hammer_V3"};
        private static readonly string[] mMount1BashAndDemolishSound = {"029_worker_demolish_v1", "030_worker_demolish_v2", "031_worker_demolish_v3"};
        private static readonly string[] mMount2BashAndDemolishSound = { "029_worker_demolish_v1", "030_worker_demolish_v2", "031_worker_demolish_v3" };
        private static readonly string   mRepairEmbellishSound        = "104_worker_repair";
        private static readonly string   mDestroyEmbelishSound        = "048_arbre_detruire";
        private static readonly string   DoActionOnEmbellishSound     = "047_arbre_recolte";

        private static readonly string[] mBashSounds = {"026_worker_bash_v1", "027_worker_bash_v2", "028_worker_bash_v3"};
        private static readonly string[] mDemolishSounds = { "029_worker_demolish_v1", "030_worker_demolish_v2", "031_worker_demolish_v3"};

        public override void Restore(Character sender)
        {
        }

        /// <summary>
        /// Gives back the shared working-sound slot if this instance held one. CancelEaterAction
        /// calls it before replacing the state.
        /// </summary>
        public override void UpdateActionSound()
        {
            if (mPlaySound)
            {
                WorkingCharacter--;
            }
        }

        /// <summary>
        /// Shows the character again, cancels the building's current action and removes the
        /// character from the suspect list.
        /// </summary>
        public override void CancelEater(Character sender)
        {
            sender.mSprite.hidden = false;
            sender.mDestination.StartAction(Building.BuildingAction.Cancel);
            BigBrother.Instance().RemoveCharacterToSuspectList(sender);
        }

        /// <summary>
        /// Per-frame work. A sound slot is claimed for building, repair, destroy or upgrade
        /// animations while fewer than 3 are taken. Nothing else runs until CHARACTER_DELAY * id
        /// has passed on the delay timer. Eaters follow the building's eater state instead of a
        /// timer, while other characters finish once mActionTime reaches mActionDuration.
        /// Frame-triggered sounds and the splash effect are then checked.
        /// </summary>
        public override void UpdateStateSpecific(Character sender)
        {
            base.UpdateStateSpecific(sender);

            if (!mPlaySound)
            {
                if (sender.mCurrentAnimationAction == AnimationAction.Worker_Construct || sender.mCurrentAnimationAction == AnimationAction.Worker_Repair ||
                    sender.mCurrentAnimationAction == AnimationAction.Worker_Destroy || sender.mCurrentAnimationAction == AnimationAction.Worker_Upgrade)
                {
                    if (WorkingCharacter < 3)
                    {
                        WorkingCharacter++;
                        mPlaySound = true;
                    }
                }
            }

            if (sender.mDelayTimer.getTime() < CHARACTER_DELAY * sender.mCharacterID)
            {
                return;
            }

            sender.mActionTime += Time.deltaTime;

            // Eaters register their id with the building once. Then, while the building reports
            // eating in progress, only the first registered eater opens a gold extractor and the
            // others are hidden. Eaters are also hidden at stone extractors that are not rock
            // slides, and elsewhere they play the construct animation; otherwise they idle.
            if (sender.mEaterID != -1)
            {
                Building.EaterFunctionnality eaterFunctionnality = null;
                if (Building.BaseFunctionnality.GetThisFunctionnality(sender.mDestination.BuildingFunctionnality, out eaterFunctionnality))
                {
                    if (!eaterFunctionnality.EaterCharactersID.Contains(sender.EaterID))
                    {
                        eaterFunctionnality.EaterCharactersID.Add(sender.EaterID);
                    }

                    if (eaterFunctionnality.IsEaterInAction())
                    {
                        if (sender.mDestination.GetBuildingInfo().isGoldExtractor)
                        {
                            if (eaterFunctionnality.EaterCharactersID[0] == sender.EaterID)
                            {
                                sender.PlayAnimRandom(AnimationAction.Worker_OpenTreasure, CharacterDirection.Top);
                            }
                            else
                            {
                                sender.mSprite.hidden = true;
                            }
                        }
                        else if (sender.mDestination.GetBuildingInfo().isStoneExtractor && !sender.mDestination.GetBuildingInfo().isRockSlide)
                        {
                            sender.mSprite.hidden = true;
                        }
                        else
                        {
                            sender.PlayAnimRandom(AnimationAction.Worker_Construct, CharacterDirection.Top);
                        }
                    }
                    else
                    {
                        sender.PlayAnimRandom(AnimationAction.Generic_Idle, CharacterDirection.Bottom);
                    }
                }
                else
                {
                    sender.PlayAnimRandom(AnimationAction.Generic_Idle, CharacterDirection.Bottom);
                }
            }
            else if (sender.mActionTime >= sender.mActionDuration)
            {
                if (mPlaySound)
                {
                    WorkingCharacter--;
                }

                sender.TimedActionFinished();
                sender.mNextControlPoint = 0;

                AudioManager.FadeOutAndDestroySFX(sender.mLoopingBuildSFX, 0.5f);
                sender.mLoopingBuildSFX = null;

                sender.mCurrentDirection = CharacterDirection.Notdefined;

                sender.mDelayTimer.resetTime();
                sender.mDelayTimer.startTime();
            }
            PlayConstructionBashDestroySoundIfNeeded(sender);

            if (sender.mCurrentAnimationAction == AnimationAction.Worker_DigQuarry ||
                sender.mCurrentAnimationAction == AnimationAction.Worker_RepairBridge ||
                sender.mCurrentAnimationAction == AnimationAction.Worker_RemoveRock)
            {
                // Plays the quarry sound once when frame 14 is reached and re-arms on any other
                // frame.
                if (sender.mSprite.CurrentFrame == 14 && !mSoundJustPlayed)
                {
                    AudioManager.PlayOneShotSFX("020_Quarry_work");
                    mSoundJustPlayed = true;
                }

                if (sender.mSprite.CurrentFrame != 14)
                {
                    mSoundJustPlayed = false;
                }
            }

            if (sender.mCurrentAnimationAction == AnimationAction.Worker_Spit)
            {
                if (sender.mSprite.CurrentFrame == 10 && !mSoundJustPlayed)
                {
                    if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                        AudioManager.PlayOneShotSFX("081_mount_1_attack");
                    else
                        AudioManager.PlayOneShotSFX("083_mount_2_attack");

                    mSoundJustPlayed = true;
                }

                if (sender.mSprite.CurrentFrame != 10)
                {
                    mSoundJustPlayed = false;
                }
            }

            if (sender.mCurrentAnimationAction == AnimationAction.Worker_DoActionOnEmbellish)
            {
                if (sender.mSprite.CurrentFrame == 1 && !mSoundJustPlayed)
                {
                    AudioManager.PlayOneShotSFX("047_arbre_recolte");
                    mSoundJustPlayed = true;
                }

                if (sender.mSprite.CurrentFrame != 1)
                {
                    mSoundJustPlayed = false;
                }
            }

            Building origin = sender.mDestination;
            // At bear-trap and treasure sites the worker idles without its mount unless the
            // building is in its dig upgrade state.
            if (origin.GetBuildingInfo().isBeartrap || origin.GetBuildingInfo().isTreasure)
            {
                if (origin.CurrentState.BuildingStateID != Building.BuildingStateID.Upgrade_DigBeartrap && origin.CurrentState.BuildingStateID != Building.BuildingStateID.Upgrade_DigTreasure)
                {
                    sender.PlayAnimRandom(AnimationAction.Worker_Idle_OnlyWorker, CharacterDirection.Bottom);
                }
            }

            if (sender.IsSplashing() && sender.mSprite.CurrentFrame == 19)
            {
                PlaySplashSprite(sender);
            }
        }

        /// <summary>
        /// Lazily creates one splash sprite per state instance, places it at the destination's
        /// offset centre just in front of it in z and hides it again when the animation completes.
        /// </summary>
        protected void PlaySplashSprite(Character sender)
        {
            if (mSplashSprite == null)
            {
                mSplashSprite = SpriteSet.InstanciateAnimatedSprite("splash");
            }

            mSplashSprite.hidden = false;
            Vector2 vDestCenter = UnityEngine.Vector2.zero;
            Vector2 vDestPos = sender.mDestination.GetCenterPositionWithOffset2();
            mSplashSprite.SetCenterPosition(vDestPos);
            mSplashSprite.PlayAnim("_default", false);
            mSplashSprite.SetZ(sender.mDestination.GetZ() - 1.0f);
            mSplashSprite.SetAnimCompleteDelegate(SplashAnimComplete);
        }

        private void SplashAnimComplete()
        {
            mSplashSprite.hidden = true;
            mSplashSprite.StopAnim();

        }

        /// <summary>
        /// Plays hit sounds on frame 2 and re-arms on frame 1. Unmounted workers, and any bridge
        /// repair, cycle the build, demolish or bash sets and advance the index after every hit.
        /// With a mount, the index advances only for the rotating sets. Sounds play only if this
        /// instance holds a slot, but the index still rotates. Example: index 2 plays the third
        /// sound and wraps to 0.
        /// </summary>
        private void PlayConstructionBashDestroySoundIfNeeded(Character sender)
        {
            if (IsDoingConstructionOrDestroyWork(sender))
            {
                if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None || sender.mCurrentAnimationAction == AnimationAction.Worker_RepairBridge)
                {
                    if (sender.mSprite.CurrentFrame == 2 && !mSoundJustPlayed)
                    {
                        if (sender.Action is WorkerCharacter.CharacterAction_Demolish)
                        {
                            if (sender.mDestination.GetBuildingInfo().IsEmbellish == true)
                            {
                                if (mPlaySound)
                                {
                                    AudioManager.PlayOneShotSFX(mDestroyEmbelishSound);
                                }
                            }
                            else
                            {
                                if (mPlaySound)
                                {
                                    AudioManager.PlayOneShotSFX(mDemolishSounds[mNextSound]);
                                }
                            }
                        }
                        else if (sender.Action is WorkerCharacter.CharacterAction_Demolish_Rock)
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mBashSounds[mNextSound]);
                            }
                        }
                        else if (sender.Action is WorkerCharacter.CharacterAction_DoActionOnEmbellish)
                        {
                            if(mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mRepairEmbellishSound);
                            }
                        }
                        else
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mBuildSounds[mNextSound]);
                            }
                        }

                        mNextSound++;

                        if (mNextSound >= mBuildSounds.Length)
                        {
                            mNextSound = 0;
                        }

                        mSoundJustPlayed = true;
                    }

                    if (sender.mSprite.CurrentFrame == 1)
                    {
                        mSoundJustPlayed = false;
                    }
                }
                else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                {
                    if (sender.mSprite.CurrentFrame == 2 && !mSoundJustPlayed)
                    {
                        if (sender.Action is WorkerCharacter.CharacterAction_Demolish)
                        {
                            if (sender.mDestination.GetBuildingInfo().IsEmbellish == true)
                            {
                                if (mPlaySound)
                                {
                                    AudioManager.PlayOneShotSFX(mDestroyEmbelishSound);
                                }
                            }
                            else
                            {
                                if (mPlaySound)
                                {
                                    AudioManager.PlayOneShotSFX(mMount1BashAndDemolishSound[mNextSound]);
                                }

                                mNextSound++;

                                if (mNextSound >= mMount1BashAndDemolishSound.Length)
                                    mNextSound = 0;
                            }
                        }
                        else if (sender.Action is WorkerCharacter.CharacterAction_Demolish_Rock)
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mBashSounds[mNextSound]);
                            }

                            mNextSound++;

                            if (mNextSound >= mBashSounds.Length)
                                mNextSound = 0;
                        }
                        else if (sender.Action is WorkerCharacter.CharacterAction_DoActionOnEmbellish)
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mRepairEmbellishSound);
                            }
                        }
                        else
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mMountedBuildSounds[mNextSound]);
                            }

                            mNextSound++;

                            if (mNextSound >= mMountedBuildSounds.Length)
                                mNextSound = 0;
                        }

                        mSoundJustPlayed = true;
                    }

                    if (sender.mSprite.CurrentFrame == 1)
                    {
                        mSoundJustPlayed = false;
                    }
                }
                else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet)
                {
                    if (sender.mSprite.CurrentFrame == 2 && !mSoundJustPlayed)
                    {
                        if (sender.Action is WorkerCharacter.CharacterAction_Demolish)
                        {
                            if (sender.mDestination.GetBuildingInfo().IsEmbellish == true)
                            {
                                if (mPlaySound)
                                {
                                    AudioManager.PlayOneShotSFX(mDestroyEmbelishSound);
                                }
                            }
                            else
                            {
                                if (mPlaySound)
                                {
                                    AudioManager.PlayOneShotSFX(mMount2BashAndDemolishSound[mNextSound]);
                                }

                                mNextSound++;

                                if (mNextSound >= mMount2BashAndDemolishSound.Length)
                                    mNextSound = 0;
                            }
                        }
                        else if (sender.Action is WorkerCharacter.CharacterAction_Demolish_Rock)
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mBashSounds[mNextSound]);
                            }

                            mNextSound++;

                            if (mNextSound >= mBashSounds.Length)
                                mNextSound = 0;
                        }
                        else if (sender.Action is WorkerCharacter.CharacterAction_DoActionOnEmbellish)
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mRepairEmbellishSound);
                            }
                        }
                        else
                        {
                            if (mPlaySound)
                            {
                                AudioManager.PlayOneShotSFX(mMountedBuildSounds[mNextSound]);
                            }

                            mNextSound++;

                            if (mNextSound >= mMountedBuildSounds.Length)
                                mNextSound = 0;
                        }

                        mSoundJustPlayed = true;
                    }

                    if (sender.mSprite.CurrentFrame == 1)
                    {
                        mSoundJustPlayed = false;
                    }
                }
            }
        }

        private bool IsDoingConstructionOrDestroyWork(Character sender)
        {
            return sender.mCurrentAnimationAction == AnimationAction.Worker_Construct || sender.mCurrentAnimationAction == AnimationAction.Worker_Repair ||
                    sender.mCurrentAnimationAction == AnimationAction.Worker_Destroy || sender.mCurrentAnimationAction == AnimationAction.Worker_RemoveRock || sender.mCurrentAnimationAction == AnimationAction.Worker_RepairBridge
                    || sender.mCurrentAnimationAction == AnimationAction.Worker_Upgrade;
        }
    }

    /// <summary>
    /// Shared movement logic for outbound, homeward and celebration runs. Subclasses supply the
    /// stagger test in IsUpdateNeeded and may adjust the path once on the first update.
    /// </summary>
    public abstract class CharacterStateRunningGeneric : CharacterState
    {
        private bool CalculateOffset;

        protected abstract bool IsUpdateNeeded(Character sender);

        public override void UpdateStateSpecific(Character sender)
        {
            // CalculateOffset is per state instance, so the final-point adjustment runs once for
            // each new running state, including the one created after a re-dispatch.
            if (!CalculateOffset)
            {
                CalculateOffset = true;
                AdjustPathPosition(sender);
            }

            // While the speed bonus is active, workers and priests trail a dust effect placed at a
            // per-type offset from the sprite position, with y flipped for world space.
            if (ConsumablesManager.Instance().IsBonusActive(ConsumablesManager.BonusType.SpeedBonus))
            {
                if (sender.GetCharacterType() != CharacterType.CharacterType_Mummy && sender.GetCharacterType() != CharacterType.CharacterType_Thief)
                {
                    if (sender.mDustParticles == null)
                        sender.mDustParticles = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/DustParticules")) as GameObject;

                    if (sender.GetCharacterType() == CharacterType.CharacterType_Priest)
                    {
                        sender.mDustParticles.transform.position = new Vector3(sender.Position.x, -sender.Position.y, -900.0f) + new Vector3(52.0f, -74.0f, 0.0f);
                    }
                    else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_None)
                    {
                        sender.mDustParticles.transform.position = new Vector3(sender.Position.x, -sender.Position.y, -900.0f) + new Vector3(60.0f, -78.0f, 0.0f);
                    }
                    else if (CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet)
                    {
                        sender.mDustParticles.transform.position = new Vector3(sender.Position.x, -sender.Position.y, -900.0f) + new Vector3(73.0f, -95.0f, 0.0f);
                    }
                    else
                    {
                        sender.mDustParticles.transform.position = new Vector3(sender.Position.x, -sender.Position.y, -900.0f) + new Vector3(98.0f, -115.0f, 0.0f);
                    }
                }
            }

            if (sender.CharacterTalking && sender.mNextControlPoint == 1)
            {
                sender.State = new CharacterTalk();
                return;
            }
            else
            {
                // Loaded characters use the walking loop and empty ones the running loop. The
                // shared cap of 3 applies to both.
                if (sender.Payload.IsCharged)
                {
                    sender.PlayWalkingSound();
                }
                else
                {
                    sender.PlayRunningSound();
                }
            }
            // Arrival is checked before the stagger test, so a character whose path is already
            // used up finishes even while its delay is still running.
            if (sender.mNextControlPoint >= sender.mPath.Count && !sender.WaitAtDestination(sender.mDestination))
            {
                EndOfPathReached(sender);
                return;
            }

            if (!IsUpdateNeeded(sender))
            {
                return;
            }

            sender.mSprite.hidden = false;

            if (sender.mPendingSprite != null)
                sender.mPendingSprite.hidden = false;

            RouteEngine.Location currentLoc = new RouteEngine.Location("CurPos", sender.CenterPosition - sender.mOffset);

            // Handles a dispatch that arrived while this state was busy. The route is rebuilt from
            // the nearest road node to the new destination, eaters are lined up again where
            // needed, and the character switches to a fresh outbound running state and re-aims.
            if (sender.mDispatchToNewDestination)
            {
                RouteEngine.Location newStart = RouteEngine.FindClosestNodeOnRoad(currentLoc);

                sender.mPath = sender.CalculatePathToDestination(newStart, Character.GetBuildingLocation(sender.mDestination));
                sender.mNextControlPoint = 0;
                if (sender.InEaterMode() && !sender.mDestination.GetBuildingInfo().isGoldExtractor && !(sender.mDestination.GetBuildingInfo().isStoneExtractor && !sender.mDestination.GetBuildingInfo().isRockSlide))
                {
                    sender.PositionEater();
                }

                sender.mDispatchToNewDestination = false;
                sender.State = new CharacterStateRunning();

                sender.AdjustDirection();
            }

            bool isCrossRoad = false;

            // Counts every path point within sqrt(0.1) grid units of the current position as
            // reached, shifting the displacement-direction history for the mount placement.
            // Passing a point skips movement for this frame, and the next frame aims at the new
            // target.
            while (sender.mNextControlPoint < sender.mPath.Count && (currentLoc.GridCoord - sender.mPath[sender.mNextControlPoint].GridCoord).SqrMagnitude() < 0.1f)
            {
                sender.mPreviousDisplacementDirection = sender.mLastDisplacementDirection;
                sender.mLastDisplacementDirection = sender.mCurrentAnimationActionDirection;
                isCrossRoad = true;
                sender.mNextControlPoint++;
            }

            if (sender.mNextControlPoint >= sender.mPath.Count)
            {
                if (sender.mDustParticles != null)
                    UnityEngine.Object.Destroy(sender.mDustParticles);

                // Arrival goes through the state now assigned, which may differ from this instance
                // after a re-dispatch.
                if (!sender.WaitAtDestination(sender.mDestination))
                {
                    sender.State.EndOfPathReached(sender);
                }
            }
            else if (!isCrossRoad)
            {
                sender.PlayMovementAnimation(false);
            }

            sender.DoNearCharacterAction();
        }

        public virtual void AdjustPathPosition(Character sender)
        {
        }
    }
    
    public class CharacterStateRunning : CharacterStateRunningGeneric
    {
        /// <summary>
        /// Reaching the destination starts the waiting phase. The delay timer is restarted so the
        /// WaitingWorker and InAction staggers are measured from arrival.
        /// </summary>
        public override void EndOfPathReached(Character sender)
        {
            sender.State = new CharacterStateWaitingWorker();
            sender.mDelayTimer.resetTime();
            sender.mDelayTimer.startTime();
        }

        protected override bool IsUpdateNeeded(Character sender)
        {
            return sender.mDelayTimer.getTime() >= CHARACTER_DELAY * sender.mCharacterID;
        }

        /// <summary>
        /// Moves the final path point by the action's offset for the facing of the last leg, so the
        /// character stops at the action-specific spot. Paths with fewer than two points are left
        /// unchanged.
        /// </summary>
        public override void AdjustPathPosition(Character sender)
        {
            if (sender.mPath.Count < 2)
            {
                return;
            }

            Vector2 topologicalDestinationCoord = sender.mPath[sender.mPath.Count - 1].Position;

            Vector2 topologicalOffset;
            CharacterDirection dirAnim = GetDirection(sender.mPath[sender.mPath.Count - 2], sender.mPath[sender.mPath.Count - 1],
                                                            out topologicalOffset);

            sender.mPath[sender.mPath.Count - 1] = new RouteEngine.Location("FinalOffset", topologicalDestinationCoord + sender.Action.GetPositionOffset(dirAnim));
        }
    }

    public class CharacterStateRunning_Backhome : CharacterStateRunningGeneric
    {
        /// <summary>
        /// Reversed stagger for leaving: in a group of 3, id 2 leaves at once, id 1 after 0.25 s
        /// and id 0 after 0.5 s.
        /// </summary>
        protected override bool IsUpdateNeeded(Character sender)
        {
            return sender.mDelayTimer.getTime() >= CHARACTER_DELAY * (sender.mCharacterCount - sender.mCharacterID - 1);
        }

        /// <summary>
        /// A dispatch during the trip home is only recorded, and the running update re-routes the
        /// character on its next stagger-passing frame.
        /// </summary>
        public override void Dispatch(Character sender, int sourceBuildingID)
        {
            sender.mDispatchToNewDestination = true;
        }
    }

    public class CharacterStateRunning_Celebrate : CharacterStateRunningGeneric
    {
        /// <summary>
        /// Sends the character to a celebration slot beside the building. Slots alternate sides
        /// three grid steps apart, two by two, one row up. Example for dispatched counts 0, 1, 2
        /// and 3: offsets 0, -3, +3 and -6 cells along the x axis. The character is registered with
        /// the building and given a two-point path from the building to its slot.
        /// </summary>
        public CharacterStateRunning_Celebrate(Character sender, Building b)
        {
            WorkerCharacter workerChar = sender as WorkerCharacter;
            PriestCharacter PriestChar = sender as PriestCharacter;
            if (workerChar != null)
                workerChar.InitAnimationHelper();
            else if (PriestChar != null)
                PriestChar.InitAnimationHelper();


            int distanceMult = (b.GetDispatchedCharacter() + 1) / 2;   // we want them two by two
            int sideMult = ((b.GetDispatchedCharacter() & 1) == 0 ? +3 : -3);

            b.SetDispatchedCelebratingCharacter(sender, 1);

            RouteEngine.Location buildingLoc = b.Location;
            RouteEngine.Location newTargetLoc = new RouteEngine.Location(b.GetUniqueID() + "_celeb", Grid.ToScreenSpace(buildingLoc.GridCoord + Vector2.up + (sideMult * distanceMult) * Vector2.right));

            sender.mPath = new List<RouteEngine.Location>();
            sender.mPath.Add(buildingLoc);
            sender.mPath.Add(newTargetLoc);
            sender.mNextControlPoint = 0;

            // No need to calculate path : just follow our :)
            sender.PlayMovementAnimation(false);

            if (sender.mSprite == null)
                return;
            
            // The character is put on the building's position, and only character 0 is made
            // visible here.
            sender.CenterPosition = sender.mPath[0].Position + sender.mOffset;
            if (sender.mCharacterID == 0)
            {
                sender.mSprite.hidden = false;
                if(sender.mPendingSprite!=null)
                    sender.mPendingSprite.hidden = false;
            }
        }

        /// <summary>
        /// Becomes true on arrival. Until then LevelCompleted returns false for this character.
        /// </summary>
        private bool atDestination;

        public override bool LevelCompleted(Character sender)
        {
            return atDestination;
        }

        public override void EndOfPathReached(Character sender)
        {
            atDestination = true;
            sender.State = new CharacterStateCelebrate();

            if (sender.mLoopingBuildSFX != null)
            {
                AudioManager.FadeOutAndDestroySFX(sender.mLoopingBuildSFX, 0.5f);
                sender.mLoopingBuildSFX = null;
            }

            sender.UpdateDance();
        }

        /// <summary>
        /// Celebration runs have no stagger and move every frame.
        /// </summary>
        protected override bool IsUpdateNeeded(Character sender)
        {
            return true;
        }
    }

    /// <summary>
    /// Short pause of WAIT_DELAY seconds before heading home. The timer does not advance while the
    /// main building is a caravan, and a dispatch during the pause re-routes the character. The
    /// parameterless constructor serves deserialization and defers Init to the first update.
    /// </summary>
    public class CharacterDelayAction : CharacterState
    {
        private const float WAIT_DELAY = 1.0f;
        private bool isInit = false;
        private Timer delayTimer = new Timer();


        public CharacterDelayAction(Character sender)
        {
            Init(sender);
        }
        public CharacterDelayAction()
        { 
        }

        private void Init(Character sender)
        {
            delayTimer.resetTime();
            delayTimer.startTime();

            sender.PlayAnimRandom(AnimationAction.Generic_Idle, CharacterDirection.Bottom);
            sender.RemoveAllIdleAnimals();
            isInit = true;

        }

        public override void UpdateStateSpecific(Character sender)
        {
            if (!isInit)
            {
                Init(sender);
            }


            base.UpdateStateSpecific(sender);

            Building.MainBuildingFunctionnality mainBuildingFunctionnality = null;
            // Expects a main building with main-building functionality to exist.
            Building.BaseFunctionnality.GetThisFunctionnality(BuildingManager.GetMainBuilding().BuildingFunctionnality, out mainBuildingFunctionnality);

            if (!mainBuildingFunctionnality.IsCaravan)
                delayTimer.Update();

            if (sender.mDispatchToNewDestination)
            {
                sender.RemoveAllIdleAnimals();
                sender.State = new CharacterStateRunning();
            }
            else if (delayTimer.getTime() >= WAIT_DELAY)
            {
                sender.RemoveAllIdleAnimals();
                sender.State = new CharacterStateRunning_Backhome();
            }
        }

        public override void Dispatch(Character sender, int sourceBuildingID)
        {
            sender.mDispatchToNewDestination = true;
        }
    }

    /// <summary>
    /// Freezes the character for MUMMY_STUNT_DURATION seconds from config (5 s by default) with a
    /// hit animation, then a looping stunned animation and sound. It then restores the wrapped
    /// state.
    /// </summary>
    public class CharacterStunAction : CharacterState
    {
        Timer delayTimer = new Timer();
        private float STUNT_DURATION = 5.0f;
        private bool isInit = false;
        public CharacterState mOldState;
        private Character mOwner;
        private AudioSource mStunnedSound;
        private bool mSoundIsPlaying = false;

        public CharacterStunAction(Character sender, CharacterState oldState)
        {
            // A character stunned on its way home or while pausing holds one builder through
            // UseBuilder, which FreeBuilders returns when the stun ends.
            if (oldState is CharacterStateRunning_Backhome || oldState is CharacterDelayAction)
                ResourceManager.Instance().UseBuilder(1);
            mOwner = sender;
            STUNT_DURATION = GlobalConfig.GetOrCreate().GetIntValue("MUMMY_STUNT_DURATION");
            Init();
            mOldState = oldState;
        }

        /// <summary>
        /// Used when loading. The owner is not known here, so Init runs on the first update, which
        /// restarts the full stun duration.
        /// </summary>
        public CharacterStunAction(object oldState)
        {
            mOldState = oldState as CharacterState;
        }

        /// <summary>
        /// Appends the wrapped state so GetStateClass can rebuild it. With the default ToString
        /// this is the type's full name, giving four '+'-separated parts.
        /// </summary>
        public override string Serialize()
        {
            return GetType().ToString() + "+" + mOldState.ToString();
        }

        private void Init()
        {
            delayTimer.resetTime();
            delayTimer.startTime();

            // The hit animation plays once, and its completion delegate switches to the looping
            // stunned animation and clears itself.
            mOwner.PlayAnim(AnimationAction.Worker_Hit, mOwner.mCurrentDirection, false);
            mOwner.mSprite.SetAnimCompleteDelegate(SetStunAnimation);

            if (mOwner.mDustParticles != null)
                UnityEngine.Object.Destroy(mOwner.mDustParticles);

            isInit = true;
        }
        public void SetStunAnimation()
        {
            mOwner.PlayAnim(AnimationAction.Worker_Stunned, mOwner.mCurrentDirection, true);
            mOwner.mSprite.SetAnimCompleteDelegate(null);
            mStunnedSound = AudioManager.PlayLoopingSFX("092_worker_stunned");

            mSoundIsPlaying = true;
        }

        public override void UpdateStateSpecific(Character sender)
        {
            if (!isInit)
            {
                mOwner = sender;
                Init();
            }



            base.UpdateStateSpecific(sender);

            delayTimer.Update();

            // When the stun is over, the wrapped state instance resumes. A paused character goes
            // back to idling, while any other character replays its movement animation (forced)
            // and re-aims along its path, which may have been replaced by CancelAction meanwhile.
            if (delayTimer.getTime() >= STUNT_DURATION)
            {
                AudioManager.StopSFX(mStunnedSound);

                sender.State = mOldState;
                if (!(mOldState is CharacterDelayAction))
                    sender.PlayMovementAnimation(true);
                else
                    sender.PlayAnim(AnimationAction.Generic_Idle, sender.mCurrentDirection, true);
                sender.AdjustDirection();

                if (mOldState is CharacterStateRunning_Backhome || mOldState is CharacterDelayAction)
                    ResourceManager.Instance().FreeBuilders(1);
            }
        }

        public override void Dispatch(Character sender, int sourceBuildingID)
        {
            sender.mDispatchToNewDestination = true;
        }
    }

    /// <summary>
    /// One-second conversation pause triggered by CharacterTalking. Characters whose action needs a
    /// mount idle without it, and the others play the generic idle. Afterwards they head home, or
    /// run to a new destination if one was dispatched meanwhile.
    /// </summary>
    public class CharacterTalk : CharacterState
    { 
        private const float WAIT_DELAY = 1.0f;
        private bool isInit = false;
        private Timer delayTimer = new Timer();


        public CharacterTalk(Character sender)
        {
            Init(sender);
        }
        public CharacterTalk()
        { 
        }

        private void Init(Character sender)
        {
            delayTimer.resetTime();
            delayTimer.startTime();

            if (sender.IsStateNeedIdleAnimal((ActionType.CharacterAction)sender.Action.Type))
                sender.PlayAnimRandom(AnimationAction.Worker_Idle_OnlyWorker, CharacterDirection.Bottom);
            else
                sender.PlayAnim(AnimationAction.Generic_Idle, CharacterDirection.Bottom,true);
            isInit = true;
        }

        public override void UpdateStateSpecific(Character sender)
        {
            if (!isInit)
            {
                Init(sender);
            }

            base.UpdateStateSpecific(sender);

            delayTimer.Update();

            if (sender.mDispatchToNewDestination)
            {
                sender.RemoveAllIdleAnimals();
                sender.State = new CharacterStateRunning();
            }
            else if (delayTimer.getTime() >= WAIT_DELAY)
            {
                sender.RemoveAllIdleAnimals();
                sender.State = new CharacterStateRunning_Backhome();
            }
        }

        public override void Dispatch(Character sender, int sourceBuildingID)
        {
            sender.mDispatchToNewDestination = true;
        }
    }
}
