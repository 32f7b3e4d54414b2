/*
 * Drives a mummy character that appears, wanders between randomly chosen buildings, stuns nearby
 * workers and then vanishes after a configured lifetime. Dispatch puts it in an appear state. Once
 * the apparition delay passes, the lifetime clock starts and the mummy runs along a path, and each
 * finished timed action picks a new destination. While running it attacks workers within a radius,
 * switching briefly to a hit state before walking on, and yells when workers, priests or thieves
 * are near. Update advances the shared timers and ambient sounds, and banishing (on lifetime end,
 * dance or level completion) hands control to a disappear state that finally hides the sprite.
 */
using UnityEngine;

public class MummyCharacter : Character
{
    #region Declarations
    // CONSTS
    const float TIME_BEFORE_FADEOUT_ANIMATION = 2.5f;
    /// <summary>
    /// Radius passed to every nearby-character query in DoNearCharacterAction, for attacks and
    /// yells alike.
    /// </summary>
    const int MUMMY_HIT_RADIUS = 500;
    /// <summary>
    /// Used only as the exclusive upper bound of the random ambient sound interval in
    /// InitRandomSound.
    /// </summary>
    const int MUMMY_DURATION = 15;
    const int MINIMUM_SOUND_FREQUENCY = 10;
    const int MAXIMUM_SOUND_FREQUENCY = 25;
    /// <summary>
    /// Seconds that ScreamTimer must reach before another yell can play.
    /// </summary>
    const float SCREAM_MINIMUM_DELAY = 10.0f;
    /// <summary>
    /// Seconds the disappear state waits before hiding the mummy for good.
    /// </summary>
    const float TIME_BEFORE_DEATH_ANIMATION = 1.5f;
    /// <summary>
    /// Cap on chained destination searches in SetNewDestination; the counter returns to zero on
    /// success or when the cap is passed.
    /// </summary>
    const int MAX_DESTINATION_ATTEMPTS = 32;
    
    /// <summary>
    /// Started when the mummy appears and reset after each yell, so yells are spaced by at least
    /// SCREAM_MINIMUM_DELAY.
    /// </summary>
    [ComplexAttribute] Timer ScreamTimer = new Timer();

    /// <summary>
    /// Lifetime clock; it is reset and started only when the appearance delay ends, so
    /// TOTAL_DURATION counts from then rather than from dispatch.
    /// </summary>
    [ComplexAttribute] protected Timer durationTimer = new Timer();
    
    #region state_enum_declarations
    /// <summary>
    /// Common base for mummy-specific actions; it adds nothing to Character.ActionType.
    /// </summary>
    public abstract class MummyActionType : Character.ActionType
    {
        protected MummyActionType()
            : base()
        {
        }
    };

    //----------------------------------------------------------------------
    public class Character_Action_Mummy_Walk : MummyCharacter.MummyActionType
    {
        public Character_Action_Mummy_Walk()
            : base()
        {
        }
        public override int Type
        {
            get
            {
                return 2513;
            }
        }

        /// <summary>
        /// The path end, dispatch and duration hooks only cast the sender and otherwise do nothing.
        /// </summary>
        public override void EndOfPathReached(Character sender)
        {
            MummyCharacter character = (sender as MummyCharacter);
        }

        public override void BeginDispatch(Character sender)
        {
            MummyCharacter character = (sender as MummyCharacter);
        }

        public override void UpdateActionDuration(Character sender)
        {
            MummyCharacter character = (sender as MummyCharacter);
        }

        public override void UpdateWaitingCharacter(Character sender)
        {
        }

        /// <summary>
        /// Sprite offset for each facing: Right and Left flip both signs of each other, Top and
        /// Bottom differ only in the y sign, and any other direction, including Notdefined, gets no
        /// offset.
        /// </summary>
        public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
        {
            switch (dirAnim)
            {
                case CharacterDirection.Bottom: { return new Vector2(0f, -10f); }
                case CharacterDirection.Right: { return new Vector2(-51f, -10f); }
                case CharacterDirection.Left: { return new Vector2(51f, 10f); }
                case CharacterDirection.Top: { return new Vector2(0f, 10f); }
            };
            return new Vector2(0f, 0f);
        }
    };

    //----------------------------------------------------------------------
    public class Character_State_Mummy_Appear : Character.CharacterState
    {
        /// <summary>
        /// Measures time since dispatch and is compared against the configured APPARITION_DURATION.
        /// </summary>
        Timer delayTimer = new Timer();

        /// <summary>
        /// Starts every timer the appearance depends on: ambient sounds, the scream gate and
        /// mCharacterTimer, which DoNearCharacterAction compares with STUN_MINIMUM_INTERVAL.
        /// </summary>
        public Character_State_Mummy_Appear(Character sender)
        {
            MummyCharacter character = (sender as MummyCharacter);
            character.InitRandomSound();
            character.ScreamTimer.startTime();
            character.mCharacterTimer.startTime();
            delayTimer.resetTime();
            delayTimer.startTime();
        }

        public override void UpdateStateSpecific(Character sender)
        {
            MummyCharacter character = (sender as MummyCharacter);
            delayTimer.Update();
            // StartWalking replaces this state, so this branch runs once; it also starts the
            // lifetime clock that Update compares with TOTAL_DURATION.
            if (delayTimer.getTime() > character.APPARITION_DURATION)
            {
                character.durationTimer.resetTime();
                character.durationTimer.startTime();
                AudioManager.PlayOneShotSFX("089_momie_arrive");
                character.StartWalking();
            }
        }
    };

    //----------------------------------------------------------------------
    public class Character_State_Mummy_Hit : Character.CharacterState
    {
        /// <summary>
        /// Edge flag so the attack sound plays once per arrival at frame 7 rather than on every
        /// update spent on that frame.
        /// </summary>
        bool mSoundJustPlayed = false;
        Timer delayTimer = new Timer();

        public Character_State_Mummy_Hit()
        {
            delayTimer.resetTime();
            delayTimer.startTime();
        }

        public override void UpdateStateSpecific(Character sender)
        {
            MummyCharacter character = (sender as MummyCharacter);
            if (character.mSprite.CurrentFrame == 7 && mSoundJustPlayed == false)
            {
                AudioManager.PlayOneShotSFX("093_momie_attaque");
                mSoundJustPlayed = true;
            }
            // Rearms the sound once the animation leaves frame 7, so a later pass through that
            // frame can sound again.
            if (character.mSprite.CurrentFrame != 7)
                mSoundJustPlayed = false;
            delayTimer.Update();
            // After ATTACK_DURATION (0.75 s by default) the mummy resumes walking toward its next
            // path point.
            if (delayTimer.getTime() >= character.ATTACK_DURATION)
            {
                character.StartWalking();
            }
        }
    };

    //----------------------------------------------------------------------
    public class Character_State_Mummy_Disappear : Character.CharacterState
    {
        Timer delayTimer = new Timer();

        public Character_State_Mummy_Disappear()
        {
            delayTimer.resetTime();
            delayTimer.startTime();
        }

        public override void UpdateStateSpecific(Character sender)
        {
            MummyCharacter character = (sender as MummyCharacter);
            character.mSprite.Transform();
            delayTimer.Update();
            // With TIME_BEFORE_DEATH_ANIMATION at 1.5, the sprite is hidden on the first update
            // after 1.5 s; MummyDisapearCompleted swaps this state out, so that happens once.
            if (delayTimer.getTime() > TIME_BEFORE_DEATH_ANIMATION)
            {
                character.MummyDisapearCompleted();
            }
        }
    };

    //----------------------------------------------------------------------

    #endregion //state_enum_declarations

    //sounds used
    AudioSource mYellSounds;

    /// <summary>
    /// Set by BanishMummy and kept apart from mSprite.hidden; UpdateRandomSound checks it so
    /// ambient sounds stop as soon as banishing begins.
    /// </summary>
    bool hidden = false;
    BoxCollider mBoxCollider;
    /// <summary>
    /// Guards Update against banishing a second time once the lifetime has run out.
    /// </summary>
    [SimpleAttribute] bool mMummyDeathAnimationTriggered = false;

    Timer mRandomSoundTimer = new Timer();
    /// <summary>
    /// Seconds until the next ambient sound; -1 means none chosen yet, and UpdateRandomSound then
    /// picks one.
    /// </summary>
    int mRandomSoundFrequency = -1;
    int mDestinationAttempts = 0;

    /// <summary>
    /// Start overwrites APPARITION_DURATION, TOTAL_DURATION and STUN_MINIMUM_INTERVAL from
    /// GlobalConfig, while ATTACK_DURATION is not read from config.
    /// </summary>
    public float ATTACK_DURATION = .75f;
    public float APPARITION_DURATION;
    public float TOTAL_DURATION;
    public float STUN_MINIMUM_INTERVAL;
    #endregion

    public override void Start()
    {
        base.Start();
        // Config values are read as integers, so these durations hold whole numbers; the same
        // speed value seeds both mSpeed and mLoadedSpeed.
        mSpeed = GlobalConfig.GetOrCreate().GetIntValue("MUMMY_SPEED");
        mLoadedSpeed = GlobalConfig.GetOrCreate().GetIntValue("MUMMY_SPEED");
        APPARITION_DURATION = GlobalConfig.GetOrCreate().GetIntValue("MUMMY_APPARITION_DURATION");
        STUN_MINIMUM_INTERVAL = GlobalConfig.GetOrCreate().GetIntValue("MUMMY_STUN_MINIMUM_INTERVAL");
        TOTAL_DURATION = GlobalConfig.GetOrCreate().GetIntValue("MUMMY_TOTAL_DURATION");
    }

    [SimpleAttribute]
    ThiefBuildingInfo.ThiefSkin mCharacterSkin = ThiefBuildingInfo.ThiefSkin.None;
    /// <summary>
    /// Delegates to the four-argument overload. For the two thief shake actions it then takes the
    /// sprite out of ZManager and pins its Z at -720; every other action registers the sprite with
    /// ZManager.
    /// </summary>
    protected override void PlayAnim(AnimationAction Action,
                                     CharacterDirection Direction,
                                     bool Loop)
    {
        PlayAnim(Action, Direction, Loop, false);

        if (Action == AnimationAction.Thief_Shake || Action == AnimationAction.Thief_Shake_Charged)
        {
            ZManager.RemoveObject(mSprite.GetGameObject());
            mSprite.SetZ(-720f);
        }
        else
        {
            //add the Z location
            ZManager.AddGameObject(mSprite.GetGameObject(), mSprite);
        }
    }

    /// <summary>
    /// Dispatching records the spawn in the metrics and enters the appear state.
    /// </summary>
    protected override bool CustomDispatchAction(int sourceBuildingID)
    {
        //gestion analytique
        InGameMetrics.Instance().EventOnMummySpawned();

        State = new Character_State_Mummy_Appear(this);
        return true;
    }

    /// <summary>
    /// A dance banishes the mummy at once, without the death sound.
    /// </summary>
    protected override void UpdateDance()
    {
        BanishMummy(false);
    }

    /// <summary>
    /// Every skin uses the same momie sprite set; a None skin is only promoted to Normal. The
    /// sprite starts hidden, idle is mapped onto the walk group, and walking while facing bottom is
    /// the default.
    /// </summary>
    protected override void InitAnimationHelper(SpruceType SpruceType, ref CharacterAnimationBindingHelper AnimationHelper)
    {
        AnimationHelper.ResetHelper();
        Sprite sprite = null;

        if (mCharacterSkin == ThiefBuildingInfo.ThiefSkin.None)
            mCharacterSkin = ThiefBuildingInfo.ThiefSkin.Normal;
        sprite = SpriteSet.InstanciateAnimatedSprite("momie", true);
        sprite.hidden = true;


        AnimationHelper.AddAnimationAction(AnimationAction.Mummy_Walk,
                                           "walk",
                                           sprite,
                                           15);

        AnimationHelper.AddAnimationAction(AnimationAction.Mummy_Attack,
                                           "attack",
                                           sprite,
                                           15);

        AnimationHelper.AddAnimationAction(AnimationAction.Mummy_Death,
                                           "death",
                                           sprite,
                                           8);
        
        AnimationHelper.AddAnimationToGroup(AnimationAction.Generic_Idle,
                                            AnimationGroup.Mummy_Walk);

        mAnimationHelper.SetDefaultAnimationAndDirection(AnimationAction.Mummy_Walk,
                                                         CharacterDirection.Bottom);
        mAnimationHelper.InitDefaultSprite(ref mSprite);
    }

    protected override void UpdateCharacterSkin()
    {
        //Get a random skin for the mummy from the thiefSpawner
        Building.ThiefSpawnerFunctionnality thiefSpawnerFunctionnality = null;
        // Only a source building with a thief spawner can change the skin, and the helper is
        // rebuilt only when the random pick differs from the current skin.
        if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(mSource.BuildingFunctionnality, out thiefSpawnerFunctionnality))
        {
            ThiefBuildingInfo.ThiefSkin skin = thiefSpawnerFunctionnality.GetRandomSkin();
            if (skin != mCharacterSkin)
            {
                mCharacterSkin = skin;

                //if the skin is different, reinit the animationHelper
                InitAnimationHelper();

            }
        }
    }

    public override CharacterType GetCharacterType()
    {
        return CharacterType.CharacterType_Mummy;
    }

    protected override void BeginDispatch()
    {
    }

    public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
    {
    }

    protected override void CancelActionSpecific()
    {
    }

    /// <summary>
    /// Each finished timed action sends the mummy toward another building.
    /// </summary>
    protected override void TimedActionFinished()
    {
        SetNewDestination();
    }
    /// <summary>
    /// Each call, retries included, counts as one attempt. The 33rd consecutive call resets the
    /// counter and returns, so at most 32 searches run in a row.
    /// </summary>
    protected void SetNewDestination()
    {
        if (++mDestinationAttempts > MAX_DESTINATION_ATTEMPTS)
        {
            // No suitable building was found; the mummy keeps its current state until its lifetime ends.
            mDestinationAttempts = 0;
            return;
        }
        //----->find a new destination to the mummy
        Building newDestination = BuildingManager.Instance().GetRandomBuilding(true);
        if (mDestination == newDestination)
        {
            // Picking the current destination again would send the mummy nowhere, so this searches
            // again until a different building comes back, up to MAX_DESTINATION_ATTEMPTS tries.
            SetNewDestination(); //the new destination can't match the former destination, so redo a search for destination
        }
        else
        {
            //here the new destination is free
            //----->find a path from curPosition to that new destination
            RouteEngine.Location currentLocation = new RouteEngine.Location("CurPos", CenterPosition - mOffset);
            RouteEngine.Location kickoff = RouteEngine.FindClosestNodeOnRoad(currentLocation);
            mPath = CalculatePathToDestination(kickoff, newDestination.Location);

            // Paths of four points or fewer are rejected; mDestination and the counter then stay
            // unchanged and another attempt runs.
            if (mPath.Count > 4)
            {
                mDestination = newDestination;
                mDestinationAttempts = 0;
                //----->then ask mummy to start walking
                State = new CharacterStateRunning();
            }
            else
            {
                SetNewDestination();//the chosen building is to close, try again
            }
        }
    }

    protected override void FreeCharacter()
    {
        Action.FreeCharacter(this);
    }
    #region action there are aim to start walking and sound

    /// <summary>
    /// An attack needs all of these: more than STUN_MINIMUM_INTERVAL since the appearance or the
    /// last attack, the running state, and a worker within MUMMY_HIT_RADIUS.
    /// </summary>
    protected override void DoNearCharacterAction()
    {
        if (mCharacterTimer.getTime() > STUN_MINIMUM_INTERVAL
            && (State is CharacterStateRunning)
            && (CharacterManager.Instance().GetSpecificCharacterNearPosition(CenterPosition, CharacterType.CharacterType_Worker, MUMMY_HIT_RADIUS) != null))
        {
            mCharacterTimer.resetTime();
            mCharacterTimer.startTime();
            Character character = CharacterManager.Instance().GetSpecificCharacterNearPosition(CenterPosition, CharacterType.CharacterType_Worker, MUMMY_HIT_RADIUS);
            State = new Character_State_Mummy_Hit();
            // The vector points from the worker to the mummy and sets the attack facing through
            // GetAnimationDirection.
            Vector2 dir = this.CenterPosition - character.CenterPosition;

            PlayAnim(AnimationAction.Mummy_Attack, GetAnimationDirection(dir), false);
            character.StunCharacter();
            //gestion analytique
            InGameMetrics.Instance().EventOnCharacterStun();
        }
        // Independent of the attack: any worker, priest or thief in range asks for a yell, which
        // PlayYellSounds still throttles by ScreamTimer; a nearby priest is also logged in the
        // metrics.
        if (CharacterManager.Instance().GetSpecificCharacterNearPosition(CenterPosition, CharacterType.CharacterType_Worker, MUMMY_HIT_RADIUS) != null
            || (CharacterManager.Instance().GetSpecificCharacterNearPosition(CenterPosition, CharacterType.CharacterType_Priest, MUMMY_HIT_RADIUS) != null
            || CharacterManager.Instance().GetSpecificCharacterNearPosition(CenterPosition, CharacterType.CharacterType_Thief, MUMMY_HIT_RADIUS) != null))
        {
            if (CharacterManager.Instance().GetSpecificCharacterNearPosition(CenterPosition, CharacterType.CharacterType_Priest, MUMMY_HIT_RADIUS) != null)
            {
                InGameMetrics.Instance().EventOnMummyNearPriest();
            }
            PlayYellSounds();
        }
    }

    void PlayYellSounds()
    {
        // At least SCREAM_MINIMUM_DELAY (10 s) must have passed since the appearance or the last
        // yell.
        if (ScreamTimer.getTime() >= SCREAM_MINIMUM_DELAY)
        {
            string soundName = string.Empty;
            // Integer Range excludes its maximum, so this picks 0, 1 or 2, which selects one of
            // the three worker cries.
            switch (UnityEngine.Random.Range(0, 3))
            {
                case 0:
                    soundName = "094_worker_cri_v1";
                    break;
                case 1:
                    soundName = "095_worker_cri_v2";
                    break;
                case 2:
                    soundName = "095_worker_cri_v2_Option1";
                    break;
            }
            mYellSounds = AudioManager.PlaySFXWithHandle(soundName, true, false);
            // The returned source is destroyed after its clip length, so each yell handle is
            // removed once it has finished playing.
            GameObject.Destroy(mYellSounds, mYellSounds.clip.length);
            ScreamTimer.resetTime();
        }
    }

    /// <summary>
    /// Maps a vector's quadrant to a facing. For example, (3, -2) has x &gt; 0 and y &lt; 0 and
    /// gives Bottom. A zero x or y component matches no quadrant and yields Notdefined.
    /// </summary>
    CharacterDirection GetAnimationDirection(Vector2 direction)
    {
        if (direction.x > 0 && direction.y > 0)
            return CharacterDirection.Left;
        else if (direction.x > 0 && direction.y < 0)
            return CharacterDirection.Bottom;
        else if (direction.x < 0 && direction.y > 0)
            return CharacterDirection.Top;
        else if (direction.x < 0 && direction.y < 0)
            return CharacterDirection.Right;
        else return CharacterDirection.Notdefined;
    }

    /// <summary>
    /// Relies on mPath and mNextControlPoint already pointing at a valid path point; the facing
    /// comes from the vector from that point to the mummy.
    /// </summary>
    protected void StartWalking()
    {
        State = new CharacterStateRunning();
        Vector2 dir = CenterPosition - mPath[mNextControlPoint].Position;
        PlayAnim(AnimationAction.Mummy_Walk, GetAnimationDirection(dir), true);
    }

    /// <summary>
    /// The mummy never waits on arrival.
    /// </summary>
    protected override bool WaitAtDestination(Building destination) { return false; }
    #endregion

    protected override AnimationAction GetMovementAnimationAction() { return AnimationAction.Mummy_Walk; }

    /// <summary>
    /// Final step of banishing: it removes the UnityTween component, tints the sprite opaque black,
    /// stops and hides it, and parks the character in the invisible state.
    /// </summary>
    private void MummyDisapearCompleted()
    {
        UnityTween tween = mSprite.GetGameObject().GetComponent<UnityTween>();
        GameObject.Destroy(tween);
        mSprite.SetColor(new Color(0f, 0f, 0f, 1f));
        StopAnimation();
        mSprite.hidden = true;
        State = new CharacterStateInvisible();


    }

    public void Update()
    {
        
        durationTimer.Update();
        mCharacterTimer.Update();
        ScreamTimer.Update();
        UpdateRandomSound();

        
        // Lifetime ends when durationTimer passes TOTAL_DURATION; the flag and the sprite check
        // keep this from banishing a second time.
        if (durationTimer.getTime() > TOTAL_DURATION
            && mMummyDeathAnimationTriggered == false 
            && mSprite.hidden == false)
        {
            this.BanishMummy(true);
        }


    }
    /// <summary>
    /// Stops ambient sounds, marks the mummy hidden and hands control to the disappear state, which
    /// hides the sprite after 1.5 s. The death sound plays only when the lifetime expired, not on a
    /// dance or level completion.
    /// </summary>
    void BanishMummy(bool playSound)
    {
        mRandomSoundTimer.stopTime();
        mMummyDeathAnimationTriggered = true;
        hidden = true;
        State = new Character_State_Mummy_Disappear();
        PlayAnim(AnimationAction.Mummy_Death, CharacterDirection.Bottom, false);
        if (playSound)
            AudioManager.PlayOneShotSFX("088_momie_mort");
    }
    /// <summary>
    /// Level completion banishes the mummy silently, like a dance.
    /// </summary>
    public void LevelCompleted()
    {
        BanishMummy(false);
    }

    //-------------------------------------------------------------------
    #region public interface
    public override void SpruceUpCharacter(SpruceType spruceToType)
    {
        //not relevant for the moment
    }
    #endregion
    #region RANDOM SOUND FREQUENCY
    /// <summary>
    /// Integer Range excludes the maximum, so with MUMMY_DURATION at 15 the next ambient sound
    /// comes after 5 to 14 seconds.
    /// </summary>
    public void InitRandomSound()
    {
        mRandomSoundTimer.resetTime();
        mRandomSoundTimer.startTime();
        mRandomSoundFrequency = UnityEngine.Random.Range(5, MUMMY_DURATION );
    }
    public void UpdateRandomSound()
    {
        // No ambient sounds while the mummy is inactive or once either hidden flag is set.
        if (State is CharacterStateInactive || mSprite.hidden || hidden)
            return;
        if (mRandomSoundFrequency == -1)
        {
                InitRandomSound();
            
        }

        mRandomSoundTimer.Update();
        // When the chosen interval is reached, one of two sounds plays at random, and a new
        // interval is drawn and the timer restarts.
        if (mRandomSoundTimer.getTime() >= mRandomSoundFrequency)
        {
            switch (UnityEngine.Random.Range(0, 2))
            {
                case 0: AudioManager.PlayOneShotSFX("090_momie_random_v1"); break;
                case 1: AudioManager.PlayOneShotSFX("091_momie_random_v2"); break;
            }
            InitRandomSound();
        }
    }
    #endregion
}
